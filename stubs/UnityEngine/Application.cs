// Stand-in for UnityEngine.Application (Unity engine): persistentDataPath is a folder under the home directory,
// or the one the environment variable BOWLING_DATA_PATH names (tests use a temporary folder); Quit and OpenURL
// are recorded for the start; the device reports a network.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { English = 10, Korean = 23, Unknown = 42 }

    public static class Application
    {
        public const string DataPathVariable = "BOWLING_DATA_PATH";

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable(DataPathVariable);
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".bowling");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string temporaryCachePath { get { return Path.GetTempPath(); } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string identifier { get; set; } = "com.bowling.game";
        public static string productName { get; set; } = "Bowling";
        public static string companyName { get; set; } = "Bowling";
        public static string version { get; set; } = "1.0.0";
        public static string unityVersion { get { return "2019.4"; } }
        public static bool isPlaying { get { return true; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isFocused { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = 30;
        public static bool runInBackground { get; set; }

        /// <summary>Set when the game asked to quit; the start ends then.</summary>
        public static bool QuitRequested { get; private set; }
        /// <summary>The last address the game opened.</summary>
        public static string LastOpenedUrl { get; private set; }

        static Application() { EngineLoop.OnReset += () => { QuitRequested = false; LastOpenedUrl = null; }; }

        public static void Quit()
        {
            QuitRequested = true;
            Debug.Log("Application.Quit");
        }

        public static void OpenURL(string url)
        {
            LastOpenedUrl = url;
            Debug.Log("Application.OpenURL " + url);
        }
    }
}
