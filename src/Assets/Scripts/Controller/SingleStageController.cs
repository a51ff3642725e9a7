/*
 * Runs one single-player bowling stage as a MonsterLove state machine whose states follow each
 * other: Loading, GameStart, FrameStart, UserInput (or UserInputMoveX during the tutorial),
 * Rolling, CalcScore, RollFinish, TurnFinish and GameFinish. StartGame picks the stage table and
 * loads its map scene. GameStart builds the UI, stage, ball, lane and first rack. Each roll ends
 * when HitEnd counts the fallen pins into m_MeScore. RollFinish then either re-racks, keeps the
 * standing pins, or ends the frame. m_CurFrame is the shared 1-based frame index that every state
 * reads to pick obstacles, pin layouts and scores.
 */
using DG.Tweening;
using MonsterLove.StateMachine;
using Stage;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SingleStageController : BaseGameController
{
	/// <summary>
	/// Current frame, counted from 1; GameStart resets it and TurnFinish_Enter advances it.
	/// </summary>
	private int m_CurFrame = 1;
	private StageTable m_StageTable;
	private UISingleStagePlay m_UIPlay;
	/// <summary>
	/// Seconds spent in the UserInput state, reset on each entry; after 2 seconds the score panel
	/// is hidden.
	/// </summary>
	private float m_UserInputElapsed;
	/// <summary>
	/// Ball x from the previous tutorial update, used to measure how far the player has slid the
	/// ball sideways.
	/// </summary>
	private float m_OldX;
	/// <summary>
	/// Total sideways movement during the tutorial's PlayMoveXBall step; above 0.3 the tutorial
	/// moves on to rolling.
	/// </summary>
	private float m_MoveTotal;
	/// <summary>
	/// Set once the application has been paused, so that a later resume brings up the resume
	/// message box.
	/// </summary>
	private bool m_Pause;

	public override void InitGame ()
	{
	}

	/// <summary>
	/// Tears down everything StartGame and GameStart built: pins, ball, the state machine runner
	/// and the play view.
	/// </summary>
	public override void DestroyGame ()
	{
		for (int i = 0; i < m_Pins.Count; i++) {
			if (m_Pins [i] != null) {
				Destroy (m_Pins [i].gameObject);
				m_Pins [i] = null;
			}
		}

		m_Pins.Clear ();

		if (m_BallController != null) {
			Destroy (m_BallController.gameObject);
			m_BallController = null;
		}

		StateMachineRunner smr = this.GetComponent<StateMachineRunner> ();
		if (smr != null) {
			Destroy (smr);
		}

		SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView (m_UIPlay);
		// In edit mode GameStart never calls LoadStage, so the stage is only destroyed when it was
		// loaded here.
		if (!SingletonMonoBehaviour<StageManager>.Instance.isEdit) {
			SingletonMonoBehaviour<StageManager>.Instance.DestroyStage ();
		}

		if (SingletonMonoBehaviour<TutorialManager>.Instance.IsPlay ()) {
			SingletonMonoBehaviour<TutorialManager>.Instance.ChangeState (TutorialManager.State.PlayEnd);
		}
	}

	public override void StartGame (int id)
	{
		m_CameraController.Init (null);
		SingletonMonoBehaviour<UIViewManager>.Instance.ShowLoading ();

		// StateMachineRunner finds the State_Enter and State_Update methods below by their names,
		// so renaming one silently drops it from the flow.
		var runner = this.gameObject.AddComponent<StateMachineRunner> ();
		m_Fsm = runner.Initialize<BaseGameController.State> (this);
		// The stage table must be set before entering Loading, because Loading_Enter reads
		// mapResource from it.
		m_StageTable = SingletonMonoBehaviour<TableManager>.Instance.GetStage (id);
		m_Fsm.ChangeState (State.Loading);

		// 스테이지 플레이
		UtilAnalytics.StageStart (id);
	}

	// Loading
	void Loading_Enter ()
	{
		// The handler is attached before the load starts so it can't miss the event, and
		// OnSceneLoaded detaches it so later scene loads don't restart the game.
		SceneManager.sceneLoaded += OnSceneLoaded;
		SceneManager.LoadSceneAsync (m_StageTable.mapResource);
	}
		
	void OnSceneLoaded (Scene scene, LoadSceneMode loadSceneMode)
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
		m_Fsm.ChangeState (State.GameStart);
	}

	// GameStart
	IEnumerator GameStart_Enter ()
	{
		// Builds the whole stage once the map scene exists, then moves to FrameStart.
		m_CurFrame = 1;

		User user = SingletonMonoBehaviour<AppManager>.Instance.User;

		user.stagePlay.lastPlayStage = m_StageTable.id;

		// UI
		m_UIPlay = SingletonMonoBehaviour<UIViewManager>.Instance.PushView (typeof(UISingleStagePlay)) as UISingleStagePlay;
		// The play view stays hidden here and is only revealed during frame 1 of FrameStart, after
		// the camera preview.
		m_UIPlay.mainRoot.SetActive (false);
		m_UIPlay.gameObject.SetActive (false);

		m_UIPlay.ActiveScore (false);

		// 스테이지 생성
		if (!SingletonMonoBehaviour<StageManager>.Instance.isEdit) {
			// LoadStage must run before curStageData is read on the next lines.
			SingletonMonoBehaviour<StageManager>.Instance.LoadStage (m_StageTable);
		}

		m_UIPlay.goal.SetStageNum (m_StageTable.id);
		StageData stageData = SingletonMonoBehaviour<StageManager>.Instance.curStageData;
		m_UIPlay.goal.Init (stageData.goalTotalScore, stageData.goalTotalScore2, stageData.goalTotalScore3);

		// Any ball from an earlier run is destroyed before the equipped ball is instantiated.
		if (m_BallController != null) {
			Destroy (m_BallController.gameObject);
			m_BallController = null;
		}

		// 캐릭터/레일 만들기
		ItemInventory.ItemSlot ballSlot = user.inventory.GetSlot (ItemType.Ball);
		ItemInventory.ItemSlot laneSlot = user.inventory.GetSlot (ItemType.Lane);

		GameObject ballObj = SingletonMonoBehaviour<ResourceManager>.Instance.LoadAndInstantiate ("Ball/" + ballSlot.ItemTable.ResourceName);
		m_BallController = ballObj.GetComponent<BallController> ();

		// The lane is only changed when a lane item is equipped.
		if (laneSlot.ItemTable != null) {
			ChangeLane (laneSlot.ItemTable.ResourceName);
		}

		// BGM
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGMRandom (new List<string> () {
			"bgm_ingame1",
			"bgm_ingame2",
			"bgm_ingame3",
			"bgm_ingame4"
		});

		m_CurFrame = 1;
		stageData.ShowObstacle (m_CurFrame);

		// 점수판
		m_MeScore.Init (stageData.FrameDatas.Count, 10);

		m_UIPlay.Init (stageData.FrameDatas.Count);

		// 핀 만들기
		if (stageData.IsPins (m_CurFrame)) {
			// A frame with stage-defined pin positions uses the Random pin UI; otherwise the
			// standard ten-pin rack and the HitZone UI are used.
			m_UIPlay.pin.Init (UIPin.PinType.Random);
			CreatePins (stageData.GetPinPosition (m_CurFrame));
		} else {
			m_UIPlay.pin.Init (UIPin.PinType.HitZone);
			CreatePins ();
		}

		// The goal bar is scaled to 30 points per frame, the most a frame can score, so 10 frames
		// give a range of 300.
		m_UIPlay.goal.SetGoal (m_MeScore.TotalScore, stageData.FrameDatas.Count * 30);

		SingletonMonoBehaviour<UIViewManager>.Instance.StopLoading ();
		m_Fsm.ChangeState (State.FrameStart);
		yield return null;
	}

	/// <summary>
	/// Frame 1 already has its pins from GameStart, so pins are only rebuilt here for later frames,
	/// after a 0.1 second wait.
	/// </summary>
	IEnumerator FrameStart_Enter ()
	{
		StageData curStageData = SingletonMonoBehaviour<StageManager>.Instance.curStageData;
		curStageData.gameObject.SetActive (true);
		curStageData.ShowObstacle (m_CurFrame);

		if (m_CurFrame > 1) {
			yield return new WaitForSeconds (0.1f);
			StageData stageData = SingletonMonoBehaviour<StageManager>.Instance.curStageData;
			if (stageData.IsPins (m_CurFrame)) {
				CreatePins (stageData.GetPinPosition (m_CurFrame));
			} else {
				CreatePins ();
			}
		}

		// A 3 second camera preview runs before each frame; frame 1 adds the goal notice (1 s) and
		// reveals the main UI (0.5 s).
		m_CameraController.Preview ();
		yield return new WaitForSeconds (3.0f);

		if (m_CurFrame == 1) {
			m_UIPlay.gameObject.SetActive (true);

			StageData stageData = SingletonMonoBehaviour<StageManager>.Instance.curStageData;
			m_UIPlay.goalNotice.Show (m_StageTable.id, stageData.goalTotalScore, stageData.goalTotalScore2, stageData.goalTotalScore3);
			yield return new WaitForSeconds (1.0f);

			m_UIPlay.mainRoot.SetActive (true);
			yield return new WaitForSeconds (0.5f);
		}

		SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowFrameNotice (m_CurFrame.ToString ());
		m_UIPlay.SetFrame (m_CurFrame);

		// 첫 레일은 튜토리얼.
		if (TutorialManager.State.TutorialStart == SingletonMonoBehaviour<TutorialManager>.Instance.GetState ()) {
			List<int> scoreList = m_MeScore.GetFrameScore (1);

			if (scoreList != null && scoreList.Count == 0) {
				m_Fsm.ChangeState (State.UserInputMoveX);
				SingletonMonoBehaviour<TutorialManager>.Instance.ChangeState (TutorialManager.State.PlayWelcome);
			}
		} else {
			m_Fsm.ChangeState (State.UserInput);
		}

		yield return null;
	}

	// Create Pins
	private void CreatePins ()
	{
		for (int i = 0; i < m_Pins.Count; i++) {
			if (m_Pins [i] != null) {
				Destroy (m_Pins [i].gameObject);
			}
		}

		m_Pins.Clear ();

		CreateSinglePins ();

		List<int> remains = new List<int> ();

		for (int i = 0; i < m_Pins.Count; i++) {
			remains.Add (m_Pins [i].PinNumber);
		}

		m_UIPlay.SetRemainPins (remains);
	}

	// UserInput
	void UserInput_Enter ()
	{
		m_UserInputElapsed = 0.0f;

		// 캐릭터
		m_CameraController.Init ();
		m_BallController.Init ();
		m_BallController.gameObject.SetActive (true);

		m_CameraController.Init (m_BallController.transform);
		// Input is reset at the ball's starting height each time a roll is set up.
		InitInput (m_BallController.transform.position.y);
	}

	void UserInput_Update ()
	{
		bool isSwipe = UpdateInput ();

		// A swipe launches the ball; the elapsed timer below still runs on that same update.
		if (isSwipe) {
			m_Fsm.ChangeState (State.Rolling);
		}

		m_UserInputElapsed += Time.deltaTime;

		if (m_UserInputElapsed >= 2.0f) {
			m_UIPlay.score.SetActive (false);
		}
	}

	// User X
	void UserInputMoveX_Enter ()
	{
		// 캐릭터
		m_CameraController.Init ();
		m_BallController.Init ();
		m_BallController.gameObject.SetActive (true);

		m_CameraController.Init (m_BallController.transform);
		InitInput (m_BallController.transform.position.y);
	}

	/// <summary>
	/// Only sideways ball movement is handled here; rolling starts once the tutorial switches to
	/// UserInput.
	/// </summary>
	void UserInputMoveX_Update ()
	{
		UpdateInputX ();

		if (SingletonMonoBehaviour<TutorialManager>.Instance.GetState () == TutorialManager.State.PlayMoveXBall) {
			// The distance is added only while the tutorial is in PlayMoveXBall, and m_OldX is
			// updated only in that same step.
			m_MoveTotal += Mathf.Abs (m_OldX - m_BallController.transform.position.x);
			if (m_MoveTotal > 0.3f) {
				m_Fsm.ChangeState (State.UserInput);
				SingletonMonoBehaviour<TutorialManager>.Instance.ChangeState (TutorialManager.State.PlayRollBallNotice);
			}

			m_OldX = m_BallController.transform.position.x;
		}
	}


	// Rolling
	void Rolling_Enter ()
	{
		m_CameraController.Shot (m_BallController.transform);
		InitSpin ();

		SingletonMonoBehaviour<TutorialManager>.Instance.ChangeState (TutorialManager.State.PlaySpinBall);
		m_UIPlay.score.SetActive (false);
	}

	void Rolling_Update ()
	{
		float inputSpin = UpdateSpin ();

		List<int> scoreList = m_MeScore.GetFrameScore (1);
		// Spin hints only start after frame 1 has at least one roll. With touch spin, the spin
		// notice is shown when the spin stays within 0 to 0.0025 during the check step. Any other
		// spin type skips straight to the complete notice.
		if (scoreList != null && scoreList.Count >= 1) {
			Option.SpinType type = SingletonMonoBehaviour<AppManager>.Instance.User.option.spinType;

			if (type == Option.SpinType.Touch) {
				if (TutorialManager.State.PlaySpinNoticeCheck == SingletonMonoBehaviour<TutorialManager>.Instance.GetState ()
				    && inputSpin >= 0f && inputSpin <= 0.0025f) {
					SingletonMonoBehaviour<TutorialManager>.Instance.ChangeState (TutorialManager.State.PlaySpinNotice);
				}
			} else {
				SingletonMonoBehaviour<TutorialManager>.Instance.ChangeState (TutorialManager.State.PlayCompleteNotice);
			}
		}
	}

	public override void HitGutter ()
	{
		SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowTextNotice (UtilLocal.Get (105));

		m_CameraController.HitGutter02 ();
	}

	public override void StopCamera ()
	{
		m_CameraController.Stop ();
	}

	public override void HitFirstPin ()
	{
		// The hit-pin camera move only plays when the ball is in the hit zone.
		if (m_BallController.IsHitZone ()) {
			m_CameraController.HitPin ();
		}
	}

	public override void HitEnd ()
	{
		// Scoring starts only from Rolling, so further HitEnd calls during CalcScore or later are
		// ignored and a roll is never counted twice.
		if (m_Fsm.State == State.Rolling) {
			m_Fsm.ChangeState (State.CalcScore);

			StartCoroutine (CoCalcScore (false));
		}
	}

	/// <summary>
	/// Hides the ball and resets it so the next UserInput_Enter can reuse it.
	/// </summary>
	private void DespawnBall ()
	{
		m_BallController.Despawn ();
		m_BallController.Init ();
		m_BallController.gameObject.SetActive (false);	
	}

	/// <summary>
	/// Counts fallen pins, destroys them and keeps the standing ones. For example, with ten pins
	/// where 7 fall, 7 is added to the frame and the remaining numbers, such as 4, 7 and 10, go to
	/// the UI. Pin numbers keep their gaps.
	/// </summary>
	IEnumerator CoCalcScore (bool isDelay = true)
	{
		m_UIPlay.score.SetActive (true);

		if (isDelay)
			yield return new WaitForSeconds (2.0f);

		DespawnBall ();

		int fallCount = 0;

		List<PinController> removePins = new List<PinController> ();

		for (int i = 0; i < m_Pins.Count; i++) {
			if (m_Pins [i].IsKnockDown ()) {
				removePins.Add (m_Pins [i]);
				fallCount++;
			} else {
				// Standing pins are reset in place for the next roll.
				m_Pins [i].Init ();
			}
		}

		for (int i = 0; i < removePins.Count; i++) {
			Destroy (removePins [i].gameObject);
		}

		// The fallen pins are also taken out of m_Pins, so later loops never touch destroyed
		// objects.
		m_Pins.RemoveAll (removePins.Contains);

		List<int> remains = new List<int> ();

		for (int i = 0; i < m_Pins.Count; i++) {
			remains.Add (m_Pins [i].PinNumber);
		}

		m_MeScore.AddScore (m_CurFrame, removePins.Count);

		m_UIPlay.SetRemainPins (remains);

		BowlingScore.KnockDown knockDown = m_MeScore.GetKnockDown (m_CurFrame);
		// The plain pin count is shown only when the roll earned no named result such as a spare
		// or strike.
		if (knockDown == BowlingScore.KnockDown.Nothing) {
			SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowKnockDownPins (removePins.Count);
		}

		m_Fsm.ChangeState (State.RollFinish);
	}

	IEnumerator RollFinish_Enter ()
	{
		m_UIPlay.SetScore (m_MeScore);

		StageData stageData = SingletonMonoBehaviour<StageManager>.Instance.curStageData;
		m_UIPlay.goal.SetGoal (m_MeScore.TotalScore, stageData.FrameDatas.Count * 30);

		BowlingScore.KnockDown knockDown = m_MeScore.GetKnockDown (m_CurFrame);
		SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowKnockDown (knockDown, m_MeScore.GetFrameLastScore (m_CurFrame), m_MeScore.TotalScore);

		// 기록
		History history = SingletonMonoBehaviour<AppManager>.Instance.User.history;

		// Spares and strikes of all levels (Strike1 through Strike6) are counted into the player's
		// stage history.
		if (knockDown == BowlingScore.KnockDown.Spare) {
			history.stage.spareCount++;
		} else if (knockDown >= BowlingScore.KnockDown.Strike1 && knockDown <= BowlingScore.KnockDown.Strike6) {
			history.stage.strikeCount++;
		}

		yield return new WaitForSeconds (1.5f);

		// The frame either ends, continues with the standing pins, or gets a fresh rack when every
		// pin fell but the frame goes on.
		if (m_MeScore.IsTurnEnd (m_CurFrame)) {
			m_Fsm.ChangeState (State.TurnFinish);
		} else {
			if (m_Pins.Count > 0) {
				m_Fsm.ChangeState (State.UserInput);

				StageData curStageData = SingletonMonoBehaviour<StageManager>.Instance.curStageData;
				curStageData.RestartPlayerMaker (m_CurFrame);
			} else {
				// 핀 만들기
				if (stageData.IsPins (m_CurFrame)) {
					CreatePins (stageData.GetPinPosition (m_CurFrame));
				} else {
					CreatePins ();
				}

				m_Fsm.ChangeState (State.UserInput);
			}
		}

		if (TutorialManager.State.PlaySpinNoticeCheck == SingletonMonoBehaviour<TutorialManager>.Instance.GetState ()
		    || TutorialManager.State.PlaySpinNotice == SingletonMonoBehaviour<TutorialManager>.Instance.GetState ()) {
			// The spin tutorial finishes once at least two rolls have been made.
			if (m_MeScore.GetRollCount () >= 2) {
				SingletonMonoBehaviour<TutorialManager>.Instance.ChangeState (TutorialManager.State.PlayCompleteNotice);
			}
		}

		yield return null;
	}

	IEnumerator TurnFinish_Enter ()
	{
		// Moves to the next frame unless the score says the game is over.
		if (!m_MeScore.IsGameEnd (m_CurFrame)) {
			m_CurFrame++;
			m_Fsm.ChangeState (State.FrameStart);
		} else {
			m_Fsm.ChangeState (State.GameFinish);
		}
		yield return null;
	}

	IEnumerator GameFinish_Enter ()
	{
		m_CameraController.Init ();
		yield return new WaitForSeconds (1.0f);

		SingletonMonoBehaviour<GameManager>.Instance.GameEnd ();

		UISingleStageResult result = (UISingleStageResult)SingletonMonoBehaviour<UIViewManager>.Instance.PushView (typeof(UISingleStageResult));
		result.SetResult (m_MeScore, m_StageTable);
		yield return null;
	}

	/// <summary>
	/// Racks pins at stage-given positions, numbered 1 to n in list order, replacing any existing
	/// pins, and updates the remaining-pin UI.
	/// </summary>
	private void CreatePins (List<Vector3> positions)
	{
		for (int i = 0; i < m_Pins.Count; i++) {
			if (m_Pins [i] != null) {
				Destroy (m_Pins [i].gameObject);
			}
		}

		m_Pins.Clear ();

		for (int i = 0; i < positions.Count; i++) {
			GameObject pinPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.LoadPrefab ("Pin/Item_Pin_01");
			GameObject pinObj = Instantiate (pinPrefab, positions [i], Quaternion.identity);

			PinController pinController = pinObj.GetComponent<PinController> ();
			pinController.PinNumber = i + 1;

			pinController.Init ();
			m_Pins.Add (pinController);
		}

		List<int> remains = new List<int> ();

		for (int i = 0; i < m_Pins.Count; i++) {
			remains.Add (m_Pins [i].PinNumber);
		}

		m_UIPlay.SetRemainPins (remains);
	}

	/// <summary>
	/// Only adds pins; callers must clear m_Pins first, as CreatePins does.
	/// </summary>
	private void CreateSinglePins ()
	{
		// 핀 세팅
		List<Vector3> pinPosList = Get10PinPositions ();

		for (int i = 0; i < pinPosList.Count; i++) {
			GameObject pinPrefab = SingletonMonoBehaviour<ResourceManager>.Instance.LoadPrefab ("Pin/Item_Pin_01");
			GameObject pinObj = Instantiate (pinPrefab, pinPosList [i], Quaternion.identity);

			PinController pinController = pinObj.GetComponent<PinController> ();
			pinController.PinNumber = i + 1;

			pinController.Init ();
			m_Pins.Add (pinController);
		}
	}

	private void Update ()
	{
		// Android 백 버튼
		if (Input.GetKeyDown (KeyCode.Escape)) {
			UIView view = SingletonMonoBehaviour<UIViewManager>.Instance.GetFrontView ();

			// On the play view, Escape asks for confirmation before leaving for the lobby. On any
			// other view it just goes back one view.
			if (view.GetType () == typeof(UISingleStagePlay)) {
				// 홈으로 가기.
				System.Action ok = () => {
					SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll ();

					// Outside the tutorial the stage list is reopened over the lobby; inside it,
					// the tutorial is ended and only the lobby is shown.
					if (!SingletonMonoBehaviour<TutorialManager>.Instance.IsPlay ()) {
						SingletonMonoBehaviour<UIViewManager>.Instance.PushView (typeof(UILobby));
						SingletonMonoBehaviour<UIViewManager>.Instance.PushView (typeof(UIStageList));
					} else {
						SingletonMonoBehaviour<TutorialManager>.Instance.ChangeState (TutorialManager.State.PlayEnd);
						SingletonMonoBehaviour<UIViewManager>.Instance.PushView (typeof(UILobby));
					}

					SingletonMonoBehaviour<AppManager>.Instance.GotoLobby ();
				};

				System.Action cancel = () => {

				};

				SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox (UtilLocal.Get (199), UtilLocal.Get (53), ok, cancel);
			} else {
				SingletonMonoBehaviour<UIViewManager>.Instance.BackView ();
			}
		}
	}

	private void OnApplicationPause (bool pause)
	{
		if (pause) {
			m_Pause = true;
		}

		// On resuming from a pause, unless the game is finished, any open message box is replaced
		// and time is frozen until the player presses OK.
		if (!pause && m_Pause && m_Fsm.State != State.GameFinish) {
			UIMessageBox msg = SingletonMonoBehaviour<UIViewManager>.Instance.Find (typeof(UIMessageBox)) as UIMessageBox;

			if (msg != null) {
				SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView (msg);
			}

			Time.timeScale = 0.0f;

			System.Action ok = () => {
				Time.timeScale = 1.0f;
			};

			SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox (UtilLocal.Get (199), UtilLocal.Get (99), ok);
		}
	}
}
