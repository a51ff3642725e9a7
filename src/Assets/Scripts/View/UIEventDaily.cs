/*
 * Shows the daily-event reward calendar and lets the player claim the one day that is currently
 * claimable, either plainly or, for gold days, doubled by watching a rewarded ad. ShowView fills
 * one row per table day and picks which of the claim, ad-claim and close buttons appear. Both
 * claim handlers look up the claimable day again and pass its matching row to ReceiveItem.
 * ReceiveItem grants the reward, calls the event's Reset, saves, and starts CoReceive, which
 * animates the row and then calls ShowView again so rows and buttons reflect the new state.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEventDaily : UIView
{
    private const int DailyAd = 2;
    /// <summary>
    /// Rows in day order, where row i shows day i + 1; table days beyond this count are not drawn.
    /// </summary>
    public List<UIEventDailyItem> items;
    public GameObject closeBtn;
    public GameObject getAd2Btn;
    public Text getAd2Text;
    public GameObject getBtn;

    public override void ShowView()
    {
        gameObject.SetActive(true);

        User user = AppManager.Instance.User;
        List<EventDailyTable.Day> days = user.eventDaily.GetTable();
        for (int i = 0; i < days.Count; i++)
        {
            if (i >= items.Count) break;
            var item = items[i];
            // ReceiveCount is a count of claimed days compared against the 1-based day number:
            // with ReceiveCount 3, rows 0 to 2 get their check mark.
            if (i + 1 <= user.eventDaily.ReceiveCount)
            {
                SetItem(item, i, days[i], true, user.eventDaily.IsAvailableReceive(i + 1));
            }
            else
            {
                SetItem(item, i, days[i], false, user.eventDaily.IsAvailableReceive(i + 1));
            }
        }

        // A non-null result means one day can be claimed now, and while it exists the close button
        // is hidden.
        var canReceiveItem = user.eventDaily.GetCanReceiveDay();
        if (canReceiveItem != null)
        {
            if (canReceiveItem.RewardType == ItemType.Gold)
            {
                getAd2Btn.SetActive(true);
                // The label shows the doubled amount, so a 500 gold day reads 1000, matching what
                // ReceiveItem grants when isX2 is true.
                getAd2Text.text = (canReceiveItem.Count * 2).ToString();
                getBtn.SetActive(true);
            }
            else
            {
                getAd2Btn.SetActive(false);
                getBtn.SetActive(true);
            }
            closeBtn.SetActive(false);
        }
        else
        {
            getAd2Btn.SetActive(false);
            getBtn.SetActive(false);
            closeBtn.SetActive(true);
        }
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills one row; index is zero-based and is shown as index + 1 after localized string 78.
    /// Reward types other than Item and Gold leave the texts and icons as they were, but the check
    /// and claimable markers are still set.
    /// </summary>
    private void SetItem(UIEventDailyItem dailyItem, int index, EventDailyTable.Day day, bool alreadyReceived, bool canReceive)
    {
        if (day.RewardType == ItemType.Item)
        {
            ItemTable itemTable = TableManager.Instance.GetItem(day.Link_Id);
            dailyItem.day.text = UtilLocal.Get(78) + (index + 1).ToString();
            dailyItem.itemIcon.sprite = ResourceManager.Instance.GetSprite(itemTable.IconName);
            dailyItem.desc.text = UtilLocal.Get(itemTable.ItemName);
            dailyItem.count.text = "x " + day.Count.ToString();
            dailyItem.itemIcon.gameObject.SetActive(true);
            dailyItem.goldIcon.gameObject.SetActive(false);
        }
        else if (day.RewardType == ItemType.Gold)
        {
            dailyItem.day.text = UtilLocal.Get(78) + (index + 1).ToString();
            dailyItem.desc.text = UtilLocal.Get(6);
            dailyItem.count.text = UtilString.GetComma(day.Count);
            dailyItem.itemIcon.gameObject.SetActive(false);
            dailyItem.goldIcon.gameObject.SetActive(true);
        }
        dailyItem.check.SetActive(alreadyReceived);

        if (canReceive)
        {
            dailyItem.canReceive.SetActive(true);
        }
        else
        {
            dailyItem.canReceive.SetActive(false);
        }
    }

    public void OnCancelClick()
    {
        UIViewManager.Instance.RemoveView(this);
    }
    
    public void OnGetAd2Click()
    {
        // Both claim buttons are hidden before the video so the day can't be claimed twice while
        // it plays; they come back only if the video reports failure.
        if (AdMobManager.Instance.IsRewardVideoLoaded())
        {
            getBtn.SetActive(false);
            getAd2Btn.SetActive(false);
            AdMobManager.Instance.ShowRewardVideo((success)=> {
                if (success)
                {
                    User user = AppManager.Instance.User;

                    // The claimable day is fetched again after the ad rather than reused from
                    // ShowView. Its row is found by treating Day.Id as the 1-based day number; if
                    // no row position matches, nothing is granted.
                    var canReceiveItem = user.eventDaily.GetCanReceiveDay();
                    if (canReceiveItem != null)
                    {
                        for (int i = 0; i < items.Count; i++)
                        {
                            if (canReceiveItem.Id == i + 1)
                            {
                                ReceiveItem(items[i], canReceiveItem, true);
                                break;
                            }
                        }
                    }
                }
                else
                {
                    getBtn.SetActive(true);
                    getAd2Btn.SetActive(true);
                    UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                }
            },"event_daily");
        }
        else
        {
            AdMobManager.Instance.ShowRewardVideoError();
        }
    }

    /// <summary>
    /// Plain claim at the table amount, using the same row lookup as the ad path; a null claimable
    /// day leaves the buttons as they are.
    /// </summary>
    public void OnGetClick()
    {
        User user = AppManager.Instance.User;

        var canReceiveItem = user.eventDaily.GetCanReceiveDay();
        if (canReceiveItem != null)
        {
            getBtn.SetActive(false);
            getAd2Btn.SetActive(false);
            for (int i = 0; i < items.Count; i++)
            {
                if (canReceiveItem.Id == i + 1)
                {
                    ReceiveItem(items[i], canReceiveItem, false);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Items are granted at the table count even when isX2 is true; only gold is doubled. Reset and
    /// the save happen before the animation starts, so the reward is already stored if the view is
    /// closed mid-animation.
    /// </summary>
    public void ReceiveItem(UIEventDailyItem item, EventDailyTable.Day day, bool isX2)
    {
        User user = AppManager.Instance.User;

        int count = 0;
        if (day.RewardType == ItemType.Item)
        {
            count = day.Count;

            ItemTable itemTable = TableManager.Instance.GetItem(day.Link_Id);
            user.inventory.AddItem(itemTable.Id, count);
        }
        else if (day.RewardType == ItemType.Gold)
        {
            if (isX2 == false)
            {
                count = day.Count;
            }
            else
            {
                count = day.Count * 2;
            }
            user.info.Gold += count;
        }

        user.eventDaily.Reset();
        AppManager.Instance.SaveLocalData();

        StartCoroutine(CoReceive(item, day, count));
    }

    /// <summary>
    /// Timeline: the check mark shrinks from 3x to normal size over 1 second with a back ease, the
    /// gold or item fly-out starts at 0.5 s, and ShowView rebuilds the view at 1.5 s. addCount is
    /// the amount actually granted, so a doubled gold claim flies the doubled number.
    /// </summary>
    public IEnumerator CoReceive(UIEventDailyItem item, EventDailyTable.Day day, int addCount)
    {
        item.canReceive.SetActive(false);
        item.check.SetActive(true);
        item.check.transform.localScale = Vector3.one * 3.0f;
        item.check.transform.DOScale(1.0f, 1.0f).SetEase(Ease.InOutBack);

        yield return new WaitForSeconds(0.5f);

        if (day.RewardType == ItemType.Gold)
        {
            UIViewManager.Instance.Top.ShowGoldMove(addCount, item.transform.position);
        }
        else if (day.RewardType == ItemType.Item)
        {
            ItemTable itemTable = TableManager.Instance.GetItem(day.Link_Id);
            if (itemTable != null)
            {
                Sprite sprite = ResourceManager.Instance.GetSprite(itemTable.IconName);
                UIViewManager.Instance.Bottom.ShowItemMove(addCount, item.transform.position, sprite);
            }
        }

        yield return new WaitForSeconds(1.0f);

        ShowView();
        yield return null;
    }
}
