/*
 * Shows the daily sale panel: one slot for each item the day-sale event currently offers, with its
 * price, a sold-out marker once enough pieces are owned, and a countdown to the next item change.
 * OnEnable and Update both let the event state update itself from the user; when it reports a
 * change, the flag is cleared, the slots are rebuilt and the data saved. Clicking a slot opens a
 * purchase message box, and a watched rewarded ad calls the event's Reset.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEventDaySale : MonoBehaviour
{
    [Serializable]
    public class UIDaySaleItem
    {
        public GameObject rootItem;
        public UIEquipItem equipItem;
        public GameObject goldRoot;
        public Text goldValue;
        public GameObject sellAll;
        public Button button;
    }

    public List<UIDaySaleItem> saleItems;
    public Text changeCardLeftTime;

    void OnEnable()
    {
        EventDaySale eventDaySale = AppManager.Instance.User.eventDaySale;
        eventDaySale.Update(AppManager.Instance.User);
        if(eventDaySale.isChanged == true)
        {
            eventDaySale.isChanged = false;
            UpdateUI();
            AppManager.Instance.SaveLocalData();
        }
        else
        {
            UpdateUI();
        }
    }

    /// <summary>
    /// Runs every frame while enabled. After a change, an open day-sale message box at the front is
    /// closed, because it was opened for the previous offer.
    /// </summary>
    void Update()
    {
        EventDaySale eventDaySale = AppManager.Instance.User.eventDaySale;
        eventDaySale.Update(AppManager.Instance.User);
        changeCardLeftTime.text = UtilLocal.Get(317, new object[] { eventDaySale.GetTimeLeftString() });
        if (eventDaySale.isChanged == true)
        {
            eventDaySale.isChanged = false;
            UpdateUI();
            AppManager.Instance.SaveLocalData();

            UIView frontView = UIViewManager.Instance.GetFrontView();
            if (frontView != null && frontView.GetType() == typeof(UIMessageBoxDaySale))
            {
                UIViewManager.Instance.RemoveView(frontView);
            }
        }
    }

    /// <summary>
    /// Hides every slot, then shows one per offered item in order, so the offer list must not be
    /// longer than saleItems. With no offers the panel's GameObject is disabled, which also stops
    /// Update from running.
    /// </summary>
    private void UpdateUI()
    {
        EventDaySale eventDaySale = AppManager.Instance.User.eventDaySale;

        for (int i=0;i< saleItems.Count;i++)
        {
            saleItems[i].rootItem.SetActive(false);
        }

        if(eventDaySale.saleItems.Count > 0)
        {
            gameObject.SetActive(true);
            for(int i = 0; i < eventDaySale.saleItems.Count; i++)
            {
                saleItems[i].rootItem.SetActive(true);
                saleItems[i].equipItem.SetItem(eventDaySale.saleItems[i]);
                saleItems[i].goldValue.text = UtilString.GetComma(eventDaySale.saleItems[i].GetItemTable().Price);
                
                // Sold out once owned pieces reach the item's Piece count: 5 owned of 5 needed
                // disables the button and shows the marker.
                if(eventDaySale.saleItems[i].GetOwnPiece() >= eventDaySale.saleItems[i].GetItemTable().Piece)
                {
                    saleItems[i].button.interactable = false;
                    saleItems[i].sellAll.SetActive(true);
                }
                else
                {
                    saleItems[i].button.interactable = true;
                    saleItems[i].sellAll.SetActive(false);
                    // Old listeners are removed so rebuilds don't stack handlers; id and pos are
                    // copied into locals so each closure keeps its own slot's values.
                    saleItems[i].button.onClick.RemoveAllListeners();
                    var id = eventDaySale.saleItems[i].GetItemTable().Id;
                    var pos = saleItems[i].button.transform.position;
                    saleItems[i].button.onClick.AddListener(() =>
                    {
                        OnClick(id, pos);
                    });
                }
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// If the inventory check fails, the slots are rebuilt and no box opens. Otherwise a
    /// UIMessageBoxDaySale is pushed and given the matching sale item, and its OK callback rebuilds
    /// the slots.
    /// </summary>
    public void OnClick(int id, Vector3 curPos)
    {
        User user = AppManager.Instance.User;
        EventDaySale eventDaySale = user.eventDaySale;

        if (user.inventory.IsItemsUnOwnAndUnCompleteInBox() == false)
        {
            UpdateUI();
            return;
        }

        ItemTable itemTable = TableManager.Instance.GetItem(id);
        if(itemTable != null)
        {
            Action cancelCB = () =>
            {
            };
            Action okCB = () =>
            {
                UpdateUI();
            };

            UIMessageBoxDaySale messageBox = (UIMessageBoxDaySale)UIViewManager.Instance.PushView(typeof(UIMessageBoxDaySale),null,null);

            EventDaySale.DaySaleItem daySaleItem = eventDaySale.GetItem(id);
            if(daySaleItem != null)
            {
                messageBox.Create(daySaleItem, okCB, cancelCB);
            }
        }
    }

    /// <summary>
    /// After a successful ad the event's Reset is called and the data saved; a failed video shows
    /// localized notice 21.
    /// </summary>
    public void OnAdChangeItem()
    {
        if (AdMobManager.Instance.IsRewardVideoLoaded())
        {
            AdMobManager.Instance.ShowRewardVideo((success) =>
            {
                if (success)
                {
                    User user = AppManager.Instance.User;
                    EventDaySale eventDaySale = user.eventDaySale;
                    eventDaySale.Reset();
                    AppManager.Instance.SaveLocalData();
                }
                else
                {
                    UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                }
            }, "daysale_itemchange");
        }
        else
        {
            AdMobManager.Instance.ShowRewardVideoError();
        }
    }
}
