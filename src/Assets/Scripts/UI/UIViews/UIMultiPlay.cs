/*
 * Drives the in-match HUD for a two-player bowling game. It forwards pin, score, frame and turn
 * updates to its child widgets, toggles the two turn timers, shows timed toast messages, and
 * routes the quit and item-change buttons through UIViewManager. Init must run before the timer
 * methods, because Init is what fetches the two timer references from the top bar. Owners react to
 * player actions through OnItemChanged, OnCancecl and OnEmoticonChanged.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using static UIImageTimerBar;

public class UIMultiPlay : UIView
{
    public UIMultiTop top;
    public UIMultiPlayScore score;
    public UIPin pin;
    public GameObject toastTop;
    public GameObject toastWarningOpponetTurn;
    public GameObject itemChange;
    /// <summary>
    /// Set by Init from the top bar and null until then.
    /// </summary>
    UIGameTimer m_MeTimer;
    UIGameTimer m_OpponetTimer;
    /// <summary>
    /// Handle of the running top toast, kept so a new toast can stop the old one. The coroutine
    /// runs on UIViewManager, not on this view.
    /// </summary>
    Coroutine m_ToastTopCoroutine;

    public Action OnItemChanged;
    public Action OnCancecl;
    public Action<int> OnEmoticonChanged;

    public UIMultiEmoticon emoticon;
    public override void ShowView()
    {
        // Hides UIViewManager's shared top bar during the match and resets both toasts so none
        // lingers from an earlier showing.
        SingletonMonoBehaviour<UIViewManager>.Instance.Top.gameObject.SetActive(false);
        base.gameObject.SetActive(true);
        toastTop.SetActive(false);
        toastWarningOpponetTurn.SetActive(false);
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }

    public void Init(int frameCount)
    {
        score.Init(frameCount);
        InitPins();
        top.gameObject.SetActive(true);
        m_MeTimer = top.me.timer;
        m_OpponetTimer = top.opponet.timer;
        // The item-change button and both timers start hidden. SetActiveItemChange and ShowTimer
        // turn them on later.
        itemChange.SetActive(false);
        m_MeTimer.gameObject.SetActive(false);
        m_OpponetTimer.gameObject.SetActive(false);

        emoticon.Init(this);
    }


    public void InitPins()
    {
        pin.Init(UIPin.PinType.HitZone);
    }

    public void SetPins(System.Collections.Generic.IList<int> remainPinNumbers, int knockDownCount)
    {
        pin.SetRemainPins(remainPinNumbers);
        // The knock-down count goes to the shared Common view, not to the pin widget.
        SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowKnockDownPins(knockDownCount);
    }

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
    /// 한쪽 타이머만 표시하거나 다 안보이게 
    /// </summary>
    /// <param name="allShow">true = 한쪽 타이머만 활성화, false 다안보이게</param>
    /// <param name="isMe">true 나 , false 상대방</param>
    public void ShowTimer(bool allShow = true, bool isMe = true)
    {
        // With allShow true, exactly one timer is shown, chosen by isMe; for example,
        // ShowTimer(true, false) shows only the opponent's timer. With allShow false, both are
        // hidden.
        if (allShow)
        {
            if (isMe)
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
    public void SetCurFrame(int frameNum)
    {
        score.SetCurFrame(frameNum);
        // Besides updating the score board, announces the frame number through the shared Common
        // view.
        SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowFrameNotice(frameNum.ToString());
    }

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

    public void ShowToastTop(string message)
    {
        // Stopping the previous coroutine keeps its pending 2-second hide from cutting the new
        // message short.
        if (m_ToastTopCoroutine != null)
            SingletonMonoBehaviour<UIViewManager>.Instance.StopCoroutine(m_ToastTopCoroutine);
        m_ToastTopCoroutine = SingletonMonoBehaviour<UIViewManager>.Instance.StartCoroutine(CoShowToastTop(message));
    }
    System.Collections.IEnumerator CoShowToastTop(string message)
    {
        toastTop.gameObject.SetActive(true);
        // The text component is looked up by the child named "Message" each time the toast is
        // shown.
        Text messageText = UtilFind.GetComponentInChildren<Text>(toastTop, "Message");
        messageText.text = message;
        yield return new WaitForSeconds(2.0f);
        toastTop.gameObject.SetActive(false);
        yield return null;
    }

    public void ShowToastWarningOpponetTurn(Vector3 pos)
    {
        // Started on this view; it shows a fixed localized message for half a second.
        StartCoroutine(CoShowToastWarningOpponetTurn(pos));
    }
    System.Collections.IEnumerator CoShowToastWarningOpponetTurn(Vector3 pos)
    {
        toastWarningOpponetTurn.gameObject.SetActive(true);
        Text messageText = UtilFind.GetComponentInChildren<Text>(toastWarningOpponetTurn, "Message");
        messageText.text = UtilLocal.Get(118);
        yield return new WaitForSeconds(0.5f);
        toastWarningOpponetTurn.gameObject.SetActive(false);
        yield return null;
    }

    public void OnCancelClick()
    {
        // Confirming the dialog raises OnCancecl when a listener is set. Declining just closes the
        // box.
        Action ok = () =>
        {
            if (OnCancecl != null)
            {
                OnCancecl();
            }
        };
        Action cancel = () =>
        {

        };

        SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(127), UtilLocal.Get(53), ok, cancel);
    }

    public void OnItemChangeClick()
    {
        // Opens UIEquipInGame above this view. Its result comes back through OnReturnCallback.
        SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIEquipInGame), null, OnReturnCallback);
    }

    void OnReturnCallback(System.Collections.Generic.Dictionary<string, object> message)
    {
        // OnItemChanged fires only when the returned dictionary holds a "change" entry equal to
        // true. A missing key or a false value does nothing.
        if (message.ContainsKey("change"))
        {
            if ((bool)message["change"])
            {
                if (OnItemChanged != null)
                {
                    OnItemChanged();
                }
            }
        }
    }

    /// <summary>
    /// 아이템 버튼을 끄면 창을 닫는다
    /// </summary>
    /// <param name="value"></param>
    public void SetActiveItemChange(bool value)
    {
        itemChange.SetActive(value);

        // Hiding the button also removes any open equip confirmation boxes and the in-game equip
        // list, each only if UIViewManager.Find returns it.
        if (value == false)
        {
            // 창 다닫기
            var selectUI = SingletonMonoBehaviour<UIViewManager>.Instance.Find(typeof(UIMessageBoxEquip01));
            if (selectUI != null)
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(selectUI);
            }

            var chanceUI = SingletonMonoBehaviour<UIViewManager>.Instance.Find(typeof(UIMessageBoxEquip02));
            if (chanceUI != null)
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(chanceUI);
            }

            var inGameUI = SingletonMonoBehaviour<UIViewManager>.Instance.Find(typeof(UIEquipInGame));
            if (inGameUI != null)
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(inGameUI);
            }
        }
    }
}
