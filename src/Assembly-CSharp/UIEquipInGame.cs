/*
 * In-game equipment picker that shows the player's stat totals and a grid of only the fully
 * collected owned items for one category, and lets the player equip one through a confirmation
 * box. InitView creates the item pool and wires four category toggles. ShowView fills the view
 * only on its first call until RemoveView clears m_FirstShowView. UpdateView clears the pooled
 * cells under ItemParent, spawns one cell per qualifying item and pads the grid with empty cells
 * to 16. A successful equip sets m_ItemChanged, which HideView passes on through OutMessage under
 * the key "change".
 */
using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityPoolContainer;

public class UIEquipInGame : UIView
{
	public enum Category
	{
		Ball = 1,
		Glove = 2,
		Shoes = 3,
		Lane = 4,
		NotOwn = 5,
	}

	[SerializeField]
	public GameObject m_ItemPrefab;
	private PoolContainer m_ItemPool;

	public Text statPower;
	public Text statSpin;
	public Text statUtil;

	public Transform ItemParent;
	public List<Toggle> Toggles;
	Category m_CurCategory = Category.Ball;
	/// <summary>
	/// Cleared on the first ShowView and set only after EquipItem succeeds, so it records whether
	/// an equip happened during this showing.
	/// </summary>
	bool m_ItemChanged;
	/// <summary>
	/// Makes repeated ShowView calls skip the refresh; only RemoveView resets it.
	/// </summary>
	bool m_FirstShowView;

    public override void InitView()
	{
		m_ItemPool = PoolContainer.CreatePool("Inventory", gameObject, m_ItemPrefab, transform, 30);

		for (int i = 0; i < Toggles.Count; ++i)
		{
			ChangeFont(Toggles[i], false);
		}

		// Only Toggles[0] to [3] get listeners, mapped to Ball, Glove, Shoes and Lane, so the list
		// needs at least four entries and NotOwn is never chosen here.
		Toggles[0].onValueChanged.AddListener(value =>
		{
			OnToggleChanged(value, Category.Ball);
			ChangeFont(Toggles[0], value);
		});
		Toggles[1].onValueChanged.AddListener(value =>
		{
			OnToggleChanged(value, Category.Glove);
			ChangeFont(Toggles[1], value);
		});
		Toggles[2].onValueChanged.AddListener(value =>
		{
			OnToggleChanged(value, Category.Shoes);
			ChangeFont(Toggles[2], value);
		});
		Toggles[3].onValueChanged.AddListener(value =>
		{
			OnToggleChanged(value, Category.Lane);
			ChangeFont(Toggles[3], value);
		});
	}

	void ChangeFont(Toggle toggle, bool isOn)
	{
		Text text = UtilFind.GetComponentInChildren<Text>(toggle.gameObject, "Title");

		if (isOn)
		{
			text.color = Color.white;
			text.transform.localPosition = Vector3.up * 10.0f;
		}
		else
		{
			text.transform.localPosition = Vector3.zero;
			text.color = new Color(178.0f / 255.0f, 204.0f / 255.0f, 248.0f / 255.0f);
		}
	}

	public override void ShowView()
	{
		if (m_FirstShowView == false)
		{
			m_FirstShowView = true;

			gameObject.SetActive(true);
			SingletonMonoBehaviour<UIViewManager>.Instance.Top.gameObject.SetActive(true);

			m_ItemChanged = false;

			User user = SingletonMonoBehaviour<AppManager>.Instance.User;

			statPower.text = user.inventory.GetPower().ToString();
			statSpin.text = user.inventory.GetSpin().ToString();
			// The gold bonus fraction is scaled and floored, e.g. 0.257 becomes 25.7 and then "25
			// %".
			statUtil.text = Mathf.FloorToInt(user.inventory.GetGoldUp() * 100.0f) + " %";

			List<Item> ownCompleteItems = user.inventory.GetOwnCompleteAll();
			for (int i = 0; i < ownCompleteItems.Count; ++i)
			{
				ownCompleteItems[i].isNoticeLobby = true;
			}

			UpdateView(m_CurCategory);
		}
	}

	public override void HideView()
	{
		gameObject.SetActive(false);

		// OutMessage is assigned only when an equip happened; otherwise this method leaves it as
		// it was.
		if (m_ItemChanged == true)
        {
			var dic = new Dictionary<string, object>();
			dic.Add("change", m_ItemChanged);

			OutMessage = dic;
		}
	}

	public override void RemoveView()
    {
		m_FirstShowView = false;
    }

