/*
 * Keeps a two-player bowling match in step over Photon. Shared match state lives in room custom
 * properties (frame, turn player, roll start time, game end), which this class writes only from
 * the master client. Each client writes its own player custom properties (user info, item slots,
 * score, remaining pins). Changes to both kinds of property come back through
 * OnRoomPropertiesUpdate and OnPlayerPropertiesUpdate and are passed on through the public Action
 * fields. Short-lived signals (ready, roll start, roll ball, turn finish, gutter, emoticon) go out
 * as raised events handled in OnEvent. Once two clients are ready, the master advances the frame,
 * waits a second and then assigns the turn.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MultiTurnManager : MonoBehaviourPunCallbacks, IOnEventCallback
{
    /// <summary>
    /// Event codes are the bytes given to RaiseEvent, and OnEvent tells events apart by them, so
    /// each code must stay distinct. The string constants are property keys that the sending and
    /// receiving clients must share.
    /// </summary>
    public class Setting
    {
        /// <summary>
        /// Length of a roll in seconds, used by GetRemainingSecondsInRoll.
        /// </summary>
        public const int RollDurationTime = 15;
        public const byte EventReady = 1;
        public const byte EventRollStart = 2;
        public const byte EventRollBall = 3;
        public const byte EventTurnFinish = 4;
        public const byte EventPlayGutter = 10;
        public const byte EventEmoticon = 11;
        public const string EventEmoticonId = "EI";
        public const string CurFrame = "Fr";
        public const string CurTurnPlayer = "TP";
        public const string RollStartTime = "ST";
        public const string GameEnd = "GE";
        public const string PlayerScore = "PS";
        public const string PlayerRemainPins = "PR";
        public const string PlayerInfo = "PI";
        public const string PlayerItemSlots = "IS";
        public const string PlayerItemSlotsChanged = "ISC";
    }

    /// <summary>
    /// Latch that lets CoGameStart begin at most once per Init, even if more ready events arrive
    /// after the second sender.
    /// </summary>
    private bool m_IsSendReady = false;
    private int m_TotalFrame = 5;

    /// <summary>
    /// Holds sender actor numbers; because this is a set, a client that sends ready twice is still
    /// counted once.
    /// </summary>
    private HashSet<int> m_ReadyPlayers = new HashSet<int>();
    private HashSet<int> m_TurnFinishPlayers = new HashSet<int>();

    private UserInfo m_Opponet = new UserInfo();
    public UserInfo Opponet { get { return m_Opponet; } }

    /// <summary>
    /// Replaced whole on each update from the opponent, so lookups always see the last list
    /// received.
    /// </summary>
    private List<ItemInventory.ItemSlot> m_OpponetSlots = new();   // 상대 Item

    /// <summary>
    /// List.Find returns the first slot with the matching type, or the default value of ItemSlot
    /// when none matches.
    /// </summary>
    public ItemInventory.ItemSlot GetOpponetSlot(ItemType type)
    {
        return m_OpponetSlots.Find(x => x.Type == type);
    }

    public System.Action<UserInfo> OnRecvUserInfo;                          // 동기화된 유저 정보 수신
    public System.Action<List<ItemInventory.ItemSlot>> OnRecvOpponetItemSlots;
    public System.Action<int> OnRecvFrameStart;                             // 시작(프레임 시작)
    public System.Action<int> OnRecvTurnStart;                              // 턴 시작
    public System.Action<bool> OnRecvTurnFinish;                            // 턴 종료
    public System.Action<bool> OnRecvRollStart;                             // 굴리기 시작 (true:나의 턴. false : 상대방의 턴)
    public System.Action OnRecvRollBall;                                    // 굴리기 진행
    public System.Action<int, BowlingScore, List<int>> OnRecvRollFinish;   // 굴리기 완료
    public System.Action OnRecvGameEnd;                                     // 게임 끝
    public System.Action OnRecvGutter;                                      // 거터 감지
    public System.Action<int> OnRecvEmoticon;                               // 이모티콘 감지

    public System.Action OnPhotonConnectedToMaster;                         // 마스터 서버 접속
    public System.Action<DisconnectCause> OnPhotonDisconnected;             // 접속 끊김
    public System.Action OnPhotonJoinRoom;                                  // 랜덤방 입장
    public System.Action<short, string> OnPhotonJoinRandomFailed;           // 랜덤방 입장 실패 
    public System.Action<Player> OnPhotonPlayerEnteredRoom;                 // 방에 입장
    public System.Action<Player> OnPhotonPlayerLeftRoom;                    // 방에서 퇴장

    public MultiTurnManager() { }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Clears the ready and turn-finish bookkeeping; without this, senders recorded in an earlier
    /// match would still count toward the two needed here.
    /// </summary>
    public void Init(int totalFrame)
    {
        m_TotalFrame = totalFrame;

        m_ReadyPlayers.Clear();
        m_TurnFinishPlayers.Clear();
        m_IsSendReady = false;
    }

    // 경과 시간을 계산 한다.
    public float GetElapsedTimeInRoll()
    {
        // Returns 0 until the master has stamped a roll start time, for example before the first
        // roll.
        if (!PhotonNetwork.CurrentRoom.CustomProperties.ContainsKey(Setting.RollStartTime))
            return 0.0f;

        // ServerTimestamp is a shared clock in milliseconds: with a stamp of 100000 and a current
        // value of 104500, the result is 4.5 seconds.
        return (PhotonNetwork.ServerTimestamp - (int)PhotonNetwork.CurrentRoom.CustomProperties[Setting.RollStartTime]) / 1000.0f;
    }

    // 남은 시간 계산
    public float GetRemainingSecondsInRoll()
    {
        // Clamps the result at zero: 4.5 s elapsed gives 10.5, and anything past 15 s gives 0
        // rather than a negative value.
        return Mathf.Max(0.0f, Setting.RollDurationTime - GetElapsedTimeInRoll());
    }

    public int GetFrame()
    {
        // Returns 0 when not in a room or when no frame has been set yet, so the first
        // SendM_FrameStart sets frame 1.
        if (PhotonNetwork.CurrentRoom == null || PhotonNetwork.CurrentRoom.CustomProperties == null || !PhotonNetwork.CurrentRoom.CustomProperties.ContainsKey(Setting.CurFrame))
            return 0;

        return (int)PhotonNetwork.CurrentRoom.CustomProperties[Setting.CurFrame];
    }

    void SetFrame(int frame)
    {
        if (PhotonNetwork.CurrentRoom == null || PhotonNetwork.CurrentRoom.CustomProperties == null)
            return;

        // Only the frame key is sent, because SetCustomProperties merges into the existing room
        // properties and leaves other keys in place.
        ExitGames.Client.Photon.Hashtable roomProperty = new ExitGames.Client.Photon.Hashtable();
        roomProperty[Setting.CurFrame] = frame;

        PhotonNetwork.CurrentRoom.SetCustomProperties(roomProperty);
    }

    public int GetTurnPlayer()
    {
        // Falls back to the local player's actor number when no turn has been assigned yet.
        if (PhotonNetwork.CurrentRoom == null || PhotonNetwork.CurrentRoom.CustomProperties == null || !PhotonNetwork.CurrentRoom.CustomProperties.ContainsKey(Setting.CurTurnPlayer))
            return PhotonNetwork.LocalPlayer.ActorNumber;

        return (int)PhotonNetwork.CurrentRoom.CustomProperties[Setting.CurTurnPlayer];
    }

    // 초기 입장시 데이터를 보낸다.
    public void SendC_UserInfo(UserInfo userInfo, List<ItemInventory.ItemSlot> itemSlots)
    {
        // Both values are sent as JSON strings and deserialized by the opponent in
        // OnPlayerPropertiesUpdate. Slots sent under this key update the cache without firing
        // OnRecvOpponetItemSlots, whereas SendC_SlotInfo's key does fire it.
        ExitGames.Client.Photon.Hashtable playerProperty = new ExitGames.Client.Photon.Hashtable();
        playerProperty[Setting.PlayerInfo] = Newtonsoft.Json.JsonConvert.SerializeObject(userInfo);
        playerProperty[Setting.PlayerItemSlots] = Newtonsoft.Json.JsonConvert.SerializeObject(itemSlots);

        PhotonNetwork.LocalPlayer.SetCustomProperties(playerProperty);
    }

    public void SendC_SlotInfo(List<ItemInventory.ItemSlot> itemSlots)
    {
        ExitGames.Client.Photon.Hashtable playerProperty = new ExitGames.Client.Photon.Hashtable();
        playerProperty[Setting.PlayerItemSlotsChanged] = Newtonsoft.Json.JsonConvert.SerializeObject(itemSlots);

        PhotonNetwork.LocalPlayer.SetCustomProperties(playerProperty);
    }

    public void SendC_Ready()
    {
        byte evCode = Setting.EventReady;

        // ReceiverGroup.All includes the sender, so the local client's own ready is also added to
        // m_ReadyPlayers.
        RaiseEventOptions options = new RaiseEventOptions { Receivers = ReceiverGroup.All };

        PhotonNetwork.RaiseEvent(evCode, null, options, SendOptions.SendReliable);
    }

    public void SendM_FrameStart()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            // Increments the stored frame, so frame 2 becomes 3. The room update then raises
            // OnRecvFrameStart on every client, the master included.
            SetFrame(GetFrame() + 1);
        }
    }

    // 턴을 시작한다. 턴이 변경될때 해당 프로퍼티가 변경된다.
    public void SendM_TurnStart()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            // The first assignment goes to the master itself. After that, the loop picks the first
            // listed player whose actor number differs from the current one: with actors 1 and 2,
            // current 1 gives 2 and current 2 gives 1. With only one player left, turnId stays the
            // master's number.
            int turnId = PhotonNetwork.LocalPlayer.ActorNumber;

            if (PhotonNetwork.CurrentRoom.CustomProperties.ContainsKey(Setting.CurTurnPlayer))
            {
                for (int i = 0; i < PhotonNetwork.PlayerList.Length; ++i)
                {
                    if ((int)PhotonNetwork.CurrentRoom.CustomProperties[Setting.CurTurnPlayer] != PhotonNetwork.PlayerList[i].ActorNumber)
                    {
                        turnId = PhotonNetwork.PlayerList[i].ActorNumber;
                        break;
                    }
                }
            }

            ExitGames.Client.Photon.Hashtable roomProperty = new ExitGames.Client.Photon.Hashtable();
            roomProperty[Setting.CurTurnPlayer] = turnId;

            PhotonNetwork.CurrentRoom.SetCustomProperties(roomProperty);
        }
    }

    // 굴리기 시작 전달
    public void SendC_RollStart()
    {
        byte evCode = Setting.EventRollStart;

        // Every client receives this event, but only the master's handler acts on it, by stamping
        // the server time.
        RaiseEventOptions options = new RaiseEventOptions { Receivers = ReceiverGroup.All };

        PhotonNetwork.RaiseEvent(evCode, null, options, SendOptions.SendReliable);
    }

    // 굴리기 진행
    public void SendC_RollBall()
    {
        byte evCode = Setting.EventRollBall;

        RaiseEventOptions options = new RaiseEventOptions { Receivers = ReceiverGroup.All };

        PhotonNetwork.RaiseEvent(evCode, null, options, SendOptions.SendReliable);
    }

    // 핀 결과 요청
    public void SendC_RollFinish(BowlingScore bowlingScore, List<int> remainPins)
    {
        // 결과 점수
        string strBowlingScore = Newtonsoft.Json.JsonConvert.SerializeObject(bowlingScore);
        // Score and pins go out in one SetCustomProperties call so that the receiver sees both
        // keys in the same update, which OnPlayerPropertiesUpdate requires.
        string strRemainPins = Newtonsoft.Json.JsonConvert.SerializeObject(remainPins);

        ExitGames.Client.Photon.Hashtable playerProperty = new ExitGames.Client.Photon.Hashtable();
        playerProperty.Add(Setting.PlayerScore, strBowlingScore);
        playerProperty.Add(Setting.PlayerRemainPins, strRemainPins);


        PhotonNetwork.LocalPlayer.SetCustomProperties(playerProperty);
    }

    // 게임 끝
    public void SendM_GameEnd()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            ExitGames.Client.Photon.Hashtable roomProperty = new ExitGames.Client.Photon.Hashtable();
            // The value is only a flag; the handler checks whether the key is present.
            roomProperty[Setting.GameEnd] = 1;

            PhotonNetwork.CurrentRoom.SetCustomProperties(roomProperty);
        }
    }

    // 턴 종료
    public void SendC_TurnFinish()
    {
        byte evCode = Setting.EventTurnFinish;

        RaiseEventOptions options = new RaiseEventOptions { Receivers = ReceiverGroup.All };

        // Sent to All so that each client records its own finish alongside the opponent's.
        PhotonNetwork.RaiseEvent(evCode, null, options, SendOptions.SendReliable);

    }

    // 거터 감지
    public void SendC_Gutter()
    {
        byte evCode = Setting.EventPlayGutter;

        // Sent to Others only and unreliably, so the sender never sees its own gutter and the
        // event may be dropped.
        RaiseEventOptions options = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        PhotonNetwork.RaiseEvent(evCode, null, options, SendOptions.SendUnreliable);
    }
    // 이모티콘
    public void SendC_Emoticon(int id)
    {
        ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
        // The id travels under EventEmoticonId inside the event payload and is read back in
        // OnEvent.
        properties.Add(Setting.EventEmoticonId, id);

        PhotonNetwork.RaiseEvent(Setting.EventEmoticon, properties, new RaiseEventOptions { Receivers = ReceiverGroup.Others }, SendOptions.SendUnreliable);
    }

    public override void OnRoomPropertiesUpdate(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        // Game end takes priority and returns early, so any other keys in the same update are not
        // dispatched.
        if (propertiesThatChanged.ContainsKey(Setting.GameEnd))
        {
            OnRecvGameEnd?.Invoke();
            return;
        }

        if (propertiesThatChanged.ContainsKey(Setting.CurFrame))
        {
            OnRecvFrameStart?.Invoke((int)propertiesThatChanged[Setting.CurFrame]);
        }

        // When frame and turn change in one update, the frame callback runs first; CoGameStart
        // sends them as separate updates a second apart.
        if (propertiesThatChanged.ContainsKey(Setting.CurTurnPlayer))
        {
            OnRecvTurnStart?.Invoke((int)propertiesThatChanged[Setting.CurTurnPlayer]);
        }

        if (propertiesThatChanged.ContainsKey(Setting.RollStartTime))
        {
            if (OnRecvRollStart != null)
            {
                // 현재 턴 플레이어
                int turnPlayer = (int)PhotonNetwork.CurrentRoom.CustomProperties[Setting.CurTurnPlayer];

                // 내가 굴리고.. 그 턴일때 
                bool isMyTurn = false;
                if (PhotonNetwork.LocalPlayer.ActorNumber == turnPlayer)
                {
                    isMyTurn = true;
                }

                OnRecvRollStart(isMyTurn);
            }
        }
    }

    // 유저의 데이터가 갱신되면 수신 처리를 한다.
    public override void OnPlayerPropertiesUpdate(Player target, ExitGames.Client.Photon.Hashtable changedProps)
    {
        // Info and slots are cached only for the other player. The score check below has no such
        // filter, so OnRecvRollFinish fires for local and remote rolls alike, with the actor
        // number telling them apart.
        if (changedProps.ContainsKey(Setting.PlayerInfo) && PhotonNetwork.LocalPlayer.ActorNumber != target.ActorNumber)
        {
            m_Opponet = Newtonsoft.Json.JsonConvert.DeserializeObject<UserInfo>((string)changedProps[Setting.PlayerInfo]);
            OnRecvUserInfo?.Invoke(m_Opponet);
        }

        if (changedProps.ContainsKey(Setting.PlayerItemSlots) && PhotonNetwork.LocalPlayer.ActorNumber != target.ActorNumber)
        {
            m_OpponetSlots = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ItemInventory.ItemSlot>>((string)changedProps[Setting.PlayerItemSlots]);
        }
        if (changedProps.ContainsKey(Setting.PlayerItemSlotsChanged) && PhotonNetwork.LocalPlayer.ActorNumber != target.ActorNumber)
        {
            m_OpponetSlots = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ItemInventory.ItemSlot>>((string)changedProps[Setting.PlayerItemSlotsChanged]);
            OnRecvOpponetItemSlots?.Invoke(m_OpponetSlots);
        }

        if (changedProps.ContainsKey(Setting.PlayerScore) && changedProps.ContainsKey(Setting.PlayerRemainPins))
        {
            string strScore = (string)changedProps[Setting.PlayerScore];
            string strPins = (string)changedProps[Setting.PlayerRemainPins];

            BowlingScore score = Newtonsoft.Json.JsonConvert.DeserializeObject<BowlingScore>(strScore);
            List<int> remainPins = Newtonsoft.Json.JsonConvert.DeserializeObject<List<int>>(strPins);

            OnRecvRollFinish?.Invoke(target.ActorNumber, score, remainPins);
        }
    }

    // 이벤트 발행 처리
    IEnumerator CoGameStart()
    {
        // Frame first, then a one-second pause, then the turn, so clients receive the frame start
        // before the turn start.
        SendM_FrameStart();

        yield return new WaitForSeconds(1.0f);

        SendM_TurnStart();

        yield return null;
    }

    //----------------------------------
    // 이벤트 처리
    //----------------------------------
    public void OnEvent(EventData photonEvent)
    {
        // Ready 이벤트 수신
        if (photonEvent.Code == Setting.EventReady)
        {
            // Sender is the actor number of the client that raised the event.
            m_ReadyPlayers.Add(photonEvent.Sender);

            // 두 명 모두 준비되면
            if (m_ReadyPlayers.Count >= 2 && m_IsSendReady == false)
            {
                m_IsSendReady = true;

                // 마스터 클라이언트에서 처리
                if (PhotonNetwork.IsMasterClient)
                    StartCoroutine(CoGameStart());

            }
        }
        // 굴리기 시작
        else if (photonEvent.Code == Setting.EventRollStart)
        {
            // 이벤트를 받은 사람이 마스터일 때
            if (PhotonNetwork.IsMasterClient)
            {
                ExitGames.Client.Photon.Hashtable roomProperty = new ExitGames.Client.Photon.Hashtable();
                // Storing server time here lets every client compute the same elapsed time through
                // GetElapsedTimeInRoll.
                roomProperty[Setting.RollStartTime] = PhotonNetwork.ServerTimestamp;

                PhotonNetwork.CurrentRoom.SetCustomProperties(roomProperty);
            }
        }
        // 굴리기 진행
        else if (photonEvent.Code == Setting.EventRollBall)
        {
            OnRecvRollBall?.Invoke();
        }
        else if (photonEvent.Code == Setting.EventTurnFinish)
        {
            // The callback gets true only on the event that brings the set to two, and the set is
            // then cleared for the next turn. For example, the first finish gives false and the
            // second gives true and resets.
            m_TurnFinishPlayers.Add(photonEvent.Sender);

            // 두 명 모두 턴을 종료하면
            if (m_TurnFinishPlayers.Count >= 2)
            {
                m_TurnFinishPlayers.Clear();

                OnRecvTurnFinish?.Invoke(true);
            }
            else
            {
                OnRecvTurnFinish?.Invoke(false);
            }
        }
        else if (photonEvent.Code == Setting.EventPlayGutter)
        {
            OnRecvGutter?.Invoke();
        }
        else if (photonEvent.Code == Setting.EventEmoticon)
        {
            if (OnRecvEmoticon != null)
            {
                if (photonEvent.Parameters != null)
                {
                    if (photonEvent.CustomData != null)
                    {
                        // The payload is expected to be the Hashtable built by SendC_Emoticon,
                        // with the id stored as an int.
                        ExitGames.Client.Photon.Hashtable hash = (ExitGames.Client.Photon.Hashtable)photonEvent.CustomData;
                        if (hash.ContainsKey(Setting.EventEmoticonId))
                        {
                            int emoticonId = (int)hash[Setting.EventEmoticonId];

                            OnRecvEmoticon(emoticonId);
                        }
                    }
                }
            }
        }
    }

    public override void OnConnectedToMaster()
    {
        // This and the following Photon callbacks only forward to the matching Action fields,
        // which stay null-safe when nothing is subscribed.
        OnPhotonConnectedToMaster?.Invoke();
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        OnPhotonDisconnected?.Invoke(cause);
    }

    public override void OnJoinedRoom()
    {
        OnPhotonJoinRoom?.Invoke();
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        OnPhotonJoinRandomFailed?.Invoke(returnCode, message);
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        OnPhotonPlayerEnteredRoom?.Invoke(newPlayer);
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        OnPhotonPlayerLeftRoom?.Invoke(otherPlayer);
    }
}
