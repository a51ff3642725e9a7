/*
 * Confirmation popup for buying a gold product. ShowView reads gold_id from InMessage, then Create
 * stores the ok and cancel actions and fills in the icon, title and price from the gold product
 * table and the store.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIShopBuyGold : UIView
{
	private Action OnOk;
	private Action OnCancel;
	public Image icon;
	public Text title;
	public Text receive;
	public Text price;

	/// <summary>
	/// Stays -1 until ShowView finds gold_id. Create looks it up, so ShowView must run first.
	/// </summary>
	private int m_Id = -1;

	public override void ShowView()
	{
		gameObject.SetActive(true);

		if (InMessage.ContainsKey("gold_id"))
		{
			m_Id = (int)InMessage["gold_id"];
		}
	}

	public override void HideView()
	{
		gameObject.SetActive(false);
	}

	public void Create(Action ok, Action cancel)
	{
		OnOk = ok;
		OnCancel = cancel;

		GoldProductTable goldProductTable = TableManager.Instance.GetGoldProduct(m_Id);
		if (goldProductTable != null)
		{
			title.text = UtilLocal.Get(goldProductTable.goldName);
			receive.text = UtilString.GetComma(goldProductTable.minCount1);

			title.text = InAppManager.Instance.GetTitle(goldProductTable.GetStoreId());
			price.text = InAppManager.Instance.GetPrice(goldProductTable.GetStoreId());

			icon.sprite = ResourceManager.Instance.GetSprite(goldProductTable.iconName);
		}
	}

	/// <summary>
	/// Each action fires at most once because it is cleared after use. The view is removed whether
	/// or not an action was set.
	/// </summary>
	public void OnCancelClick()
	{
		if (OnCancel != null)
		{
			OnCancel();
			OnCancel = null;
		}

		UIViewManager.Instance.RemoveView(this);
	}

	public void OnOkClick()
	{
		if (OnOk != null)
		{
			OnOk();
			OnOk = null;
		}

		UIViewManager.Instance.RemoveView(this);
	}
}
