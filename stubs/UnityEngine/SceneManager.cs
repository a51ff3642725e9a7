// Stand-in for UnityEngine.SceneManagement (Unity engine): LoadScene/LoadSceneAsync complete on the next frame:
// the scene's objects are destroyed except those kept with DontDestroyOnLoad, the scene is built (the start
// registers what the Splash and Lobby scenes hold; other scenes, such as the maps, load empty), then sceneLoaded
// is raised.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        readonly string m_Name;
        internal Scene(string name) { m_Name = name; }

        public string name { get { return m_Name; } }
        public bool IsValid() { return m_Name != null; }
    }

    public static class SceneManager
    {
        internal const string DontDestroyOnLoadScene = "DontDestroyOnLoad";

        class Pending
        {
            public string Name;
            public LoadSceneMode Mode;
            public AsyncOperation Operation;
        }

        static readonly List<Pending> s_Pending = new List<Pending>();

        /// <summary>What each scene holds: the start registers the builders of the scenes it knows.</summary>
        public static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();

        /// <summary>Scene names in build order (the start sets them; unknown names still load, empty).</summary>
        public static readonly List<string> BuildScenes = new List<string>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static string ActiveSceneName { get; private set; } = "";

        static SceneManager()
        {
            EngineLoop.OnReset += () =>
            {
                s_Pending.Clear();
                sceneLoaded = null;
                sceneUnloaded = null;
                activeSceneChanged = null;
                ActiveSceneName = "";
            };
        }

        public static Scene GetActiveScene() { return new Scene(ActiveSceneName); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            s_Pending.Add(new Pending { Name = sceneName, Mode = mode, Operation = new AsyncOperation() });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var pending = new Pending { Name = sceneName, Mode = mode, Operation = new AsyncOperation() };
            s_Pending.Add(pending);
            return pending.Operation;
        }

        /// <summary>Loads a scene at once (the start uses it for the first scene).</summary>
        public static void LoadNow(string sceneName)
        {
            Load(new Pending { Name = sceneName, Mode = LoadSceneMode.Single, Operation = new AsyncOperation() });
        }

        internal static void ProcessLoads()
        {
            while (s_Pending.Count > 0)
            {
                var next = s_Pending[0];
                s_Pending.RemoveAt(0);
                Load(next);
            }
        }

        static void Load(Pending pending)
        {
            var old = GetActiveScene();
            if (pending.Mode == LoadSceneMode.Single)
            {
                foreach (var root in EngineLoop.Roots())
                {
                    if (root.m_Scene != DontDestroyOnLoadScene)
                        EngineLoop.DestroyNow(root);
                }
                if (old.IsValid() && old.name != "")
                    sceneUnloaded?.Invoke(old);
                ActiveSceneName = pending.Name;
            }
            if (Builders.TryGetValue(pending.Name, out var build))
                build();
            var scene = new Scene(pending.Name);
            if (pending.Mode == LoadSceneMode.Single)
                activeSceneChanged?.Invoke(old, scene);
            pending.Operation.Complete();
            if (sceneLoaded == null)
                return;
            foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                try
                {
                    handler(scene, pending.Mode);
                }
                catch (Exception e)
                {
                    EngineLoop.Report(e);
                }
            }
        }
    }
}
