/*
 * Shows the details of one shop box and runs its purchase paths. ShowView reads "box_id" from
 * InMessage, loads that box from the user's shop into m_ItemBox, and fills in the name, the icon,
 * the piece count, the quality icons and either the ad panel or the gold panel. Four click
 * handlers then read m_ItemBox: one for ad boxes and three gold paths that charge count, adCount
 * or x5Count. Each successful path saves local data and pushes UIBoxOpen with the same box id.
 * Update keeps the ad countdown current and closes the view when it runs out.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIShopCheckBox : UIView
{
    public Text boxName;
    public Image boxIcon;
    public Text piece;
    public Image cardType1;
    public Image cardType2;
    public GameObject cardType4;

    /// <summary>
    /// Set only by ShowView, and only when InMessage has "box_id". Update and OnNormalByAdsClick
    /// check it for null, but the gold handlers read it directly, so ShowView must have loaded a
    /// box first.
    /// </summary>
    private ItemBox m_ItemBox;

    public GameObject adsBoxRoot;
    public GameObject adsTimeLeftRoot;
    public Text adsTimeLeft;

    public GameObject goldBoxRoot;
    public Text goldValue1;
    public Text goldValue2;

    public GameObject disableAdsBox;
    public GameObject disableGoldBox;

    public GameObject x5Root;
    public Text x5Price;
    public Text x5Total;

    public override void ShowView()
    {
        gameObject.SetActive(true);

        User user = SingletonMonoBehaviour<AppManager>.Instance.User;

        // Both overlays are turned off on every show because ShowView below only ever turns them
        // on, and a reused view would otherwise keep an overlay from an earlier box.
        disableAdsBox.SetActive(false);
        disableGoldBox.SetActive(false);

        if (InMessage.ContainsKey("box_id"))
        {
            // This is an unboxing cast, so the message value must be a boxed int; any other boxed
            // type throws InvalidCastException.
            int index = (int)InMessage["box_id"];

            Shop shop = user.shop;

            m_ItemBox = shop.GetBox(index);
            boxName.text = UtilLocal.Get(m_ItemBox.BoxTable.boxName);
            boxIcon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(m_ItemBox.BoxTable.iconName);
            piece.text = "x " + m_ItemBox.BoxTable.getTotal.ToString();

            // Qualities whose drop rate is above zero are collected in a fixed order: Normal,
            // Rare, Epic, Legend. For example, normal 0.7, rare 0.3, epic 0 and legend 0 give
            // [Normal, Rare], which leads to the two-icon layout.
            List<ItemQuality> itemQuality = new List<ItemQuality>();

            if (m_ItemBox.BoxTable.normal > 0.0f)
            {
                itemQuality.Add(ItemQuality.Normal);
            }

            if (m_ItemBox.BoxTable.rare > 0.0f)
            {
                itemQuality.Add(ItemQuality.Rare);
            }

            if (m_ItemBox.BoxTable.epic > 0.0f)
            {
                itemQuality.Add(ItemQuality.Epic);
            }

            if (m_ItemBox.BoxTable.legend > 0.0f)
            {
                itemQuality.Add(ItemQuality.Legend);
            }

            // All three layouts are hidden first so that exactly one of them ends up visible.
            cardType1.gameObject.SetActive(false);
            cardType2.gameObject.SetActive(false);
            cardType4.SetActive(false);

            if (itemQuality.Count == 1)
            {
                cardType1.gameObject.SetActive(true);
                // The sprite name is built from the enum name, for example "Icon_Quality_Rare".
                cardType1.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("Icon_Quality_" + itemQuality[0].ToString());
            }
            else if (itemQuality.Count == 2)
            {
                cardType1.gameObject.SetActive(true);
                cardType2.gameObject.SetActive(true);

                cardType1.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("Icon_Quality_" + itemQuality[0].ToString());
                cardType2.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("Icon_Quality_" + itemQuality[1].ToString());
            }
            else
            {
                // This branch handles three or four qualities, and also the case where no rate is
                // positive, so an empty list still shows the grouped icon.
                cardType4.SetActive(true);
            }

            // Any price type other than AdsPurchase takes the gold panel.
            if (m_ItemBox.BoxTable.priceType == PriceType.AdsPurchase)
            {
                adsBoxRoot.SetActive(true);
                goldBoxRoot.SetActive(false);

                adsTimeLeftRoot.SetActive(true);
                adsTimeLeft.text = m_ItemBox.GetTimeLeftString();

                x5Root.SetActive(false);

                // The ad panel is greyed out once the box reports that no ad views remain.
                if (!m_ItemBox.IsLeftAd())
                {
                    disableAdsBox.SetActive(true);
                }
            }
            else
            {
                adsBoxRoot.SetActive(false);
                goldBoxRoot.SetActive(true);

                x5Root.SetActive(true);

                // goldValue1 shows the direct gold price and goldValue2 shows the cheaper price
                // that comes with an ad. These are the same fields OnGoldBoxClick and
                // OnGoldBoxByAdsClick charge.
                goldValue1.text = UtilString.GetComma(m_ItemBox.BoxTable.count);
                goldValue2.text = UtilString.GetComma(m_ItemBox.BoxTable.adCount);

                // The gold box stays enabled only if at least one quality the box can drop also
                // has an item for which the inventory's IsExistCollectItem returns true. For
                // example, a box with only an Epic rate and no Epic match gets the disabled
                // overlay and loses its x5 option.
                bool isSatisfyExistCard = false;

                if (m_ItemBox.BoxTable.normal > 0.0f && user.inventory.IsExistCollectItem(ItemQuality.Normal))
                {
                    isSatisfyExistCard = true;
                }

                if (m_ItemBox.BoxTable.rare > 0.0f && user.inventory.IsExistCollectItem(ItemQuality.Rare))
                {
                    isSatisfyExistCard = true;
                }

                if (m_ItemBox.BoxTable.epic > 0.0f && user.inventory.IsExistCollectItem(ItemQuality.Epic))
                {
                    isSatisfyExistCard = true;
                }

                if (m_ItemBox.BoxTable.legend > 0.0f && user.inventory.IsExistCollectItem(ItemQuality.Legend))
                {
                    isSatisfyExistCard = true;
                }

                if (!isSatisfyExistCard)
                {
                    disableGoldBox.SetActive(true);

                    // This overrides the SetActive(true) from a few lines above, so x5 is offered
                    // only when the gold box is usable.
                    x5Root.SetActive(false);
                }
                else
                {
                    x5Root.SetActive(true);
                    x5Price.text = UtilString.GetComma(m_ItemBox.BoxTable.x5Count);
                    x5Total.text = UtilLocal.Get(309);
                }
            }
        }
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }

    private void Update()
    {
        // Runs every frame, but only for ad boxes. The text is refreshed before the expiry check,
        // so the last frame still shows the final value.
        if (m_ItemBox != null && m_ItemBox.BoxTable.priceType == PriceType.AdsPurchase)
        {
            System.TimeSpan timeLeft = m_ItemBox.GetTimeLeft();
            adsTimeLeft.text = m_ItemBox.GetTimeLeftString();

            if (timeLeft.TotalSeconds <= 0)
            {
                // When the countdown reaches zero or goes negative, the dialog removes itself.
                SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
            }
        }
    }

    public void OnClose()
    {
        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
    }

    public void OnNormalByAdsClick()
    {
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;

        // Does nothing for gold boxes. For ad boxes it needs a loaded reward video; otherwise it
        // shows the ad manager's error.
        if (m_ItemBox != null && m_ItemBox.BoxTable.priceType == PriceType.AdsPurchase)
        {
            // 광고 보상.
            if (SingletonMonoBehaviour<AdMobManager>.Instance.IsRewardVideoLoaded())
            {
                SingletonMonoBehaviour<AdMobManager>.Instance.ShowRewardVideo(success =>
                {
                    if (success)
                    {
                        // The ad counter is incremented on the box that GetBox(1) returns, not
                        // through m_ItemBox. If that lookup returns null, a successful video leads
                        // to no save and no box opening.
                        ItemBox box = user.shop.GetBox(1);
                        if (box != null)
                        {
                            box.adShowCount += 1;

                            SingletonMonoBehaviour<AppManager>.Instance.SaveLocalData();

                            // The dialog is removed before UIBoxOpen is pushed, so the opening
                            // view replaces it rather than stacking over it.
                            SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);

                            Dictionary<string, object> message = new Dictionary<string, object>();
                            message.Add("box_id", m_ItemBox.Id);
                            SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIBoxOpen), message);
                        }
                    }
                    else
                    {
                        // A failed or skipped video leaves every counter unchanged and only shows
                        // a localized notice.
                        SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                    }
                }, "shop_adsbox_open");
            }
            else
            {
                SingletonMonoBehaviour<AdMobManager>.Instance.ShowRewardVideoError();
            }
        }
    }

    public void OnGoldBoxClick()
    {
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;

        if (m_ItemBox.BoxTable.priceType == PriceType.Gold)
        {
            // Direct gold purchase priced at BoxTable.count. The steps run in this order: close
            // the dialog, deduct the gold, refresh the top bar, save, open the box, then log the
            // spend.
            if (user.info.Gold >= m_ItemBox.BoxTable.count)
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);

                user.info.Gold -= m_ItemBox.BoxTable.count;

                SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetGold(user.info.Gold);

                SingletonMonoBehaviour<AppManager>.Instance.SaveLocalData();

                Dictionary<string, object> message = new Dictionary<string, object>();
                message.Add("box_id", m_ItemBox.Id);
                SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIBoxOpen), message);

                // The analytics label joins the box id and the price; box 2 at 300 gold gives
                // "box_2_300".
                UtilAnalytics.UseGold("box_" + m_ItemBox.Id + "_" + m_ItemBox.BoxTable.count);
            }
            else
            {
                // When gold is short, OK clears every view and switches the bottom bar to the Shop
                // category. Cancel leaves everything as it is.
                System.Action okCallback = delegate
                {
                    SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
                    SingletonMonoBehaviour<UIViewManager>.Instance.Bottom.SetCategory(UIBottom.Category.Shop);
                };

                System.Action cancelCallback = delegate
                {
                    // Do ... nothing ...
                };

                SingletonMonoBehaviour<UIViewManager>.Instance.ShowGoldMessageBox(okCallback, cancelCallback);
            }
        }
    }

    public void OnGoldBoxByAdsClick()
    {
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;

        if (m_ItemBox.BoxTable.priceType == PriceType.Gold)
        {
            // Affordability is checked against adCount before the video plays, but the gold is
            // deducted only inside the success callback, so a failed video costs nothing. The
            // dialog is already removed at that point, even when no video is loaded.
            if (user.info.Gold >= m_ItemBox.BoxTable.adCount)
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);

                if (SingletonMonoBehaviour<AdMobManager>.Instance.IsRewardVideoLoaded())
                {
                    SingletonMonoBehaviour<AdMobManager>.Instance.ShowRewardVideo(success =>
                    {
                        if (success)
                        {
                            user.info.Gold -= m_ItemBox.BoxTable.adCount;

                            SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetGold(user.info.Gold);
                            SingletonMonoBehaviour<AppManager>.Instance.SaveLocalData();

                            Dictionary<string, object> message = new Dictionary<string, object>();
                            message.Add("box_id", m_ItemBox.Id);
                            SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIBoxOpen), message);

                            UtilAnalytics.UseGold("box_" + m_ItemBox.Id + "_" + m_ItemBox.BoxTable.adCount);
                        }
                        else
                        {
                            SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                        }
                    }, "shop_goldbox_sale");
                }
                else
                {
                    SingletonMonoBehaviour<AdMobManager>.Instance.ShowRewardVideoError();
                }
            }
            else
            {
                System.Action okCallback = delegate
                {
                    SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
                    SingletonMonoBehaviour<UIViewManager>.Instance.Bottom.SetCategory(UIBottom.Category.Shop);
                };

                System.Action cancelCallback = delegate
                {
                    // Do ... nothing ...
                };

                SingletonMonoBehaviour<UIViewManager>.Instance.ShowGoldMessageBox(okCallback, cancelCallback);
            }
        }
    }

    public void OnGoldBoxBy5AdsClick()
    {
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;

        if (m_ItemBox.BoxTable.priceType == PriceType.Gold)
        {
            // Same flow as OnGoldBoxByAdsClick, but priced at x5Count.
            if (user.info.Gold >= m_ItemBox.BoxTable.x5Count)
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);

                if (SingletonMonoBehaviour<AdMobManager>.Instance.IsRewardVideoLoaded())
                {
                    SingletonMonoBehaviour<AdMobManager>.Instance.ShowRewardVideo(success =>
                    {
                        if (success)
                        {
                            user.info.Gold -= m_ItemBox.BoxTable.x5Count;

                            SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetGold(user.info.Gold);
                            SingletonMonoBehaviour<AppManager>.Instance.SaveLocalData();

                            Dictionary<string, object> message = new Dictionary<string, object>();
                            message.Add("box_id", m_ItemBox.Id);
                            // The message also carries "piece_count" set to x5CountTotal, which
                            // the single-price paths leave out.
                            message.Add("piece_count", m_ItemBox.BoxTable.x5CountTotal);
                            SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIBoxOpen), message);

                            UtilAnalytics.UseGold("box_" + m_ItemBox.Id + "_" + m_ItemBox.BoxTable.x5Count);
                        }
                        else
                        {
                            SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                        }
                    }, "shop_goldbox_x5");
                }
                else
                {
                    SingletonMonoBehaviour<AdMobManager>.Instance.ShowRewardVideoError();
                }
            }
            else
            {
                System.Action okCallback = delegate
                {
                    SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
                    SingletonMonoBehaviour<UIViewManager>.Instance.Bottom.SetCategory(UIBottom.Category.Shop);
                };

                System.Action cancelCallback = delegate
                {
                    // Do ... nothing ...
                };

                SingletonMonoBehaviour<UIViewManager>.Instance.ShowGoldMessageBox(okCallback, cancelCallback);
            }
        }
    }
}
