/*
 * Runs a two-player networked ten-pin bowling match over Photon PUN, driven by a MonsterLove state
 * machine that goes Loading, GameStart, Matching and MatchingEnd, then alternates UserInput,
 * Rolling, CalcScore and RollFinish on the local turn with OpponetTurnWaiting on the other
 * player's turn, and ends in GameFinish, or in ChangeBot when no opponent joins in time. StartGame
 * hooks MultiTurnManager's receive events and Photon connection events to methods here, so most
 * state changes start from messages: the SendC_ and SendM_ calls push events out and the OnRecv
 * handlers react when they come back. The turn player instantiates pins and ball as networked
 * objects, and each client destroys only the objects whose PhotonView it owns. m_MeScore
 * accumulates the local score and is sent after every roll, while the opponent's score is read as
 * JSON from that player's Photon custom properties at turn and game end.
 */
using ExitGames.Client.Photon;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using MonsterLove.StateMachine;

public class MultiPin10Controller : BaseGameController
{
    #region Setting

    /// <summary>
    /// Tuning constants shared by the matching, timeout and background-pause logic below.
    /// </summary>
    public class Setting
    {
        /// <summary>
        /// Assigned to PhotonNetwork.GameVersion before connecting; Photon only matches clients
        /// with the same game version, so changing it separates clients on the old value.
        /// </summary>
        public const string PacketVer = "7";    // 통신버전
        /// <summary>
        /// Seconds Matching_Update lets pass, summed from Time.deltaTime, before giving up on a
        /// human opponent and switching to ChangeBot.
        /// </summary>
        public const int MatchingTimeMax = 5;
        /// <summary>
        /// Seconds the app may stay paused; OnApplicationPause treats a longer absence as the local
        /// player quitting.
        /// </summary>
        public const int BackgroundMax = 15;
    }
    #endregion Setting

    /// <summary>
    /// Table row for the id passed to StartGame; supplies the fee, the scene to load, the match
    /// type for returning to the lobby, and the "uid" room property used for matching.
    /// </summary>
    private MultiTable m_MultiTable;
    /// <summary>
    /// Pushed in Loading_Enter; DestroyGame clears its three callbacks before removing the view.
    /// </summary>
    private UIMultiPlay m_UIMultiPlay;
    /// <summary>
    /// Added at most once while the field is set and reused across StartGame calls; DestroyGame
    /// destroys it and nulls the field so the next StartGame adds a fresh one.
    /// </summary>
    private MultiTurnManager m_MultiTurnManager;

    /// <summary>
    /// Frame count given to the score, the play UI and the turn manager so all three agree on game
    /// length.
    /// </summary>
    private int m_TotalFrame = 5;
    /// <summary>
    /// Set by OnRecvRollStart and cleared on UserInput_Enter and OnRecvRollBall, so swipes are read
    /// and timers shown only between the roll start coming back and the ball being rolled.
    /// </summary>
    private bool m_CheckTimer = false;
    /// <summary>
    /// When true, GameFinish_Enter shows a forced loss and disconnects instead of comparing scores.
    /// </summary>
    private bool m_IsQuitByMe = false;

    // 매칭 시작 초음.
    private float m_MatchingElapsedTime = 0;
    private bool m_IsMatchingFail = false;

    // 일시정지
    private bool m_IsPause = false;
    /// <summary>
    /// Set when the app goes to the background and compared on resume against
    /// Setting.BackgroundMax.
    /// </summary>
    private System.DateTime m_PauseStartTime = System.DateTime.Now;

    /// <summary>
    /// Destroys through PhotonNetwork only the pins and ball this client owns; objects owned by the
    /// other client are left to that client, though the pin list is cleared either way.
    /// </summary>
    public override void DestroyGame()
    {
        for (int i = 0; i < m_Pins.Count; ++i)
        {
            if (m_Pins[i] != null)
            {
                PhotonView photonView = m_Pins[i].GetComponent<PhotonView>();
                if (photonView != null && photonView.IsMine)
                {
                    PhotonNetwork.Destroy(photonView);
                }
            }
        }

        m_Pins.Clear();

        if (m_BallController != null)
        {
            PhotonView photonView = m_BallController.GetComponent<PhotonView>();
            if (photonView != null && photonView.IsMine)
            {
                PhotonNetwork.Destroy(photonView);
            }
        }

        // Removing the runner keeps the next StartGame, which adds a new StateMachineRunner, from
        // ending up with two on the same object.
        StateMachineRunner runner = GetComponent<StateMachineRunner>();
        if (runner != null)
        {
            GameObject.Destroy(runner);
        }

        if (m_MultiTurnManager != null)
        {
            Object.Destroy(m_MultiTurnManager);
            m_MultiTurnManager = null;
        }

        if (m_UIMultiPlay != null)
        {
            // Callbacks are cleared before the view is removed so the view can no longer call back
            // into this controller.
            m_UIMultiPlay.OnItemChanged = null;
            m_UIMultiPlay.OnCancecl = null;
            m_UIMultiPlay.OnEmoticonChanged = null;

            SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(m_UIMultiPlay);
        }
    }

