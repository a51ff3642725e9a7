/*
 * Drives the hot-deal popup, which is granted by watching a reward video. OnEnable decides between
 * showing a specific item reward and a generic box, based on the user's eventHotDeal and on
 * whether the reward fits in the item's remaining piece capacity, then scales the popup in. Update
 * shows the remaining time while the event is Open and starts the close animation once it turns
 * Locked. GetClick plays the video and then grants the item or opens a box. m_IsClosing makes sure
 * the close starts only once.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIShopHotDeal : MonoBehaviour
{
    public UIEquipItem equipItem;
    public GameObject box;
    public Text getItemCount;
    public Text leftTime;
    public GameObject getButton;

    /// <summary>
    /// Reset on every enable and set whenever a close begins, so Update and GetClick never both
    /// start CoClose.
    /// </summary>
    private bool m_IsClosing;

    private void OnEnable()
    {
        m_IsClosing = false;

        EventHotDeal hotDeal = SingletonMonoBehaviour<AppManager>.Instance.User.eventHotDeal;

        // A getItemId of -1 means no specific item, and the popup shows the generic box instead.
        if (hotDeal.getItemId != -1)
        {
            Item item = SingletonMonoBehaviour<AppManager>.Instance.User.inventory.GetItem(hotDeal.getItemId);
            // Remaining capacity is the table's piece limit minus the pieces already owned; a
            // limit of 10 with 7 owned gives 3. A reward count of 3 fits, while 4 falls back to
            // the box.
            int emptySlot = item.ItemTable.Piece - item.Piece;

            if (hotDeal.getItemCount <= emptySlot)
            {
                equipItem.SetItem(item);
                getItemCount.text = "x " + hotDeal.getItemCount;
                equipItem.gameObject.SetActive(true);
                box.gameObject.SetActive(false);
            }
            else
            {
                equipItem.gameObject.SetActive(false);
                box.gameObject.SetActive(true);
                // Clearing the id makes GetClick take the box path later as well, not only the
                // display here.
                hotDeal.getItemId = -1;
            }
        }
        else
        {
            equipItem.gameObject.SetActive(false);
            box.gameObject.SetActive(true);
        }

        transform.localScale = Vector3.zero;
        // Scales from 0 to 1 over one second with an OutBack overshoot.
        transform.DOScale(1.0f, 1.0f).SetEase(Ease.OutBack);

        // Re-enabled on each enable because GetClick hides the button while a video plays.
        getButton.SetActive(true);
    }

    void Update()
    {
        EventHotDeal hotDeal = SingletonMonoBehaviour<AppManager>.Instance.User.eventHotDeal;

        if (hotDeal.GetState() == EventHotDeal.State.Open)
        {
            leftTime.text = hotDeal.GetLeftTimeEndTimeString();
        }
        else if (hotDeal.GetState() == EventHotDeal.State.Lock && m_IsClosing == false && gameObject.activeSelf == true)
        {
            StartCoroutine(CoClose());
            m_IsClosing = true;
        }
    }

    public void GetClick()
    {
        EventHotDeal hotDeal = SingletonMonoBehaviour<AppManager>.Instance.User.eventHotDeal;

        // 광고 보기.
        if (SingletonMonoBehaviour<AdMobManager>.Instance.IsRewardVideoLoaded())
        {
            // The button is hidden during the video to block repeat taps. It comes back only if
            // the video fails.
            getButton.SetActive(false);

            SingletonMonoBehaviour<AdMobManager>.Instance.ShowRewardVideo(success =>
            {
                if (success)
                {
                    if (hotDeal.getItemId != -1)
                    {
                        ItemTable itemTable = SingletonMonoBehaviour<TableManager>.Instance.GetItem(hotDeal.getItemId);
                        if (itemTable != null)
                        {
                            User user = SingletonMonoBehaviour<AppManager>.Instance.User;
                            user.inventory.AddItem(hotDeal.getItemId, hotDeal.getItemCount);

                            // Data is saved once after the item is added and again after the event
                            // is reset.
                            SingletonMonoBehaviour<AppManager>.Instance.SaveLocalData();

                            Sprite sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(itemTable.IconName);
                            if (sprite != null)
                            {
                                // The fly-to-bottom animation starts at the item's on-screen
                                // position and is skipped when the icon sprite cannot be found.
                                SingletonMonoBehaviour<UIViewManager>.Instance.Bottom.ShowItemMove(hotDeal.getItemCount, equipItem.transform.position, sprite);
                            }

                            hotDeal.Reset();

                            SingletonMonoBehaviour<AppManager>.Instance.SaveLocalData();

                            if (m_IsClosing == false)
                            {
                                StartCoroutine(CoClose());
                                m_IsClosing = true;
                            }
                        }
                    }
                    else
                    {
                        Dictionary<string, object> message = new Dictionary<string, object>();
                        message.Add("box_id", 4);
                        SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIBoxOpen), message);

                        hotDeal.Reset();

                        if (m_IsClosing == false)
                        {
                            // The box path hides the popup immediately, without the CoClose
                            // scale-out.
                            gameObject.SetActive(false);
                            m_IsClosing = true;
                        }
                    }
                }
                else
                {
                    getButton.SetActive(true);
                }
            }, "hot_deal");
        }
        else
        {
            SingletonMonoBehaviour<AdMobManager>.Instance.ShowRewardVideoError();
        }
    }

    private IEnumerator CoClose()
    {
        // Scales down over one second and waits the same time before deactivating, so the tween
        // finishes before the object is hidden.
        transform.DOScale(0.0f, 1.0f).SetEase(Ease.OutBack);

        yield return new WaitForSeconds(1.0f);

        gameObject.SetActive(false);

        yield return null;
    }
}
