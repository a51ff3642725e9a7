// Stand-in for UnityEngine.Application (Unity engine): persistentDataPath is a folder under the home directory,
// or the one the environment variable BOWLING_DATA_PATH names (tests use a temporary folder); Quit and OpenURL
// are recorded for the start; the device reports a network.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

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

        public static string identifier { get; set; } = "com.bowling.game";
        public static string productName { get; set; } = "Bowling";
        public static string version { get; set; } = "1.0.0";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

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
