/*
 * Shows a one-item day-sale purchase dialog: Create stores the sale item and callbacks and fills
 * the item card, and OnOKClick buys one piece for gold, saves and redraws the card while leaving
 * the dialog open for more purchases. Cancel and RemoveView both run the cancel callback and clear
 * the stored callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIMessageBoxDaySale : UIView
{
    private System.Action    OnOk;
    private System.Action    OnCancel;

    public Text price;
    public Text option;

    public UIEquipItem equipItem;

    /// <summary>
    /// Item for sale, set only by Create; with it null, OnOKClick and UpdateUI do nothing.
    /// </summary>
    private EventDaySale.DaySaleItem m_SaleItem;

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
        if (m_SaleItem != null)
        {
            int price = m_SaleItem.GetItemTable().Price;
            User user = AppManager.Instance.User;

            // A purchase is refused once the owned pieces reach the item's piece count, so the
            // count can't go past what the item needs.
            if(m_SaleItem.GetOwnPiece() >= m_SaleItem.GetItemTable().Piece)
            {
                UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(319)); // 보유하고 있는 수량입니다.
            }
            else
            if (user.info.Gold >= price)
            {
                // Gold is taken before the piece is added, and both are saved together after the
                // fly-in animation starts.
                user.info.Gold -= price;

                user.inventory.AddItem(m_SaleItem.id, 1);

                UIViewManager.Instance.Top.SetGold(user.info.Gold, true);

                Sprite itemSprite = ResourceManager.Instance.GetSprite(m_SaleItem.GetItemTable().IconName);

                UIViewManager.Instance.Bottom.ShowItemMove(1, transform.position, itemSprite);

                AppManager.Instance.SaveLocalData();

                // The card is redrawn so the owned/needed count reflects the new piece while the
                // dialog stays open.
                UpdateUI();

                UtilAnalytics.UseGold("daysale_" + m_SaleItem.id);
            }
            else
            {
                UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(50, UtilLocal.Get(6) ));
            }

            // OK is invoked after every outcome, whether the purchase was refused, succeeded or
            // lacked gold, and it is not cleared, so it runs on each press.
            if (OnOk != null)
            {
                OnOk();
            }
        }
    }

    public void OnCancelClick()
    {
        if (OnCancel != null)
        {
            // Cancel is cleared after running so RemoveView, if it runs for this close, does not
            // call it a second time.
            OnCancel();

            OnCancel = null;
        }

        if (OnOk != null)
        {
            OnOk = null;
        }

        UIViewManager.Instance.RemoveView(this);
    }

    public override void RemoveView()
    {
        // If the view closes without the cancel button, the cancel callback still runs once, then
        // both callbacks are cleared.
        if (OnCancel != null)
        {
            OnCancel();
        }

        if (OnCancel != null)
        {
            OnCancel = null;
        }

        if (OnOk != null)
        {
            OnOk = null;
        }
    }

    public void Create(EventDaySale.DaySaleItem saleItem, Action ok, Action cancel)
    {
        m_SaleItem = saleItem;
        OnOk = ok;
        OnCancel = cancel;

        UpdateUI();
    }

    private void UpdateUI()
    {
        if (m_SaleItem != null)
        {
            equipItem.icon.sprite = ResourceManager.Instance.GetSprite(m_SaleItem.GetItemTable().IconName);
            equipItem.itemName.text = UtilLocal.Get(m_SaleItem.GetItemTable().ItemName);
            equipItem.ownPieceCount.text = m_SaleItem.GetOwnPiece().ToString() + "/" + m_SaleItem.GetItemTable().Piece.ToString();
            equipItem.SetQuality(m_SaleItem.GetItemTable().Quality);
            equipItem.SetCompleteAmount(m_SaleItem.GetItemTable().Quality, m_SaleItem.GetOwnPiece(), m_SaleItem.GetItemTable().Piece);

            option.gameObject.SetActive(true);
            // Only the first positive stat is shown, in the order Power, Spin, GoldUp; with none,
            // the text is left empty.
            if (m_SaleItem.GetItemTable().Power > 0)
            {
                option.text = UtilLocal.Get(110) + " " + m_SaleItem.GetItemTable().Power.ToString();
            }
            else if (m_SaleItem.GetItemTable().Spin > 0)
            {
                option.text = UtilLocal.Get(109) + " " + m_SaleItem.GetItemTable().Spin.ToString();
            }
            else if (m_SaleItem.GetItemTable().GoldUp > 0)
            {
                // GoldUp is a fraction shown as a floored percent, for example 0.155 × 100 = 15.5
                // shows as 15 %.
                option.text = UtilLocal.Get(111) + " " + Mathf.FloorToInt(m_SaleItem.GetItemTable().GoldUp * 100).ToString() + " %";
            }
            else
            {
                option.text = string.Empty;
            }

            price.text = UtilString.GetComma(m_SaleItem.GetItemTable().Price);
        }
    }
}
