using Debug = UnityEngine.Debug;

#if UNITY_5_3_OR_NEWER
using UnityEngine.SceneManagement;
#endif

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIEquipItem : MonoBehaviour
{
    // empty
    public GameObject emptyRoot;

    // show item
    public GameObject showRoot;
    public Image icon;
    public Text itemName;

    // quality
    [Serializable]
    public class Quality
    {
        public List<GameObject> items;
        public Image ownPieceGauage;
    }

    public List<Quality> qualties;

    // own piece
    public GameObject newUpdate;
    public GameObject ownPieceRoot;
    public Text ownPieceCount;

    // equip
    public GameObject equiped;
    public GameObject canEquip;

    public void SetQuality(ItemQuality quality)
    {
        for (int i = 0; i < qualties.Count; ++i)
        {
            for (int k = 0; k < qualties[i].items.Count; ++k)
            {
                if (i == (int)quality)
                {
                    qualties[i].items[k].SetActive(true);
                    qualties[i].ownPieceGauage.gameObject.SetActive(true);
                }
                else
                {
                    qualties[i].items[k].SetActive(false);
                    qualties[i].ownPieceGauage.gameObject.SetActive(false);
                }
            }
        }
    }

    public void SetCompleteAmount(ItemQuality quality, float piece, float max)
    {
        for (int i = 0; i < qualties.Count; ++i)
        {
            for (int k = 0; k < qualties[i].items.Count; ++k)
            {
                if (i == (int)quality)
                {
                    qualties[i].items[k].SetActive(true);
                    qualties[i].ownPieceGauage.fillAmount = piece / max;
                }
                else
                {
                    qualties[i].items[k].SetActive(false);
                }
            }
        }
    }

    public void SetItem(Item item)
    {
        if (item != null)
        {
            SetQuality(item.ItemTable.Quality);
            SetCompleteAmount(item.ItemTable.Quality, item.Piece, item.ItemTable.Piece);

            ownPieceCount.text = item.Piece.ToString() + "/" + item.ItemTable.Piece.ToString();
            icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(item.ItemTable.IconName);
            itemName.text = UtilLocal.Get(item.ItemTable.ItemName);
        }
    }

    public void SetItem(EventDaySale.DaySaleItem saleItem)
    {
        if (saleItem != null)
        {
            SetQuality(saleItem.GetItemTable().Quality);
            SetCompleteAmount(saleItem.GetItemTable().Quality, saleItem.GetOwnPiece(), saleItem.GetItemTable().Piece);

            ownPieceCount.text = saleItem.GetOwnPiece().ToString() + "/" + saleItem.GetItemTable().Piece.ToString();
            icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(saleItem.GetItemTable().IconName);
            itemName.text = UtilLocal.Get(saleItem.GetItemTable().ItemName);
        }
    }
}
