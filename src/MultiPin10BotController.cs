using System;
using System.Collections;
using System.Collections.Generic;
using MonsterLove.StateMachine;
using UnityEngine;
using UnityEngine.EventSystems;

public class MultiPin10BotController : BaseGameController
{
    class Player
    {
        private bool m_IsMe;
        private User m_User;
        private BowlingScore m_Score;

        public Player()
        {

        }

        public bool IsMe
        {
            get { return m_IsMe; }
            set { m_IsMe = value; }
        }

        public User User
        {
            get { return m_User; }
            set { m_User = value; }
        }

        public BowlingScore Score
        {
            get { return m_Score; }
            set { m_Score = value; }
        }

        public void Create(int limitLevel, int average)
        {
            m_IsMe = false;
            m_User = new User();
            m_User.CreateFirst();

            BotTable botTable = SingletonMonoBehaviour<TableManager>.Instance.GetBot(limitLevel, 5);
            if (botTable != null)
            {
                m_User.info.UserName = botTable.BotName;
                m_User.info.Image = botTable.ImageResource;
                m_User.info.Country = botTable.Country.ToLower();
                LevelTable levelTable = SingletonMonoBehaviour<TableManager>.Instance.GetLevel(botTable.Level);
                if (levelTable != null)
                {
                    m_User.info.Level = botTable.Level;
                    m_User.info.Exp = (long)UnityEngine.Random.Range(0f, levelTable.NeedExp);
                }
                
                if (botTable.ItemBall != -1)
                {
                    ItemTable itemTable = SingletonMonoBehaviour<TableManager>.Instance.GetItem(botTable.ItemBall);
                    if (itemTable != null)
                    {
                        m_User.inventory.AddItem(itemTable.Id, itemTable.Piece);
                        m_User.inventory.EquipItem(itemTable.Id);
                    }
                }

                if (botTable.ItemLane != -1)
                {
                    ItemTable itemTable = SingletonMonoBehaviour<TableManager>.Instance.GetItem(botTable.ItemLane);
                    if (itemTable != null)
                    {
                        m_User.inventory.AddItem(itemTable.Id, itemTable.Piece);
                        m_User.inventory.EquipItem(itemTable.Id);
                    }
                }

                m_User.history.multi.averageScore = average;
            }

            m_Score = new BowlingScore();
            m_Score.Init(5, 10);
        }
    }

    private MultiTable m_MultiTable;
    private int m_TotalFrame = 5;
    private Player m_Me = new Player();
    private Player m_Opponet = new Player();
    private Player m_TurnPlayer;
    private List<Player> m_Players = new List<Player>();
    private HashSet<Player> m_TurnFinishPlayers = new HashSet<Player>();
    private UIMultiPlay m_UIMultiPlay;

    private bool m_CheckTimer;
    private float m_ElapsedTimeInRoll = 0f;

    private bool m_IsQuitByMe = false;
    private bool m_IsPause = false;
    private DateTime m_PauseStartTime = DateTime.Now;

    private int m_CurFrame = 1;

    private IEnumerator m_EmoCoroutine;

    public MultiPin10BotController()
    {

    }

    public override void DestroyGame()
    {
        StateMachineRunner smr = GetComponent<StateMachineRunner>();
        if (smr != null)
        {
            Destroy(smr);
        }

        if (m_UIMultiPlay != null)
        {
            SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(m_UIMultiPlay);
            m_UIMultiPlay.OnItemChanged = null;
            m_UIMultiPlay.OnCancecl = null;
        }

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
    }

    public override void StartGame(int id)
    {
        m_IsQuitByMe = false;

        StateMachineRunner stateMachineRunner = this.gameObject.AddComponent<StateMachineRunner>();
        m_Fsm = stateMachineRunner.Initialize<BaseGameController.State>(this);

        m_MultiTable = SingletonMonoBehaviour<TableManager>.Instance.GetMulti(id);
        m_MeScore.Init(m_TotalFrame, 10);

        m_CurFrame = 0;

        m_TurnPlayer = null;
        m_TurnFinishPlayers.Clear();

        m_Fsm.ChangeState(BaseGameController.State.GameStart);
    }

