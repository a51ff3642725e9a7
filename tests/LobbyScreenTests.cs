// The other lobby screens: equipment, profile, options, the daily reward, the level-up reward, the roulette,
// the local weekly ranking and the notices after a game.
using System;
using System.Linq;
using Xunit;

namespace Bowling.Tests
{
    public class LobbyScreenTests
    {

        /// <summary>
        /// Counts only entries whose showRoot is active, so entries that exist but are hidden are
        /// left out.
        /// </summary>
        static int ListedItems(UIView view)
        {
            return view.GetComponentsInChildren<UIEquipItem>().Count(x => x.showRoot.gameObject.activeSelf);
        }

        [Fact]
        public void EquipACompleteBallAndTheIncompleteOneOffersTheShop()
        {
            // Item 103 gets 10 pieces, which makes it complete; item 102 gets only 2.
            TestGame.BootLobby(user => { user.inventory.AddItem(103, 10); user.inventory.AddItem(102, 2); });
            TestGame.Press("UIBottom.OnEquipClick");
            var equip = Assert.IsType<UIEquip>(TestGame.Front);
            // The toggle at index 4 lists 20 - 6 = 14 entries and the one at index 0 lists 3.
            TestGame.Tap("UIEquip.Toggles", 4);
            Assert.Equal(20 - 6, ListedItems(equip));
            TestGame.Tap("UIEquip.Toggles", 0);
            Assert.Equal(3, ListedItems(equip));

            // Entry 0 is the complete 103, so the first kind of equip box opens with text 152; OK
            // equips it, and power and spin both go from 4 to 6.
            TestGame.Tap("UIEquip.ItemParent", 0);
            Assert.Equal(UtilLocal.Get(152), Assert.IsType<UIMessageBoxEquip01>(TestGame.Front).message.text);
            TestGame.Press("UIMessageBoxEquip01.OnOKClick");
            Assert.Equal(103, TestGame.User.inventory.GetSlot(ItemType.Ball).ItemId);
            Assert.Equal("6", equip.statPower.text);
            Assert.Equal("6", equip.statSpin.text);

            // Entry 2 opens the second kind of box, and its OK leads to the shop instead of
            // equipping.
            TestGame.Tap("UIEquip.ItemParent", 2);
            Assert.IsType<UIMessageBoxEquip02>(TestGame.Front);
            TestGame.Press("UIMessageBoxEquip02.OnOKClick");
            Assert.IsType<UIShop>(TestGame.Front);
            TestGame.NoExceptions();
        }

        [Fact]
        public void ChangingTheBallDuringAMatchReplacesTheBall()
        {
            // Level 2 is set because at level 1 the battle button shows the level message instead
            // of the rooms.
            TestGame.BootLobby(user => { user.info.Level = 2; user.inventory.AddItem(103, 10); });
            TestGame.Press("UILobby.OnBattleClick");
            TestGame.Press("UIMultiRooms.OnItemSelected", "0");
            // Nobody is online, so the match falls back to the bot; the ball is changed only once
            // the bot controller waits for user input.
            TestGame.WaitFor(() => UnityEngine.Object.FindObjectOfType<MultiPin10BotController>() != null, 20);
            var bot = UnityEngine.Object.FindObjectOfType<MultiPin10BotController>();
            TestGame.WaitFor(() => TestGame.State(bot) == BaseGameController.State.UserInput, 20);

            TestGame.Press("UIMultiPlay.OnItemChangeClick");
            TestGame.Tap("UIEquipInGame.ItemParent", 0);
            TestGame.Press("UIMessageBoxEquip01.OnOKClick");
            Assert.Equal("6", TestGame.View<UIEquipInGame>().statPower.text);
            TestGame.Press("UIEquipInGame.OnCancelClick");

            // After cancel, the ball in the scene is an instance of the Ball_03 prefab, named with
            // the "(Clone)" suffix Unity gives instantiated objects.
            Assert.Equal("Ball_03(Clone)", UnityEngine.Object.FindObjectOfType<BallController>().name);
            TestGame.NoExceptions();
        }