    /// <summary>
    /// The state machine is created first because the event handlers and the final state change all
    /// use m_Fsm.
    /// </summary>
    public override void StartGame(int id)
    {
        StateMachineRunner runner = gameObject.AddComponent<StateMachineRunner>();
        m_Fsm = runner.Initialize<State>(this);

        m_IsQuitByMe = false;
        m_MultiTable = SingletonMonoBehaviour<TableManager>.Instance.GetMulti(id);
        m_MeScore.Init(m_TotalFrame, 10);

        // Photon.
        if (m_MultiTurnManager == null)
        {
            m_MultiTurnManager = gameObject.AddComponent<MultiTurnManager>();
        }

        // Handlers are set with plain assignment, so each StartGame replaces any left over from a
        // previous game.
        m_MultiTurnManager.Init(m_TotalFrame);
        m_MultiTurnManager.OnRecvUserInfo = OnRecvUserInfo;
        m_MultiTurnManager.OnRecvOpponetItemSlots = OnRecvOpponetItemsSlots;
        m_MultiTurnManager.OnRecvFrameStart = OnRecvFrameStart;
        m_MultiTurnManager.OnRecvTurnStart = OnRecvTurnStart;
        m_MultiTurnManager.OnRecvTurnFinish = OnRecvTurnFinish;
        m_MultiTurnManager.OnRecvRollStart = OnRecvRollStart;
        m_MultiTurnManager.OnRecvRollBall = OnRecvRollBall;
        m_MultiTurnManager.OnRecvRollFinish = OnRecvRollFinish;
        m_MultiTurnManager.OnRecvGameEnd = OnRecvGameEnd;
        m_MultiTurnManager.OnRecvGutter = HitGutterByOpponet;
        m_MultiTurnManager.OnRecvEmoticon = ShowEmoByOpponet;

        m_MultiTurnManager.OnPhotonConnectedToMaster = OnConnectedToMaster;
        m_MultiTurnManager.OnPhotonDisconnected = OnDisconnected;
        m_MultiTurnManager.OnPhotonJoinRandomFailed = OnJoinRandomFailed;
        m_MultiTurnManager.OnPhotonJoinRoom = OnJoinedRoom;
        m_MultiTurnManager.OnPhotonPlayerEnteredRoom= OnPlayerEnteredRoom;
        m_MultiTurnManager.OnPhotonPlayerLeftRoom = OnPlayerLeftRoom;

        // Sound.
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM("bgm_matchloading", true);

        // Loading is entered only after every handler is wired, so no message can reach an unset
        // callback.
        m_Fsm.ChangeState(State.Loading);
    }

