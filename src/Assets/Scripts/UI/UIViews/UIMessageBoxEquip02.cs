/*
 * Confirmation box for swapping in an item, built from an owned Item with Create or from a bare
 * ItemTable row with CreateNotOwn. Both fill the same icon card, title and one stat line, and both
 * store the OK and Cancel callbacks. Each button handler runs its callback once and then asks
 * UIViewManager to remove the view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 아이템 교체 확인 화면
/// </summary>
public class UIMessageBoxEquip02 : UIView
{
    private Action OnOk;
    private Action OnCancel;
    public Text message;
    public Text option;
    public Text itemName;
    public UIEquipItem equipItem;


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
            // OnOk is set to null before the removal, so the RemoveView override does not also run
            // cancel.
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
        // Falls back to cancel only when the view is closed with both callbacks still pending.
        if (OnOk != null && OnCancel != null)
        {
            OnCancel();
        }
    }
    public void Create(string message, Item item, Action ok, Action cancel)
    {
        this.message.text = message;
        OnOk = ok;
        OnCancel = cancel;

        // photo
        equipItem.icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(item.ItemTable.IconName);
        equipItem.itemName.text = UtilLocal.Get(item.ItemTable.ItemName);
        equipItem.ownPieceCount.text = item.Piece.ToString() + "/" + item.ItemTable.Piece.ToString();
        equipItem.SetQuality(item.ItemTable.Quality);
        equipItem.SetCompleteAmount(item.ItemTable.Quality, item.Piece, item.ItemTable.Piece);


        // title
        this.itemName.text = UtilLocal.Get(item.ItemTable.ItemName);
        option.gameObject.SetActive(true);
        // Power is tested first, then Spin, then GoldUp. An item with Power 3 and Spin 5 shows
        // only the Power line, and here it is prefixed with "+", unlike in CreateNotOwn.
        if (item.ItemTable.Power > 0)
        {
            this.option.text = "+" + UtilLocal.Get(110) + " " + item.ItemTable.Power.ToString();
        }
        else if (item.ItemTable.Spin > 0)
        {
            this.option.text = "+" + UtilLocal.Get(109) + " " + item.ItemTable.Spin.ToString();
        }
        else if (item.ItemTable.GoldUp > 0f)
        {
            this.option.text = "+" + UtilLocal.Get(111) + " " + Mathf.FloorToInt(item.ItemTable.GoldUp * 100).ToString() + " %";
        }
        else
        {
            this.option.text = UtilLocal.Get(item.ItemTable.itemDesc);
        }
    }

    public void CreateNotOwn(string message, ItemTable itemTable, Action ok, Action cancel)
    {
        this.message.text = message;
        OnOk = ok;
        OnCancel = cancel;

        equipItem.icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(itemTable.IconName);
        equipItem.itemName.text = UtilLocal.Get(itemTable.ItemName);
        // With no owned Item the piece counter is fixed at zero, for example "0/10" for a table
        // Piece of 10, and the completion amount is set from 0 pieces.
        equipItem.ownPieceCount.text = "0" + "/" + itemTable.Piece.ToString();
        equipItem.SetQuality(itemTable.Quality);
        equipItem.SetCompleteAmount(itemTable.Quality, 0f, itemTable.Piece);

        this.itemName.text = UtilLocal.Get(itemTable.ItemName);
        option.gameObject.SetActive(true);
        if (itemTable.Power > 0)
        {
            this.option.text = UtilLocal.Get(110) + " " + itemTable.Power.ToString();
        }
        else if (itemTable.Spin > 0)
        {
            this.option.text = UtilLocal.Get(109) + " " + itemTable.Spin.ToString();
        }
        else if (itemTable.GoldUp > 0f)
        {
            // This variant has no "+" prefix. GoldUp 0.2 is shown as the label, a space and "20
            // %".
            this.option.text = UtilLocal.Get(111) + " " + Mathf.FloorToInt(itemTable.GoldUp * 100) + " %";
        }
        else
        {
            this.option.text = UtilLocal.Get(itemTable.itemDesc);
        }

    }
}
