// The two-player game: swipes in turn for 5 frames, the result screen, leaving with escape.
using Xunit;

namespace Bowling.Tests
{
    public class TwoPlayerTests
    {
        [Fact]
        public void StraightThrowsBeatGutterBallsOverFiveFrames()
        {
            TestGame.BootLobby();
            TestGame.Press("UILobby.OnTwoPlayerClick");
            var controller = UnityEngine.Object.FindObjectOfType<SingleTwoPlayerController>();
            // Play is waited on until the controller first asks for input, for up to 10 seconds.
            TestGame.WaitFor(() => TestGame.State(controller) == BaseGameController.State.UserInput, 10);
            Assert.IsType<UITwoPlayerPlay>(TestGame.Front);

            // One straight throw knocks down the full rack, and the screen shows a total of 10.
            TestGame.Straight<SingleTwoPlayerController>();
            Assert.Contains("m_TotalScore: 10", TestGame.Screen);
            // Two throws to the side score nothing, and the detail score shows a dash.
            TestGame.ToTheSide<SingleTwoPlayerController>();
            TestGame.ToTheSide<SingleTwoPlayerController>();
            Assert.Contains("DetailScore1: -", TestGame.Screen);

            // At most 30 more throws are made until the result appears; the throw is straight in
            // the UserInput state and to the side in any other state.
            for (int throws = 0; throws < 30 && TestGame.View<UITwoPlayerResult>() == null; throws++)
            {
                if (TestGame.State(controller) == BaseGameController.State.UserInput)
                    TestGame.Straight<SingleTwoPlayerController>();
                else
                    TestGame.ToTheSide<SingleTwoPlayerController>();
            }

            var result = TestGame.View<UITwoPlayerResult>();
            Assert.Equal("Player1 Win", result.result.text);
            // Player 1 ends with 150 and player 2 with 0, so player 1 wins.
            Assert.Equal("150", result.player1Score.text);
            Assert.Equal("0", result.player2Score.text);
            TestGame.NoExceptions();
        }

        [Fact]
        public void EscapeDuringPlayAsksAndOkReturnsToTheLobby()
        {
            TestGame.BootLobby();
            TestGame.Press("UILobby.OnTwoPlayerClick");
            TestGame.Wait(3);

            // Escape during play asks with text 53, and OK returns to the lobby after a second of
            // frames.
            TestGame.Host.Key("escape");
            var box = Assert.IsType<UIMessageBox>(TestGame.Front);
            Assert.Equal(UtilLocal.Get(53), box.message.text);
            TestGame.Press("UIMessageBox.OnOKClick");
            TestGame.Wait(1);

            Assert.IsType<UILobby>(TestGame.Front);
            Assert.Equal(AppManager.State.Lobby, AppManager.Instance.GetState());
            TestGame.NoExceptions();
        }
    }
}
