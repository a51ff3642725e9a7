// The start's frame loop and typed commands: press <View>.<Method> [args], tap <View>.<field> [index],
// swipe x0 y0 x1 y1, key escape, wait <seconds>, pause, resume, screen, quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Start
{
    /// <summary>
    /// Drives the player with typed commands. Each input is followed by at least one frame step, so
    /// a command's effects are visible to the next one.
    /// </summary>
    public class GameHost
    {
        /// <summary>
        /// 30 frames per second.
        /// </summary>
        public const float FrameTime = 1f / 30f;
        const int SwipeFrames = 12;

        readonly TextWriter m_Out;

        public GameHost(TextWriter output)
        {
            m_Out = output;
        }

        public bool Quit { get; private set; }

        /// <summary>Starts the player: the Splash scene, then frames until the Lobby scene has taken over.</summary>
        public void Boot()
        {
            EngineLoop.Reset();
            Scenes.Register();
            SceneManager.LoadNow("Splash");
            // Boot waits for the Lobby scene and for more than 2.5 s of game time, for at most 10
            // s.
            EngineLoop.RunUntil(() => Scenes.LobbyLoaded && Time.time > 2.5f, 10f, FrameTime);
        }

        public void Execute(string line)
        {
            // A null separator splits on any whitespace. A blank line does nothing.
            var parts = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return;
            try
            {
                switch (parts[0].ToLowerInvariant())
                {
                    case "press":
                        Press(parts[1], parts.Skip(2).ToArray());
                        break;
                    case "tap":
                        // The index is optional. -1 means the field itself.
                        Tap(parts[1], parts.Length > 2 ? int.Parse(parts[2], CultureInfo.InvariantCulture) : -1);
                        break;
                    case "swipe":
                        Swipe(Number(parts[1]), Number(parts[2]), Number(parts[3]), Number(parts[4]));
                        break;
                    case "key":
                        Key(parts[1]);
                        break;
                    case "wait":
                        EngineLoop.Run(Number(parts[1]), FrameTime);
                        break;
                    case "pause":
                        EngineLoop.Broadcast("OnApplicationPause", true);
                        EngineLoop.Step(FrameTime);
                        break;
                    case "resume":
                        EngineLoop.Broadcast("OnApplicationPause", false);
                        EngineLoop.Step(FrameTime);
                        break;
                    case "screen":
                        PrintScreen();
                        break;
                    case "quit":
                        EngineLoop.Broadcast("OnApplicationQuit", null);
                        Quit = true;
                        break;
                    default:
                        m_Out.WriteLine("unknown command: " + parts[0]);
                        break;
                }
            }
            catch (IndexOutOfRangeException)
            {
                m_Out.WriteLine("missing arguments: " + line.Trim());
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArgumentException
                || e is OverflowException || e is MissingMemberException)
            {
                m_Out.WriteLine("bad argument in: " + line.Trim());
            }
            // This is checked after every command, including failed ones, so a quit requested by
            // the game ends the loop.
            if (Application.QuitRequested)
                Quit = true;
        }

        static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

        /// <summary>What a button wired in the editor to that public handler does: call it on the active view of
        /// that type.</summary>
        public bool Press(string target, params string[] args)
        {
            string methodName;
            var component = Target(target, out methodName);
            if (component == null)
                return false;
            // The first public method with that name and argument count is used. GetMethods has no
            // fixed order, so which same-count overload is chosen is not fixed.
            var method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
            if (method == null)
            {
                m_Out.WriteLine(component.GetType().Name + " has no public handler " + methodName + " taking " + args.Length + " argument(s)");
                return false;
            }
            var ps = method.GetParameters();
            var values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
                values[i] = Convert(args[i], ps[i].ParameterType);
            Run(() => method.Invoke(component, values));
            return true;
        }

        /// <summary>A touch on item <paramref name="index"/> of that list of the active view (a Transform's items are
        /// its children), or on that Toggle or Button field with no index: a Toggle, or the item's Button (its Button
        /// field, or the one on its object), works when it is active in the hierarchy and interactable. A Button
        /// clicks; a Toggle flips isOn, as Unity's click does.</summary>
        public bool Tap(string target, int index = -1)
        {
            string fieldName;
            var component = Target(target, out fieldName);
            if (component == null)
                return false;
            var item = Scenes.FindField(component, fieldName).GetValue(component);
            if (index >= 0)
                item = ((IEnumerable)item).Cast<object>().ElementAt(index);
            var field = item?.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(f => f.FieldType == typeof(Button));
            // A Selectable item is used as it is. Otherwise its Button field is used, and failing
            // that the Button on its object.
            var button = item as Selectable ?? (field != null ? (Button)field.GetValue(item) : ((Component)item)?.GetComponent<Button>());
            if (button == null || !button.gameObject.activeInHierarchy || !button.interactable)
            {
                m_Out.WriteLine("the button of " + target + (index >= 0 ? " " + index : "") + " is not available");
                return false;
            }
            var toggle = button as Toggle;
            // A Toggle is flipped directly. A Button has its onClick invoked.
            Run(toggle != null ? () => toggle.isOn = !toggle.isOn : (Action)((Button)button).onClick.Invoke);
            return true;
        }

        /// <summary>The active component that <paramref name="target"/> (View.member) names, and the member's name.</summary>
        Component Target(string target, out string member)
        {
            // The member is the text after the last dot. With no dot the member is empty.
            int dot = target.LastIndexOf('.');
            string typeName = dot < 0 ? target : target.Substring(0, dot);
            member = dot < 0 ? "" : target.Substring(dot + 1);
            var component = FindActive(typeName);
            if (component == null)
                m_Out.WriteLine("no active " + typeName + " on the screen");
            return component;
        }

        /// <summary>A handler runs as in the engine (what it throws is logged), then a frame.</summary>
        static void Run(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception e)
            {
                // TargetInvocationException is unwrapped so the log shows the handler's own
                // exception.
                EngineLoop.Report(e is TargetInvocationException ? e.InnerException : e);
            }
            // One frame always runs afterwards, even when the handler threw.
            EngineLoop.Step(FrameTime);
        }

        static object Convert(string text, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(string))
                return text;
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The front-most active component of that type: a view on the screen, or any active object.</summary>
        static Component FindActive(string typeName)
        {
            var views = ActiveViews();
            // Views are searched first, front-most first. Then any active MonoBehaviour under the
            // scene roots is searched.
            var view = views.FirstOrDefault(v => v.GetType().Name == typeName);
            if (view != null)
                return view;
            foreach (var root in EngineLoop.Roots())
            {
                foreach (var mb in root.GetComponentsInChildren<MonoBehaviour>())
                {
                    if (mb.GetType().Name == typeName && mb.isActiveAndEnabled)
                        return mb;
                }
            }
            return null;
        }

        /// <summary>A finger drag over some frames, in screen pixels (origin bottom left).</summary>
        public void Swipe(float x0, float y0, float x1, float y1)
        {
            // Press, 12 interpolated moves, then release: 14 frames in all, about 0.47 s at 30
            // fps.
            Input.SetMouse(new Vector3(x0, y0, 0), true);
            EngineLoop.Step(FrameTime);
            for (int i = 1; i <= SwipeFrames; i++)
            {
                float t = i / (float)SwipeFrames;
                Input.SetMouse(new Vector3(Mathf.Lerp(x0, x1, t), Mathf.Lerp(y0, y1, t), 0), true);
                EngineLoop.Step(FrameTime);
            }
            Input.SetMouse(new Vector3(x1, y1, 0), false);
            EngineLoop.Step(FrameTime);
        }

        public void Key(string name)
        {
            Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), name, true));
            EngineLoop.Step(FrameTime);
        }

        /// <summary>The views on the screen, front first (hidden views are inactive).</summary>
        public static List<UIView> ActiveViews()
        {
            var manager = UnityEngine.Object.FindObjectOfType<UIViewManager>();
            var list = new List<UIView>();
            if (manager == null)
                return list;
            foreach (var view in manager.GetComponentsInChildren<UIView>())
            {
                if (view.gameObject.activeInHierarchy)
                    list.Add(view);
            }
            // A higher sibling index is drawn later and so sits on top. Sorting in descending
            // order puts the front view first.
            list.Sort((a, b) => b.transform.GetSiblingIndex().CompareTo(a.transform.GetSiblingIndex()));
            return list;
        }

        /// <summary>The front views and the texts of their active Text components, then the shared bars.</summary>
        public string ScreenText()
        {
            var sb = new StringBuilder();
            var manager = UnityEngine.Object.FindObjectOfType<UIViewManager>();
            foreach (var view in ActiveViews())
                AppendTexts(sb, view.GetType().Name, view.gameObject);
            if (manager != null)
            {
                if (manager.Top != null && manager.Top.gameObject.activeInHierarchy)
                    AppendTexts(sb, "Top", manager.Top.gameObject);
                if (manager.Common != null && manager.Common.gameObject.activeInHierarchy)
                    AppendTexts(sb, "Notice", manager.Common.gameObject);
            }
            var tutorial = UnityEngine.Object.FindObjectOfType<TutorialManager>();
            if (tutorial != null)
                AppendTexts(sb, "Tutorial", tutorial.gameObject);
            return sb.ToString();
        }

        public void PrintScreen()
        {
            m_Out.Write(ScreenText());
        }

        static void AppendTexts(StringBuilder sb, string title, GameObject root)
        {
            var texts = root.GetComponentsInChildren<Text>().Where(t => t.enabled && !string.IsNullOrEmpty(t.text)).ToList();
            // Notice and Tutorial are left out when they have no text. Every other section header
            // is always printed.
            if (texts.Count == 0 && (title == "Notice" || title == "Tutorial"))
                return;
            sb.AppendLine("[" + title + "]");
            foreach (var text in texts)
                sb.AppendLine("  " + text.gameObject.name + ": " + text.text.Replace("\n", " / "));
        }
    }
}
