// Online 1-to-1 matches: nobody else is online, so matching times out and the bot plays its recorded game.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Bowling.Tests
{
    public class MultiTests
    {
        /// <summary>
        /// Fails the test if the bot controller has not appeared within the wait.
        /// </summary>
        static MultiPin10BotController WaitForTheBot()
        {
            Assert.True(TestGame.WaitFor(() => UnityEngine.Object.FindObjectOfType<MultiPin10BotController>() != null, 20), "the bot match starts");
            return UnityEngine.Object.FindObjectOfType<MultiPin10BotController>();
        }

        /// <summary>
        /// The flag decides every throw of the player: straight throws give the perfect 150, others
        /// lose; once the result screen appears the test waits 8 more before reading it.
        /// </summary>
        static UIMultiResult PlayBotGame(bool straight)
        {
            WaitForTheBot();
            TestGame.ThrowUntilTheEnd<MultiPin10BotController>(i => straight);
            TestGame.WaitFor(() => TestGame.View<UIMultiResult>() != null, 10);
            TestGame.Wait(8);
            return TestGame.View<UIMultiResult>();
        }

        /// <summary>
        /// The room index is passed as a string, the form the rooms screen's handler takes.
        /// </summary>
        static void StartRoom(int index)
        {
            TestGame.Press("UILobby.OnBattleClick");
            TestGame.Press("UIMultiRooms.OnItemSelected", index.ToString());
        }

        [Fact]
        public void BattleFallsBackToTheBotAndAWinPaysDoubleTheFee()
        {
            // an average of 100 over three games picks the bot that replays Bot/102_00: it scores what that replay recorded
            TestGame.BootLobby(user => { user.info.Level = 2; user.history.multi.lose = 3; user.history.multi.averageScore = 100; });
            StartRoom(0);
            Assert.IsType<UIMultiStart>(TestGame.Front);
            var bot = WaitForTheBot();
            TestGame.WaitFor(() => TestGame.State(bot) == BaseGameController.State.UserInput, 20);
            // Entering room 0 takes a fee of 100 from 1000, leaving 900 once the bot waits for
            // input.
            Assert.Equal(900, TestGame.User.info.Gold);

            var result = PlayBotGame(true);

            Assert.Contains("score: 150", TestGame.Screen);
            Assert.Contains("score: 102", TestGame.Screen);
            // The win pays twice the fee, 200 on top of 900, so 1100; the average goes from 100
            // over three games to (300+150)/4 = 112 by integer division.
            Assert.Equal(1100, TestGame.User.info.Gold);
            Assert.Equal(150, TestGame.User.info.Exp);
            Assert.Equal(1, TestGame.User.history.multi.win);
            Assert.Equal((3 * 100 + 150) / 4, TestGame.User.history.multi.averageScore);
            // the player's perfect game counts its seven strikes (three in the last frame), the bot's count none
            Assert.Equal(7, TestGame.User.history.multi.strikeCount);
            TestGame.NoExceptions();
        }

        [Fact]
        public void ALossGivesTheDefeatExpAndADrawGivesTheFeeBack()
        {
            TestGame.BootLobby(user => user.info.Level = 2);
            StartRoom(0);
            PlayBotGame(false);
            // A loss keeps the fee, so gold stays 900, and the exp is the defeat exp of multi row
            // 1.
            Assert.Equal(900, TestGame.User.info.Gold);
            Assert.Equal(TableManager.Instance.GetMulti(1).defeatExp, TestGame.User.info.Exp);
            Assert.Equal(1, TestGame.User.history.multi.lose);

            // An average of 160 picks a bot whose replay ties the player's 150; the draw gives the
            // fee back, so gold returns to 1000.
            TestGame.BootLobby(user => { user.info.Level = 2; user.history.multi.averageScore = 160; });
            StartRoom(0);
            PlayBotGame(true);
            Assert.Equal(1000, TestGame.User.info.Gold);
            Assert.Equal(1, TestGame.User.history.multi.draw);
            TestGame.NoExceptions();
        }
    
        [Fact]
        public void TooLittleGoldOrLevelKeepsThePlayerOutAndCancelReturnsToTheRooms()
        {
            // With 50 gold, room 1 first refuses on level with message 296, then room 0 refuses on
            // gold with message 234, which is filled with text 6.
            TestGame.BootLobby(user => { user.info.Level = 2; user.info.Gold = 50; });
            TestGame.Press("UILobby.OnBattleClick");
            TestGame.Press("UIMultiRooms.OnItemSelected", "1");
            Assert.Equal(UtilLocal.Get(296), Assert.IsType<UIMessageBox>(TestGame.Front).message.text);
            TestGame.Press("UIMessageBox.OnOKClick");
            TestGame.Press("UIMultiRooms.OnItemSelected", "0");
            Assert.Equal(UtilLocal.Get(234, UtilLocal.Get(6)), Assert.IsType<UIMessageBox>(TestGame.Front).message.text);

            TestGame.BootLobby(user => user.info.Level = 2);
            StartRoom(0);
            TestGame.Wait(1);
            // alone in the room before any turn is set: the turn query answers the local player
            Assert.NotNull(Photon.Pun.PhotonNetwork.CurrentRoom);
            Assert.Equal(Photon.Pun.PhotonNetwork.LocalPlayer.ActorNumber, UnityEngine.Object.FindObjectOfType<MultiTurnManager>().GetTurnPlayer());
            // Cancelling before the match starts returns to the rooms, with gold still at 1000.
            TestGame.Press("UIMultiStart.OnCancelClick");
            TestGame.Wait(1);
            Assert.IsType<UIMultiRooms>(TestGame.Front);
            Assert.Equal(1000, TestGame.User.info.Gold);
            TestGame.NoExceptions();
        }

        [Fact]
        public void GivingUpWithEscapeIsALoss()
        {
            TestGame.BootLobby(user => user.info.Level = 2);
            StartRoom(0);
            var bot = WaitForTheBot();
            TestGame.WaitFor(() => TestGame.State(bot) == BaseGameController.State.UserInput, 20);

            // Escape during play asks with message 53; OK gives up, which counts as a loss and
            // keeps the fee.
            TestGame.Host.Key("escape");
            Assert.Equal(UtilLocal.Get(53), Assert.IsType<UIMessageBox>(TestGame.Front).message.text);
            TestGame.Press("UIMessageBox.OnOKClick");
            TestGame.WaitFor(() => TestGame.View<UIMultiResult>() != null, 10);

            Assert.Equal(1, TestGame.User.history.multi.lose);
            Assert.Equal(900, TestGame.User.info.Gold);
            TestGame.NoExceptions();
        }

        [Fact]
        public void AnEmoticonShowsOnThePlayersSideAndTheBotAnswers()
        {
            TestGame.BootLobby(user => user.info.Level = 2);
            StartRoom(0);
            var bot = WaitForTheBot();
            TestGame.WaitFor(() => TestGame.State(bot) == BaseGameController.State.UserInput, 20);
            var emoticon = TestGame.View<UIMultiPlay>().emoticon;

            // Seeding Unity's random makes the bot's answer the same on each run; the player's
            // emoticon shows at once, the bot's only after a wait.
            UnityEngine.Random.InitState(1);
            TestGame.Tap("UIMultiEmoticon.deckItems", 2);

            Assert.True(emoticon.me.root.activeSelf);
            Assert.False(emoticon.opponet.root.activeSelf);
            TestGame.Wait(2);
            Assert.True(emoticon.opponet.root.activeSelf);
            TestGame.NoExceptions();
        }

        [Fact]
        public void AnEventDayGameIsRankedWithItsWins()
        {
            TestGame.BootLobby(user => user.info.Level = 3);
            // Level 3 is set for the event day match; cancel on the result leads back to the event
            // day screen, where the player is ranked 1 with one win.
            TestGame.Press("UILobby.OnEventDayPvPClick");
            Assert.IsType<UIEventDayMulti>(TestGame.Front);

            TestGame.Press("UIEventDayMulti.OnStartGameClick");
            PlayBotGame(true);
            TestGame.Press("UIMultiResult.OnCancelClick");
            TestGame.Wait(1);

            Assert.IsType<UIEventDayMulti>(TestGame.Front);
            string screen = TestGame.Screen;
            Assert.Contains("Name: " + TestGame.User.info.UserName, screen);
            Assert.Contains("Ranking: 1", screen);
            Assert.Contains("Score: " + UtilLocal.Get(321, 1, 0), screen);
            TestGame.NoExceptions();
        }

        [Fact]
        public void AClosedEventDayPeriodPaysTheRewardForTheRankOnce()
        {
            TestGame.BootLobby(user => user.info.Level = 3);
            TestGame.Press("UILobby.OnEventDayPvPClick");
            TestGame.Press("UIEventDayMulti.OnStartGameClick");
            PlayBotGame(true);
            var file = Path.Combine(UnityEngine.Application.persistentDataPath, "database.json");
            var tree = JObject.Parse(File.ReadAllText(file));
            // The period's created time in database.json is moved 13 hours back, in Unix
            // milliseconds, so after a reboot the period has closed and the reward for rank 1 is
            // offered with message 211.
            tree["evt_dm_v1"]["created"] = DateTimeOffset.UtcNow.AddHours(-13).ToUnixTimeMilliseconds();
            File.WriteAllText(file, tree.ToString());

            TestGame.Boot();
            TestGame.Press("UILobby.OnEventDayPvPClick");
            Assert.Contains(UtilLocal.Get(211, 1), TestGame.Screen);
            long gold = TestGame.User.info.Gold;
            TestGame.Press("UIEventDayMulti.OnRewardClick");
            // The amount paid is the RewardCount of the reward row whose rank range holds 1.
            var reward = TableManager.Instance.GetRankingRewards().First(r => r.RankMin <= 1 && r.RankMax >= 1);
            Assert.Equal(gold + reward.RewardCount, TestGame.SavedUser().info.Gold);

            // After the next boot the reward message is gone, so the reward is paid only once.
            TestGame.Boot();
            TestGame.Press("UILobby.OnEventDayPvPClick");
            Assert.DoesNotContain(UtilLocal.Get(211, 1), TestGame.Screen);
            TestGame.NoExceptions();
        }
    }
}
