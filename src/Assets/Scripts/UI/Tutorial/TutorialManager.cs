/*
 * Drives the first-run tutorial as a MonsterLove state machine over State. Its handlers are the
 * methods named after each member with _Enter, _Update, _LateUpdate or _Exit. Progress lives in
 * the user's Tutorial record from AppManager: Init resumes the machine at the saved state, and
 * ChangeState moves only forward in enum order. That order therefore defines the sequence and the
 * IsPlay, IsShop, IsOpenBox and IsProgress ranges. Many steps show a localized notice, animate the
 * hand pointer with DOTween and wait for a tap; some freeze Time.timeScale while waiting.
 * ShowText, SetFocus and ShowFocusTargetText manage the shared touch blockers and highlight.
 */
using DG.Tweening;
using MonsterLove.StateMachine;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : SingletonMonoBehaviour<TutorialManager>
{
    [Serializable]
    public class FocusTarget
    {
        /// <summary>
        /// Holds a State member name as text; GetTarget matches it against state.ToString().
        /// </summary>
        public string state;
        public RectTransform target;
    }

    /// <summary>
    /// Saved data stores these by name, so renaming a member changes the saved form, while
    /// reordering changes which states count as ahead of others.
    /// </summary>
    public enum State
    {
        TutorialStart,

        PlayWelcome,
        PlayInputNotice,
        PlayMoveXBallNotice,
        PlayMoveXBall,
        PlayRollBallNotice,
        PlayRollBall,
        PlaySelectSpin,
        PlaySpinBall,
        PlaySpinNoticeCheck,
        PlaySpinNotice,
        PlayCompleteNotice,
        PlayEnd,

        ShopNoticeStart,
        ShopNoticeEnd,

        OpenBoxGetPiece,
        OpenBoxCompleteItem,
        OpenBoxGotoEquip,

        TutorialEnd,
    }

    public List<FocusTarget> focusTargets;

    StateMachine<State>     m_Fsm;
    
    public GameObject		noTouch;
    public GameObject		noTouchFocus;
    public UITutorialNotice charNotice01;
    public Transform        hand01;
    public UITutorialSelectSpin selectSpin;
    public GameObject       gyro;

    Tutorial                m_Tutorial;

    public override void Init()
    {
        // Reuses an existing runner or adds one. Passing this lets the runner find the handler
        // methods on this class.
        var runner = base.GetComponent<StateMachineRunner>();
        if (runner == null)
        {
            runner = base.gameObject.AddComponent<StateMachineRunner>();
        }
        m_Fsm = runner.Initialize<State>(this);
        m_Tutorial = SingletonMonoBehaviour<AppManager>.Instance.User.tutorial;

        // A fresh record holds the enum default, TutorialStart (value 0), so new players start at
        // the beginning.
        m_Fsm.ChangeState(m_Tutorial.curState);
    }

    public void Save()
    {
        SingletonMonoBehaviour<AppManager>.Instance.SaveLocalData();
    }

    public bool IsPlay()
    {
        // True from TutorialStart through PlayCompleteNotice.
        if (m_Tutorial.curState < State.PlayEnd)
            return true;

        return false;
    }

    public bool IsShop()
    {
        if (m_Tutorial.curState >= State.ShopNoticeStart && m_Tutorial.curState <= State.ShopNoticeEnd)
            return true;

        return false;
    }

    public bool IsOpenBox()
    {
        if (m_Tutorial.curState >= State.OpenBoxGetPiece && m_Tutorial.curState <= State.OpenBoxGotoEquip)
            return true;

        return false;
    }

    public bool IsProgress()
    {
        if (m_Tutorial.curState < State.TutorialEnd)
            return true;

        return false;
    }

    public void ChangeState(State state)
    {
        // Ignores equal or earlier states. For example, from PlayInputNotice a request for
        // PlayWelcome is dropped, and repeated taps in one state do not re-enter it; later states
        // may be skipped to directly.
        if (m_Tutorial.curState < state)
        {
            m_Fsm.ChangeState(state);
            m_Tutorial.curState = state;
        }
    }

    public State GetState()
    {
        return m_Fsm.State;
    }

    public bool CheckPlay()
    {
        // When the play section is unfinished, starts stage 1 so the tutorial runs inside real
        // gameplay.
        if (m_Tutorial.curState < State.PlayEnd)
        {
            SingletonMonoBehaviour<AppManager>.Instance.GameStart(GameType.Stage, 1);
            return true;
        }
        return false;
    }

    // Tutorial Start
    void TutorialStart_Enter()
    {
        UtilAnalytics.TutorialBegin();
    }
    
    // Play Ready Notice
    void PlayWelcome_Enter()
    {
        ShowText(UtilLocal.Get(173), true);
    }
    void PlayWelcome_Update()
    {
        // Advances on button release, while the following states react to button press.
        if (Input.GetMouseButtonUp(0) == true)
        {
            ChangeState(State.PlayInputNotice);
        }
    }

    // Play Input Notice 
    void PlayInputNotice_Enter()
    {
        ShowText(UtilLocal.Get(174), true);
    }

    void PlayInputNotice_Update()
    {
        if (Input.GetMouseButtonDown(0) == true)
        {
            ChangeState(State.PlayMoveXBallNotice);
        }
    }

    void PlayInputNotice_Exit()
    {
        ShowText(string.Empty, false);
    }

    // Play Move XBall Notice
    void PlayMoveXBallNotice_Enter()
    {
        ShowText(UtilLocal.Get(175), true);
        hand01.gameObject.SetActive(true);

        hand01.DOPause();
        hand01.localPosition = Vector3.zero;
        // Puts the hand at local (-200, -300); the yoyo then sweeps it 400 right and back each
        // second, covering x from -200 to 200.
        hand01.localPosition -= (Vector3.right * 200.0f + Vector3.up * 300.0f);
        hand01.DOBlendableLocalMoveBy(Vector3.right * 400.0f, 1.0f, false).SetLoops(-1, LoopType.Yoyo);
    }

    void PlayMoveXBallNotice_Update()
    {
        if (Input.GetMouseButtonDown(0) == true)
        {
            // The hand stays visible through PlayMoveXBall and is hidden when that state exits.
            ShowText(string.Empty, false);
            ChangeState(State.PlayMoveXBall);
        }
    }

    // Play Move XBall
    void PlayMoveXBall_Enter()
    {
    }

    void PlayMoveXBall_Exit()
    {
        hand01.gameObject.SetActive(false);
    }

    // Play Roll Ball Notice
    void PlayRollBallNotice_Enter()
    {
        ShowText(UtilLocal.Get(176), true);
        hand01.gameObject.SetActive(true);

        // Killing earlier tweens keeps the new motion from stacking on the previous sweep.
        hand01.DOKill();
        hand01.localPosition = Vector3.zero;
        // Starts at local (-50, 0) and bounces 300 down and back.
        hand01.localPosition -= (Vector3.right * 50.0f);
        hand01.DOBlendableLocalMoveBy(Vector3.down * 300.0f, 1.0f, false).SetLoops(-1, LoopType.Yoyo);
    }

    void PlayRollBallNotice_Update()
    {
        if (Input.GetMouseButtonDown(0) == true)
        {
            ShowText(string.Empty, false);
            ChangeState(State.PlayRollBall);
        }
    }

    void PlayRollBallNotice_Exit()
    {
    }

    // Play Select 
    void PlaySelectSpin_Enter()
    {
        hand01.gameObject.SetActive(false);
        // The third argument hides the next indicator while the spin choice is open.
        ShowText(UtilLocal.Get(177), true, false);
        selectSpin.gameObject.SetActive(true);

        // Freezes scaled time until PlaySelectSpin_Exit restores it.
        Time.timeScale = 0.0f;
    }

    void PlaySelectSpin_Exit()
    {
        Time.timeScale = 1.0f;

        ShowText(string.Empty, false);
        selectSpin.gameObject.SetActive(false);
    }

    // Play Spin Ball
    IEnumerator PlaySpinBall_Enter()
    {
        var option = SingletonMonoBehaviour<AppManager>.Instance.User.option;
        var spinType = option.spinType;

        if(spinType == Option.SpinType.Gyro)
        {
            ShowText(UtilLocal.Get(180), true);
            gyro.SetActive(true);
        }
        else
        {
            ShowText(UtilLocal.Get(181), true);
            hand01.gameObject.SetActive(true);

            hand01.DOKill();
            hand01.localPosition = Vector3.zero;
            hand01.localPosition -= (Vector3.right * 200.0f + Vector3.up * 300.0f);
            // SetUpdate(true) runs the tween on unscaled time, so the hand keeps moving after
            // timeScale is set to 0 below.
            hand01.DOBlendableLocalMoveBy(Vector3.right * 400.0f, 1.0f, false).SetLoops(-1, LoopType.Yoyo).SetUpdate(true);
        }

        // WaitForSeconds uses scaled time; it completes because timeScale is 1 here, as
        // PlaySelectSpin_Exit sets it when leaving that state.
        yield return new WaitForSeconds(0.5f);
        Time.timeScale = 0.0f;

        UtilAnalytics.UserPropertySpinType(spinType);

        yield return null;
    }

    void PlaySpinBall_Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // The tap unfreezes time before moving on.
            Time.timeScale = 1.0f;
            ChangeState(State.PlaySpinNoticeCheck);
        }
    }

    void PlaySpinBall_Exit()
    {
        ShowText(string.Empty, false);
        gyro.SetActive(false);
    }

    // Play Spin Notice Check
    IEnumerator PlaySpinNoticeCheck_Enter()
    {
        // Hides the hand one scaled second after entering.
        yield return new WaitForSeconds(1.0f);
        hand01.gameObject.SetActive(false);

        yield return null;
    }

    // Play Spin Notice
    IEnumerator PlaySpinNotice_Enter()
    {
        // isNoTouch false leaves the blocker off so taps reach the game, and the next indicator is
        // hidden.
        ShowText(UtilLocal.Get(305), true, false, false);
        hand01.gameObject.SetActive(true);

        yield return null;
    }

    void PlaySpinNotice_Exit()
    {
        hand01.gameObject.SetActive(false);
    }

    void PlayCompleteNotice_Enter()
    {
        ShowText(UtilLocal.Get(299), true);
    }

    void PlayCompleteNotice_Update()
    {
        // A tap clears every tutorial overlay and restores time, but leaves the state unchanged.
        if (Input.GetMouseButtonDown(0))
        {
            Time.timeScale = 1.0f;
            ShowText(string.Empty, false);
            gyro.SetActive(false);
            selectSpin.gameObject.SetActive(false);
            hand01.gameObject.SetActive(false);
        }
    }

    void PlayEnd_Enter()
    {
        // Resets time and all overlays regardless of which play step came before, then saves.
        Time.timeScale = 1.0f;
        ShowText(string.Empty, false);
        gyro.SetActive(false);
        selectSpin.gameObject.SetActive(false);
        hand01.gameObject.SetActive(false);

        Save();
    }

    // ShopNoticeStart
    public void CheckOpenBox()
    {
        // Moves on only from PlayEnd; any other current state is left as is.
        if (m_Fsm.State == State.PlayEnd)
        {
            ChangeState(State.ShopNoticeStart);
        }
    }

    void ShopNoticeStart_Enter()
    {
        var target = GetTarget(m_Fsm.State);
        if (null != target)
        {
            hand01.DOKill();
            // Places the hand on the target and pulses its scale toward 0.5 and back,
            // indefinitely.
            hand01.transform.position = target.target.position;
            hand01.DOScale(Vector3.one * 0.5f, 0.5f).SetLoops(-1, LoopType.Yoyo);
            hand01.gameObject.SetActive(true);

            SetFocus(target.target, true);
        }
    }

    void ShopNoticeStart_LateUpdate()
    {
        // Re-reads the target each frame after layout, so the hand and highlight follow it if it
        // moves.
        var target = GetTarget(m_Fsm.State);
        if (null != target)
        {
            hand01.transform.position = target.target.position;
            SetFocus(target.target, true);
        }
    }

    void ShopNoticeStart_Exit()
    {
        hand01.gameObject.SetActive(false);
        hand01.DOKill();
        SetFocus(null, false);
    }

    // ShopNoticeEnd
    void ShopNoticeEnd_Enter()
    {

    }

    // OpenBox Get
    void OpenBoxGetPiece_Enter()
    {
        ShowText(UtilLocal.Get(184), true);
    }

    void OpenBoxGetPiece_Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            ChangeState(State.OpenBoxCompleteItem);
        }
    }

    void OpenBoxGetPiece_Exit()
    {
        ShowText(string.Empty, false);
        // Clears both the plain notice and the focused notice.
        ShowFocusTargetText(string.Empty, null, false);
    }

    // OpenBox Complete
    void OpenBoxCompleteItem_Enter()
    {
        var target = GetTarget(m_Fsm.State);
        if (null != target)
        {
            ShowFocusTargetText(UtilLocal.Get(185), target.target, true);
        }
    }

    void OpenBoxCompleteItem_Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            ChangeState(State.OpenBoxGotoEquip);
        }
    }

    void OpenBoxCompleteItem_Exit()
    {
        ShowText(string.Empty, false);
        ShowFocusTargetText(string.Empty, null, false);
    }

    // OpenBox GotoEquip
    void OpenBoxGotoEquip_Enter()
    {
        ShowText(UtilLocal.Get(303), true);
    }

    void OpenBoxGotoEquip_Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // The last tap ends the tutorial.
            ChangeState(State.TutorialEnd);
        }
    }

    // Tutorial End
    void TutorialEnd_Enter()
    {
        Time.timeScale = 1.0f;

        ShowText(string.Empty, false);
        ShowFocusTargetText(string.Empty, null, false);
        gyro.SetActive(false);
        selectSpin.gameObject.SetActive(false);
        hand01.gameObject.SetActive(false);

        // Writes curState here because ChangeState assigns it only after the machine transition
        // returns; this way the save holds TutorialEnd.
        m_Tutorial.curState = State.TutorialEnd;
        SingletonMonoBehaviour<AppManager>.Instance.SaveLocalData();

        UtilAnalytics.TutorialComplete();
    }

    FocusTarget GetTarget(State state)
    {
        for(int i=0; i < focusTargets.Count; ++i)
        {
            // Returns the first entry whose name matches; with none, it logs and returns null, and
            // callers skip the highlight.
            if (focusTargets[i].state == state.ToString())
            {
                return focusTargets[i];
            }
        }
        Debug.LogError("tutorial: focus null");
        return null;
    }

    void SetFocus(RectTransform target, bool show)
    {
        if (show == true)
        {
            noTouchFocus.gameObject.SetActive(true);
            noTouchFocus.transform.position = target.position;

            // Scales the highlight to a tenth of the target's rect. For example, a 200 × 100 rect
            // gives scale (20, 10, 1).
            float x = target.rect.width / 10.0f;
            float y = target.rect.height / 10.0f;
            noTouchFocus.transform.localScale = new Vector3(x, y, 1.0f);
        }
        else
        {
            noTouchFocus.gameObject.SetActive(false);
        }
    }

    void ShowText(string message, bool show, bool showNext = true, bool isNoTouch = true)
    {
        if (show == true)
        {
            // With isNoTouch false the blocker is turned off rather than left as it was.
            noTouch.SetActive(isNoTouch);
            charNotice01.ShowView(message, showNext);
        }
        else
        {
            noTouch.SetActive(false);
            charNotice01.HideView();
        }
    }

    void ShowFocusTargetText(string message, RectTransform target, bool show)
    {
        if (show == true)
        {
            noTouchFocus.gameObject.SetActive(true);
            noTouchFocus.transform.position = target.position;

            // Sized the same way as SetFocus; the notice here always shows its next indicator.
            float x = target.rect.width / 10.0f;
            float y = target.rect.height / 10.0f;
            noTouchFocus.transform.localScale = new Vector3(x, y, 1.0f);
            charNotice01.ShowView(message, true);
        }
        else
        {
            noTouchFocus.gameObject.SetActive(false);
            charNotice01.HideView();
        }
    }
}
