/*
 * Runs the in-game screen of a two-player match. It passes score, frame and turn updates to
 * UIMultiPlayScore, pin state to UIPin, and remaining time to the per-player timers of
 * UITwoPlayerTop. Init must run before any timer method, because it caches the timer references
 * from top. Showing the view hides the shared top bar, toasts run as coroutines on UIViewManager,
 * and cancelling asks for confirmation before returning to the lobby.
 */
using Photon.Pun;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITwoPlayerPlay : UIView
{
    public UITwoPlayerTop top;
    public UIMultiPlayScore score;
    public UIPin pin;
    public GameObject toastTop;

    /// <summary>
    /// Cached by Init; they stay null until Init runs.
    /// </summary>
    UIGameTimer m_MeTimer;
    UIGameTimer m_OpponetTimer;
    /// <summary>
    /// Handle to the running toast, so a new toast stops the old one instead of letting the old one
    /// hide the new message early.
    /// </summary>
    Coroutine m_ToastTopCoroutine;

    /// <summary>
    /// Hides UIViewManager's top bar, which this match screen replaces, and starts with no toast.
    /// </summary>
    public override void ShowView()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.Top.gameObject.SetActive(false);
        gameObject.SetActive(true);
        toastTop.SetActive(false);
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// frameCount sizes the score board; InitPins resets the pins to the hit zone layout.
    /// </summary>
    public void Init(int frameCount)
    {
        score.Init(frameCount);
        InitPins();

        m_MeTimer = top.me.timer;
        m_OpponetTimer = top.opponet.timer;
    }

    #region Handle Pin
    public void InitPins()
    {
        pin.Init(UIPin.PinType.HitZone);
    }
    /// <summary>
    /// Draws the remaining pins here and shows the knocked-down count through the common UI.
    /// </summary>
    public void SetPins(IList<int> remainPinNumbers,int knockDownCount)
    {
        pin.SetRemainPins(remainPinNumbers);

        SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowKnockDownPins(knockDownCount);
    }
    #endregion

    public void SetMe(UserInfo userInfo)
    {
        score.SetMe(userInfo);
    }

    public void SetMeScore(BowlingScore score)
    {
        this.score.SetMeScore(score);
    }

    public void SetOpponet(UserInfo userInfo)
    {
        score.SetOpponet(userInfo);
    }

    public void SetOpponetScore(BowlingScore score)
    {
        this.score.SetOpponetScore(score);
    }
    /// <summary>
    /// With allShow false, both timers are hidden; otherwise only one is shown, e.g.
    /// ShowTimer(true, false) shows just the opponent's timer.
    /// </summary>
    public void ShowTimer(bool allShow = true, bool isMe = true)
    {
        if (allShow == true)
        {
            if (isMe == true)
            {
                m_MeTimer.gameObject.SetActive(true);
                m_OpponetTimer.gameObject.SetActive(false);
            }
            else
            {
                m_MeTimer.gameObject.SetActive(false);
                m_OpponetTimer.gameObject.SetActive(true);
            }
        }
        else
        {
            m_MeTimer.gameObject.SetActive(false);
            m_OpponetTimer.gameObject.SetActive(false);
        }
    }
    public void SetMeTimer(float remainTime, float maxTime)
    {
        m_MeTimer.Set(remainTime, maxTime);
    }
    public void SetOpponetTimer(float remainTime, float maxTime)
    {
        m_OpponetTimer.Set(remainTime, maxTime);
    }
    /// <summary>
    /// Also shows the frame number as a notice through the common UI.
    /// </summary>
    public void SetCurFrame(int frameNum)
    {
        score.SetCurFrame(frameNum);

        SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowFrameNotice(frameNum.ToString());
    }

    /// <summary>
    /// Marks this player's turn in the score board and switches the turn marker in the top bar.
    /// </summary>
    public void SetTurnMe(int frameNum)
    {
        score.SetMeTurn(frameNum);
        top.me.turn.SetActive(true);
        top.opponet.turn.SetActive(false);
    }
    public void SetTurnOpponet(int frameNum)
    {
        score.SetOpponetTurn(frameNum);
        top.me.turn.SetActive(false);
        top.opponet.turn.SetActive(true);
    }

    /// <summary>
    /// The coroutine runs on UIViewManager rather than this component, so deactivating this view's
    /// object through HideView does not stop it.
    /// </summary>
    public void ShowToastTop(string message)
    {
        if (m_ToastTopCoroutine != null)
            SingletonMonoBehaviour<UIViewManager>.Instance.StopCoroutine(m_ToastTopCoroutine);
        m_ToastTopCoroutine = SingletonMonoBehaviour<UIViewManager>.Instance.StartCoroutine(CoShowToastTop(message));
    }

    /// <summary>
    /// Looks up the child named "Message" on each call and keeps the toast visible for 2s.
    /// </summary>
    IEnumerator CoShowToastTop(string message)
    {
        toastTop.gameObject.SetActive(true);
        Text messageText = UtilFind.GetComponentInChildren<Text>(toastTop, "Message");
        messageText.text = message;
        yield return new WaitForSeconds(2f);
        toastTop.gameObject.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// OK pushes the lobby view and then tells AppManager to go to the lobby; cancel does nothing.
    /// </summary>
    public void OnCancelClick()
    {
        Action okAction = () =>
        {
            SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILobby));

            SingletonMonoBehaviour<AppManager>.Instance.GotoLobby();
        };
        Action cancelAction = () =>
        {

        };
        SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199),
            UtilLocal.Get(53) /*대기실로 이동하시겠습니까?*/, okAction, cancelAction);
    }

    public void OnChangeItemClick()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIEquipInGame));
    }
}
