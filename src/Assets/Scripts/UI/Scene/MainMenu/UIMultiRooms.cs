/*
 * Room selection screen. InitView turns the Normal multiplayer tables into cell data for the
 * scroll view, and ShowView scrolls to a suggested room after a short delay. OnItemSelected either
 * starts a match, explains the level lock, or offers a trip to the shop when gold runs short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

public class UIMultiRooms : UIView
{
	[SerializeField]
	private UIMultiRoomScrollView m_ScrollView;
	[SerializeField]
	private ScrollPositionController m_ScrollPositionController;
	public Animator inAnim;

	private List<UIMultiRoomCellData> m_CellDatas = new List<UIMultiRoomCellData>();

    public override void InitView()
    {
        List<MultiTable> multies = SingletonMonoBehaviour<TableManager>.Instance.GetMulties(MultiType.Normal);
        // Rows go into m_CellDatas, which the coroutine and OnItemSelected later look up by index.
        for (int i = 0; i < multies.Count; i++)
        {
            UIMultiRoomCellData uiMultiRoomCellData = new UIMultiRoomCellData();
            uiMultiRoomCellData.MultiTable = multies[i];
            m_CellDatas.Add(uiMultiRoomCellData);
        }

		m_ScrollView.UpdateData(m_CellDatas);
    }

    public override void ShowView()
    {
		gameObject.SetActive(true);
		// Stops a coroutine left over from an earlier show, so two scroll jumps never overlap.
		StopAllCoroutines();
		StartCoroutine(CoUpdateScroll());
    }

	IEnumerator CoUpdateScroll()
	{
		yield return new WaitForSeconds(0.1f);
		User user = SingletonMonoBehaviour<AppManager>.Instance.User;
		int startIndex = 0;
		// Keeps the last room the user can both afford and enter, which is the highest index that
		// passes. With fees of 100, 500 and 2,000, 800 gold and enough level, startIndex ends at
		// 1. If no room passes, it stays 0.
		for (int i = 0; i < m_CellDatas.Count; i++)
		{
			if (user.info.Gold >= m_CellDatas[i].MultiTable.fee && user.info.Level >= m_CellDatas[i].MultiTable.limitLv)
			{
				startIndex = i;
			}
		}
		m_ScrollPositionController.ScrollTo(startIndex, 0.5f, false);
		yield return null;
	}

    public override void HideView()
    {
		gameObject.SetActive(false);
    }

    public void OnItemSelected(int index)
    {
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;
        UIMultiRoomCellData cellData = m_CellDatas[index];

        // The level check comes first, so a locked room shows the level message even when the user
        // has the gold.
        if (user.info.Level < cellData.MultiTable.limitLv)
        {
            System.Action onOk = () =>
            {
            };
            SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(296), onOk);
        }
        else if (user.info.Gold >= cellData.MultiTable.fee)
        {
            SingletonMonoBehaviour<AppManager>.Instance.GameStart(GameType.MultiPin10, cellData.MultiTable.id);
        }
        else
        {
            // On OK every open view is removed and the bottom bar switches to the shop tab.
            System.Action onOk = () =>
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
                SingletonMonoBehaviour<UIViewManager>.Instance.Bottom.SetCategory(UIBottom.Category.Shop);
            };
            System.Action onCancel = () =>
            {
            };
            SingletonMonoBehaviour<UIViewManager>.Instance.ShowGoldMessageBox(onOk, onCancel);
        }
    }

	public void OnCloseClick()
	{
		SingletonMonoBehaviour<UIViewManager>.Instance.BackView();
	}
}