    #region Loading
    /// <summary>
    /// Pushes the play view with item changes disabled, then the matching view on top of it, and
    /// starts loading the table's scene.
    /// </summary>
    void Loading_Enter()
    {
        m_UIMultiPlay = SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMultiPlay)) as UIMultiPlay;
        m_UIMultiPlay.Init(m_TotalFrame);
        m_UIMultiPlay.OnItemChanged = OnItemChanged;
        m_UIMultiPlay.OnCancecl = OnCancel;
        m_UIMultiPlay.OnEmoticonChanged = OnEmoticonChanged;
        m_UIMultiPlay.SetActiveItemChange(false);

        UIMultiStart ui = SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMultiStart)) as UIMultiStart;
        ui.OnCancelMatching = OnCancelMatching;
        ui.MatchingStart(m_MultiTable);

        // The shown total is twice the table fee; a fee of 100 shows 200.
        m_UIMultiPlay.top.SetTotalFee(m_MultiTable.fee * 2);

        // The handler is registered before LoadScene so the scene-loaded event cannot be missed.
        SceneManager.sceneLoaded += OnSceneLoaded;
        SceneManager.LoadScene(m_MultiTable.resourceName);

        UtilAnalytics.MultiStart(m_MultiTable.id);
    }

    /// <summary>
    /// Leaving from the play view counts as quitting, which GameFinish_Enter turns into a forced
    /// loss.
    /// </summary>
    void OnCancel()
    {
        m_IsQuitByMe = true;
        m_Fsm.ChangeState(State.GameFinish);
    }
    /// <summary>
    /// Acts only during GameStart or Matching. Inside a room it returns to the lobby only while
    /// this client is alone; once a second player has joined, cancelling does nothing. Outside a
    /// room it always returns, opening the room list or the event view according to the table's
    /// multiType.
    /// </summary>
    void OnCancelMatching()
    {
        if (m_Fsm.State == State.GameStart || m_Fsm.State == State.Matching)
        {
            if (PhotonNetwork.CurrentRoom != null)
            {
                if (PhotonNetwork.CurrentRoom.PlayerCount <= 1)
                {
                    SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
                    SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILobby));
                    if(m_MultiTable.multiType == MultiType.Normal)
                        SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMultiRooms));
                    else
                        SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIEventDayMulti));

                    SingletonMonoBehaviour<AppManager>.Instance.GotoLobby();
                }
            }
            else
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
                SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILobby));
                if (m_MultiTable.multiType == MultiType.Normal)
                    SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMultiRooms));
                else
                    SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIEventDayMulti));

                SingletonMonoBehaviour<AppManager>.Instance.GotoLobby();
            }
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        // Unsubscribes first so later scene loads do not re-enter GameStart.
        SceneManager.sceneLoaded -= OnSceneLoaded;

        m_Fsm.ChangeState(State.GameStart);
    }
    #endregion Loading

    #region GameStart
    /// <summary>
    /// Shows the local player, picks a random in-game track and starts the network side.
    /// </summary>
    void GameStart_Enter()
    {
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;
        m_UIMultiPlay.SetMe(user.info);

        SaveDefaultLane();

        // Sound.
        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGMRandom(new List<string>
        {
            "bgm_ingame1",
            "bgm_ingame2",
            "bgm_ingame3",
            "bgm_ingame4",
        }, true);

        // Without reachability StartMatching is called directly; the state still becomes Matching,
        // and Matching_Update's timeout then leads to ChangeBot. Otherwise StartMatching runs from
        // OnConnectedToMaster.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            StartMatching();
        }
        else
        {
            PhotonNetwork.GameVersion = MultiPin10Controller.Setting.PacketVer;
            PhotonNetwork.ConnectUsingSettings();
        }
    }

    /// <summary>
    /// The GameStart check makes repeated calls, for example a second OnConnectedToMaster, start
    /// matching only once.
    /// </summary>
    void StartMatching()
    {
        if (m_Fsm.State == State.GameStart)
        {
            Hashtable hashTable = new Hashtable()
            {
                { "uid", m_MultiTable.id }
            };
            // Joins only rooms whose "uid" property equals this table's id; 0 for expected max
            // players accepts any room size. If no room matches, OnJoinRandomFailed creates one.
            PhotonNetwork.JoinRandomRoom(hashTable, 0);
            m_Fsm.ChangeState(State.Matching);
        }
    }
    #endregion GameStart

    #region Matching
    /// <summary>
    /// Resets the wait each time matching starts.
    /// </summary>
    void Matching_Enter()
    {
        m_MatchingElapsedTime = 0;
        m_IsMatchingFail = false;

        User user = SingletonMonoBehaviour<AppManager>.Instance.User;
        m_UIMultiPlay.top.SetMe(user.info);
    }

    /// <summary>
    /// The check comes before the add, so the switch happens on the first frame that begins with at
    /// least 5 accumulated seconds; at 60 fps that is about frame 301. Reaching MatchingEnd first
    /// stops this update.
    /// </summary>
    void Matching_Update()
    {
        if (m_MatchingElapsedTime >= MultiPin10Controller.Setting.MatchingTimeMax)
        {
            m_Fsm.ChangeState(State.ChangeBot);
        }
        m_MatchingElapsedTime += Time.deltaTime;
    }

    void MatchingEnd_Enter()
    {
    }

    /// <summary>
    /// Disconnects so any half-filled room is left, then hands the table id to
    /// GameManager.ChangeBot.
    /// </summary>
    void ChangeBot_Enter()
    {
        if (PhotonNetwork.IsConnected)
        {
            PhotonNetwork.Disconnect();
        }
        SingletonMonoBehaviour<GameManager>.Instance.ChangeBot(m_MultiTable.id);
    }

    #endregion Matching

    #region OpponetTurnWaiting
    /// <summary>
    /// Item changes are enabled while waiting, and the camera moves to its opponent-waiting view.
    /// </summary>
    void OpponetTurnWaiting_Enter()
    {
        m_UIMultiPlay.SetActiveItemChange(true);
        m_CameraController.OpponetWaiting();
    }

    /// <summary>
    /// A tap while no UI element is selected shows a toast at the tap position saying it is the
    /// other player's turn.
    /// </summary>
    void OpponetTurnWaiting_Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == null)
            {
                m_UIMultiPlay.ShowToastWarningOpponetTurn(Input.mousePosition);
            }
        }

        if (m_CheckTimer)
        {
            // The opponent's countdown appears only after OnRecvRollStart has set m_CheckTimer.
            m_UIMultiPlay.SetOpponetTimer(m_MultiTurnManager.GetRemainingSecondsInRoll(), MultiTurnManager.Setting.RollDurationTime);
        }
    }
    #endregion OpponetTurnWaiting

    #region UserInput
    /// <summary>
    /// Only during the local UserInput state: rebuilds the ball from the new slots, re-anchors
    /// camera and input to the new ball's height, then sends the slots to the opponent.
    /// </summary>
    void OnItemChanged()
    {
        ItemInventory inventory = SingletonMonoBehaviour<AppManager>.Instance.User.inventory;
        if (m_Fsm.State == State.UserInput)
        {
            ChangeMeItem(inventory.ItemSlots);
            m_CameraController.Init(m_BallController.transform);
            InitInput(m_BallController.transform.position.y);
            m_MultiTurnManager.SendC_SlotInfo(inventory.ItemSlots);
        }
    }

    /// <summary>
    /// Only the turn player applies its own items. A Ball slot replaces the networked ball with
    /// "Ball/" plus the item's resource name; a Lane slot swaps the lane. Slots with no ItemTable
    /// are skipped.
    /// </summary>
    void ChangeMeItem(List<ItemInventory.ItemSlot> slots)
    {
        if (m_MultiTurnManager.GetTurnPlayer() == PhotonNetwork.LocalPlayer.ActorNumber)
        {
            for (int i = 0; i < slots.Count; ++i)
            {
                if (slots[i].ItemTable != null)
                {
                    if (slots[i].ItemTable.Type == ItemType.Ball)
                    {
                        if (slots[i].ItemTable != null)
                        {
                            if (m_BallController != null)
                            {
                                // The old networked ball is destroyed before the new one is
                                // instantiated so only one ball is in play.
                                PhotonNetwork.Destroy(m_BallController.GetComponent<PhotonView>());
                            }

                            GameObject ballObj = PhotonNetwork.Instantiate("Ball/" + slots[i].ItemTable.ResourceName, Vector3.zero, Quaternion.identity);
                            m_BallController = ballObj.GetComponent<BallController>();
                        }
                    }
                    else if (slots[i].ItemTable.Type == ItemType.Lane)
                    {
                        if (slots[i].ItemTable != null)
                        {
                            ChangeLane(slots[i].ItemTable.ResourceName);
                        }
                        else
                        {
                            ChangeDefaultLane();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The waiting player applies only the opponent's Lane items; the opponent's ball is a
    /// networked object that arrives from the other client.
    /// </summary>
    void ChangeOpponetItem(List<ItemInventory.ItemSlot> slots)
    {
        if (m_MultiTurnManager.GetTurnPlayer() != PhotonNetwork.LocalPlayer.ActorNumber)
        {
            for (int i = 0; i < slots.Count; ++i)
            {
                if (slots[i].ItemTable != null)
                {
                    if (slots[i].ItemTable.Type == ItemType.Lane)
                    {
                        if (slots[i].ItemTable != null)
                        {
                            ChangeLane(slots[i].ItemTable.ResourceName);
                        }
                        else
                        {
                            ChangeDefaultLane();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Camera and input are anchored to the current ball before play, and m_CheckTimer stays false
    /// until OnRecvRollStart answers SendC_RollStart.
    /// </summary>
    void UserInput_Enter()
    {
        m_CameraController.Init(m_BallController.transform);
        InitInput(m_BallController.transform.position.y);

        if (m_BallController != null)
        {
            m_BallController.gameObject.SetActive(true);
        }

        m_CheckTimer = false;
        m_MultiTurnManager.SendC_RollStart();
        m_UIMultiPlay.SetActiveItemChange(true);
    }

    /// <summary>
    /// A swipe read by UpdateInput starts Rolling. Otherwise the countdown is shown and, when it
    /// reaches zero, the ball is shot automatically.
    /// </summary>
    void UserInput_Update()
    {
        if (m_CheckTimer)
        {
            bool isSwipe = UpdateInput();
            if (isSwipe)
            {
                m_Fsm.ChangeState(State.Rolling);
            }
            else
            {
                m_UIMultiPlay.SetMeTimer(m_MultiTurnManager.GetRemainingSecondsInRoll(), MultiTurnManager.Setting.RollDurationTime);
                if (m_MultiTurnManager.GetRemainingSecondsInRoll() <= 0.0f)
                {
                    // Random direction on timeout: a draw above 500 shoots along (1, 0, 2),
                    // otherwise along (-1, 0, 2); a draw of 731 goes toward positive x. Spin is 0
                    // in both cases.
                    float value = Random.Range(0.0f, 1000.0f);
                    if (value > 500.0f)
                    {
                        m_BallController.Shot(new Vector3(1.0f, 0.0f, 2.0f), 0.0f);
                    }
                    else
                    {
                        m_BallController.Shot(new Vector3(-1.0f, 0.0f, 2.0f), 0.0f);
                    }
                    m_Fsm.ChangeState(State.Rolling);
                }

                // The score panel is hidden once 13 or fewer seconds remain.
                if (m_MultiTurnManager.GetRemainingSecondsInRoll() <= 13.0f)
                {
                    m_UIMultiPlay.score.SetActive(false);
                }
            }
        }
    }

    void UserInput_Exit()
    {
    }
    #endregion UserInput

    #region Rolling
    /// <summary>
    /// Locks item changes, tells the other client the ball is rolling and makes the camera follow
    /// the ball.
    /// </summary>
    void Rolling_Enter()
    {
        m_UIMultiPlay.SetActiveItemChange(false);
        m_UIMultiPlay.score.SetActive(false);

        m_MultiTurnManager.SendC_RollBall();
        m_CameraController.Shot(m_BallController.transform);

        InitSpin();
    }

    void Rolling_Update()
    {
        UpdateSpin();
    }

    /// <summary>
    /// Shows the localized notice and camera effect, then sends the event so the opponent shows the
    /// same notice through HitGutterByOpponet.
    /// </summary>
    override public void HitGutter()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowTextNotice(UtilLocal.Get(105));
        m_CameraController.HitGutter();

        m_MultiTurnManager.SendC_Gutter();
    }

    override public void StopCamera()
    {
        m_CameraController.Stop();
    }

    /// <summary>
    /// The Rolling check lets only the first of HitFirstPin or HitEnd start scoring. A pin hit
    /// waits 2 seconds so pins can fall; HitEnd scores at once.
    /// </summary>
    override public void HitFirstPin()
    {
        m_CameraController.HitPin();

        if (m_Fsm.State == State.Rolling)
        {
            m_Fsm.ChangeState(State.CalcScore);
            StartCoroutine(CoCalcScore(true));
        }
    }

    override public void HitEnd()
    {
        if (m_Fsm.State == State.Rolling)
        {
            m_Fsm.ChangeState(State.CalcScore);
            StartCoroutine(CoCalcScore(false));
        }
    }

    /// <summary>
    /// Despawns the ball and resets it for the next roll.
    /// </summary>
    void DespawnBall()
    {
        m_BallController.Despawn();
        m_BallController.Init();
    }

    /// <summary>
    /// After the optional delay, splits pins into knocked and standing, resets the standing ones,
    /// destroys the knocked ones this client owns, removes them from m_Pins, adds the count to the
    /// score and sends the score with the numbers of the pins still standing. Seven knocked gives
    /// AddScore(frame, 7) and sends three pin numbers.
    /// </summary>
    System.Collections.IEnumerator CoCalcScore(bool isDelay = true)
    {
        if (isDelay)
        {
            yield return new WaitForSeconds(2.0f);
        }

        DespawnBall();

        List<PinController> knockDownPins = new List<PinController>();
        for (int i = 0; i < m_Pins.Count; ++i)
        {
            if (m_Pins[i].IsKnockDown())
            {
                knockDownPins.Add(m_Pins[i]);
            }
            else
            {
                m_Pins[i].Init();
            }
        }

        for (int i = 0; i < knockDownPins.Count; ++i)
        {
            PhotonView photonView = knockDownPins[i].GetComponent<PhotonView>();
            if (photonView.IsMine)
            {
                PhotonNetwork.Destroy(knockDownPins[i].gameObject);
            }
        }

        // Uses the knocked list's Contains as the predicate, so exactly the pins collected above
        // leave m_Pins.
        m_Pins.RemoveAll(knockDownPins.Contains);
        m_MeScore.AddScore(m_MultiTurnManager.GetFrame(), knockDownPins.Count);

        List<int> remainPins = new List<int>();
        for (int i = 0; i < m_Pins.Count; ++i)
        {
            remainPins.Add(m_Pins[i].PinNumber);
        }
        m_MultiTurnManager.SendC_RollFinish(m_MeScore, remainPins);

        if (knockDownPins.Count > 0)
        {
            // Sound.
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_totalscore");
        }

        // RollFinish decides between another roll and ending the turn.
        m_Fsm.ChangeState(State.RollFinish);
    }
    #endregion Rolling

    #region RollFinish
    /// <summary>
    /// Hides the ball and waits 1.5 seconds. If IsTurnEnd holds for the frame, pins are cleared and
    /// the turn finish is sent, and the state stays until OnRecvTurnStart arrives. Otherwise the
    /// player rolls again at the remaining pins, or at a fresh rack of ten when every pin is down
    /// but the turn is not over.
    /// </summary>
    System.Collections.IEnumerator RollFinish_Enter()
    {
        if (m_BallController != null)
        {
            m_BallController.gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(1.5f);

        int frame = m_MultiTurnManager.GetFrame();
        if (m_MeScore.IsTurnEnd(frame))
        {
            for (int i = 0; i < m_Pins.Count; ++i)
            {
                PhotonView photonView = m_Pins[i].GetComponent<PhotonView>();
                if (photonView.IsMine)
                {
                    PhotonNetwork.Destroy(m_Pins[i].GetComponent<PhotonView>());
                }
            }
            m_Pins.Clear();

            m_MultiTurnManager.SendC_TurnFinish();
        }
        else
        {
            if (m_Pins.Count > 0)
            {
                m_Fsm.ChangeState(State.UserInput);
            }
            else
            {
                for (int i = 0; i < m_Pins.Count; ++i)
                {
                    PhotonNetwork.Destroy(m_Pins[i].GetComponent<PhotonView>());
                }
                m_Pins.Clear();

                CreateMultiPins();

                m_Fsm.ChangeState(State.UserInput);
            }
        }
        yield return null;
    }
    #endregion RollFinish

    #region GameFinish
    /// <summary>
    /// Detaches the camera, waits a second, ends the game in GameManager and shows the result.
    /// </summary>
    System.Collections.IEnumerator GameFinish_Enter()
    {
        m_CameraController.Init(null);

        yield return new WaitForSeconds(1.0f);
        
        SingletonMonoBehaviour<GameManager>.Instance.GameEnd();

        User me = SingletonMonoBehaviour<AppManager>.Instance.User;
        UserInfo opponet = m_MultiTurnManager.Opponet;

        UIMultiResult multiResult = SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMultiResult)) as UIMultiResult;

        // A local quit removes the play view, shows a forced loss against an empty BowlingScore,
        // logs the loss and disconnects.
        if (m_IsQuitByMe)
        {
            m_CameraController.Init(null);

            SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(m_UIMultiPlay);
            UIMultiResult ui = SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMultiResult)) as UIMultiResult;
            BowlingScore opponetScore = new BowlingScore();
            ui.SetResultForceLose(m_MeScore, opponetScore, opponet, m_MultiTable);

            UtilAnalytics.MultiLose(m_MultiTable.id, m_MeScore.TotalScore, opponetScore.TotalScore);

            PhotonNetwork.Disconnect();
        }
        else
        {
            // With the opponent still present, its score is read from its custom properties and
            // totals are compared: 150 against 142 logs a win, and equal totals log a draw.
            if (PhotonNetwork.PlayerListOthers.Length > 0)
            {
                var playerProperties = PhotonNetwork.PlayerListOthers[0].CustomProperties;
                string json = (string)playerProperties[MultiTurnManager.Setting.PlayerScore];
                BowlingScore opponetScore = JsonConvert.DeserializeObject<BowlingScore>(json);

                multiResult.SetResult(m_MeScore, opponetScore, opponet, m_MultiTable);

                if (m_MeScore.TotalScore > opponetScore.TotalScore)
                {
                    UtilAnalytics.MultiWin(m_MultiTable.id, m_MeScore.TotalScore, opponetScore.TotalScore);
                }
                else if (m_MeScore.TotalScore < opponetScore.TotalScore)
                {
                    UtilAnalytics.MultiLose(m_MultiTable.id, m_MeScore.TotalScore, opponetScore.TotalScore);
                }
                else
                {
                    UtilAnalytics.MultiDraw(m_MultiTable.id, m_MeScore.TotalScore, opponetScore.TotalScore);
                }
            }
            else
            {
                // With no other player left, the result is a forced win against an empty score.
                BowlingScore opponetScore = new BowlingScore();
                multiResult.SetResultForceWin(m_MeScore, opponetScore, opponet, m_MultiTable);

                UtilAnalytics.MultiWin(m_MultiTable.id, m_MeScore.TotalScore, opponetScore.TotalScore);
            }
        }
        yield return null;
    }
    #endregion GameFinish

    #region PhotonNetworkCallback
    /// <summary>
    /// Shows the opponent in both UIs, ends the matching screen and waits for the fee result before
    /// signalling ready.
    /// </summary>
    void OnRecvUserInfo(UserInfo opponetInfo)
    {
        m_UIMultiPlay.top.SetOpponet(opponetInfo);
        m_UIMultiPlay.SetOpponet(opponetInfo);

        UIMultiStart multiStart = SingletonMonoBehaviour<UIViewManager>.Instance.Find(typeof(UIMultiStart)) as UIMultiStart;
        multiStart.MatchEnd(opponetInfo);
        multiStart.RetCallback = OnResultMultiFee;
    }

    void OnRecvOpponetItemsSlots(List<ItemInventory.ItemSlot> slots)
    {
        ChangeOpponetItem(slots);
    }

    /// <summary>
    /// The message contents are not used; receiving the result is what sends SendC_Ready.
    /// </summary>
    void OnResultMultiFee(Dictionary<string, object> message)
    {
        m_MultiTurnManager.SendC_Ready();
    }

    /// <summary>
    /// Shows the frame the turn manager has started.
    /// </summary>
    void OnRecvFrameStart(int frame)
    {
        m_UIMultiPlay.SetCurFrame(frame);
    }

    /// <summary>
    /// Clears this client's pins and ball; the ball reference is nulled even when the ball is not
    /// owned, so OnRecvRollBall can find the opponent's ball by tag. The turn player then builds
    /// pins and its own ball and lane; the other player shows the opponent's lane and waits.
    /// </summary>
    void OnRecvTurnStart(int turnPlayer)
    {
        for (int i = 0; i < m_Pins.Count; ++i)
        {
            PhotonView photonView = m_Pins[i].GetComponent<PhotonView>();
            if (photonView.IsMine)
            {
                PhotonNetwork.Destroy(m_Pins[i].GetComponent<PhotonView>());
            }
        }
        m_Pins.Clear();

        if (m_BallController != null)
        {
            PhotonView photonView = m_BallController.GetComponent<PhotonView>();
            if (photonView.IsMine)
            {
                PhotonNetwork.Destroy(m_BallController.GetComponent<PhotonView>());
            }

            m_BallController = null;
        }

        if (PhotonNetwork.LocalPlayer.ActorNumber == turnPlayer)
        {
            User me = SingletonMonoBehaviour<AppManager>.Instance.User;
            CreateMultiPins();
            ChangeMeItem(me.inventory.ItemSlots);

            m_UIMultiPlay.ShowToastTop(UtilLocal.Get(119));
            m_UIMultiPlay.SetTurnMe(m_MultiTurnManager.GetFrame());

            ItemInventory.ItemSlot slot = me.inventory.GetSlot(ItemType.Lane);
            if (slot.ItemTable != null)
            {
                ChangeLane(slot.ItemTable.ResourceName);
            }
            else
            {
                ChangeDefaultLane();
            }
            m_Fsm.ChangeState(State.UserInput);
        }
        else
        {
            m_UIMultiPlay.ShowToastTop(UtilLocal.Get(118));
            m_UIMultiPlay.SetTurnOpponet(m_MultiTurnManager.GetFrame());

            ItemInventory.ItemSlot slot = m_MultiTurnManager.GetOpponetSlot(ItemType.Lane);
            if (slot.ItemTable != null)
            {
                ChangeLane(slot.ItemTable.ResourceName);
            }
            else
            {
                ChangeDefaultLane();
            }
            m_Fsm.ChangeState(State.OpponetTurnWaiting);
        }

        // Resets the pin diagram in the play UI for the new turn.
        m_UIMultiPlay.InitPins();

        // Sound.
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_turnchange");
    }

    /// <summary>
    /// A false flag starts the next player's turn in the same frame. A true flag ends the game when
    /// both scores report game end for the current frame, and otherwise starts the next frame. A
    /// missing opponent score counts as not ended; with no other player nothing is sent.
    /// </summary>
    void OnRecvTurnFinish(bool all)
    {
        if (all == false)
        {
            m_MultiTurnManager.SendM_TurnStart();
        }
        else
        {
            if (PhotonNetwork.PlayerListOthers.Length > 0)
            {
                Player opponet = PhotonNetwork.PlayerListOthers[0];
                ExitGames.Client.Photon.Hashtable playerProperties = opponet.CustomProperties;
                BowlingScore opponetScore = null;
                if (playerProperties.ContainsKey(MultiTurnManager.Setting.PlayerScore))
                {
                    string json = (string)playerProperties[MultiTurnManager.Setting.PlayerScore];
                    opponetScore = JsonConvert.DeserializeObject<BowlingScore>(json);
                }

                if (m_MeScore.IsGameEnd(m_MultiTurnManager.GetFrame()) && 
                    opponetScore != null && opponetScore.IsGameEnd(m_MultiTurnManager.GetFrame()))
                {
                    m_MultiTurnManager.SendM_GameEnd();
                }
                else
                {
                    StartCoroutine(CoFrameStart());
                }
            }
        }
    }

    /// <summary>
    /// Leaves one second between the frame start and the turn start messages.
    /// </summary>
    System.Collections.IEnumerator CoFrameStart()
    {
        m_MultiTurnManager.SendM_FrameStart();
        yield return new WaitForSeconds(1.0f);

        m_MultiTurnManager.SendM_TurnStart();
        yield return null;
    }

    /// <summary>
    /// Enables input and timers; isMe picks whose countdown is shown.
    /// </summary>
    void OnRecvRollStart(bool isMe)
    {
        m_CheckTimer = true;
        m_UIMultiPlay.ShowTimer(true, isMe);

        if (!isMe)
        {
            m_CameraController.OpponetWaiting();
        }
    }

    /// <summary>
    /// Stops the countdown and hides the score. A client without its own ball is the watcher, so it
    /// looks up the tagged opponent ball and follows it.
    /// </summary>
    void OnRecvRollBall()
    {
        m_CheckTimer = false;
        m_UIMultiPlay.ShowTimer(false, true);
        m_UIMultiPlay.score.SetActive(false);

        if (m_BallController == null)
        {
            GameObject ball = GameObject.FindWithTag("Ball");
            if (ball != null)
            {
                m_CameraController.OpponetMove(ball.transform);
            }
        }
    }

    /// <summary>
    /// Frame 0 is ignored. The score goes to the roller's column and the knock-down popup is shown.
    /// </summary>
    void OnRecvRollFinish(int playerId, BowlingScore bowlingScore, List<int> remainPins)
    {
        int frame = m_MultiTurnManager.GetFrame();
        if (frame == 0)
        {
            return;
        }

        if (PhotonNetwork.LocalPlayer.ActorNumber == playerId)
        {
            m_UIMultiPlay.SetMeScore(bowlingScore);
        }
        else
        {
            m_UIMultiPlay.SetOpponetScore(bowlingScore);
        }

        BowlingScore.KnockDown knockDown = bowlingScore.GetKnockDown(frame);
        SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowKnockDown(knockDown, bowlingScore.GetFrameLastScore(frame), bowlingScore.TotalScore);

        // Only the local player's rolls count toward its history; every KnockDown value from
        // Strike1 through Strike7 by enum order adds one strike.
        if (PhotonNetwork.LocalPlayer.ActorNumber == playerId)
        {
            History history = SingletonMonoBehaviour<AppManager>.Instance.User.history;

            if (knockDown == BowlingScore.KnockDown.Spare)
            {
                ++history.multi.spareCount;
            }
            else if (knockDown >= BowlingScore.KnockDown.Strike1 && knockDown <= BowlingScore.KnockDown.Strike7)
            {
                ++history.multi.strikeCount;
            }
        }

        // For a plain roll the pin diagram shows the standing pins and the last roll recorded in
        // the frame.
        if (knockDown == BowlingScore.KnockDown.None)
        {
            List<int> frameScore = bowlingScore.GetFrameScore(frame);
            if (frameScore.Count > 0)
            {
                m_UIMultiPlay.SetPins(remainPins, frameScore[frameScore.Count - 1]);
            }
        }

        m_UIMultiPlay.score.SetActive(true);
    }

    void OnRecvGameEnd()
    {
        m_Fsm.ChangeState(State.GameFinish);
    }

    /// <summary>
    /// StartMatching's state check keeps a reconnect from matching twice.
    /// </summary>
    public void OnConnectedToMaster()
    {
        StartMatching();
    }

    /// <summary>
    /// Shows a notice only when IsPlaying() is true while in MatchingEnd; other disconnects are not
    /// handled here.
    /// </summary>
    public void OnDisconnected(DisconnectCause cause)
    {
        if (IsPlaying() && m_Fsm.State == State.MatchingEnd)
        {
            SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowTextNotice(UtilLocal.Get(217));
        }
    }

    /// <summary>
    /// The joining, non-master client sends its info when the room reaches two players; the master
    /// does the same in OnPlayerEnteredRoom, so each side sends once.
    /// </summary>
    public void OnJoinedRoom()
    {
        if (PhotonNetwork.CurrentRoom.PlayerCount == 2 && PhotonNetwork.IsMasterClient == false)
        {
            User user = SingletonMonoBehaviour<AppManager>.Instance.User;
            m_MultiTurnManager.SendC_UserInfo(user.info, user.inventory.ItemSlots);

            m_Fsm.ChangeState(State.MatchingEnd);
        }
    }

    /// <summary>
    /// Creates a room with a server-chosen name, publishes "uid" to the lobby so other clients'
    /// JoinRandomRoom filter can match it, and allows two players.
    /// </summary>
    public void OnJoinRandomFailed(short returnCode, string message)
    {
        Hashtable hashtable = new Hashtable()
        {
            { "uid", m_MultiTable.id }
        };

        RoomOptions roomOptions = new RoomOptions() { CustomRoomPropertiesForLobby = new string[] { "uid" }, CustomRoomProperties = hashtable, MaxPlayers = 2 };
        PhotonNetwork.CreateRoom(null, roomOptions, null);
    }

    /// <summary>
    /// The master also closes and hides the full room so no third player can join or find it.
    /// </summary>
    public void OnPlayerEnteredRoom(Player newPlayer)
    {
        if (PhotonNetwork.CurrentRoom.PlayerCount == 2 && PhotonNetwork.IsMasterClient == true)
        {
            User user = SingletonMonoBehaviour<AppManager>.Instance.User;
            m_MultiTurnManager.SendC_UserInfo(user.info, user.inventory.ItemSlots);

            PhotonNetwork.CurrentRoom.IsOpen = false;   // Room Close.
            PhotonNetwork.CurrentRoom.IsVisible = false;

            m_Fsm.ChangeState(State.MatchingEnd);
        }
    }

    /// <summary>
    /// When the opponent leaves during play or MatchingEnd, shows a notice with its name and
    /// finishes. m_IsQuitByMe stays false, so with nobody else left GameFinish_Enter takes the
    /// forced-win branch.
    /// </summary>
    public void OnPlayerLeftRoom(Player otherPlayer)
    {
        if (IsPlaying() || m_Fsm.State == State.MatchingEnd)
        {
            UserInfo opponetInfo = m_MultiTurnManager.Opponet;

            SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowTextNotice(opponetInfo.UserName + UtilLocal.Get(126));
            m_Fsm.ChangeState(State.GameFinish);
        }
    }

    /// <summary>
    /// Instantiates one networked pin per position and numbers them from 1 in position order; these
    /// numbers are what CoCalcScore sends as remaining pins.
    /// </summary>
    void CreateMultiPins()
    {
        List<Vector3> positions = Get10PinPositions();
        for (int i = 0; i < positions.Count; ++i)
        {
            GameObject pinObj = PhotonNetwork.Instantiate("Pin/Item_Pin_01", positions[i], Quaternion.identity);
            PinController pin = pinObj.GetComponent<PinController>();
            pin.PinNumber = i + 1;
            pin.Init();

            m_Pins.Add(pin);
        }
    }
    #endregion PhotonNetworkCallback

    /// <summary>
    /// Pausing records the time. On resume, unless finished, an absence of at least 15 seconds
    /// counts as quitting; 20 seconds away forces a loss. Any open message box is then replaced by
    /// one whose callback does nothing.
    /// </summary>
    void OnApplicationPause(bool pause)
    { 
        if (pause)
        {
            m_PauseStartTime = System.DateTime.Now;
        }
          
        if (pause == false && m_Fsm.State != State.GameFinish)
        {
            if ((System.DateTime.Now - m_PauseStartTime).TotalSeconds >= MultiPin10Controller.Setting.BackgroundMax)
            {
                m_IsQuitByMe = true;
                m_Fsm.ChangeState(State.GameFinish);
            }

            UIMessageBox ui = SingletonMonoBehaviour<UIViewManager>.Instance.Find(typeof(UIMessageBox)) as UIMessageBox;
            if (ui != null)
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(ui);
            }

            System.Action callback = () =>
            {
            };
            SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(99), callback);
        }
    }

    /// <summary>
    /// Emoticons picked in the play view are shown and sent.
    /// </summary>
    void OnEmoticonChanged(int id)
    {
        ShowEmo(id);
    }

    /// <summary>
    /// Shows the same localized notice as HitGutter, without the camera effect or a resend.
    /// </summary>
    void HitGutterByOpponet()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowTextNotice(UtilLocal.Get(105));
    }

    /// <summary>
    /// Shows the emoticon locally and sends it; the opponent shows it through ShowEmoByOpponet,
    /// which does not send again.
    /// </summary>
    void ShowEmo(int id)
    {
        m_UIMultiPlay.emoticon.ShowMe(id);
        m_MultiTurnManager.SendC_Emoticon(id);
    }

    void ShowEmoByOpponet(int id)
    {
        m_UIMultiPlay.emoticon.ShowOpponet(id);
    }

    /// <summary>
    /// Escape cancels matching during GameStart or Matching. During play it asks for confirmation
    /// when the play view is in front, with confirm counting as quitting and the other button doing
    /// nothing, and otherwise closes the front view.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (m_Fsm.State == State.GameStart || m_Fsm.State == State.Matching)
            {
                OnCancelMatching();
            }
            else if(IsPlaying())
            {
                if (SingletonMonoBehaviour<UIViewManager>.Instance.GetFrontView().GetType() == typeof(UIMultiPlay))
                {
                    System.Action callback = () =>
                    {
                        m_IsQuitByMe = true;
                        m_Fsm.ChangeState(State.GameFinish);
                    };

                    System.Action clickSub = () =>
                    {
                    };
                    SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(53), callback, clickSub);
                }
                else
                {
                    SingletonMonoBehaviour<UIViewManager>.Instance.BackView();
                }
            }
        }
    }
}
