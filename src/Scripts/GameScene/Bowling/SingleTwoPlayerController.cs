/*
 * Runs a local two-player bowling match as a chain of state-machine states. StartGame adds a
 * StateMachineRunner and enters Loading, which loads a map scene. The scene-loaded callback moves
 * to GameStart, which builds both players and the play view. FrameStart, TurnStart, input,
 * Rolling, CalcScore and RollFinish then repeat until both scores report the game ended, and
 * GameFinish follows. Every state reads and writes the shared m_TurnPlayer, m_CurFrame and m_Pins,
 * and these decide whose score and which frame each roll updates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class SingleTwoPlayerController : BaseGameController
{
    /// <summary>
    /// Holds one seat's data: whether it is the local first player, a User whose name and inventory
    /// slots feed the UI and the turn setup, and the BowlingScore that rolls are added to.
    /// </summary>
    private class Player
    {
        private bool m_IsMe;
        private User m_User;
        private BowlingScore m_Score;

        public bool IsMe
        {
            get
            {
                return m_IsMe;
            }
            set
            {
                m_IsMe = value;
            }
        }

        public User User
        {
            get
            {
                return m_User;
            }
            set
            {
                m_User = value;
            }
        }

        public BowlingScore Score
        {
            get
            {
                return m_Score;
            }
            set
            {
                m_Score = value;
            }
        }

        /// <summary>
        /// Resets the seat to not-me and makes a fresh User through CreateFirst. It also makes a
        /// fresh BowlingScore initialised with 5 and 10, the same arguments StartGame passes for
        /// the local score.
        /// </summary>
        public void Create(int average)
        {
            m_IsMe = false;
            m_User = new User();
            m_User.CreateFirst();
            m_Score = new BowlingScore();
            m_Score.Init(5, 10);
        }
    }

    /// <summary>
    /// Number of frames per game, passed to the local score and to the play view's Init.
    /// </summary>
    private int m_TotalFrame = 5;

    private Player m_Me = new Player();
    private Player m_Opponet = new Player();
    /// <summary>
    /// Player whose roll is in progress; null means no turn has been given yet, so the next
    /// DecideNextTurnPlayer picks m_Me.
    /// </summary>
    private Player m_TurnPlayer;
    private List<Player> m_Players = new List<Player>();
    /// <summary>
    /// Players that have finished the current frame. A set means adding the same player twice still
    /// counts once, and a count of 2 ends the frame.
    /// </summary>
    private HashSet<Player> m_TurnFinishPlayers = new HashSet<Player>();
    private UITwoPlayerPlay m_UIPlay;
    /// <summary>
    /// Current frame, 1-based during play; StartGame sets it to 0 and each FrameStart adds 1 before
    /// use.
    /// </summary>
    private int m_CurFrame = 1;
    private bool m_CheckTimer;
    private float m_ElapsedTimeInRoll;
    /// <summary>
    /// Rotates through the affordable maps across games; it advances after each load and wraps to 0
    /// once it runs past the list.
    /// </summary>
    private int m_MapIndex;
    /// <summary>
    /// Seconds since the local player's input phase began; after 2 seconds the score panel is
    /// hidden.
    /// </summary>
    private float m_UserInputElapsed;
    /// <summary>
    /// Set when the app pauses, so the resume branch in OnApplicationPause runs only after a real
    /// pause.
    /// </summary>
    private bool m_Pause;

    /// <summary>
    /// Tears the game down: pins, ball, the state runner and the play view.
    /// </summary>
    public override void DestroyGame()
    {
        for (int i = 0; i < m_Pins.Count; i++)
        {
            if (m_Pins[i] != null)
            {
                Destroy(m_Pins[i].gameObject);
                m_Pins[i] = null;
            }
        }
        m_Pins.Clear();

        if (m_BallController != null)
        {
            Destroy(m_BallController.gameObject);
            m_BallController = null;
        }

        // Destroying the runner means the state Enter/Update methods are no longer driven for this
        // game.
        var runner = this.GetComponent<MonsterLove.StateMachine.StateMachineRunner>();
        if (runner != null)
        {
            Destroy(runner);
        }

        if (m_UIPlay != null)
        {
            SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(m_UIPlay);
        }
    }

    public override void StartGame(int id)
    {
        // The runner must exist before any ChangeState; Initialize binds the methods named after
        // each State value, such as Loading_Enter, on this class.
        var runner = this.gameObject.AddComponent<MonsterLove.StateMachine.StateMachineRunner>();
        m_Fsm = runner.Initialize<BaseGameController.State>(this);

        m_MeScore.Init(m_TotalFrame, 10);

        // Starts at 0 because FrameStart_Enter adds 1 before the first frame is shown.
        m_CurFrame = 0;
        // With no turn player, the first TurnStart gives the turn to m_Me.
        m_TurnPlayer = null;
        m_TurnFinishPlayers.Clear();

        m_Fsm.ChangeState(BaseGameController.State.Loading);
    }

    private void Loading_Enter()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.ShowLoading();

        var user = SingletonMonoBehaviour<AppManager>.Instance.User;

        // Collects scenes of Normal entries whose fee and level limit the user meets. For example,
        // with gold 500 and level 3, an entry with fee 300 and limit 2 is kept, and one with fee
        // 1000 is not.
        var adaptMaps = new List<string>();
        {
            var multies = SingletonMonoBehaviour<TableManager>.Instance.GetMulties(MultiType.Normal);
            for (int i = 0, n = multies.Count; i < n; ++i)
            {
                if (user.info.Gold >= multies[i].fee && user.info.Level >= multies[i].limitLv)
                {
                    adaptMaps.Add(multies[i].resourceName);
                }
            }
        }

        if (adaptMaps.Count > 0)
        {
            // Wraps when the list is shorter than the index: with 3 maps, index 3 returns to 0.
            if (m_MapIndex >= adaptMaps.Count)
            {
                m_MapIndex = 0;
            }

            // Subscribing before LoadScene ensures the callback sees this load.
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.LoadScene(adaptMaps[m_MapIndex]);
            m_MapIndex++;
        }
        else
        {
            // Fallback scene when no map entry qualifies.
            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.LoadScene("Map01");
        }
    }

    private void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        // Unsubscribing keeps later scene loads from re-entering GameStart.
        SceneManager.sceneLoaded -= OnSceneLoaded;

        m_Fsm.ChangeState(BaseGameController.State.GameStart);
    }

    private void GameStart_Enter()
    {
        m_UIPlay = SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UITwoPlayerPlay), null) as UITwoPlayerPlay;
        m_UIPlay.Init(m_TotalFrame);

        m_UIPlay.SetCurFrame(1);

        var user = SingletonMonoBehaviour<AppManager>.Instance.User;

        SaveDefaultLane();

        // Both seats are rebuilt each game. m_Me takes m_MeScore, so the score initialised in
        // StartGame is the one the result screen reads.
        m_Me = new Player();
        m_Me.Create(100);
        m_Me.User.info.UserName = "Player 1";
        m_Me.Score = m_MeScore;
        m_Me.IsMe = true;

        m_Opponet = new Player();
        m_Opponet.Create(100);
        m_Opponet.User.info.Image = string.Empty;
        m_Opponet.User.info.UserName = "Player 2";
        m_Opponet.User.info.Exp = 0;
        m_Opponet.IsMe = false;

        // The top bar and the main view each get the player info separately.
        m_UIPlay.top.SetOpponet(m_Opponet.User.info);
        m_UIPlay.SetOpponet(m_Opponet.User.info);

        m_Players.Clear();
        m_Players.Add(m_Me);
        m_Players.Add(m_Opponet);

        m_UIPlay.top.SetMe(m_Me.User.info);
        m_UIPlay.SetMe(m_Me.User.info);

        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGMRandom(new List<string>() { "bgm_ingame1", "bgm_ingame2", "bgm_ingame3", "bgm_ingame4" }, true);
        SingletonMonoBehaviour<UIViewManager>.Instance.StopLoading();

        m_Fsm.ChangeState(BaseGameController.State.FrameStart);

        // 로그
        UtilAnalytics.TwoPlayerStart();
    }

    private IEnumerator FrameStart_Enter()
    {
        m_CameraController.Init(null);
        // Adding 1 before the notice makes the first frame show 1.
        m_CurFrame += 1;

        SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowFrameNotice(m_CurFrame.ToString());
        yield return new WaitForSeconds(1.0f);

        m_Fsm.ChangeState(BaseGameController.State.TurnStart);
        yield return null;
    }

    private void TurnStart_Enter()
    {
        m_CameraController.Init(null);

        // Must run before the inventory reads, because the ball and lane come from the turn
        // player's inventory.
        DecideNextTurnPlayer();

        var ball = m_TurnPlayer.User.inventory.GetSlot(ItemType.Ball);
        var lane = m_TurnPlayer.User.inventory.GetSlot(ItemType.Lane);

        // The previous turn's ball is destroyed, so only one ball exists at a time.
        if (m_BallController != null)
        {
            Destroy(m_BallController.gameObject);
            m_BallController = null;
        }

        var ballObj = SingletonMonoBehaviour<ResourceManager>.Instance.LoadAndInstantiate("Ball/" + ball.ItemTable.ResourceName);
        m_BallController = ballObj.GetComponent<BallController>();

        // A lane slot with no item table falls back to the default lane saved in GameStart.
        if (lane.ItemTable != null)
        {
            ChangeLane(lane.ItemTable.ResourceName);
        }
        else
        {
            ChangeDefaultLane();
        }

        if (m_TurnPlayer.IsMe)
        {
            m_UIPlay.ShowToastTop("Player1");
            m_UIPlay.SetTurnMe(m_CurFrame);
        }
        else
        {
            m_UIPlay.ShowToastTop("Player2");
            m_UIPlay.SetTurnOpponet(m_CurFrame);
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_turnchange");

        // Every turn begins with a full rack of new pins.
        SpawnPin();

        if (m_TurnPlayer.IsMe)
        {
            m_Fsm.ChangeState(BaseGameController.State.UserInput);
        }
        else
        {
            m_Fsm.ChangeState(BaseGameController.State.OpponetTurnWaiting);
        }
    }

    /// <summary>
    /// The first call picks m_Me. Later calls pick the first list entry that differs from the
    /// current player, so with two players the turn toggles: Player 1, Player 2, Player 1.
    /// </summary>
    private Player DecideNextTurnPlayer()
    {
        if (m_TurnPlayer == null)
        {
            m_TurnPlayer = m_Me;
        }
        else
        {
            for (int i = 0, n = m_Players.Count; i < n; ++i)
            {
                if (m_TurnPlayer != m_Players[i])
                {
                    m_TurnPlayer = m_Players[i];
                    break;
                }
            }
        }

        return m_TurnPlayer;
    }

    private void SpawnPin()
    {
        m_CameraController.Init(null);

        for (int i = 0; i < m_Pins.Count; i++)
        {
            if (m_Pins[i] != null)
            {
                Destroy(m_Pins[i].gameObject);
            }
        }

        m_Pins.Clear();

        CreateSinglePins();

        // The UI shows all ten pins standing and zero knocked down.
        m_UIPlay.SetPins(new List<int> { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, 0);
    }

    /// <summary>
    /// Player 2 uses the same swipe input as Player 1. Compared with UserInput_Enter, the timer's
    /// second flag differs and the elapsed counter is not reset.
    /// </summary>
    private void OpponetTurnWaiting_Enter()
    {
        m_CameraController.Init(m_BallController.transform);
        InitInput(m_BallController.transform.position.y);
        m_BallController.gameObject.SetActive(true);
        m_UIPlay.ShowTimer(true, false);
    }

    private void OpponetTurnWaiting_Update()
    {
        bool isSwipe = UpdateInput();
        if (isSwipe)
        {
            m_UIPlay.ShowTimer(false, true);
            m_Fsm.ChangeState(State.Rolling);
        }
    }

    private void UserInput_Enter()
    {
        m_UserInputElapsed = 0.0f;

        m_CameraController.Init(m_BallController.transform);
        InitInput(m_BallController.transform.position.y);
        m_BallController.gameObject.SetActive(true);
        m_UIPlay.ShowTimer(true, true);
    }

    private void UserInput_Update()
    {
        bool isSwipe = UpdateInput();
        if (isSwipe)
        {
            m_UIPlay.ShowTimer(false, true);
            m_Fsm.ChangeState(State.Rolling);
        }

        // After 2 seconds the score panel hides even without a swipe; Rolling_Enter hides it too.
        m_UserInputElapsed += Time.deltaTime;
        if (m_UserInputElapsed >= 2.0f)
        {
            m_UIPlay.score.SetActive(false);
        }
    }

    private void Rolling_Enter()
    {
        m_UIPlay.score.SetActive(false);
        m_CameraController.Shot(m_BallController.transform);

        InitSpin();
    }

    private void Rolling_Update()
    {
        UpdateSpin();
    }

    #region ...
    public override void HitGutter()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowTextNotice(UtilLocal.Get(105));
        m_CameraController.HitGutter();
    }

    public override void StopCamera()
    {
        m_CameraController.Stop();
    }

    /// <summary>
    /// Moving to CalcScore at once means later pin hits in the same roll fail the state check.
    /// Scoring waits 2 seconds, giving pins time to fall before knockdowns are counted.
    /// </summary>
    public override void HitFirstPin()
    {
        m_CameraController.HitPin();

        if (m_Fsm.State == State.Rolling || m_Fsm.State == State.OpponetTurnWaiting)
        {
            m_Fsm.ChangeState(State.CalcScore);

            Invoke("CalcScore", 2.0f);
        }
    }
    #endregion

    public override void HitPin(PinController pinController)
    {
    }

    /// <summary>
    /// Reaching the end with no pin hit scores at once; the state check likewise lets only the
    /// first of HitFirstPin or HitEnd schedule CalcScore.
    /// </summary>
    public override void HitEnd()
    {
        if (m_Fsm.State == State.Rolling || m_Fsm.State == State.OpponetTurnWaiting)
        {
            m_Fsm.ChangeState(State.CalcScore);

            Invoke("CalcScore", 0.0f);
        }
    }

    private void DespawnBall()
    {
        m_BallController.Despawn();
        m_BallController.Init();
    }

    /// <summary>
    /// Counts the knocked-down pins, destroys them, resets the survivors and adds the count to the
    /// turn player's current frame, then hands off to RollFinish.
    /// </summary>
    private void CalcScore()
    {
        m_UIPlay.score.SetActive(true);

        DespawnBall();

        var knockdownPins = new List<PinController>();
        for (int i = 0; i < m_Pins.Count; ++i)
        {
            if (m_Pins[i].IsKnockDown())
            {
                knockdownPins.Add(m_Pins[i]);
                Debug.LogError("pinNumber: " + m_Pins[i].PinNumber.ToString() + " knockdown");
            }
        }

        for (int i = 0, n = knockdownPins.Count; i < n; ++i)
        {
            Destroy(knockdownPins[i].gameObject);
        }

        // Destroyed pins are dropped from the list, so m_Pins holds only standing pins for the
        // next roll and the empty check in RollFinish.
        m_Pins.RemoveAll(knockdownPins.Contains);

        var remainNumbers = new List<int>();
        for (int i = 0; i < m_Pins.Count; ++i)
        {
            remainNumbers.Add(m_Pins[i].PinNumber);
            m_Pins[i].Init();
        }

        m_TurnPlayer.Score.AddScore(m_CurFrame, knockdownPins.Count);

        var knockDown = m_TurnPlayer.Score.GetKnockDown(m_CurFrame);

        // The remaining-pin display is updated only for a None result. For example, 7 down leaves
        // three pin numbers shown with a count of 7.
        if (knockDown == BowlingScore.KnockDown.None)
        {
            m_UIPlay.SetPins(remainNumbers, knockdownPins.Count);
        }

        if (knockdownPins.Count > 0)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_totalscore");
        }

        if (m_BallController != null)
        {
            m_BallController.gameObject.SetActive(false);
        }

        m_Fsm.ChangeState(BaseGameController.State.RollFinish);
    }

    /// <summary>
    /// Shows the updated score and the knockdown notice, waits 1.5 seconds, then picks the next
    /// state from the turn and frame status.
    /// </summary>
    private IEnumerator RollFinish_Enter()
    {
        if (m_TurnPlayer.IsMe)
        {
            m_UIPlay.SetMeScore(m_TurnPlayer.Score);
        }
        else
        {
            m_UIPlay.SetOpponetScore(m_TurnPlayer.Score);
        }

        var knockDown = m_TurnPlayer.Score.GetKnockDown(m_CurFrame);
        var lastScore = m_TurnPlayer.Score.GetFrameLastScore(m_CurFrame);
        SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowKnockDown(knockDown, lastScore, m_TurnPlayer.Score.TotalScore);

        yield return new WaitForSeconds(1.5f);

        // When the turn is over, the player joins the finished set. Once both have finished, the
        // game ends if both scores say so; otherwise the set is cleared and the next frame starts.
        // If only one has finished, the other player takes a turn.
        if (m_TurnPlayer.Score.IsTurnEnd(m_CurFrame))
        {
            m_TurnFinishPlayers.Add(m_TurnPlayer);

            if (m_TurnFinishPlayers.Count >= 2)
            {
                if (m_Me.Score.IsGameEnd(m_CurFrame) && m_Opponet.Score.IsGameEnd(m_CurFrame))
                {
                    m_Fsm.ChangeState(BaseGameController.State.GameFinish);
                }
                else
                {
                    m_TurnFinishPlayers.Clear();
                    m_Fsm.ChangeState(BaseGameController.State.FrameStart);
                }
            }
            else
            {
                m_Fsm.ChangeState(BaseGameController.State.TurnStart);
            }
        }
        else if (m_Pins.Count > 0)
        {
            if (m_TurnPlayer.IsMe)
            {
                m_Fsm.ChangeState(BaseGameController.State.UserInput);
            }
            else
            {
                m_Fsm.ChangeState(BaseGameController.State.OpponetTurnWaiting);
            }
        }
        else
        {
            SpawnPin();
            if (m_TurnPlayer.IsMe)
            {
                m_Fsm.ChangeState(BaseGameController.State.UserInput);
            }
            else
            {
                m_Fsm.ChangeState(BaseGameController.State.OpponetTurnWaiting);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Stops camera follow, waits a second, ends the game and opens the result view with both
    /// scores.
    /// </summary>
    private IEnumerator GameFinish_Enter()
    {
        m_CameraController.Init(null);

        yield return new WaitForSeconds(1.0f);

        SingletonMonoBehaviour<GameManager>.Instance.GameEnd();
        UITwoPlayerResult result = SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UITwoPlayerResult)) as UITwoPlayerResult;
        // m_MeScore is the same object as m_Me.Score, set in GameStart.
        result.SetResult(m_MeScore, m_Opponet.Score);

        UtilAnalytics.TwoPlayerComplete();

        yield return null;
    }

    /// <summary>
    /// Pins are numbered 1 to N in the order Get10PinPositions returns positions; CalcScore and the
    /// UI use these numbers.
    /// </summary>
    private void CreateSinglePins()
    {
        var pinPoses = Get10PinPositions();

        for (int i = 0, n = pinPoses.Count; i < n; ++i)
        {
            var pinPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.LoadPrefab("Pin/Item_Pin_01");
            GameObject pinInstance = Instantiate<GameObject>(pinPrefab, pinPoses[i], Quaternion.identity);
            var pin = pinInstance.GetComponent<PinController>();
            pin.PinNumber = i + 1;

            m_Pins.Add(pin);
        }
    }

    /// <summary>
    /// On Escape, the play and result views ask for confirmation before returning to the lobby; any
    /// other front view just steps back.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (SingletonMonoBehaviour<UIViewManager>.Instance.GetFrontView().GetType() == typeof(UITwoPlayerPlay))
            {
                Action ok = () =>
                {
                    SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
                    SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILobby));
                    SingletonMonoBehaviour<AppManager>.Instance.GotoLobby();
                };

                Action cancel = () =>
                {
                };

                SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(53), ok, cancel);
            }
            else if (SingletonMonoBehaviour<UIViewManager>.Instance.GetFrontView().GetType() == typeof(UITwoPlayerResult))
            {
                Action ok = () =>
                {
                    SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
                    SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILobby));
                    SingletonMonoBehaviour<AppManager>.Instance.GotoLobby();
                };

                Action cancel = () =>
                {
                };

                SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(76), ok, cancel);
            }
            else
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.BackView();
            }
        }
    }

    /// <summary>
    /// On resume after a pause, unless the game has finished, any open message box is removed and
    /// time is frozen. Only the new box's OK button sets the time scale back to 1.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            m_Pause = true;
        }

        if (!pause && m_Pause && m_Fsm.State != State.GameFinish)
        {
            m_Pause = false;

            var message = SingletonMonoBehaviour<UIViewManager>.Instance.Find(typeof(UIMessageBox)) as UIMessageBox;
            if (message != null)
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(message);
            }

            Time.timeScale = 0;
            Action ok = () => { Time.timeScale = 1; };
            SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(99), ok);
        }
    }
}