	void UpdateView(Category category)
	{
		User user = SingletonMonoBehaviour<AppManager>.Instance.User;

		//inactive if active
		IPoolObject[] items = ItemParent.GetComponentsInChildren<IPoolObject>();
		// Every pooled cell under ItemParent goes back to the pool first, so switching category
		// does not stack new cells on old ones.
		for (int i = 0; i < items.Length; ++i)
		{
			m_ItemPool.Despawn(items[i]);
		}

        List<Item> ownItems = user.inventory.GetOwnItem((ItemType)category);
        for (int i = 0; i < ownItems.Count; ++i)
        {
            // Skips items with no table entry and items whose Piece is below the table's Piece, so
            // partly collected items are not listed.
            if (ownItems[i].ItemTable != null && ownItems[i].Piece >= ownItems[i].ItemTable.Piece)
            {
                GameObject itemObject = m_ItemPool.Spawn();
                itemObject.transform.localScale = Vector3.one;
                bool isEquip = user.inventory.IsEquip(ownItems[i].Id);
                itemObject.transform.SetParent(ItemParent);

                SetOwnItem(itemObject.GetComponent<UIEquipItem>(), ownItems[i], isEquip);
            }
        }

        // Pads the grid to 16 cells, e.g. 5 items give 11 empty cells whose buttons are disabled
        // and stripped of listeners left over from earlier use.
        int maxCount = 16;
		items = ItemParent.GetComponentsInChildren<IPoolObject>();
		if (items.Length < maxCount)
		{
			int less = maxCount - items.Length;
			for (int i = 0; i < less; ++i)
			{
				GameObject go = m_ItemPool.Spawn();
				go.transform.SetParent(ItemParent);

				UIEquipItem scroll = go.GetComponent<UIEquipItem>();
				if (scroll != null)
				{
					scroll.showRoot.gameObject.SetActive(false);
					scroll.emptyRoot.gameObject.SetActive(true);
				}

				Button button = go.GetComponent<Button>();
				if (button != null)
				{
					button.interactable = false;
					button.onClick.RemoveAllListeners();
				}
			}
		}
	}

	public void OnToggleChanged(bool state, Category category)
	{
		// Only the toggle turning on redraws; the one turning off passes false and does nothing.
		if (state)
		{
			UpdateView(category);
			m_CurCategory = category;
		}
	}

	void SetOwnItem(UIEquipItem scroll, Item item, bool isEquip)
	{
		scroll.emptyRoot.gameObject.SetActive(false);
		scroll.showRoot.gameObject.SetActive(true);
		scroll.ownPieceRoot.SetActive(false);
		scroll.newUpdate.SetActive(false);

		scroll.icon.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(item.ItemTable.IconName);
		scroll.itemName.text = UtilLocal.Get(item.ItemTable.ItemName);
		scroll.SetQuality(item.ItemTable.Quality);

		// Uses exact equality, so an item with more pieces than needed, which UpdateView still
		// lists, takes the gauge branch instead.
		if (item.Piece == item.ItemTable.Piece)
		{
			scroll.ownPieceRoot.gameObject.SetActive(false);

			if (item.isNoticeEquip == false)
			{
				scroll.newUpdate.gameObject.SetActive(true);
			}
			else
			{
				scroll.newUpdate.gameObject.SetActive(false);
			}
		}
		else
		{
			scroll.ownPieceRoot.gameObject.SetActive(true);
			scroll.SetCompleteAmount(item.ItemTable.Quality, item.Piece, item.ItemTable.Piece);
			scroll.ownPieceCount.text = item.Piece.ToString() + "/" + item.ItemTable.Piece.ToString();
		}

		if (isEquip)
		{
			scroll.equiped.SetActive(true);
			scroll.canEquip.SetActive(false);
		}
		else
		{
			scroll.equiped.SetActive(false);
			if (item.Piece == item.ItemTable.Piece)
			{
				scroll.canEquip.SetActive(true);
			}
			else
			{
				scroll.canEquip.SetActive(false);
			}
		}

		Button button = scroll.GetComponent<Button>();
		button.interactable = true;
		button.onClick.RemoveAllListeners();
		// The handler captures only the id; OnOwnItemClick fetches the item again from the
		// inventory when clicked.
		button.onClick.AddListener(() =>
		{
			OnOwnItemClick(item.Id);
		});
	}

	private void OnOwnItemClick(int id)
	{
		User user = SingletonMonoBehaviour<AppManager>.Instance.User;
		Item item = user.inventory.GetItem(id);
		if (item != null)
		{
			// A click on a complete item marks its notice as seen, which hides newUpdate the next
			// time the grid is drawn.
			if (item.Piece == item.ItemTable.Piece)
			{
				item.isNoticeEquip = true;
			}

			// Three outcomes: an equipped item opens the UIMessageBoxEquip03 info box, an
			// equippable item opens a confirm box, and any other item gets no response in this
			// view.
			if (user.inventory.IsEquip(id) == true)
			{
				Action cancelCallback = () =>
				{
				};

				var messageBoxMenu = SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMessageBoxEquip03)) as UIMessageBoxEquip03;
				if (messageBoxMenu != null)
				{
					messageBoxMenu.Create(item, cancelCallback);
				}
			}
			else
			{
				if (user.inventory.IsCanEquip(id) == true)
				{
					Action okCallback = () =>
					{
						// On success the stat texts are refreshed, the grid is redrawn so the
						// equipped marker moves, data is saved and a sound plays; on failure
						// nothing changes.
						bool isEquip = user.inventory.EquipItem(id);
						if (isEquip)
						{
							m_ItemChanged = true;

							statPower.text = user.inventory.GetPower().ToString();
							statSpin.text = user.inventory.GetSpin().ToString();
							statUtil.text = Mathf.FloorToInt(user.inventory.GetGoldUp() * 100.0f) + " %";
							UpdateView(m_CurCategory);
							SingletonMonoBehaviour<AppManager>.Instance.SaveLocalData();

							SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot("se_equip");
						}
					};

					Action cancelCallback = () =>
					{
					};

					var messageBoxMenu = SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIMessageBoxEquip01)) as UIMessageBoxEquip01;
					if (messageBoxMenu != null)
					{
						messageBoxMenu.Create(UtilLocal.Get(152), item, okCallback, cancelCallback);
					}
				}
			}
		}
	}

	public void OnCancelClick()
    {
		SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
	}
}