        [Fact]
        public void ProfileShowsTheUserAndTheFirstFacebookLoginGivesBoxFour()
        {
            // Three wins and one loss are set so that the record text, message 75 filled with 4
            // and 3, can be found on the screen.
            TestGame.BootLobby(user => { user.info.Level = 2; user.history.multi.win = 3; user.history.multi.lose = 1; });
            TestGame.Press("UITop.OnProfileClick");
            string screen = TestGame.Screen;
            Assert.Contains("UserName: " + TestGame.User.info.UserName, screen);
            Assert.Contains("Level: Lv.2", screen);
            Assert.Contains("ItemName: " + UtilLocal.Get(TableManager.Instance.GetItem(101).ItemName), screen);
            Assert.Contains(UtilLocal.Get(75, 4, 3), screen);

            // the first login was cancelled; the second goes through
            FacebookManager.Instance.OnLoginIn(false);
            TestGame.Press("UIProfile.OnFacebookLogin");

            // The successful login takes the name from Facebook, opens box 4, and the saved user
            // has the login flag as well.
            Assert.True(TestGame.User.pluginInfo.isFacebookLogin);
            Assert.Equal("Test Player", TestGame.User.info.UserName);
            Assert.Equal(4, (int)Assert.IsType<UIBoxOpen>(TestGame.Front).InMessage["box_id"]);
            Assert.True(TestGame.SavedUser().pluginInfo.isFacebookLogin);
            TestGame.NoExceptions();
        }

        [Fact]
        public void OptionsAreSavedAndAppliedAndTheCloudSaveComesBack()
        {
            TestGame.BootLobby();
            // The background music plays from boot; turning it off stops it, and the setting is
            // saved without pressing save.
            Assert.True(SoundManager.Instance.bgmAudio.isPlaying);
            TestGame.Press("UITop.OnOptionClick");
            var option = Assert.IsType<UIOption>(TestGame.Front);

            TestGame.Press("UIOption.OnBgmClick");
            Assert.False(SoundManager.Instance.bgmAudio.isPlaying);
            Assert.False(TestGame.SavedUser().option.bgmEnable);
            // Two taps on the gyro toggle still leave it on, and Gyro is saved as the spin type.
            TestGame.Tap("UIOption.spinGyro");
            TestGame.Tap("UIOption.spinGyro");
            Assert.True(option.spinGyro.isOn);
            Assert.Equal(Option.SpinType.Gyro, TestGame.SavedUser().option.spinType);

            // The cloud save shows message 36; the gold is then changed locally to 5, and loading
            // puts back the 1000 and the gyro setting that were saved.
            TestGame.Press("UIOption.OnSaveClick");
            Assert.Contains(UtilLocal.Get(36), TestGame.Screen);
            TestGame.User.info.Gold = 5;
            TestGame.Press("UIOption.OnLoadClick");
            Assert.Equal(1000, TestGame.User.info.Gold);
            Assert.Equal(Option.SpinType.Gyro, TestGame.User.option.spinType);
            TestGame.NoExceptions();
        }

        [Fact]
        public void DailyRewardOpensByItselfAndIsTakenOnceADay()
        {
            // A last receive 25 hours back makes the daily reward available, and the lobby opens
            // its screen without a press.
            TestGame.BootLobby(user => user.eventDaily.ReceiveTime = DateTime.Now.AddHours(-25));
            var daily = Assert.IsType<UIEventDaily>(TestGame.Front);
            Assert.Equal("600", daily.getAd2Text.text);

            // The plain reward adds 300; a second press the same day changes nothing, since
            // ReceiveCount is 1 and receiving is no longer allowed.
            TestGame.Press("UIEventDaily.OnGetClick");
            Assert.Equal(1300, TestGame.User.info.Gold);
            Assert.Equal(1, TestGame.User.eventDaily.ReceiveCount);
            Assert.False(TestGame.User.eventDaily.IsAvailableReceive());
            TestGame.Press("UIEventDaily.OnGetClick");
            Assert.Equal(1300, TestGame.User.info.Gold);

            // A fresh boot with the same setup, then the ad reward pays the 600 its label shows.
            TestGame.BootLobby(user => user.eventDaily.ReceiveTime = DateTime.Now.AddHours(-25));
            TestGame.Press("UIEventDaily.OnGetAd2Click");
            Assert.Equal(1600, TestGame.User.info.Gold);
            TestGame.NoExceptions();
        }

        [Fact]
        public void LevelUpRewardPaysTheLevelsRewardOrTheAdsMultiple()
        {
            TestGame.BootLobby(user => user.info.Level = 2);
            // The level-up screen is pushed directly; its default button adds 200 at level 2.
            UIViewManager.Instance.PushView(typeof(UILevelUpReward));
            TestGame.Press("UILevelUpReward.OnDefaultClick");
            Assert.Equal(1200, TestGame.User.info.Gold);

            // With showReview set, the ad button pays 400, twice the default reward.
            TestGame.BootLobby(user => { user.info.Level = 2; user.history.showReview = true; });
            UIViewManager.Instance.PushView(typeof(UILevelUpReward));
            TestGame.Press("UILevelUpReward.OnAdsClick");
            Assert.Equal(1400, TestGame.User.info.Gold);
            TestGame.NoExceptions();
        }