    #region GameStart
    void GameStart_Enter()
    {
        m_UIMultiPlay = SingletonMonoBehaviour<UIViewManager>.Instance.Find(typeof(UIMultiPlay)) as UIMultiPlay;
        if (m_UIMultiPlay == null)
        {
            m_UIMultiPlay = SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMultiPlay)) as UIMultiPlay;
        }
        m_UIMultiPlay.OnItemChanged = OnItemChanged;
        m_UIMultiPlay.OnCancecl = OnCancel;
        m_UIMultiPlay.OnEmoticonChanged = OnEmoticonChanged;
        m_UIMultiPlay.SetActiveItemChange(false);
        m_UIMultiPlay.Init(m_TotalFrame);
        m_UIMultiPlay.top.SetTotalFee(m_MultiTable.fee*2);

        User user = SingletonMonoBehaviour<AppManager>.Instance.User;
        SaveDefaultLane();

        // 나
        m_Me.User = user;
        m_Me.Score = m_MeScore;
        m_Me.IsMe = true;

        // 봇 생성
        int winStreak = (int)user.history.multi.winStreak;
        int averageScore = (int)user.history.multi.averageScore;

        if (averageScore <= 100)
        {
            averageScore -= 10;
            if (winStreak >= 5)
            {
                averageScore += 15;
            }
            else if (winStreak >= 3)
            {
                averageScore += 10;
            }
        }
        else
        {
            averageScore -= 5;
            if (winStreak >= 5)
            {
                averageScore += 15;
            }
            else if (winStreak >= 3)
            {
                averageScore += 10;
            }
        }
            

        // 봇 생성은 레벨 따라서 봇 생성을 할 수 있도록 변경
        m_Opponet = new Player();
        m_Opponet.Create(m_MultiTable.limitLv, averageScore);
        if (string.IsNullOrEmpty(m_Opponet.User.info.UserName))
        {
            m_Opponet.User.info.UserName = UtilGen.Name();
        }
        m_Opponet.IsMe = false;

        m_UIMultiPlay.top.SetOpponet(m_Opponet.User.info);
        m_UIMultiPlay.SetOpponet(m_Opponet.User.info);

        UIMultiStart uiMatchEnd = (UIMultiStart)SingletonMonoBehaviour<UIViewManager>.Instance.Find(typeof(UIMultiStart));
        SingletonMonoBehaviour<UIViewManager>.Instance.SetFront(uiMatchEnd);
        uiMatchEnd.MatchEnd(m_Opponet.User.info);
        uiMatchEnd.RetCallback = OnResultMultiFee;

        // 플레이어 리스트
        m_Players.Clear();
        m_Players.Add(m_Me);
        m_Players.Add(m_Opponet);

        m_UIMultiPlay.top.SetMe(m_Me.User.info);
        m_UIMultiPlay.SetMe(m_Me.User.info);

        if (SingletonMonoBehaviour<ReplayManager>.Instance.IsRecord)
        {
            SingletonMonoBehaviour<ReplayManager>.Instance.Init(m_TotalFrame);
        }
        else
        {
            History.Multi multiHistory = m_Opponet.User.history.multi;
            SingletonMonoBehaviour<ReplayManager>.Instance.Load((int)multiHistory.averageScore);
        }

        SingletonMonoBehaviour<SoundManager>.Instance.PlayBGMRandom(new List<string>() { "bgm_ingame1", "bgm_ingame2", "bgm_ingame3", "bgm_ingame4" });

        UtilAnalytics.BotStart(m_MultiTable.id);
    }

    private void OnCancel()
    {
        m_IsQuitByMe = true;
        m_Fsm.ChangeState(State.GameFinish, StateTransition.Overwrite);
    }

    private void OnResultMultiFee(Dictionary<string, object> message)
    {
        m_Fsm.ChangeState(State.FrameStart);
    }
    #endregion

    #region FrameStart
    IEnumerator FrameStart_Enter()
    {
        m_CameraController.Init(null);

        m_CurFrame++;

        yield return new WaitForSeconds(0.5f);

        SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowFrameNotice(m_CurFrame.ToString());

        m_Fsm.ChangeState(State.TurnStart);

        yield return null;
    }
    #endregion

    #region TurnStart
    IEnumerator TurnStart_Enter()
    {
        SpawnPin();

        DecideNextTurnPlayer();

        if (m_TurnPlayer.IsMe)
        {
            m_CameraController.Init(null);
        }
        else
        {
            m_CameraController.OpponetWaiting(m_BallController.transform);
        }

        ItemChange();

        yield return new WaitForSeconds(1.4f);

        if (m_TurnPlayer.IsMe)
        {
            m_UIMultiPlay.ShowToastTop(UtilLocal.Get(119));
            m_UIMultiPlay.SetTurnMe(m_CurFrame);
        }
        else
        {
            m_UIMultiPlay.ShowToastTop(UtilLocal.Get(118));
            m_UIMultiPlay.SetTurnOpponet(m_CurFrame);
        }
        
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_turnchange");

        if (m_TurnPlayer.IsMe)
        {
            m_Fsm.ChangeState(State.UserInput);
        }
        else
        {
            m_Fsm.ChangeState(State.OpponetTurnWaiting);
        }

        yield return null;
    }

    private void OnItemChanged()
    {
        if (m_Fsm.State == State.UserInput)
        {
            ItemChange();
            m_CameraController.Init(m_BallController.transform);
            InitInput(m_BallController.transform.position.y);
        }
    }

    private void ItemChange()
    {
        ItemInventory.ItemSlot ball = m_TurnPlayer.User.inventory.GetSlot(ItemType.Ball);
        ItemInventory.ItemSlot lane = m_TurnPlayer.User.inventory.GetSlot(ItemType.Lane);

        if (m_BallController != null)
        {
            Destroy(m_BallController.gameObject);
            m_BallController = null;
        }

        GameObject ballGameObject = SingletonMonoBehaviour<ResourceManager>.Instance.LoadAndInstantiate("Ball/" + ball.ItemTable.ResourceName);

        m_BallController = ballGameObject.GetComponent<BallController>();

        if (lane.ItemTable != null)
        {
            ChangeLane(lane.ItemTable.ResourceName);
        }
        else
        {
            ChangeDefaultLane();
        }
    }

    private Player DecideNextTurnPlayer()
    {
        if (m_TurnPlayer == null)
        {
            m_TurnPlayer = m_Me;
        }
        else
        {
            for (int i = 0; i < m_Players.Count; i++)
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
        for (int i = 0; i < m_Pins.Count; i++)
        {
            if (m_Pins[i] != null)
            {
                Destroy(m_Pins[i].gameObject);
            }
        }
        m_Pins.Clear();

        CreateSinglePins();

        m_UIMultiPlay.SetPins(new List<int>() { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, 0);
    }

    private void BallAnimEventCallback(string eventName)
    {
        if (eventName == "roll")
        {
            m_UIMultiPlay.score.SetActive(false);
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_rolling");

            m_CameraController.OpponetMove(m_BallController.transform);
        }
        else if (eventName == "hit")
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_spare1");
        }
        else if (eventName == "hit_gutter")
        {
            HitGutter();
        }
        else if (eventName == "end")
        {
            m_BallController.transform.position += Vector3.up * -10f; 
        }
    }
    #endregion

    #region OpponetTurnWaiting
    IEnumerator OpponetTurnWaiting_Enter()
    {
        m_CameraController.OpponetWaiting(m_BallController.transform);

        m_UIMultiPlay.SetActiveItemChange(true);
        m_UIMultiPlay.ShowTimer(true, false);

        m_ElapsedTimeInRoll = 0.0f;

        if (!m_BallController.gameObject.activeSelf)
        {
            m_BallController.gameObject.SetActive(true);
        }

        if (SingletonMonoBehaviour<ReplayManager>.Instance.IsRecord)
        {
            m_BallController.Shot(Vector3.forward, 0f);
            HitEnd();
        }
        else
        {
            ReplayManager.TurnData turnData = SingletonMonoBehaviour<ReplayManager>.Instance.GetTurnData(m_CurFrame, m_Opponet.Score.GetTurn(m_CurFrame));

            if (turnData != null)
            {
                GameObjectReplay goReplay = m_BallController.gameObject.GetComponent<GameObjectReplay>();
                if (goReplay == null)
                {
                    goReplay = m_BallController.gameObject.AddComponent<GameObjectReplay>();
                }

                m_BallController.SetReplay();

                ReplayManager.AnimData ballAnimData = turnData.GetAnimData("ball");
                float interval = SingletonMonoBehaviour<ReplayManager>.Instance.GetAnimInterval();
                goReplay.Play(m_BallController.gameObject, ballAnimData, interval, BallAnimEventCallback);

                for (int i = 0; i < m_Pins.Count; i++)
                {
                    m_Pins[i].SetReplay();
                    ReplayManager.AnimData pinAnimData = turnData.GetAnimData(m_Pins[i].PinNumber.ToString());
                    if (pinAnimData != null)
                    {
                        GameObjectReplay pinGoReplay = m_Pins[i].gameObject.GetComponent<GameObjectReplay>();
                        if (pinGoReplay == null)
                        {
                            pinGoReplay = m_Pins[i].gameObject.AddComponent<GameObjectReplay>();
                        }

                        pinGoReplay.Play(m_Pins[i].gameObject, pinAnimData, interval, null);
                    }
                }
            }
            else
            {
                Debug.LogError("data null");
                m_BallController.Shot(Vector3.forward, 0f);
            }
        }

        yield return null;
    }

    void OpponetTurnWaiting_Update()
    {
        if (Input.GetMouseButtonDown(0) && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == null)
        {
            m_UIMultiPlay.ShowToastWarningOpponetTurn(Input.mousePosition);
        }

        m_ElapsedTimeInRoll += Time.unscaledDeltaTime;
        m_UIMultiPlay.SetOpponetTimer(GetRemainingSecondsInRoll(), MultiTurnManager.Setting.RollDurationTime);
        if (m_BallController.transform.position.z > 0.1f)
        {
            m_UIMultiPlay.ShowTimer(false, true);
        }
    }
    #endregion

    #region UserInput
    private void UserInput_Enter()
    {
        m_CameraController.Init(m_BallController.transform);

        InitInput(m_BallController.transform.position.y);

        if (!m_BallController.gameObject.activeSelf)
        {
            m_BallController.gameObject.SetActive(true);
        }

        m_UIMultiPlay.ShowTimer(true, true);

        m_ElapsedTimeInRoll = 0.0f;

        if (SingletonMonoBehaviour<ReplayManager>.Instance.IsRecord && m_TurnPlayer.IsMe)
        {
            SingletonMonoBehaviour<ReplayManager>.Instance.RecordStart(m_BallController.gameObject, "ball", m_CurFrame, m_MeScore.GetTurn(m_CurFrame));
        }

        m_UIMultiPlay.SetActiveItemChange(true);
    }

    private void UserInput_Update()
    {
        bool isInput = UpdateInput();

        if (isInput)
        {
            m_UIMultiPlay.ShowTimer(false, true);
            m_Fsm.ChangeState(State.Rolling);

            if (SingletonMonoBehaviour<ReplayManager>.Instance.IsRecord)
            {
                SingletonMonoBehaviour<ReplayManager>.Instance.RecordEvent("ball", "roll");
            }
        }
        else
        {
            m_ElapsedTimeInRoll += Time.unscaledDeltaTime;
            m_UIMultiPlay.SetMeTimer(GetRemainingSecondsInRoll(), MultiTurnManager.Setting.RollDurationTime);

            if (GetRemainingSecondsInRoll() <= 0f)
            {
                float rnd = UnityEngine.Random.Range(0f, 1000f);
                if (rnd > 500)
                {
                    m_BallController.Shot(new Vector3(1f, 0f, 2f), 0f);
                }
                else
                {
                    m_BallController.Shot(new Vector3(-1f, 0f, 2f), 0f);
                }
                m_Fsm.ChangeState(State.Rolling);
            }

            if (GetRemainingSecondsInRoll() <= 13f)
            {
                m_UIMultiPlay.score.SetActive(false);
            }
        }
    }

    private void UserInput_Exit()
    {

    }
    #endregion

    #region Rolling
    private void Rolling_Enter()
    {
        m_UIMultiPlay.SetActiveItemChange(false);
        m_CameraController.Shot(m_BallController.transform);

        InitSpin();

        m_UIMultiPlay.score.SetActive(false);
    }

    private void Rolling_Update()
    {
        UpdateSpin();
    }
    #endregion
    
    public override void HitGutter()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowTextNotice(UtilLocal.Get(105));

        m_CameraController.HitGutter();

        if (SingletonMonoBehaviour<ReplayManager>.Instance.IsRecord)
        {
            SingletonMonoBehaviour<ReplayManager>.Instance.RecordEvent("ball", "hit_gutter");
        }
    }

    public override void StopCamera()
    {
        m_CameraController.Stop();
    }

    public override void HitFirstPin()
    {
        m_CameraController.HitPin();

        if (m_Fsm.State == State.Rolling || m_Fsm.State == State.OpponetTurnWaiting)
        {
            m_Fsm.ChangeState(State.CalcScore);
            Invoke("CalcScore", 2f);

            if (SingletonMonoBehaviour<ReplayManager>.Instance.IsRecord && m_TurnPlayer.IsMe)
            {
                for (int i = 0; i < m_Pins.Count; i++)
                {
                    SingletonMonoBehaviour<ReplayManager>.Instance.RecordAdd(m_Pins[i].gameObject, m_Pins[i].PinNumber.ToString());
                }
            }
        }
    }

    public override void HitPin(PinController pinController)
    {
        if (SingletonMonoBehaviour<ReplayManager>.Instance.IsRecord && m_TurnPlayer.IsMe)
        {
            SingletonMonoBehaviour<ReplayManager>.Instance.RecordEvent("ball", "hit");
        }
    }

    public override void HitEnd()
    {
        if (m_Fsm.State == State.Rolling || m_Fsm.State == State.OpponetTurnWaiting)
        {
            m_Fsm.ChangeState(State.CalcScore);
            Invoke("CalcScore", 0f);
        }
    }

    private void DespawnBall()
    {
        if (SingletonMonoBehaviour<ReplayManager>.Instance.IsRecord && m_TurnPlayer.IsMe)
        {
            SingletonMonoBehaviour<ReplayManager>.Instance.RecordEnd();
        }

        m_BallController.Despawn();
        m_BallController.Init();
        m_BallController.gameObject.SetActive(false);

        GameObjectReplay goReplay = m_BallController.GetComponent<GameObjectReplay>();
        if (goReplay != null)
        {
            goReplay.Stop();
        }

        for (int i = 0; i < m_Pins.Count; i++)
        {
            goReplay = m_Pins[i].GetComponent<GameObjectReplay>();
            if (goReplay != null)
            {
                goReplay.Stop();
            }
        }
    }

    private void CalcScore()
    {
        m_UIMultiPlay.score.SetActive(true);

        DespawnBall();

        List<PinController> destroyPins = new List<PinController>();
        for (int i = 0; i < m_Pins.Count; i++)
        {
            if (m_Pins[i].IsKnockDown())
            {
                destroyPins.Add(m_Pins[i]);
            }
        }

        for (int i = 0; i < destroyPins.Count; i++)
        {
            Destroy(destroyPins[i].gameObject);
        }

        m_Pins.RemoveAll(destroyPins.Contains);

        List<int> remainPins = new List<int>();

        for (int i = 0; i < m_Pins.Count; i++)
        {
            remainPins.Add(m_Pins[i].PinNumber);
            m_Pins[i].Init();
        }

        m_TurnPlayer.Score.AddScore(m_CurFrame, destroyPins.Count);

        if (destroyPins.Count > 0)
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_totalscore");
        }

        BowlingScore.KnockDown knockDown = m_TurnPlayer.Score.GetKnockDown(m_CurFrame);
        if (knockDown == BowlingScore.KnockDown.None)
        {
            m_UIMultiPlay.SetPins(remainPins, destroyPins.Count);
        }

        m_Fsm.ChangeState(State.RollFinish);
    }

    #region RollFinish
    IEnumerator RollFinish_Enter()
    {
        if (m_TurnPlayer.IsMe)
        {
            m_UIMultiPlay.SetMeScore(m_TurnPlayer.Score);
        }
        else
        {
            m_UIMultiPlay.SetOpponetScore(m_TurnPlayer.Score);
        }
            
        BowlingScore.KnockDown knockDown = m_TurnPlayer.Score.GetKnockDown(m_CurFrame);

        SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowKnockDown(knockDown, m_TurnPlayer.Score.GetFrameLastScore(m_CurFrame), m_TurnPlayer.Score.TotalScore);


        User user = SingletonMonoBehaviour<AppManager>.Instance.User;
        History history = user.history;

        if (m_TurnPlayer.IsMe && knockDown == BowlingScore.KnockDown.Spare)
        {
            history.multi.spareCount += 1;
        }
        else if (m_TurnPlayer.IsMe && knockDown >= BowlingScore.KnockDown.Strike_Four && knockDown <= BowlingScore.KnockDown.Strike_Double)
        {
            history.multi.strikeCount += 1;
        }

        yield return new WaitForSeconds(1.5f);

        if (m_TurnPlayer.Score.IsTurnEnd(m_CurFrame))
        {
            m_TurnFinishPlayers.Add(m_TurnPlayer);
            if (m_TurnFinishPlayers.Count >= 2)
            {
                if (m_Me.Score.IsGameEnd(m_CurFrame) && m_Opponet.Score.IsGameEnd(m_CurFrame))
                {
                    m_Fsm.ChangeState(State.GameFinish);
                }
                else
                {
                    m_TurnFinishPlayers.Clear();
                    m_Fsm.ChangeState(State.FrameStart);
                }
            }
            else
            {
                m_Fsm.ChangeState(State.TurnStart);
            }
        }
        else
        {
            if (m_Pins.Count > 0)
            {
                if (m_TurnPlayer.IsMe)
                {
                    m_Fsm.ChangeState(State.UserInput);
                }
                else
                {
                    m_Fsm.ChangeState(State.OpponetTurnWaiting);
                }
            }
            else
            {
                SpawnPin();

                if (m_TurnPlayer.IsMe)
                {
                    m_Fsm.ChangeState(State.UserInput);
                }
                else
                {
                    m_Fsm.ChangeState(State.OpponetTurnWaiting);
                }
            }
        }

        yield return null;
    }
    #endregion

    #region GameEnd
    IEnumerator GameFinish_Enter()
    {
        m_CameraController.Init(null);

        yield return new WaitForSeconds(1f);

        SingletonMonoBehaviour<GameManager>.Instance.GameEnd();

        if (SingletonMonoBehaviour<ReplayManager>.Instance.IsRecord)
        {
            SingletonMonoBehaviour<ReplayManager>.Instance.Save(m_MeScore);
        }

        if (!m_IsQuitByMe)
        {
            UIMultiResult result = (UIMultiResult)SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMultiResult));
            result.SetResult(m_Me.Score, m_Opponet.Score, m_Opponet.User.info, m_MultiTable);

            if (m_MeScore.TotalScore > m_Opponet.Score.TotalScore)
            {
                UtilAnalytics.BotWin(m_MultiTable.id, m_MeScore.TotalScore, m_Opponet.Score.TotalScore);
            }
            else if (m_MeScore.TotalScore < m_Opponet.Score.TotalScore)
            {
                UtilAnalytics.BotLose(m_MultiTable.id, m_MeScore.TotalScore, m_Opponet.Score.TotalScore);
            }
            else
            {
                UtilAnalytics.BotDraw(m_MultiTable.id, m_MeScore.TotalScore, m_Opponet.Score.TotalScore);
            }
        }
        else
        {
            UIMultiResult result = (UIMultiResult)SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMultiResult));
            result.SetResultForceLose(m_Me.Score, m_Opponet.Score, m_Opponet.User.info, m_MultiTable);

            UtilAnalytics.BotLose(m_MultiTable.id, m_MeScore.TotalScore, m_Opponet.Score.TotalScore);
        }
        yield return null;
    }
    #endregion

    #region Callback
    private void OnRecvFrameStart(int frame)
    {
        m_UIMultiPlay.SetCurFrame(frame);
    }
    #endregion

    private void CreateSinglePins()
    {
        List<Vector3> pinsPosition = Get10PinPositions();
        for (int i = 0; i < pinsPosition.Count; i++)
        {
            GameObject goOrigin = SingletonMonoBehaviour<ResourceManager>.Instance.LoadPrefab("Pin/Item_Pin_01");
            GameObject goPin = GameObject.Instantiate<GameObject>(goOrigin, pinsPosition[i], Quaternion.identity);
            PinController pin = goPin.GetComponent<PinController>();
            pin.PinNumber = i + 1;
            pin.Init();
            m_Pins.Add(pin);
        }
    }

    public float GetRemainingSecondsInRoll()
    {
        return Mathf.Max(0f, MultiTurnManager.Setting.RollDurationTime - m_ElapsedTimeInRoll);
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            m_PauseStartTime = DateTime.Now;
        }

        if (!pause && m_Fsm.State != State.GameFinishByMe && m_Fsm.State != State.GameFinish)
        {
            #if (UNITY_ANDROID || UNITY_IOS) && !UNITY_EDITOR
            if ((DateTime.Now - m_PauseStartTime).TotalSeconds >= 5)
            {
                m_Fsm.ChangeState(State.GameFinishByMe);
            }
            #endif
            UIMessageBox uiMessageBox = (UIMessageBox)SingletonMonoBehaviour<UIViewManager>.Instance.Find(typeof(UIMessageBox));
            if (uiMessageBox != null)
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(uiMessageBox);
            }

            Action onOk = () => { };
            SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(99), onOk);
        }
    }

    #region emoticon
    private void OnEmoticonChanged(int id)
    {
        ShowEmo(id);
    }

    private void ShowEmo(int id)
    {
        m_UIMultiPlay.emoticon.ShowMe(id);

        if (m_EmoCoroutine != null)
        {
            StopCoroutine(m_EmoCoroutine);
            m_EmoCoroutine = null;
        }
        m_EmoCoroutine = CoShowOpponet();
        StartCoroutine(m_EmoCoroutine);
    }

    private IEnumerator CoShowOpponet()
    {
        List<EmoticonTable> emoTables = SingletonMonoBehaviour<TableManager>.Instance.GetEmoticons();
        if (emoTables != null && emoTables.Count > 0)
        {
            int rnd = UnityEngine.Random.Range(0, 1000);
            if (rnd >= 200)
            {
                float rndWait = UnityEngine.Random.Range(1f, 5f);
                yield return new WaitForSeconds(rndWait);

                EmoticonTable emo = emoTables[UnityEngine.Random.Range(0, emoTables.Count)];
                m_UIMultiPlay.emoticon.ShowOpponet(emo.id);

                rnd = UnityEngine.Random.Range(0, 1000);
                if (rnd >= 800)
                {
                    rndWait = UnityEngine.Random.Range(1f, 5f);
                    yield return new WaitForSeconds(rndWait);

                    emo = emoTables[UnityEngine.Random.Range(0, emoTables.Count)];
                    m_UIMultiPlay.emoticon.ShowOpponet(emo.id);
                }
            }
        }

        yield return null;
    }
    #endregion

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (IsPlaying())
            {
                if (SingletonMonoBehaviour<UIViewManager>.Instance.GetFrontView().GetType() == typeof(UIMultiPlay))
                {
                    Action onOk = () => { m_IsQuitByMe = true; m_Fsm.ChangeState(State.GameFinish, StateTransition.Overwrite); };
                    Action onCancel = () => { };

                    SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(53), onOk, onCancel);
                }
                else
                {
                    SingletonMonoBehaviour<UIViewManager>.Instance.BackView();
                }
            }
        }
    }
}
