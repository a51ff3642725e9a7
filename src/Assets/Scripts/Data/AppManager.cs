/*
 * Boots the app's managers in Awake, holds the local player's User record and switches between
 * Lobby and Game through a MonsterLove state machine, which calls Lobby_Enter, Lobby_Exit and
 * Game_Exit by their names. The User is read from an encrypted JSON file under persistentDataPath,
 * or created fresh when the file is missing or unreadable. It is written back after login results,
 * on pause, on quit and when play points regenerate. Entering Lobby reloads the 3D map scene for
 * the current stage and may push the daily event view. Notice helpers show one-shot popups, and a
 * session-wide cancel flag hides all further notices once the player dismisses one.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using Photon.Pun;
using FSG.iOSKeychain;
using MonsterLove.StateMachine;

public class AppManager : SingletonMonoBehaviour<AppManager>
{
    public static bool IsLive = false;

    [SerializeField] int m_Id = -1;
    [SerializeField] User m_User = null;
    /// <summary>
    /// Created in Init, so ChangeState and GetState only work after Init has run; Awake runs Init
    /// before Start changes state.
    /// </summary>
    StateMachine<State> m_Fsm = null;
    public enum State
    {
        Lobby,
        Game,
    }

    [SerializeField]
    CameraController m_CameraController = null;

    BallController m_BallController = null;

    [SerializeField]
    UICheat m_Cheat = null;

    public BoxBlur blur = null;

    public ClientVersionChecker versionChecker = null;

    public EventDayMultiRankingController eventDayMultiRankingController = null;

	bool m_IsNoticeCancel = false;

    /// <summary>
    /// The setter replaces the whole record without saving it; SaveLocalData must be called to
    /// persist the change.
    /// </summary>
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

    public void EnableCheat(bool show)
    {
        if (show == true) {
            m_Cheat.gameObject.SetActive(false);
        } else {
            m_Cheat.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// If no save file exists, a new user is created and saved at once, and its starting level is
    /// sent to analytics. Otherwise the file is loaded, and any failure while loading falls back to
    /// a new user.
    /// </summary>
    public override void Init()
    {
        m_User = new User();

        StateMachineRunner runner = GetComponent<StateMachineRunner>();

        if (runner == null)
        {
            runner = gameObject.AddComponent<StateMachineRunner>();
        }

        // Binds this component's state methods by name, so Lobby_Enter runs when the state becomes
        // Lobby.
        m_Fsm = runner.Initialize<State>(this);

        UIViewManager.Instance.OnFrontViewChanged = OnUIViewChanged;

        if (UtilFile.IsExist(GetLocalFileName()) == false)
        {
            CreateFirstUser();
            UtilAnalytics.LevelUp(m_User.info.Level);
        }

        else
        {
            LoadLocalData();
        }

        // Runs after either path has filled m_User, so the stage to be played is recorded as the
        // last played stage.
        m_User.stagePlay.lastPlayStage = m_User.stagePlay.GetPlayStage();
    }

    /// <summary>
    /// Order matters here: tables and localization are set up first, then Init, so that the User
    /// exists before the code below reads m_User.pluginInfo and m_User.info.
    /// </summary>
    void Awake()
    {
        Input.multiTouchEnabled = false;

        TableManager.Instance.Init();
        
        LocalManager.Instance.Init();

        Init();

        UIViewManager.Instance.Init();

        GameManager.Instance.Init();

        TutorialManager.Instance.Init();

        // The callback is assigned before FacebookManager.Init so it is already in place if Init
        // reports a result right away.
        FacebookManager.Instance.OnUserInfo = OnFacebookUserInfo;

        FacebookManager.Instance.Init();

        var plugin = m_User.pluginInfo;

        // If an earlier session logged in to Google Play, login starts at once with no callback.
        // Otherwise OnGooglePlayLogin is only registered, and it records the login when one later
        // succeeds.
        if (plugin.isGooglePlayLogin == true)
            GooglePlayManager.Instance.Login(null);
        else
            GooglePlayManager.Instance.OnLogin = OnGooglePlayLogin;        

        AdMobManager.Instance.Init();

        InAppManager.Instance.Init();

        //국가 코드를 받아 온다.
        try
        {
            // A failed country lookup is swallowed and leaves the stored country unchanged.
            var country = UtilLocale.GetCountryCode();
            m_User.info.Country = country;
        }
        catch (Exception)
        {
            
        }

        // 클라이언트 버전 체크 한다.
        try{
            // The mismatch callback is empty, and any exception thrown while starting the check is
            // swallowed so that startup continues.
            versionChecker.check(
                ()=>
                {
                // 버전이 다를 때에 대한 콜백이 필요하면 여기에 추가.
                // 현재는 강제 업데이트 이므로 사용하지 않는다.
                });
        }
        catch(Exception){

        }
    }

    void Start()
    {
        UIViewManager.Instance.Bottom.Init();

		if(UtilPush.IsAppStartByPush()) {
			UtilAnalytics.AppStartByPush();
		}

        // Local pushes scheduled when the app was backgrounded are cleared on launch.
        UtilPush.CancelAllLocalPush();

        // The first change into Lobby runs Lobby_Enter.
        m_Fsm.ChangeState(State.Lobby);
    }

    /// <summary>
    /// The callback removes itself, so only the first user-info result is applied. On success the
    /// Facebook name and image overwrite the profile, are saved, and the top bar is refreshed.
    /// </summary>
    void OnFacebookUserInfo(bool success, FacebookManager.UserInfo userInfo)
    {        
        FacebookManager.Instance.OnUserInfo = null;
        if (success == true)
        {
            m_User.info.UserName = userInfo.name;
            m_User.info.Image = userInfo.image;
            SaveLocalData();
            UIViewManager.Instance.Top.SetUser(m_User, false);
        }
    }

    /// <summary>
    /// A successful login sets isGooglePlayLogin so the next launch logs in directly in Awake. The
    /// Google Play name and image are used only when Facebook is not logged in, so a Facebook
    /// profile keeps priority. The flag is saved even when the profile is left unchanged.
    /// </summary>
    void OnGooglePlayLogin(bool success)
    {
        if (success == true)
        {
            var plugin = m_User.pluginInfo;
            plugin.isGooglePlayLogin = true;

            if (plugin.isFacebookLogin == false)
            {
                m_User.info.UserName = GooglePlayManager.Instance.GetUserName();
                m_User.info.Image = GooglePlayManager.Instance.GetUserImageUrl();
                UIViewManager.Instance.Top.SetUser(m_User, false);
            }

            SaveLocalData();
        }        
    }

    /// <summary>
    /// Runs on every change into Lobby, including the one from Game made by GotoLobby. The lobby
    /// music and the 3D map load are skipped while TutorialManager.CheckPlay returns true.
    /// </summary>
    void Lobby_Enter()
    {
        UIViewManager.Instance.Top.gameObject.SetActive(true);
        UIViewManager.Instance.Bottom.gameObject.SetActive(true);

        UIViewManager.Instance.Top.SetUser(m_User, false);

        SoundManager.Instance.StopAllEffect();

        EnableCheat(true);

        if (TutorialManager.Instance.CheckPlay() == false)
        {
            SoundManager.Instance.PlayBGM("bgm_lobby", true);

            Load3d();
        }

        var user = AppManager.Instance.User;
        if (user.eventDaily.IsAvailableReceive() == true && TutorialManager.Instance.IsPlay() == false)
        {
            UIViewManager.Instance.PushView(typeof(UIEventDaily), null, null);
        }
    }

	/// <summary>
	/// Called by name through Invoke in On3dLoaded, so renaming it would stop the delayed hide of
	/// the loading screen.
	/// </summary>
	void StopLoading() {
		UIViewManager.Instance.StopLoading();
	}

    /// <summary>
    /// Destroys the lobby ball if there is one and turns off the bottom bar and the blur; the top
    /// bar stays active.
    /// </summary>
    void Lobby_Exit()
    {
        if (m_BallController != null)
            ResourceManager.Instance.ForceDestroyImmediate(m_BallController.gameObject);

        UIViewManager.Instance.Bottom.gameObject.SetActive(false);

        blur.enabled = false;

        EnableCheat(false);
    }

    /// <summary>
    /// Leaving Game always tears down the GameManager's current game.
    /// </summary>
    void Game_Exit()
    {
        GameManager.Instance.GameDestroy();
    }

    /// <summary>
    /// Shows the loading screen, loads the Clear scene and then the stage's map scene, falling back
    /// to Map01 when the current stage has no table entry. The camera switches to its lobby view
    /// right away, without waiting for the scene to load.
    /// </summary>
    void Load3d()
    {
        UIViewManager.Instance.ShowLoading();

        SceneManager.LoadScene("Clear");

        StageTable stageTable = TableManager.Instance.GetStage(m_User.stagePlay.playStage);

        SceneManager.sceneLoaded += On3dLoaded;

        if(stageTable != null) {
            SceneManager.LoadScene(stageTable.mapResource);
        } else {
            SceneManager.LoadScene("Map01");
        }

        m_CameraController.Lobby();

    }

	void On3dLoaded(Scene scene, LoadSceneMode loadSceneMode) {
        // The handler removes itself, so only one load event is handled; it then hides the loading
        // screen 0.3 seconds later through StopLoading.
        SceneManager.sceneLoaded -= On3dLoaded;
        Invoke("StopLoading",0.3f);
    }

	void ChangeLane(string matName) {
		Material lanMat = ResourceManager.Instance.GetLaneMaterial(matName);
		if (lanMat != null) {
			GameObject lane = GameObject.FindWithTag("Lane");
			if (lane != null) {
				Renderer renderer = lane.GetComponent<Renderer>();
				if(renderer != null && !renderer.sharedMaterial.name.Contains(matName)) {
					renderer.sharedMaterial = lanMat;
				}
			} else {
				Debug.LogError("not find lane");
			}
		}
	}

    /// <summary>
    /// Installed by Init as UIViewManager's front-view hook. It logs the type name of the front
    /// view as both the screen name and the class, and does nothing when no view is in front.
    /// </summary>
    public void OnUIViewChanged()
    {
        UIView view = UIViewManager.Instance.GetFrontView();
        if (view != null)
        {
            UtilAnalytics.ScreenName(view.GetType().ToString(), view.GetType().ToString());
        }
    }

    /// <summary>
    /// The game is set up before the state change, and that change runs Lobby_Exit when leaving
    /// Lobby.
    /// </summary>
    public void GameStart(GameType gameType, int id)
    {
        GameManager.Instance.GameStart(gameType, id); 
        m_Fsm.ChangeState(State.Game);
    }

    /// <summary>
    /// Drops any Photon connection before the change to Lobby, which runs Game_Exit when coming
    /// from Game.
    /// </summary>
    public void GotoLobby()
    {
        if (PhotonNetwork.IsConnected == true)
        {
            PhotonNetwork.Disconnect();
        }

        m_Fsm.ChangeState(State.Lobby);
    }

    /// <summary>
    /// 첫 시작시 데이터 만들기.
    /// </summary>
    public void CreateFirstUser()
    {
        m_User = new User();
        m_User.CreateFirst();
        SaveLocalData();
    }

    /// <summary>
    /// 로컬 저장 파일 이름 가져오기.
    /// </summary>
    public string GetLocalFileName()
    {
        return Application.persistentDataPath + "/zzzz_" + false.ToString() + ".txt";
    }

    /// <summary>
    /// 로컬 파일 데이터 로딩.
    /// </summary>
    void LoadLocalData()
    {
        try
        {
            string json = UtilFile.ReadDecrypt(GetLocalFileName());
            m_User = JsonConvert.DeserializeObject<User>(json);
            m_User.CreateBySaveData();
        }
        catch (Exception)
        {
            CreateFirstUser();
        }
    }

    public void SaveLocalData(Action<bool> callback = null)
    {
        // Serializes the whole User with Json.NET, encrypts the text and overwrites the save file
        // synchronously.
        string serialize = JsonConvert.SerializeObject(m_User);
        string encrypt = UtilCryption.Encrypt(serialize);
        UtilFile.Write(GetLocalFileName(), encrypt);
    }

    void SaveIphoneRestore()
    {
		string restore = Keychain.GetValue(Global.GetKeyRestore());
		if(!string.IsNullOrEmpty(restore)) {
			restore = UtilCryption.Decrypt(restore);
			User restoreUser = JsonConvert.DeserializeObject<User>(restore);

			//서버는 가방과 복구정보가 따로다.
			//가방을 기준으로 둔다.
			//그에 따라 복구정보를 업데이트 한다.
			for(int i = 0; i < m_User.inventory.Items.Count; i++) {
				if(restoreUser.inventory.GetItem(m_User.inventory.Items[i].Id) != null) {
					Item restoreItem = restoreUser.inventory.GetItem(m_User.inventory.Items[i].Id);
					if (restoreItem != null && m_User.inventory.Items[i].Piece > restoreItem.Piece) {
						restoreItem.Piece = m_User.inventory.Items[i].Piece;
					}
					restoreItem.isNoticeEquip = m_User.inventory.Items[i].isNoticeEquip;
					restoreItem.isNoticeLobby = m_User.inventory.Items[i].isNoticeLobby;
				} else {
					restoreUser.inventory.AddItem(m_User.inventory.Items[i].Id, m_User.inventory.Items[i].Piece);
				}
			}
			if(m_User.history.IsOwnPackage(2) && !restoreUser.history.IsOwnPackage(2)) {
				restoreUser.history.AddOwnPackage(2);
			}
			if(m_User.history.IsOwnPackage(1) && !restoreUser.history.IsOwnPackage(1)) {
				restoreUser.history.AddOwnPackage(1);
			}
			string serialize = JsonConvert.SerializeObject(restoreUser);
			string encrypt = UtilCryption.Encrypt(serialize);
			Keychain.SetValue(Global.GetKeyRestore(),encrypt);
		} else {
			string serialize = JsonConvert.SerializeObject(m_User);
			string encrypt = UtilCryption.Encrypt(serialize);
			Keychain.SetValue(Global.GetKeyRestore(),encrypt);
		}
    }

    /// <summary>
    /// Returns the same encrypted JSON form that SaveLocalData writes, without touching the disk;
    /// SetCurData accepts this form.
    /// </summary>
    public string GetCurData()
    {
        string serialize = JsonConvert.SerializeObject(m_User);
        string encrypt = UtilCryption.Encrypt(serialize);
        return encrypt;
    }

    /// <summary>
    /// Errors from decryption or parsing reach the caller, and the new User is not saved here.
    /// </summary>
    public void SetCurData(string data)
    {        
        string decrypt = UtilCryption.Decrypt(data);
        m_User = JsonConvert.DeserializeObject<User>(decrypt);
        m_User.CreateBySaveData();
    }

    /// <summary>
    /// Escape is only handled in Lobby. With one view open it asks whether to quit and saves first
    /// if the player confirms; with more views open it goes back one view.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)== true)
        {
            if (m_Fsm.State == State.Lobby)
            {   
                if (UIViewManager.Instance.GetCount() == 1)
                {
                    System.Action ok = () =>
                    {
                        SaveLocalData();
                        Application.Quit();
                    };

                    System.Action no = () =>
                    {
                        UtilPush.CancelAllLocalPush();
                    }; 

                    UIViewManager.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(16), ok, no);

                    // The reminder is scheduled as soon as the quit box is shown and is cancelled
                    // if the player answers no.
                    SendLocalPush();
                }

                else
                {
                    UIViewManager.Instance.BackView();
                }
            }
        }

        // Saves only on frames where RegenPlayPoint reports a change.
        if(m_User.stagePlay.RegenPlayPoint() == true)
        {
            SaveLocalData();
        }

        m_User.eventHotDeal.Update(m_User);
    }

    public State GetState()
    {
        return m_Fsm.State;
    }    

    /// <summary>
    /// Returns false after any notice was cancelled this session or while a tutorial plays.
    /// Otherwise it picks the first free box whose timer is at or below zero, so a box with -5
    /// seconds left qualifies. Nothing is recorded, so the same box can show again on a later call.
    /// </summary>
    public bool ShowNoticeBox(System.Action ok)
    {
        if (m_IsNoticeCancel == true)
            return false;

        if (TutorialManager.Instance.IsPlay() == true)
            return false;
        
        ItemBox noticeBox = null;

        for (int i = 0; i < this.User.shop.Boxes.Count; i++)
        {
            var box = this.User.shop.Boxes[i];
            if (box.BoxTable.priceType == PriceType.Free)
            {
                var time = box.GetTimeLeft();
                if (time.TotalSeconds <= 0)
                {
                    noticeBox = box;
                    break;
                }
            }
        }

        // Cancelling any of the three notices sets the shared flag, which is not saved, so all
        // notices stay hidden until the app restarts.
        Action cancel = () =>
            {
                m_IsNoticeCancel = true;
            };

        if (noticeBox != null)
        {
            var viewNotice = SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMessageBoxNotice01), null, null) as UIMessageBoxNotice01;
            var sprite = ResourceManager.Instance.GetSprite(noticeBox.BoxTable.iconName);
            viewNotice.Create(UtilLocal.Get(noticeBox.BoxTable.boxName), UtilLocal.Get(284), UtilLocal.Get(124), sprite, ok, cancel);
            return true;
        }

        return false;
    }

	/// <summary>
	/// Picks the first normal multi table the player's level has reached that has not yet been
	/// noticed; level 10 matches a limitLv of 8 but not 12. The id is marked in history when the
	/// notice is shown, but it only reaches disk at the next save.
	/// </summary>
	public bool ShowNoticeMulti(System.Action ok) {
		User user = AppManager.Instance.User;

		if (m_IsNoticeCancel == true)
			return false;

		if (TutorialManager.Instance.IsPlay() == true)
			return false;

		MultiTable multiTable = null;

		var tables = SingletonMonoBehaviour<TableManager>.Instance.GetMulties(MultiType.Normal);

		for (int i = 0; i < tables.Count; i++)
		{
			var table = tables[i];
			if (user.info.Level >= table.limitLv && user.history.IsNoticeMulti(table.id) == false)
			{
				multiTable = table;
				break;
			}
		}


		if (multiTable != null)
		{
			Action cancel = () =>
				{
					m_IsNoticeCancel = true;
				};
			var viewNotice = SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMessageBoxNotice01), null, null) as UIMessageBoxNotice01;
			var sprite = ResourceManager.Instance.GetSprite(multiTable.iconName);
			viewNotice.Create(UtilLocal.Get(multiTable.groundName), UtilLocal.Get(308), UtilLocal.Get(124), sprite, ok, cancel);
			user.history.AddNoticeMulti(multiTable.id);
			return true;

		}

		return false;
	}

    public bool ShowNoticePin100(System.Action ok) {

		User user = AppManager.Instance.User;

        if (m_IsNoticeCancel == true)
            return false;
        
        if (TutorialManager.Instance.IsPlay() == true)
            return false;

        Action cancel = () =>
            {
                m_IsNoticeCancel = true;
            };

        // Only Pin100 table 1 is checked, and the noticePin100 flag limits this notice to one
        // showing.
        var table = SingletonMonoBehaviour<TableManager>.Instance.GetPin100(1);
        if (table != null && user.info.Level >= table.limitLv && user.history.noticePin100 == false)
        {
            var viewNotice = SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMessageBoxNotice01), null, null) as UIMessageBoxNotice01;
            var sprite = ResourceManager.Instance.GetSprite(table.iconName);
            viewNotice.Create(UtilLocal.Get(table.mapName), UtilLocal.Get(308), UtilLocal.Get(124), sprite, ok, cancel);
            user.history.noticePin100 = true;
            return true;
        }

        return false;
    }

    /// <summary>
    /// On pause the User is saved and a reminder scheduled; on resume every pending local push is
    /// cancelled, so reminders fire only while the app is in the background.
    /// </summary>
    void OnApplicationPause(bool pause)
    {        
        if (pause == true) {
            SaveLocalData();
            SendLocalPush();
        } else {
            UtilPush.CancelAllLocalPush();
        }
    }

    void SendLocalPush()
    {
        if (m_User.option.pushEnable == true)
        {
            var daily = m_User.eventDaily;
            var time = daily.GetLeftTime();
            // The reminder fires 20 minutes after the daily event's remaining time; with 2 hours
            // left it is set for 2 hours 20 minutes.
            time += TimeSpan.FromMinutes(20);

            UtilPush.SendLocalPush(UtilLocal.Get(310), UtilLocal.Get(224), time);
        }
    }
}
