// Start-up and the lobby: the start, save and load, the lobby's screens and the back key.
using System;
using System.IO;
using Xunit;

namespace Bowling.Tests
{
    public class LobbyTests
    {
        [Fact]
        public void FirstStartMakesAndSavesAUserAndStartsTheTutorialStage()
        {
            // Each test gets its own data folder, and the first start writes the save file
            // zzzz_False.txt there.
            string folder = TestGame.NewDataFolder();
            TestGame.Boot();

            Assert.True(File.Exists(Path.Combine(folder, "zzzz_False.txt")));
            Assert.Equal(1000, TestGame.User.info.Gold);
            // After the wait, the tutorial stage screen is in front and shows the new user's name.
            TestGame.Wait(5);
            Assert.Contains("userName: " + TestGame.User.info.UserName, TestGame.Screen);
            Assert.IsType<UISingleStagePlay>(TestGame.Front);
            TestGame.NoExceptions();
        }

        [Fact]
        public void AnUnreadableSaveStartsOverAsAFirstUser()
        {
            // Text that is not a cipher, and a cipher of text that is not valid JSON, both end in
            // a first user, who is saved at once with 1000 gold and a filled shop.
            foreach (string saved in new[] { "not a save", UtilCryption.Encrypt("{") })
            {
                string folder = TestGame.NewDataFolder();
                File.WriteAllText(Path.Combine(folder, "zzzz_False.txt"), saved);
                TestGame.Boot();

                Assert.Equal(1000, TestGame.User.info.Gold);
                Assert.Equal(1000, TestGame.SavedUser().info.Gold);
                Assert.NotEmpty(TestGame.User.shop.Boxes);
                TestGame.NoExceptions();
            }
        }

        [Fact]
        public void SecondStartLoadsTheSavedUserIntoTheLobby()
        {
            // The user is changed and saved, then the game boots again from the same folder and
            // must load it.
            TestGame.BootLobby();
            string name = TestGame.User.info.UserName;
            TestGame.User.info.Gold = 4321;
            AppManager.Instance.SaveLocalData();

            TestGame.Boot();

            Assert.Equal(name, TestGame.User.info.UserName);
            string screen = TestGame.Screen;
            Assert.Contains("[UILobby]", screen);
            Assert.Contains("m_UserName: " + name, screen);
            Assert.Contains("m_Level: 1", screen);
            // The lobby shows the gold with a thousands separator.
            Assert.Contains("m_Gold: 4,321", screen);
            TestGame.NoExceptions();
        }

        [Fact]
        public void LobbyButtonsOpenTheirScreensAndEscapeGoesBack()
        {
            // Level 3 is set so that the battle button opens the rooms; every button's screen
            // closes with escape back to the lobby.
            TestGame.BootLobby(user => user.info.Level = 3);
            Assert.IsType<UILobby>(TestGame.Front);

            var buttons = new[]
            {
                ("UILobby.OnStageClick", typeof(UIStageList)), ("UILobby.OnBattleClick", typeof(UIMultiRooms)),
                ("UILobby.OnEventDailyClick", typeof(UIEventDaily)), ("UITop.OnProfileClick", typeof(UIProfile)),
                ("UITop.OnOptionClick", typeof(UIOption)),
            };
            foreach (var (button, view) in buttons)
            {
                TestGame.Press(button);
                Assert.Equal(view, TestGame.Front.GetType());
                TestGame.Host.Key("escape");
                Assert.IsType<UILobby>(TestGame.Front);
            }

            // Escape on the lobby itself asks with message 16, and OK requests quitting.
            TestGame.Host.Key("escape");
            var box = Assert.IsType<UIMessageBox>(TestGame.Front);
            Assert.Equal(UtilLocal.Get(16), box.message.text);
            box.OnOKClick();
            Assert.True(UnityEngine.Application.QuitRequested);
            TestGame.NoExceptions();
        }

        [Fact]
        public void BattleBelowTheFirstRoomsLevelShowsTheLevelMessage()
        {
            // A first user is at level 1, below the first room's level, so battle shows message
            // 296 and the rooms screen never opens.
            TestGame.BootLobby();

            TestGame.Press("UILobby.OnBattleClick");

            var box = Assert.IsType<UIMessageBox>(TestGame.Front);
            Assert.Equal(UtilLocal.Get(296), box.message.text);
            Assert.Null(TestGame.View<UIMultiRooms>());
            TestGame.NoExceptions();
        }
    }
}
