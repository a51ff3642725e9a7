// Scoring rules through BowlingScore as the controllers call it: AddScore, then GetKnockDown and IsTurnEnd.
using Newtonsoft.Json;
using Xunit;
using KnockDown = BowlingScore.KnockDown;

namespace Bowling.Tests
{
    public class BowlingScoreTests
    {
        /// <summary>
        /// Drives a game the way the controllers do: each throw goes to the current frame, and the
        /// frame advances only when its turn has ended and the game has not, so every later throw
        /// in the last frame stays on the last frame.
        /// </summary>
        static BowlingScore Play(int frames, int pins, params int[] throws)
        {
            var score = new BowlingScore();
            score.Init(frames, pins);
            int frame = 1;
            foreach (int knocked in throws)
            {
                score.AddScore(frame, knocked);
                if (score.IsTurnEnd(frame) && !score.IsGameEnd(frame))
                    frame++;
            }
            return score;
        }

        [Fact]
        public void OpenFramesSparesAndStrikes()
        {
            // Frame 1 is 3+4=7; frame 2 is a spare, 7+3 plus the next ball 10, for 27 in all;
            // frame 3 is a strike, 10+2+1, for 40; frame 4 is open at 2+1=3, for 43.
            var score = Play(5, 10, 3, 4, 7, 3, 10, 2, 1);

            Assert.Equal(7, score.Frames[0].FinalScore);
            Assert.Equal(7 + 10 + 10, score.Frames[1].FinalScore);
            Assert.Equal(27 + 10 + 3, score.Frames[2].FinalScore);
            Assert.Equal(43, score.TotalScore);
            Assert.Equal(new[] { "7", "/" }, score.GetUIScore(2));
            Assert.Equal(new[] { "X" }, score.GetUIScore(3));
            // Frame 4 is open, so its turn ends after two balls, and with five frames the game
            // goes on.
            Assert.Equal(KnockDown.None, score.GetKnockDown(4));
            Assert.True(score.IsTurnEnd(4));
            Assert.False(score.IsGameEnd(4));
        }

        [Fact]
        public void StrikesInARowAreMarked()
        {
            var score = new BowlingScore();
            score.Init(5, 10);
            score.AddScore(1, 10);
            Assert.Equal(KnockDown.Strike, score.GetKnockDown(1));
            score.AddScore(2, 10);
            Assert.Equal(KnockDown.Double, score.GetKnockDown(2));
            score.AddScore(3, 10);
            Assert.Equal(KnockDown.Turkey, score.GetKnockDown(3));
            score.AddScore(4, 9);
            score.AddScore(4, 1);
            Assert.Equal(KnockDown.Spare, score.GetKnockDown(4));
            // A spare lies outside the Strike1 to Strike7 range of the enum.
            Assert.False(score.GetKnockDown(4) >= KnockDown.Strike1 && score.GetKnockDown(4) <= KnockDown.Strike7);
            // FinalScore is cumulative: 10+10+10=30, then 10+10+9=29, then 10+9+1=20, giving 79
            // after frame 3.
            Assert.Equal(30 + 29 + 20 + 0, score.Frames[2].FinalScore);
        }

        [Fact]
        public void LastFrameGivesBonusBallsOnlyAfterAStrikeOrSpare()
        {
            // With two frames, frame 2 is the last one, and an open 4+5 ends the game at 0+9=9.
            var open = Play(2, 10, 0, 0, 4, 5);
            Assert.True(open.IsGameEnd(2));
            Assert.Equal(9, open.TotalScore);

            // A spare in the last frame keeps the turn open for one bonus ball, so the frame
            // counts 6+4+7=17.
            var spare = Play(2, 10, 0, 0, 6, 4);
            Assert.False(spare.IsTurnEnd(2));
            Assert.Equal(4, spare.GetRollCount());
            spare.AddScore(2, 7);
            Assert.True(spare.IsGameEnd(2));
            Assert.Equal(17, spare.TotalScore);
        }

        [Fact]
        public void PerfectGamesOfTenAndHundredPins()
        {
            // Four strikes, then three in the last frame, make seven throws; each frame counts 30,
            // so 5×30=150.
            var perfect = Play(5, 10, 10, 10, 10, 10, 10, 10, 10);
            Assert.Equal(150, perfect.TotalScore);
            Assert.True(perfect.IsGameEnd(5));
            Assert.Equal(KnockDown.PerfectGame, perfect.GetKnockDown(5));

            // With 100 pins a strike still shows as X: frame 1 counts 100+100+100, and frame 2
            // holds three strikes, 300 each, for 600.
            var hundred = Play(2, 100, 100, 100, 100, 100);
            Assert.Equal(600, hundred.TotalScore);
            Assert.Equal(new[] { "X", "X", "X" }, hundred.GetUIScore(2));

            // 60+30 leaves pins standing, so frame 1 is open at 90, and a count below the pin
            // total shows as its number, here with two digits.
            var partial = Play(2, 100, 60, 30, 99);
            Assert.Equal(90, partial.Frames[0].FinalScore);
            Assert.Equal(new[] { "99" }, partial.GetUIScore(2));
        }

        [Fact]
        public void ScoreSurvivesTheJsonSentToTheOpponent()
        {
            // A strike, a 7,3 spare, then one ball of 4 in frame 3; the copy keeps the second ball
            // of frame 3 pending, so its turn reads 2 and the frame has not ended.
            var score = Play(5, 10, 10, 7, 3, 4);
            var copy = JsonConvert.DeserializeObject<BowlingScore>(JsonConvert.SerializeObject(score));

            Assert.Equal(score.TotalScore, copy.TotalScore);
            Assert.Equal(2, copy.GetTurn(3));
            Assert.False(copy.IsTurnEnd(3));
        }
    }
}
