/*
 * Runs the shared message box, which one of three Create overloads sets up as a two-button,
 * one-button or buy-gold layout and which holds the OK and cancel callbacks. The click handlers
 * run their callback and then clear both, while RemoveView runs whichever one is still set, so
 * closing the box without a click still reports a result. The buy-gold layout adds an ad button
 * whose label Update refreshes each frame, and OnAdGoldClick grants random gold from gold product
 * 1, through a rewarded video while its cooldown runs or for free once it has ended.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using DG.Tweening; //< DOTween namespace

public class UIMessageBox : UIView
{
    /// <summary>
    /// Callbacks set by Create; when both are set, RemoveView treats an unclicked close as a
    /// cancel.
    /// </summary>
    private System.Action    OnOk;
    private System.Action    OnCancel;



    public Text title;
    public Text message;

    public GameObject twoButtonRoot;
    public Text twoButtonOkTitle;
    public Text twoButtonCancelTitle;

    public GameObject oneButtonRoot;
    public Text oneButtonOkTitle;

    public GameObject adButtonRoot;
    public Text adButtonTitle;
    public GameObject adIcon;

    public ParticleMoveTarget goldMoveTarget;


    public override void ShowView()
    {
        twoButtonOkTitle.text = UtilLocal.Get(14);
        twoButtonCancelTitle.text = UtilLocal.Get(15);

        oneButtonOkTitle.text = UtilLocal.Get(14);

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

            // Both callbacks are cleared after OK so a later RemoveView call does not invoke
            // either one again.
            OnOk = null;
            OnCancel = null;
        }

        UIViewManager.Instance.RemoveView(this);
    }

    public void OnCancelClick()
    {
        if (OnCancel != null)
        {
            OnCancel();

            OnOk = null;
            OnCancel = null;
        }

        UIViewManager.Instance.RemoveView(this);
    }

    /// <summary>
    /// 광고 시청하고 골드 받기
    /// </summary>
    public void OnAdGoldClick()
    {
        // The callbacks are cleared before the view is removed, so choosing the ad button counts
        // as neither OK nor cancel.
        OnOk = null;
        OnCancel = null;

        UIViewManager.Instance.RemoveView(this);

        User user = AppManager.Instance.User;

        GoldProduct goldProduct = user.shop.GetGoldProduct(1);
        if (goldProduct != null)
        {

            // While gold product 1 is still on cooldown, the reward needs a completed video; this
            // path leaves the lock time as it is.
            if (goldProduct.GetTimeLeft().TotalSeconds > 0)
            {
                if (AdMobManager.Instance.IsRewardVideoLoaded())
                {
                    AdMobManager.Instance.ShowRewardVideo((success) =>
                    {
                        if (success)
                        {
                            if (goldProduct.goldProductTable.receiveType1 == ItemType.Gold)
                            {
                                // Random.Range with ints excludes its upper bound, so the +1 makes
                                // maxCount1 reachable: min 100 and max 200 give 100 to 200.
                                int rewardCount = UnityEngine.Random.Range(goldProduct.goldProductTable.minCount1, goldProduct.goldProductTable.maxCount1 + 1);

                                user.info.Gold += rewardCount;

                                AppManager.Instance.SaveLocalData();

                                UIViewManager.Instance.Top.SetGold(user.info.Gold, true);

                                UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(22, rewardCount.ToString()+" "+UtilLocal.Get(6)));
                            }
                        }
                        else
                        {
                            UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                        }

                    }, "messagebox_gold");
                }
                else
                {              
                    AdMobManager.Instance.ShowRewardVideoError();                    
                }
            }
            else
            {
                int rewardCount = UnityEngine.Random.Range(goldProduct.goldProductTable.minCount1, goldProduct.goldProductTable.maxCount1 + 1);

                user.info.Gold += rewardCount;

                // The free claim resets the product's lock time, which starts a new cooldown
                // before it is saved.
                goldProduct.ResetLockTime();

                AppManager.Instance.SaveLocalData();

                UIViewManager.Instance.Top.SetGold(user.info.Gold, true);

                UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(22, rewardCount.ToString()+" "+UtilLocal.Get(6)));
            }
        }
    }

    public void OnMoveGoldComplete()
    {
        User user = AppManager.Instance.User;

        UIViewManager.Instance.Top.SetGold(user.info.Gold, true);
    }

    /// <summary>
    /// A box with both callbacks runs cancel, and a one-button box runs OK; the click handlers
    /// clear both, so this only acts when the box closes some other way.
    /// </summary>
    public override void RemoveView()
    {
        if(OnOk != null && OnCancel != null)
        {
            OnCancel();
        }

        if(OnOk != null && OnCancel == null)
        {
            OnOk();
        }
    }

    public void Create(string title, string message, Action ok, Action cancel)
    {
        this.title.text = title;
        this.message.text = message;

        twoButtonRoot.SetActive(true);
        oneButtonRoot.SetActive(false);
        adButtonRoot.SetActive(false);

        OnOk = ok;
        OnCancel = cancel;
    }

    /// <summary>
    /// One-button layout: cancel is null, so RemoveView will run OK if the box closes without a
    /// click.
    /// </summary>
    public void Create(string title, string message, Action ok)
    {
        this.title.text = title;
        this.message.text = message;

        twoButtonRoot.SetActive(false);
        oneButtonRoot.SetActive(true);
        adButtonRoot.SetActive(false);

        OnOk = ok;
        OnCancel = null;
    }

    /// <summary>
    /// Two buttons plus the ad gold button; showing the ad root also turns on the per-frame label
    /// refresh in Update.
    /// </summary>
    public void CreateBuyGold(Action ok, Action cancel)
    {
        title.text = UtilLocal.Get(199);
        message.text = UtilLocal.Get(234, UtilLocal.Get(6));

        twoButtonRoot.SetActive(true);
        oneButtonRoot.SetActive(false);
        adButtonRoot.SetActive(true);

        OnOk = ok;
        OnCancel = cancel;
    }

    void Update()
    {
        // The label is rebuilt only while the ad button is shown: with the ad icon during
        // cooldown, without it once the free claim is available.
        if(adButtonRoot.activeSelf)
        {
            User user = AppManager.Instance.User;

            GoldProduct goldProduct = user.shop.GetGoldProduct(1);
            if (goldProduct != null)
            {

                if (goldProduct.GetTimeLeft().TotalSeconds > 0)
                {
                    adIcon.SetActive(true);
                    adButtonTitle.text = UtilLocal.Get(33, goldProduct.goldProductTable.minCount1.ToString() + " ~ " + goldProduct.goldProductTable.maxCount1.ToString()+" "+UtilLocal.Get(6));
                }
                else
                {
                    adIcon.SetActive(false);
                    adButtonTitle.text = UtilLocal.Get(86) + " " + goldProduct.goldProductTable.minCount1.ToString() + " ~ " + goldProduct.goldProductTable.maxCount1.ToString() + " "+UtilLocal.Get(6);
                }
            }
        }
    }
}
