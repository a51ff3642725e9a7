/*
 * A stage dialog with three paid or ad choices and a cancel. Create stores the message and four
 * callbacks. ShowView activates the object and fills the point counts and prices from TableManager
 * common values, cast to int. Each button handler runs its own callback if one is set, then asks
 * UIViewManager to remove the view. RemoveView runs OnCancel if it is still set, then clears all
 * four callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMessageBoxStage01 : UIView
{
    private Action OnType1Gold;
    private Action OnType1Ads;
    private Action OnType2Ads;
    private Action OnCancel;
    public Text message;
    public Text type1PlayPoint;
    public Text type2PlayPoint;
    public Text type1Price;
    public Text type2Price;

    public override void ShowView()
    {
        gameObject.SetActive(true);
        // The cast to int drops any fraction before the value is shown after an "x".
        type1PlayPoint.text = "x" + ((int)SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.StagePlayPointType1Count)).ToString();
        type2PlayPoint.text = "x" + ((int)SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.StagePlayPointType2Count)).ToString();
        type1Price.text = UtilString.GetComma((int)SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.StagePlayPointType1Price));
        type2Price.text = UtilString.GetComma((int)SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.StagePlayPointType2Price));
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }
    public override void RemoveView()
    {
        // OnCancel runs here whenever it is still set, so closing the view through RemoveView
        // counts as a cancel.
        if (OnCancel != null)
        {
            OnCancel();
        }
        // All callbacks are cleared after the cancel call, so none can fire again if this view
        // instance is reused.
        OnType1Gold = null;
        OnType1Ads = null;
        OnType2Ads = null;
        OnCancel = null;
    }

    public void OnOKClick()
    {
        if (OnType1Gold != null)
        {
            OnType1Gold();
        }
        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
    }

    public void OnCancelClick()
    {
        if (OnCancel != null)
        {
            OnCancel();
        }
        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
    }

    public void OnAdClick()
    {
        if (OnType1Ads != null)
        {
            OnType1Ads();
        }
        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
    }
    public void OnAdX5Click()
    {
        if (OnType2Ads != null)
        {
            OnType2Ads();
        }
        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
    }

    /// <summary>
    /// Create only stores values. The point counts and prices are filled later, in ShowView.
    /// </summary>
    public void Create(string message, Action type1Gold, Action cancel, Action type1Ads, Action type2Ads)
    {
        OnType1Gold = type1Gold;
        OnCancel = cancel;
        OnType1Ads = type1Ads;
        OnType2Ads = type2Ads;
        this.message.text = message;
    }
}
