/*
 * Runs a single-player bowling mode as a state machine driven by a StateMachineRunner. StartGame
 * loads the Map04 scene, then GameStart sets up the play view, ball, lane, pins and score. Play
 * then cycles through FrameStart, UserInput, Rolling, CalcScore and RollFinish until the score
 * object reports that the turn and then the game have ended. Ball events arrive through the
 * overridden HitGutter, HitFirstPin and HitEnd callbacks, and only a call made during Rolling
 * starts scoring. Knocked-down pins are destroyed after each roll and the rest stay for the next
 * one, while CreatePins rebuilds the full set for a new frame or once every pin is down.
 */
using System.Collections;
using System.Collections.Generic;
using MonsterLove.StateMachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class SinglePin100Controller : BaseGameController
{
	/// <summary>
	/// One-based index of the current frame, passed to every score query; GameStart_Enter resets it
	/// to 1.
	/// </summary>
	int m_CurFrame = 1;
	/// <summary>
	/// Sets the number of frames for both the play view and the score object.
	/// </summary>
	int m_TotalFrame = 2;

	SinglePin100Table m_Pin100Table;
	UISinglePin100Play m_UIPlay;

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

		// Removing the runner stops it from driving this component's state methods after teardown.
		var runner = GetComponent<StateMachineRunner>();
		if (runner != null)
			Destroy(runner);

		if (m_UIPlay != null)
			SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(m_UIPlay);
	}

	public override void StartGame(int id)
	{
		SingletonMonoBehaviour<UIViewManager>.Instance.ShowLoading();

		var runner = gameObject.AddComponent<StateMachineRunner>();
		m_Fsm = runner.Initialize<State>(this);
		// The table row is always fetched with the key 1.
		m_Pin100Table = TableManager.Instance.GetPin100(1);
		m_Fsm.ChangeState(State.Loading);
	}

	void Loading_Enter()
	{
		// Subscribing before LoadScene lets the handler see this load; OnSceneLoaded unsubscribes
		// at once, so later scene loads do not restart GameStart.
		SceneManager.sceneLoaded += OnSceneLoaded;
		SceneManager.LoadScene("Map04");
	}

	void OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;

		m_Fsm.ChangeState(State.GameStart);
	}

	void GameStart_Enter()
	{
		var user = AppManager.Instance.User;

		m_UIPlay = SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UISinglePin100Play)) as UISinglePin100Play;
		m_UIPlay.Init(m_TotalFrame, m_Pin100Table);

		var ballSlot = user.inventory.GetSlot(ItemType.Ball);
		var laneSlot = user.inventory.GetSlot(ItemType.Lane);

		var ball = SingletonMonoBehaviour<ResourceManager>.Instance.LoadAndInstantiate("Ball/" + ballSlot.ItemTable.ResourceName);
		m_BallController = ball.GetComponent<BallController>();

		// The lane is only changed when a lane item is equipped.
		if (laneSlot.ItemTable != null)
			ChangeLane(laneSlot.ItemTable.ResourceName);

		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGMRandom(new List<string>()
			{ "bgm_ingame1", "bgm_ingame2", "bgm_ingame3", "bgm_ingame4" });

		CreatePins();

		m_CurFrame = 1;
		m_MeScore.Init(m_TotalFrame, 100);
		m_UIPlay.SetScore(m_MeScore, m_Pin100Table);

		SingletonMonoBehaviour<UIViewManager>.Instance.StopLoading();
		m_Fsm.ChangeState(State.FrameStart);
		UtilAnalytics.Pin100Start();
	}

	IEnumerator FrameStart_Enter()
	{
		SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowFrameNotice(m_CurFrame.ToString());
		m_UIPlay.SetFrame(m_CurFrame);

		// FrameStart moves straight on to UserInput, so the frame notice and input setup happen
		// together.
		m_Fsm.ChangeState(State.UserInput);
		yield return null;
	}

	/// <summary>
	/// Seconds spent in UserInput; once it reaches 2 the score panel is hidden while the player
	/// aims.
	/// </summary>
	float m_UserInputElapsed;

	void UserInput_Enter()
	{
		m_UserInputElapsed = 0f;
		m_BallController.Init();
		m_BallController.gameObject.SetActive(true);
		m_CameraController.Init(m_BallController.transform);

		InitInput(m_BallController.transform.position.y);
	}

	void UserInput_Update()
	{
		var isSwipe = UpdateInput();
		if (isSwipe == true)
		{
			m_Fsm.ChangeState(State.Rolling);
		}

		m_UserInputElapsed += Time.deltaTime;
		if (m_UserInputElapsed >= 2f)
		{
			m_UIPlay.score.SetActive(false);
		}
	}

	void Rolling_Enter()
	{
		m_UIPlay.score.SetActive(false);
		m_CameraController.ShotPin100(m_BallController.transform);

		// Spin is set up here, then advanced on each physics step by Rolling_FixedUpdate.
		InitSpin();
	}

	void Rolling_FixedUpdate()
	{
		UpdateSpin();
	}

	public override void HitGutter()
	{
		SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowTextNotice(UtilLocal.Get(105));
		m_CameraController.HitGutter();
	}

	public override void StopCamera()
	{
		m_CameraController.Stop();
	}

	public override void HitFirstPin()
	{
		m_CameraController.HitPin();

		// The state check lets only the first scoring trigger count; later pin hits during
		// CalcScore only move the camera.
		if (m_Fsm.State == State.Rolling)
		{
			m_Fsm.ChangeState(State.CalcScore);
			m_UIPlay.score.SetActive(true);

			// Scoring waits 3.5 seconds for the pins to finish falling, whereas HitEnd scores at
			// once. Invoke looks the method up by its name string, so renaming CalcScore breaks
			// this call.
			Invoke("CalcScore", 3.5f);
		}
	}

	public override void HitEnd()
	{
		if (m_Fsm.State == State.Rolling)
		{
			m_UIPlay.score.SetActive(true);
			m_Fsm.ChangeState(State.CalcScore);
			CalcScore();
		}
	}

	void DespawnBall()
	{
		if (m_BallController != null)
		{
			m_BallController.Despawn();
			m_BallController.Init();
			m_BallController.gameObject.SetActive(false);
		}
	}

	void CalcScore()
	{
		DespawnBall();

		// 쓰러진 핀은 제거한다.
		var knockDownPins = new List<PinController>();
		// Knocked-down pins are gathered first and then destroyed and removed, so m_Pins is not
		// changed while it is being iterated.
		for (int i = 0; i < m_Pins.Count; i++)
		{
			if (m_Pins[i].IsKnockDown() == true)
			{
				knockDownPins.Add(m_Pins[i]);
			}
		}

		for (int i = 0; i < knockDownPins.Count; i++)
		{
			GameObject.Destroy(knockDownPins[i].gameObject);
		}

		m_Pins.RemoveAll(knockDownPins.Contains);

		// 남은 핀 넘버.
		var pins = new List<int>();
		for (int i = 0; i < m_Pins.Count; i++)
		{
			pins.Add(m_Pins[i].PinNumber);
			// Surviving pins are reset so that they count as standing for the next roll.
			m_Pins[i].Init();
		}

		m_UIPlay.SetRemainPins(pins);

		// For example, 3 pins down in frame 1 becomes AddScore(1, 3).
		m_MeScore.AddScore(m_CurFrame, knockDownPins.Count);
		var knockdown = m_MeScore.GetKnockDown(m_CurFrame);

		// The pin-count notice appears only for a Normal result; other results are shown by
		// RollFinish_Enter.
		if (knockdown == BowlingScore.KnockDown.Normal)
		{
			SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowKnockDownPins(knockDownPins.Count);
		}

		if (knockDownPins.Count > 0)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_totalscore", 1f);
		}

		m_Fsm.ChangeState(State.RollFinish);
	}

	IEnumerator RollFinish_Enter()
	{
		m_UIPlay.SetScore(m_MeScore, m_Pin100Table);

		var knockDown = m_MeScore.GetKnockDown(m_CurFrame);
		SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowKnockDown
			(knockDown, m_MeScore.GetFrameLastScore(m_CurFrame), m_MeScore.TotalScore);

		yield return new WaitForSeconds(2f);

		m_UIPlay.SetScore(m_MeScore, m_Pin100Table);

		// A finished turn goes to TurnFinish; otherwise the player rolls again at the remaining
		// pins, or at a fresh set if all were knocked down.
		if (m_MeScore.IsTurnEnd(m_CurFrame) == true)
		{
			m_Fsm.ChangeState(State.TurnFinish);
		}
		else if (m_Pins.Count > 0)
		{
			m_Fsm.ChangeState(State.UserInput);
		}
		else
		{
			CreatePins();
			m_Fsm.ChangeState(State.UserInput);
		}

		yield return null;
	}

	IEnumerator TurnFinish_Enter()
	{
		// While the game is not over, the frame advances and the pins are rebuilt before
		// FrameStart.
		if (m_MeScore.IsGameEnd(m_CurFrame) == false)
		{
			m_CurFrame++;
			CreatePins();
			m_Fsm.ChangeState(State.FrameStart);
		}
		else
		{
			m_Fsm.ChangeState(State.GameFinish);
		}

		yield return null;
	}

	IEnumerator GameFinish_Enter()
	{
		// Passing null detaches the camera from the ball before the result view is shown.
		m_CameraController.Init(null);
		yield return new WaitForSeconds(0.5f);

		SingletonMonoBehaviour<GameManager>.Instance.GameEnd();
		var resultScript = SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UISinglePin100Result)) as UISinglePin100Result;
		resultScript.SetResult(m_MeScore.TotalScore, m_Pin100Table);

		UtilAnalytics.Pin100Complete();
		yield return null;
	}

	void CreatePins()
	{
		// Any existing pins are destroyed first, so calling this twice never leaves duplicate
		// pins.
		for (int i = 0; i < m_Pins.Count; i++)
		{
			if (m_Pins[i] != null)
			{
				Destroy(m_Pins[i].gameObject);
			}
		}

		m_Pins.Clear();

		CreateSinglePins();

		var pins = new List<int>();
		for (int i = 0; i < m_Pins.Count; i++)
		{
			pins.Add(m_Pins[i].PinNumber);
		}

		m_UIPlay.SetRemainPins(pins);
	}

	void CreateSinglePins()
	{
		var positions = GetPin100Positions();

		for (int i = 0; i < positions.Count; i++)
		{
			var prefab = SingletonMonoBehaviour<ResourceManager>.Instance.LoadPrefab("Pin/Item_Pin_01");
			var pin = Instantiate(prefab, positions[i], Quaternion.identity);
			var pinController = pin.GetComponent<PinController>();
			// Pin numbers follow the position order, 1 to the number of positions; these are the
			// numbers sent to SetRemainPins.
			pinController.PinNumber = i + 1;
			pinController.Init();
			m_Pins.Add(pinController);
		}
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape asks for confirmation before going to the lobby on the play and result views;
			// cancel does nothing, and any other front view simply goes back.
			if (SingletonMonoBehaviour<UIViewManager>.Instance.GetFrontView().GetType() == typeof(UISinglePin100Play))
			{
				System.Action okCallback = () =>
				{
					SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
					SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILobby));
					AppManager.Instance.GotoLobby();
				};

				System.Action cancelCallback = () =>
				{
				};

				SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(53), okCallback, cancelCallback);
			}
			else if (SingletonMonoBehaviour<UIViewManager>.Instance.GetFrontView().GetType() == typeof(UISinglePin100Result))
			{
				System.Action okCallback = () =>
				{
					SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
					SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILobby));
					AppManager.Instance.GotoLobby();
				};

				System.Action cancelCallback = () =>
				{
				};

				SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(76), okCallback, cancelCallback);
			}
			else
			{
				SingletonMonoBehaviour<UIViewManager>.Instance.BackView();
			}
		}
	}

	bool m_Pause;
	/// <summary>
	/// The pause flag is set when the app is paused. On resume it is cleared unless the game is
	/// already finished, and any open message box is replaced by a prompt while time is frozen
	/// until OK sets timeScale back to 1.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			m_Pause = true;
		}

		if (pause == false && m_Pause)
		{
			if (m_Fsm.State != State.GameFinish)
			{
				m_Pause = false;

				var view = SingletonMonoBehaviour<UIViewManager>.Instance.Find(typeof(UIMessageBox)) as UIMessageBox;
				if (view != null)
				{
					SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(view);
				}


				Time.timeScale = 0f;

				System.Action okCallback = () =>
				{
					Time.timeScale = 1f;
				};

				SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(99), okCallback);
			}
		}
	}
}
