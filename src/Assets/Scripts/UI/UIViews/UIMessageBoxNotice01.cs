/*
 * A notice dialog. Create fills the title, message, button label and icon and stores the two
 * callbacks. The OK or Cancel handler runs its callback once, clears it, then asks the
 * UIViewManager singleton to remove this view. ShowView and HideView only toggle the GameObject,
 * and RemoveView drops both callbacks without running them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 짜잔 박스
/// </summary>
public class UIMessageBoxNotice01 : UIView
{
    private Action OnOk;
    private Action OnCancel;
    public Image icon;
    public Text title;
    public Text okName;
    public Text message;

    public override void ShowView()
    {
        gameObject.SetActive(true);
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }

    public void OnOKClick()
    {
        if (OnOk != null)
        {
            OnOk();
            // Clearing the callback right after it runs means a second click cannot fire it again.
            OnOk = null;
        }
        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
    }

    public void OnCancelClick()
    {
        if (OnCancel != null)
        {
            OnCancel();
            OnCancel = null;
        }
        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
    }

    public override void RemoveView()
    {
        OnOk = null;
        OnCancel = null;
    }

    public void Create(string title, string message, string okName, Sprite icon, Action ok, Action cancel)
    {
        this.title.text = title;
        this.message.text = message;
        this.okName.text = okName;
        this.icon.sprite = icon;
        OnOk = ok;
        OnCancel = cancel;
    }
}
