/*
 * Single-button notice that shows an owned item's icon card, title and one stat line. Its one OK
 * callback runs at most once, whether it fires from the button or from the RemoveView override.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMessageBoxEquip03 : UIView
{
    private Action OnOk;

    public Text option;
    public UIEquipItem equipItem;
    public Text itemName;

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
        // OnOk is cleared before removal, so the RemoveView override, if it is called during the
        // removal, finds nothing left to run.
        if (OnOk != null)
        {
            OnOk();
            OnOk = null;
        }
        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
    }

    public override void RemoveView()
    {
        // If this override runs while OnOk is still set, it runs the callback and then clears it,
        // so a later call does nothing.
        if (OnOk != null)
        {
            OnOk();
            OnOk = null;
        }
    }

    public void Create(Item item, Action ok)
    {
        OnOk = ok;

        equipItem.icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(item.ItemTable.IconName);
        equipItem.itemName.text = UtilLocal.Get(item.ItemTable.ItemName);
        equipItem.ownPieceCount.text = item.Piece.ToString() + "/" + item.ItemTable.Piece.ToString();
        equipItem.SetQuality(item.ItemTable.Quality);
        equipItem.SetCompleteAmount(item.ItemTable.Quality, item.Piece, item.ItemTable.Piece);

        this.itemName.text = UtilLocal.Get(item.ItemTable.ItemName);
        option.gameObject.SetActive(true);
        if (item.ItemTable.Power > 0)
        {
            // Label and value are joined with no space here, unlike in the other equip boxes.
            this.option.text = UtilLocal.Get(110) + item.ItemTable.Power.ToString();
        }
        else if (item.ItemTable.Spin > 0)
        {
            this.option.text = UtilLocal.Get(109) + item.ItemTable.Spin.ToString();
        }
        else if (item.ItemTable.GoldUp > 0f)
        {
            this.option.text = UtilLocal.Get(111) + Mathf.FloorToInt(item.ItemTable.GoldUp * 100).ToString() + " %";
        }
        else
        {
            this.option.text = UtilLocal.Get(item.ItemTable.itemDesc);
        }

    }
}
