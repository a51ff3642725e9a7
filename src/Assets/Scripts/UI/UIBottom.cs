/*
 * Drives the bottom tabs: SetCategory turns on the matching highlight, clears the view stack and
 * rebuilds it with UILobby at the bottom plus UIShop or UIEquip on top. ShowItemMove flies an icon
 * from a given point to the equip tab with DOTween and hides it on arrival.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// 하단 탭 (로비, 상점, 장비).
/// </summary>
public class UIBottom : MonoBehaviour
{
    public enum Category
    {
        Lobby,
        Shop,
        Equip,
    }

    public List<GameObject> selects;
    public Transform equipTab;
    public Image moveItem;

    public void Init()
    {
        SetCategory(Category.Lobby);
    }

    public void SetCategory(Category category)
    {
        for (int i = 0; i < selects.Count; i++)
        {
            // selects must list highlights in enum order: index 0 Lobby, 1 Shop, 2 Equip.
            selects[i].SetActive(i == (int)category);
        }

        var viewManager = UIViewManager.Instance;
        viewManager.RemoveAll();
        viewManager.PushView(typeof(UILobby));

        if (category == Category.Shop)
        {
            viewManager.PushView(typeof(UIShop));
        }
        else if (category == Category.Equip)
        {
            viewManager.PushView(typeof(UIEquip));
        }
    }

    public void OnLobbyClick()
    {
        SetCategory(Category.Lobby);
    }

    public void OnShopClick()
    {
        SetCategory(Category.Shop);
    }

    public void OnEquipClick()
    {
        SetCategory(Category.Equip);
    }

    public void ShowItemMove(int count, Vector3 fromPos, Sprite icon)
    {
        moveItem.sprite = icon;
        // Kills a running move first so a repeated call restarts from fromPos instead of two
        // tweens fighting.
        moveItem.transform.DOKill();
        moveItem.transform.position = fromPos;
        moveItem.gameObject.SetActive(true);
        moveItem.transform.DOMove(equipTab.position, 0.8f).SetEase(Ease.InQuad).OnComplete(() =>
        {
            moveItem.gameObject.SetActive(false);
        });
    }
}