        [Fact]
        public void TheRouletteLandsOnATableRewardAndTheAdDoublesItAndThenItLocks()
        {
            TestGame.BootLobby();
            TestGame.Press("UILobby.OnRulletClick");
            Assert.IsType<UILobbyRoulette>(TestGame.Front);

            // pickNum is read right after the spin starts, before the result shows, and the
            // roulette table gives the gold that slot pays.
            TestGame.Press("UIGameRoulette.run");
            var roulette = UnityEngine.Object.FindObjectOfType<UIGameRoulette>();
            int count = TableManager.Instance.GetRoulette(roulette.pickNum).Count;
            Assert.True(TestGame.WaitFor(() => roulette.resultRoot.activeSelf, 30));
            Assert.Equal(1000 + count, TestGame.User.info.Gold);

            // The x2 button adds the slot's count again, and the saved user already holds the
            // doubled gold.
            TestGame.Press("UIGameRoulette.OnX2Click");
            Assert.Equal(1000 + 2 * count, TestGame.SavedUser().info.Gold);

            // within its open time the roulette opens again once through an ad, then it is not open
            TestGame.Host.Key("escape");
            TestGame.Press("UILobby.OnRulletClick");
            Assert.IsType<UILobbyRoulette>(TestGame.Front);
            // adShowCount is read from the saved user, so opening through an ad is written at
            // once.
            Assert.Equal(1, TestGame.SavedUser().eventRoulette.adShowCount);
            TestGame.Host.Key("escape");
            TestGame.Press("UILobby.OnRulletClick");
            Assert.IsType<UILobby>(TestGame.Front);
            Assert.Contains(UtilLocal.Get(282), TestGame.Screen);
            TestGame.NoExceptions();
        }

        [Fact]
        public void TheWeeklyRankingRanksThePlayerAmongBotsAndResets()
        {
            TestGame.BootLobby();
            var ranking = RankingDataManager.Instance;
            // Init builds the weekly boards; the two-player board starts with entries, but none of
            // them is the player's.
            ranking.Init();
            var board = ranking.GetRankingBoard(GameType.TwoPlayer);
            Assert.True(board.rankings.Count > 0);
            Assert.Null(board.GetMe());

            // A first score puts the player at rank 1; a lower score is refused and returns false.
            Assert.True(ranking.RecordScore(GameType.TwoPlayer, "Me", 150, 60, "", 1, "world"));
            Assert.Equal(1, board.GetMe().ranking);
            Assert.False(ranking.RecordScore(GameType.TwoPlayer, "Me", 10, 60, "", 1, "world"));

            // The period's end is moved a day back through the private m_RankingAll field, so this
            // string must match the field's name; after saving and Init the week is over and the
            // board no longer holds the player.
            var all = typeof(RankingDataManager).GetField("m_RankingAll", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(ranking);
            all.GetType().GetProperty("endTime").SetValue(all, DateTime.Now.AddDays(-1));
            ranking.SaveLocalData();
            ranking.Init();
            Assert.Null(ranking.GetRankingBoard(GameType.TwoPlayer).GetMe());
            TestGame.NoExceptions();
        }

        [Fact]
        public void AfterAGameTheNoticesShowOnceAndLeadWhereTheySay()
        {
            TestGame.BootLobby(user => user.info.Level = 2);
            // A lost game at level 2 brings notice 308; OK opens the rooms and marks notice 1 as
            // shown, and a second request shows nothing.
            GameManager.Instance.GameResultEnd(false);
            Assert.Equal(UtilLocal.Get(308), Assert.IsType<UIMessageBoxNotice01>(TestGame.Front).message.text);
            TestGame.Press("UIMessageBoxNotice01.OnOKClick");
            Assert.IsType<UIMultiRooms>(TestGame.Front);
            Assert.True(TestGame.User.history.IsNoticeMulti(1));
            Assert.False(AppManager.Instance.ShowNoticeMulti(() => { }));
            TestGame.NoExceptions();
        }

        [Fact]
        public void OnceTheReviewWasAskedEachWonGameShowsAnInterstitial()
        {
            // With showReview set, each won game writes one interstitial line; Debug.Output is
            // replaced by a counter, so two wins count 2.
            TestGame.BootLobby(user => user.history.showReview = true);
            int shown = 0;
            UnityEngine.Debug.Output = line => shown += line.StartsWith("GoogleMobileAds: interstitial") ? 1 : 0;
            GameManager.Instance.GameResultEnd(true);
            GameManager.Instance.GameResultEnd(true);
            Assert.Equal(2, shown);
            TestGame.NoExceptions();
        }
    }
}
