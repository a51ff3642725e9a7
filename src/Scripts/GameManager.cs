/*
 * Singleton that owns the registered game controllers, picks one from the requested game type,
 * shows the matching map object and forwards ball, pin and camera events to it. Init readies all
 * controllers and hides them, then GameStart, GameRestart, ChangeBot, GameDestroy and GameEnd
 * switch or tear down the active one, and m_Id is kept so a restart reuses it. GameResultEnd runs
 * when a result finishes, choosing between a one-time review prompt and a chain of lobby notices
 * plus interstitial ads.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameManager : SingletonMonoBehaviour<GameManager>
{
    private GameType m_GameType;
    [SerializeField]
    private List<BaseGameController> m_GameControllers = new List<BaseGameController>();
    private int m_Id = -1;
    [SerializeField]
    private BaseGameController m_GameController = null;
    [SerializeField]
    private List<GameObject> m_MapInfos = new List<GameObject>();
    
    public GameType GameType { get { return m_GameType; } }
    public int Id { get { return m_Id; } }

    public override void Init()
    {
        for (int i = 0; i < m_GameControllers.Count; i++)
        {
            m_GameControllers[i].InitGame();
            m_GameControllers[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Matches the exact runtime type, so a subclass of the requested type does not match; returns
    /// null when nothing matches.
    /// </summary>
    private BaseGameController FindController(System.Type type)
    {
        for (int i = 0; i < m_GameControllers.Count; i++)
        {
            if (m_GameControllers[i].GetType() == type)
            {
                return m_GameControllers[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Any game type not listed here leaves the map and the current controller unchanged.
    /// </summary>
    public void GameStart(GameType gameType, int id)
    {
        m_GameType = gameType;
        m_Id = id;

        if (gameType == GameType.SinglePin10)
        {
            SetActiveMapInfo(MapInfo.Pin10);
            m_GameController = FindController(typeof(SingleTwoPlayerController));
        }
        else if (gameType == GameType.Pin100)
        {
            SetActiveMapInfo(MapInfo.Pin100);
            m_GameController = FindController(typeof(SinglePin100Controller));
        }
        else if (gameType == GameType.Stage)
        {
            SetActiveMapInfo(MapInfo.Pin10);
            m_GameController = FindController(typeof(SingleStageController));
        }
        else if (gameType == GameType.MultiPin10)
        {
            SetActiveMapInfo(MapInfo.Pin10);
            m_GameController = FindController(typeof(MultiPin10Controller));

            // Multiplayer controllers are torn down before each start so earlier match state does
            // not carry over.
            m_GameController.DestroyGame();
        }

        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();

        // Resets the time scale so a game always starts at normal speed.
        Time.timeScale = 1.0f;
        m_GameController.gameObject.SetActive(true);
        m_GameController.StartGame(id);
    }

    public void GameDestroy()
    {
        m_GameController.DestroyGame();
        m_GameController.gameObject.SetActive(false);

        // Turns off the gyro that InitSpin may have enabled.
        if (Input.gyro.enabled == true)
        {
            Input.gyro.enabled = false;
        }
    }

    /// <summary>
    /// Restarts with the current controller and stored id without changing the map.
    /// </summary>
    public void GameRestart()
    {
        Time.timeScale = 1.0f;
        m_GameController.DestroyGame();

        m_GameController.gameObject.SetActive(true);
        m_GameController.StartGame(m_Id);
    }

    public void GameEnd()
    {
        if (m_GameController != null)
        {
            m_GameController.gameObject.SetActive(false);
            SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
        }
    }

    /// <summary>
    /// Hands the match to the bot controller on the 10-pin map, starting it with the given id.
    /// </summary>
    public void ChangeBot(int id)
    {
        m_GameController.DestroyGame();
        m_GameController.gameObject.SetActive(false);

        SetActiveMapInfo(MapInfo.Pin10);
        m_GameController = FindController(typeof(MultiPin10BotController));
        m_GameController.gameObject.SetActive(true);
        m_GameController.StartGame(id);
    }

    /// <summary>
    /// Shows the child whose GameObject name equals the enum name exactly and hides all others; if
    /// none match, all are hidden.
    /// </summary>
    public void SetActiveMapInfo(MapInfo mapInfo)
    {
        for (int i = 0; i < m_MapInfos.Count; i++)
        {
            if (m_MapInfos[i].name == mapInfo.ToString())
            {
                m_MapInfos[i].gameObject.SetActive(true);
            }
            else
            {
                m_MapInfos[i].gameObject.SetActive(false);
            }
        }
    }

    public void HitGutter()
    {
        m_GameController.HitGutter();
    }

    public void StopCamera()
    {
        m_GameController.StopCamera();
    }

    /// <summary>
    /// Vibrates only when the user's option allows it.
    /// </summary>
    public void HitFirstPin()
    {
        m_GameController.HitFirstPin();

        var user = AppManager.Instance.User;

        if (user.option.vibrationEnable == true)
        {
            Handheld.Vibrate();
        }
    }

    public void HitPin(PinController pinController)
    {
        m_GameController.HitPin(pinController);
    }

    public void HitEnd()
    {
        m_GameController.HitEnd();
    }

    public void GameResultEnd(bool success)
    {
        var user = AppManager.Instance.User;
        // The review prompt shows once, when the user level reaches the table's threshold; the
        // flag is saved at once so it is not asked again.
        if (user.history.showReview == false && user.info.Level >= TableManager.Instance.GetCommon(CommonId.ReviewShowLevel))
        {
            System.Action ok = () =>
            {
                Application.OpenURL("market://details?id=" + Application.identifier);
            };

            System.Action cancel = () =>
            {

            };

            UIViewManager.Instance.ShowMessageBox(UtilLocal.Get(199), // 게임에 만족하셨나요?
                                                    UtilLocal.Get(24),
                                                    ok,
                                                    cancel);

            user.history.showReview = true;
            AppManager.Instance.SaveLocalData(null);
        }
        else
        {
            System.Action shopMove = () =>
            {
                UIViewManager.Instance.RemoveAll();

                UIViewManager.Instance.PushView(typeof(UILobby));
                UIViewManager.Instance.Bottom.SetCategory(UIBottom.Category.Shop);

                AppManager.Instance.GotoLobby();
            };

            System.Action multiMove = () =>
            {
                UIViewManager.Instance.RemoveAll();

                UIViewManager.Instance.PushView(typeof(UILobby));
                UIViewManager.Instance.PushView(typeof(UIMultiRooms));

                AppManager.Instance.GotoLobby();
            };

            System.Action pin100Move = () =>
            {
                UIViewManager.Instance.RemoveAll();

                UIViewManager.Instance.PushView(typeof(UILobby));

                AppManager.Instance.GotoLobby();
            };

            // Shows at most one notice: the shop one first, then the multiplayer one, and the
            // 100-pin one only if neither was shown and the game was not 100-pin.
            if (AppManager.Instance.ShowNoticeBox(shopMove) == false)
            {
                if (AppManager.Instance.ShowNoticeMulti(multiMove) == false)
                {
                    if (m_GameType != GameType.Pin100)
                    {
                        AppManager.Instance.ShowNoticePin100(pin100Move);
                    }
                }
            }

            // Ads are considered only after the review prompt has shown and while the user does
            // not own package 1.
            if (user.history.showReview == true && user.history.IsOwnPackage(1) == false)
            {
                // Counter trace: at 0 a success shows an ad at once; otherwise it counts up and
                // shows at 2, e.g. fail 0→1, fail 1→2 shows and resets to 0.
                if (AdMobManager.Instance.adPoint == 0 && success == true) // 스테이지를 성공하고 게임을 종료하면 나옴
                {
                    AdMobManager.Instance.ShowInterstitial();
                    AdMobManager.Instance.adPoint = 0;
                }
                else
                {
                    AdMobManager.Instance.adPoint++;
                    if (AdMobManager.Instance.adPoint >= 2)
                    {
                        AdMobManager.Instance.ShowInterstitial();
                        AdMobManager.Instance.adPoint = 0;
                    }
                }
            }
        }
    }
}
