// Stand-in for Firebase Analytics (Firebase SDK): every call is logged with Debug.Log as "[Analytics] ...";
// the event and parameter names carry Firebase's real string values.
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string Name;
        internal readonly object Value;

        public Parameter(string parameterName, long parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public override string ToString()
        {
            return Name + "=" + Value;
        }
    }

    public static class FirebaseAnalytics
    {
        public static string EventTutorialBegin { get { return "tutorial_begin"; } }
        public static string EventTutorialComplete { get { return "tutorial_complete"; } }
        public static string EventLevelUp { get { return "level_up"; } }
        public static string ParameterLevel { get { return "level"; } }
        public static string ParameterItemId { get { return "item_id"; } }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Debug.Log("[Analytics] screen " + screenName + " (" + screenClass + ")");
        }

        public static void SetUserProperty(string name, string property)
        {
            Debug.Log("[Analytics] user property " + name + " = " + property);
        }

        public static void LogEvent(string name)
        {
            Debug.Log("[Analytics] event " + name);
        }

        /// <summary>
        /// Unlike the SDK, which sends events to Firebase, this stub does not check or upload
        /// anything; for example, an event "level_up" with a Parameter("level", 3) only logs
        /// "[Analytics] event level_up level=3".
        /// </summary>
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            var texts = new List<string>();
            foreach (var parameter in parameters)
                texts.Add(parameter.ToString());
            Debug.Log("[Analytics] event " + name + " " + string.Join(", ", texts));
        }
    }
}
