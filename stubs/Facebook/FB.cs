// Stand-in for Facebook.Unity (Facebook SDK for Unity, sign-in and Graph API): Init answers at once; logging in
// succeeds at once as the local test user ("local-test-user", "Test Player"); the Graph API answers "me" with
// the fields asked for (id always, name, picture without a url), as Graph JSON; other paths, unknown fields and
// calls without a login answer with a Graph error. Calls before FB.Init throw, as in the SDK.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    class Result : ILoginResult, IGraphResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
    }

    public static class FB
    {
        static bool s_LoggedIn;

        static FB() { EngineLoop.OnReset += () => { IsInitialized = false; s_LoggedIn = false; }; }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return IsInitialized && s_LoggedIn; } }

        /// <summary>
        /// onHideUnity is accepted but never called in this stub; the SDK calls it when its own UI
        /// covers or uncovers the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null)
        {
            if (IsInitialized)
            {
                Debug.LogWarning("FB.Init() has already been called. You only need to call this once and only once.");
                return;
            }
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void ActivateApp()
        {
            CheckInitialized();
            // Only a log line is written here, whereas the SDK sends an app activation event to
            // Facebook.
            Debug.Log("Facebook: app activated");
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            CheckInitialized();
            // No login dialog is shown, and the result is never cancelled or failed. Every
            // permission asked for is reported back as granted, whereas the SDK lists only the
            // ones the player grants.
            s_LoggedIn = true;
            var granted = new List<string>();
            if (permissions != null)
            {
                foreach (string permission in permissions)
                    granted.Add(Quote(permission));
            }
            var result = new Result
            {
                RawResult = "{\"user_id\":" + Quote(LocalUser.TestUserId) + ",\"granted_permissions\":[" + string.Join(",", granted) + "]}"
            };
            if (callback != null)
                callback(result);
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            CheckInitialized();
            string error = null;
            string json = null;
            if (method == HttpMethod.GET)
                json = AnswerGet(query, out error);
            else
                error = "(#3) Application does not have the capability to make this API call.";
            var result = new Result { Error = error, RawResult = json };
            if (error != null)
                result.RawResult = "{\"error\":{\"message\":" + Quote(error) + ",\"type\":\"OAuthException\"}}";
            if (callback != null)
                callback(result);
        }

        // "me?fields=a,b.modifier(x),c{sub}" → the test user's fields as Graph JSON.
        static string AnswerGet(string query, out string error)
        {
            error = null;
            string path = query.TrimStart('/');
            string fields = "";
            int q = path.IndexOf('?');
            if (q >= 0)
            {
                foreach (string parameter in path.Substring(q + 1).Split('&'))
                {
                    if (parameter.StartsWith("fields="))
                        fields = Uri.UnescapeDataString(parameter.Substring(7));
                }
                path = path.Substring(0, q);
            }
            if (path != "me")
            {
                error = "(#803) Some of the aliases you requested do not exist: " + path;
                return null;
            }
            if (!s_LoggedIn)
            {
                error = "An active access token must be used to query information about the current user.";
                return null;
            }

            var json = new StringBuilder("{");
            foreach (string field in SplitFields(fields))
            {
                string name = field;
                int end = name.IndexOfAny(new[] { '.', '{' });
                if (end >= 0)
                    name = name.Substring(0, end);
                if (name == "id")
                    continue;
                if (name == "name")
                    json.Append("\"name\":").Append(Quote(LocalUser.TestUserName)).Append(',');
                else if (name == "picture")
                    json.Append("\"picture\":{\"data\":{\"is_silhouette\":true,\"url\":\"\"}},");
                else
                {
                    error = "(#100) Tried accessing nonexisting field (" + name + ") on node type (User)";
                    return null;
                }
            }
            json.Append("\"id\":").Append(Quote(LocalUser.TestUserId)).Append('}');
            return json.ToString();
        }

        // Splits on the commas outside () and {}.
        static List<string> SplitFields(string fields)
        {
            var list = new List<string>();
            int depth = 0;
            int start = 0;
            for (int i = 0; i <= fields.Length; i++)
            {
                if (i == fields.Length || (fields[i] == ',' && depth == 0))
                {
                    string field = fields.Substring(start, i - start).Trim();
                    if (field.Length > 0)
                        list.Add(field);
                    start = i + 1;
                }
                else if (fields[i] == '(' || fields[i] == '{')
                    depth++;
                else if (fields[i] == ')' || fields[i] == '}')
                    depth--;
            }
            return list;
        }

        static string Quote(string text)
        {
            return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        static void CheckInitialized()
        {
            if (!IsInitialized)
                throw new InvalidOperationException("Facebook object is not yet loaded.  Did you call FB.Init()?");
        }
    }
}
