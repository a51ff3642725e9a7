// The 100-pin mode: two frames against a rack of 100 pins, its rewards and its entry rules.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Bowling.Tests
{
    public class Pin100Tests
    {
        /// <summary>
        /// Throws every turn with the same choice until the controller deactivates, waits up to 10
        /// seconds for the result view and then runs 3 more seconds of frames before reading it;
        /// WaitFor's timeout is ignored, so a result that never appears shows up as a null return.
        /// </summary>
        static UISinglePin100Result PlayToTheResult(bool straight)
        {
            TestGame.ThrowUntilTheEnd<SinglePin100Controller>(i => straight);
            TestGame.WaitFor(() => TestGame.View<UISinglePin100Result>() != null, 10);
            TestGame.Wait(3);
            return TestGame.View<UISinglePin100Result>();
        }

        [Fact]
        public void HundredPinGameGivesTheRewardsOfTheGoalsReached()
        {
            // Level 4 is enough to enter, while the entry test shows level 3 is refused.
            TestGame.BootLobby(user => user.info.Level = 4);
            TestGame.Press("UILobby.On100PinClick");
            var controller = UnityEngine.Object.FindObjectOfType<SinglePin100Controller>();
            // Counting pins only once the controller's state machine reaches UserInput means the
            // rack of 100 is in place before the count.
            TestGame.WaitFor(() => TestGame.State(controller) == BaseGameController.State.UserInput, 10);
            Assert.Equal(100, UnityEngine.Object.FindObjectsOfType<PinController>().Length);

            TestGame.Straight<SinglePin100Controller>();
            var play = TestGame.View<UISinglePin100Play>();
            // The goal panel's score text is parsed as a number, so any non-numeric text makes
            // int.Parse throw and the test fail.
            int first = int.Parse(play.goal.curScore.text);
            Assert.True(first >= 60, "a straight throw knocks down most of the rack: " + first);

            // The remaining throws are straight too, which is enough to make the third reward
            // (index 2) tappable.
            var result = PlayToTheResult(true);
            int total = int.Parse(result.totalScore.text);
            Assert.True(total >= 180, "total " + total);
            Assert.True(result.rewards[2].button.interactable);

            long gold = TestGame.User.info.Gold;
            TestGame.Tap("UISinglePin100Result.rewards", 0);
            // Reward 0 pays 200 gold, and the save file already holds the new amount when the tap
            // returns.
            Assert.Equal(gold + 200, TestGame.User.info.Gold);
            Assert.Equal(gold + 200, TestGame.SavedUser().info.Gold);
            TestGame.Tap("UISinglePin100Result.rewards", 1);

            // Reward 2 is a box, so the box count goes up by one and the box pays either in pieces
            // or in gold.
            long opened = TestGame.User.history.openBoxCount;
            int pieces = TestGame.User.inventory.Items.Sum(x => x.Piece);
            gold = TestGame.User.info.Gold;
            TestGame.Tap("UISinglePin100Result.rewards", 2);
            Assert.IsType<UIBoxOpen>(TestGame.Front);
            Assert.Equal(opened + 1, TestGame.User.history.openBoxCount);
            Assert.True(TestGame.User.inventory.Items.Sum(x => x.Piece) > pieces || TestGame.User.info.Gold > gold);

            // every reward taken: the closing box shows the result again, then the review box over it
            TestGame.Press("UIBoxOpen.OnConfirmClick");
            Assert.Equal(new[] { typeof(UIMessageBox), typeof(UISinglePin100Result) }, Start.GameHost.ActiveViews().Select(v => v.GetType()));
            TestGame.NoExceptions();
        }

        [Fact]
        public void TakingAGoldRewardLastAlsoEndsTheResult()
        {
            // Rewards are taken in the order 2, 0, 1, so the last one taken is a gold reward
            // rather than the box.
            TestGame.BootLobby(user => user.info.Level = 4);
            TestGame.Press("UILobby.On100PinClick");
            PlayToTheResult(true);
            TestGame.Tap("UISinglePin100Result.rewards", 2);
            TestGame.Press("UIBoxOpen.OnConfirmClick");
            TestGame.Tap("UISinglePin100Result.rewards", 0);
            TestGame.Tap("UISinglePin100Result.rewards", 1);

            // Taking the last reward leaves a message box at the front with text 24, even though
            // no box was opened last.
            Assert.Equal(UtilLocal.Get(24), Assert.IsType<UIMessageBox>(TestGame.Front).message.text);
            TestGame.NoExceptions();
        }

        [Fact]
        public void EntryNeedsTheLevelThenTheLockOrAnAd()
        {
            TestGame.BootLobby(user => user.info.Level = 3);
            TestGame.Press("UILobby.On100PinClick");
            // At level 3, entry stops at a message box with text 296.
            Assert.Equal(UtilLocal.Get(296), Assert.IsType<UIMessageBox>(TestGame.Front).message.text);

            // With level 4, the lock reset and no ad shown yet, entry shows one ad (adShowCount
            // goes from 0 to 1) and the game starts.
            TestGame.BootLobby(user => { user.info.Level = 4; user.eventPin100.ResetLockTime(); });
            TestGame.Press("UILobby.On100PinClick");
            Assert.Equal(1, TestGame.User.eventPin100.adShowCount);
            Assert.Equal(AppManager.State.Game, AppManager.Instance.GetState());

            // With the one ad already used, entry shows text 282 and the app stays in the lobby.
            TestGame.BootLobby(user => { user.info.Level = 4; user.eventPin100.ResetLockTime(); user.eventPin100.adShowCount = 1; });
            TestGame.Press("UILobby.On100PinClick");
            Assert.Contains(UtilLocal.Get(282), TestGame.Screen);
            Assert.Equal(AppManager.State.Lobby, AppManager.Instance.GetState());
            TestGame.NoExceptions();
        }

        [Fact]
        public void RetryFromTheResultUsesTheAdOnce()
        {
            TestGame.BootLobby(user => user.info.Level = 4);
            TestGame.Press("UILobby.On100PinClick");
            // Every throw goes to the side in this game, and the result then offers a retry.
            PlayToTheResult(false);
            Assert.True(TestGame.View<UISinglePin100Result>().retryRoot.activeSelf);

            // Retrying uses the ad in the same way entry does, so adShowCount becomes 1 and play
            // starts again.
            TestGame.Press("UISinglePin100Result.OnRetryClick");
            Assert.Equal(1, TestGame.User.eventPin100.adShowCount);
            Assert.IsType<UISinglePin100Play>(TestGame.Front);

            var result = PlayToTheResult(false);
            // After the second play the retry root is hidden, and pressing retry anyway only
            // brings up text 282.
            Assert.False(result.retryRoot.activeSelf);
            TestGame.Press("UISinglePin100Result.OnRetryClick");
            Assert.Contains(UtilLocal.Get(282), TestGame.Screen);
            TestGame.NoExceptions();
        }
    }
}
