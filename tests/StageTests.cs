// Stage mode and the first-play tutorial.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Bowling.Tests
{
    public class StageTests
    {
        /// <summary>
        /// A zero-length swipe at one point of the screen counts as a tap.
        /// </summary>
        static void Tap() { TestGame.Host.Swipe(360, 400, 360, 400); }

        /// <summary>Throws until the result screen: straight, or to the side when <paramref name="straight"/> says no.</summary>
        static UISingleStageResult PlayStage(Func<int, bool> straight)
        {
            TestGame.ThrowUntilTheEnd<SingleStageController>(straight);
            // The result view is created before its close button shows, so the wait is on both,
            // for up to 15 seconds.
            TestGame.WaitFor(() => TestGame.View<UISingleStageResult>() != null && TestGame.View<UISingleStageResult>().closeButton.activeSelf, 15);
            return TestGame.View<UISingleStageResult>();
        }

        static void StartStageFromTheList(int stage)
        {
            TestGame.Press("UILobby.OnStageClick");
            // The stage list is zero-based, so stage n is at index n − 1.
            TestGame.Tap("UIStageList.stages", stage - 1);
        }

        [Fact]
        public void NewPlayerLearnsInStageOneAndTheNextStartOpensTheLobby()
        {
            // An empty data folder has no saved user, so booting starts the tutorial and its first
            // text (173) appears after 6 seconds.
            TestGame.NewDataFolder();
            TestGame.Boot();
            TestGame.Wait(6);
            Assert.Contains(UtilLocal.Get(173), TestGame.Screen);
            Tap();
            Tap();
            Assert.Contains(UtilLocal.Get(175), TestGame.Screen);
            Tap();
            // Each tutorial step waits for a tap or a swipe of its own before the next text shows.
            TestGame.Host.Swipe(250, 250, 470, 250);
            Assert.Contains(UtilLocal.Get(176), TestGame.Screen);
            Tap();
            TestGame.Host.Swipe(360, 150, 360, 700);
            TestGame.Wait(1);
            Assert.Contains(UtilLocal.Get(181), TestGame.Screen);
            // While text 181 shows, time is stopped at a timeScale of 0 until the next tap.
            Assert.Equal(0f, Time.timeScale);
            Tap();

            var result = PlayStage(i => true);
            Assert.Equal("90", result.meScore.text);
            TestGame.Press("UISingleStageResult.OnGotoLobby");
            TestGame.Press("UIMessageBox.OnOKClick");
            TestGame.Wait(1);
            // After stage one and the lobby confirm, the tutorial state is PlayEnd.
            Assert.Equal(TutorialManager.State.PlayEnd, TestGame.User.tutorial.curState);
            TestGame.Host.Execute("pause");

            // Booting again on the same folder goes straight to the lobby.
            TestGame.Boot();
            Assert.Equal(AppManager.State.Lobby, AppManager.Instance.GetState());
            Assert.Contains("[UILobby]", TestGame.Screen);
            TestGame.NoExceptions();
        }

        [Fact]
        public void StageCostsAPointGrantsItsStarsGoldAndExpAndOpensTheNextStage()
        {
            TestGame.BootLobby();
            StartStageFromTheList(1);
            // Starting a stage takes one of the 5 play points a first user has.
            Assert.Equal(4, TestGame.User.stagePlay.playPoint);

            var result = PlayStage(i => true);

            Assert.Equal("90", result.meScore.text);
            Assert.Equal("120", result.rewardTotalGold.text);
            // The 120 gold reward is added to the 1000 start, and 50 exp comes with the 3 stars.
            Assert.Equal(1120, TestGame.User.info.Gold);
            Assert.Equal(50, TestGame.User.info.Exp);
            Assert.Equal(3, TestGame.User.stagePlay.GetStar(1));
            TestGame.Press("UISingleStageResult.OnGotoLobby");
            TestGame.Press("UIMessageBox.OnOKClick");
            var list = Assert.IsType<UIStageList>(TestGame.Front);
            // The list shows the third star of stage 1, opens stage 2 and keeps stage 3 locked.
            Assert.True(list.stages[0].stars[2].gameObject.activeSelf);
            Assert.True(list.stages[1].button.interactable);
            Assert.False(list.stages[2].button.interactable);
            TestGame.NoExceptions();
        }

        [Fact]
        public void ReplayingAStageKeepsTheBestStarsInsteadOfAddingThem()
        {
            TestGame.BootLobby(user => user.stagePlay.AddStar(1, 1));
            StartStageFromTheList(1);

            // Only the first two throws are straight, and the stars stay at the 1 already held,
            // where a sum would have raised them.
            PlayStage(i => i < 2);

            Assert.Equal(1, TestGame.User.stagePlay.GetStar(1));
            TestGame.NoExceptions();
        }

        [Fact]
        public void AScoreAboveTheThirdGoalFillsTheGaugeBetweenItsMarkAndTheEnd()
        {
            TestGame.BootLobby();
            StartStageFromTheList(1);

            // Every throw is straight except the fifth, which gives 80 points.
            var result = PlayStage(i => i != 4);

            // stage 1: goals 23, 41, 59 of 90 points; the third goal's mark stands at 0.857 of the gauge
            Assert.Equal("80", result.meScore.text);
            // Worked through, this is 0.857 + 0.143 × 21 / 31 ≈ 0.954, checked to three decimal
            // places.
            Assert.Equal(0.857 + 0.143 * (80 - 59) / (90 - 59), result.stageGoal.goalGauge.fillAmount, 3);
            TestGame.NoExceptions();
        }

        [Fact]
        public void WithoutPlayPointsTheBuyBoxSellsPointsForGold()
        {
            // With no play points, tapping the stage opens the buy box instead of the game.
            TestGame.BootLobby(user => { user.stagePlay.playPoint = 0; user.info.Gold = 350; });
            StartStageFromTheList(1);
            Assert.IsType<UIMessageBoxStage01>(TestGame.Front);

            TestGame.Press("UIMessageBoxStage01.OnOKClick");

            // OK costs 300 gold (350 goes to 50), and the point bought is spent at once, because
            // the game starts with 0 points left.
            Assert.Equal(50, TestGame.User.info.Gold);
            Assert.Equal(0, TestGame.User.stagePlay.playPoint);
            Assert.Equal(AppManager.State.Game, AppManager.Instance.GetState());
            TestGame.NoExceptions();
        }

        [Fact]
        public void WithTooLittleGoldTheBuyBoxSaysSo()
        {
            // With 100 gold, which is below the 300 price, OK shows text 234 and takes nothing.
            TestGame.BootLobby(user => { user.stagePlay.playPoint = 0; user.info.Gold = 100; });
            StartStageFromTheList(1);

            TestGame.Press("UIMessageBoxStage01.OnOKClick");

            var box = Assert.IsType<UIMessageBox>(TestGame.Front);
            Assert.Equal(UtilLocal.Get(234, UtilLocal.Get(6)), box.message.text);
            Assert.Equal(100, TestGame.User.info.Gold);
            TestGame.NoExceptions();
        }

        [Fact]
        public void PlayPointsRegenerateUpToTheMaximum()
        {
            TestGame.BootLobby(user =>
            {
                user.stagePlay.playPoint = 2;
                user.stagePlay.RegenPlayPoint();
                // The regeneration start is set 6000 seconds back, yet one second of frames leaves
                // the points at 5, not above.
                user.stagePlay.regenStart = DateTime.Now.AddSeconds(-600 * 10);
            });

            TestGame.Wait(1);

            Assert.Equal(5, TestGame.User.stagePlay.playPoint);
            TestGame.NoExceptions();
        }

        [Fact]
        public void AClearedStagesBonusIsGivenOnce()
        {
            TestGame.BootLobby(user => { user.stagePlay.AddStar(1, 1); user.stagePlay.AddStar(2, 1); user.stagePlay.AddStar(3, 1); });
            TestGame.Press("UILobby.OnStageClick");

            // Index 2 is stage 3: the first tap pays a 500 gold bonus (1000 to 1500) and marks the
            // bonus as taken.
            TestGame.Tap("UIStageList.stages", 2);
            Assert.Equal(1500, TestGame.User.info.Gold);
            Assert.False(TestGame.User.stagePlay.IsBonusReward(3));

            // The second tap pays nothing more and starts the stage instead, spending a point (5
            // to 4).
            TestGame.Tap("UIStageList.stages", 2);
            Assert.Equal(1500, TestGame.User.info.Gold);
            Assert.Equal(4, TestGame.User.stagePlay.playPoint);
            TestGame.NoExceptions();
        }

        [Fact]
        public void ALockedStageDoesNotTapAndABadTapIsOneLine()
        {
            TestGame.BootLobby();
            TestGame.Press("UILobby.OnStageClick");
            // A locked stage's tap returns false and spends no point.
            Assert.False(TestGame.Host.Tap("UIStageList.stages", 1));
            Assert.Equal(5, TestGame.User.stagePlay.playPoint);

            var output = new System.IO.StringWriter();
            // An index outside the list prints exactly one line naming the command.
            new Start.GameHost(output).Execute("tap UIStageList.stages 10");
            Assert.Equal("bad argument in: tap UIStageList.stages 10", output.ToString().Trim());

            output.GetStringBuilder().Clear();
            // Fields without a button print one line each, so two taps give two lines.
            new Start.GameHost(output).Execute("tap UITop.m_UserName");
            new Start.GameHost(output).Execute("tap UITop.m_GoldTweener");
            Assert.Equal(new[] { "the button of UITop.m_UserName is not available", "the button of UITop.m_GoldTweener is not available" },
                output.ToString().Trim().Split(Environment.NewLine));
            TestGame.NoExceptions();
        }

        [Fact]
        public void ExpPastTheLevelsNeedRaisesTheLevelAndOpensItsReward()
        {
            // The 50 exp from the stage brings 90 up to 140, and level 1 needs 100, so the player
            // is at level 2 with 140 − 100 = 40 exp.
            TestGame.BootLobby(user => user.info.Exp = 90);
            StartStageFromTheList(1);

            PlayStage(i => true);
            TestGame.WaitFor(() => TestGame.View<UILevelUpReward>() != null, 10);

            Assert.Equal(2, TestGame.User.info.Level);
            Assert.Equal(40, TestGame.User.info.Exp);
            Assert.IsType<UILevelUpReward>(TestGame.Front);
            TestGame.NoExceptions();
        }
    }
}
