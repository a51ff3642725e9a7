// Test helper: boots the game as the start does, in a fresh data folder, and reads what the player would see.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Start;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bowling.Tests
{
    public static class TestGame
    {
        public static GameHost Host { get; private set; }

        public static User User { get { return AppManager.Instance.User; } }

        static string s_Folder;

        /// <summary>A new, empty data folder (no saved user); the previous one goes.</summary>
        public static string NewDataFolder()
        {
            // Only the last folder is remembered; earlier ones stay on disk.
            if (s_Folder != null && Directory.Exists(s_Folder))
                Directory.Delete(s_Folder, true);
            // A new GUID per call, so no test sees another's saved user.
            var folder = s_Folder = Path.Combine(Path.GetTempPath(), "bowling-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The game takes its data path from this variable, and the saved user goes there.
            Environment.SetEnvironmentVariable(UnityEngine.Application.DataPathVariable, folder);
            return folder;
        }

        /// <summary>Starts the game on the saved user of the current data folder, as `dotnet run --project start`.</summary>
        public static GameHost Boot()
        {
            Debug.Output = null;
            // Clears the static store controller left by an earlier start in the same process.
            // With "?." nothing happens if the field is not found.
            typeof(InAppManager).GetField("m_StoreController", BindingFlags.Static | BindingFlags.NonPublic)?.SetValue(null, null);
            // Host output is thrown away; tests read the screen through ScreenText.
            Host = new GameHost(TextWriter.Null);
            Host.Boot();
            return Host;
        }

        /// <summary>A saved user who finished the tutorial and took today's daily reward (so the start opens the
        /// lobby alone), then the start.</summary>
        public static GameHost BootLobby(Action<User> prepare = null)
        {
            NewDataFolder();
            SaveUser(user =>
            {
                user.tutorial.curState = TutorialManager.State.TutorialEnd;
                // Marking today's reward as taken keeps the daily reward screen from opening
                // before the lobby.
                user.eventDaily.ReceiveTime = DateTime.Now;
                // prepare runs last, so a test can override the defaults above.
                prepare?.Invoke(user);
            });
            return Boot();
        }

        /// <summary>Writes a first user (User.CreateFirst over the tables) as the game saves it.</summary>
        public static void SaveUser(Action<User> prepare)
        {
            LoadTables();
            var user = new User();
            user.CreateFirst();
            user.stagePlay.playStage = -1;
            prepare(user);
            var path = UnityEngine.Application.persistentDataPath + "/zzzz_False.txt";
            UtilFile.Write(path, UtilCryption.Encrypt(JsonConvert.SerializeObject(user)));
        }

        /// <summary>The tables alone, read by the game's TableManager.</summary>
        public static TableManager LoadTables()
        {
            Debug.Output = null;
            EngineLoop.Reset();
            var tables = new GameObject("Tables").AddComponent<TableManager>();
            tables.Init();
            return tables;
        }

        public static void Press(string target, params string[] args)
        {
            // The message names the target, so a failed step shows which press it was.
            Assert.True(Host.Press(target, args), "press " + target);
        }

        public static void Tap(string target, int index = -1)
        {
            Assert.True(Host.Tap(target, index), "tap " + target + " " + index);
        }

        public static void Wait(float seconds)
        {
            EngineLoop.Run(seconds, GameHost.FrameTime);
        }

        public static bool WaitFor(Func<bool> condition, float seconds)
        {
            return EngineLoop.RunUntil(condition, seconds, GameHost.FrameTime);
        }

        /// <summary>The state of the game controller that is playing.</summary>
        public static BaseGameController.State State(BaseGameController controller)
        {
            // Reads the private m_Fsm field. If that field is renamed, GetValue is called on null
            // and throws.
            var fsm = typeof(BaseGameController).GetField("m_Fsm", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(controller);
            return (BaseGameController.State)fsm.GetType().GetProperty("State").GetValue(fsm);
        }

        /// <summary>A throw: a swipe, then frames until the controller waits for the next throw or the game ends.</summary>
        public static void Throw<T>(float x0, float y0, float x1, float y1) where T : BaseGameController
        {
            var controller = UnityEngine.Object.FindObjectOfType<T>();
            Host.Swipe(x0, y0, x1, y1);
            // The WaitFor results are ignored, so a timeout does not fail here; the test's later
            // asserts catch it.
            WaitFor(() => State(controller) != BaseGameController.State.Rolling && State(controller) != BaseGameController.State.CalcScore, 15);
            // An inactive controller means the game ended. OpponetTurnWaiting means the turn
            // passed to the other player.
            WaitFor(() => !controller.gameObject.activeSelf || State(controller) == BaseGameController.State.UserInput
                || State(controller) == BaseGameController.State.OpponetTurnWaiting, 15);
        }

        const float Middle = 360;

        public static void Straight<T>() where T : BaseGameController { Throw<T>(Middle, 150, Middle, 700); }

        /// <summary>A swipe that leaves upwards, then drags far to the side: the spin takes the ball off the lane.</summary>
        public static void ToTheSide<T>() where T : BaseGameController { Throw<T>(Middle, 150, 700, 400); }

        /// <summary>The player's throws until the game controller ends the game (it goes inactive): straight, or to
        /// the side where <paramref name="straight"/> says no; in a match it waits out the opponent's turns.</summary>
        public static void ThrowUntilTheEnd<T>(Func<int, bool> straight) where T : BaseGameController
        {
            var controller = UnityEngine.Object.FindObjectOfType<T>();
            // At most 20 throws. i counts only the player's throws, starting at 0.
            for (int i = 0; i < 20; i++)
            {
                // 40 seconds, long enough to wait out an opponent's turn in a match.
                WaitFor(() => !controller.gameObject.activeSelf || State(controller) == BaseGameController.State.UserInput, 40);
                if (!controller.gameObject.activeSelf)
                    break;
                if (straight(i))
                    Straight<T>();
                else
                    ToTheSide<T>();
            }
        }

        /// <summary>The user as the game saved it.</summary>
        public static User SavedUser()
        {
            return JsonConvert.DeserializeObject<User>(UtilFile.ReadDecrypt(AppManager.Instance.GetLocalFileName()));
        }

        public static UIView Front
        {
            get { return UIViewManager.Instance.GetFrontView(); }
        }

        public static T View<T>() where T : UIView
        {
            return (T)UIViewManager.Instance.Find(typeof(T));
        }

        public static string Screen
        {
            get { return Host.ScreenText(); }
        }

        /// <summary>No exception was thrown inside the game's frames.</summary>
        public static void NoExceptions()
        {
            // The message lists every exception, separated by blank lines.
            Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n\n", EngineLoop.Exceptions.Select(e => e.ToString())));
        }
    }
}
