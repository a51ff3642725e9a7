/*
 * Runs a timed sale of up to four item slots. Reset stamps the change time and sets ChangeItem;
 * the next Update rolls fresh items and switches to Idle. Once the DaySaleOpenTime delay has
 * passed, a later Update calls Reset again, so a new roll takes two Update calls. The constructor
 * calls Reset, so the first Update always fills the slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 일일 세일 이벤트
/// </summary>
public class EventDaySale
{
	static int SlotMax = 4;        // 아이템 갯수

	public enum State
	{
		Idle	= 0,
		ChangeItem,
	}

	//============================================아이템 정보
	public class DaySaleItem
	{
		int m_Id;                                                                                                                      // id

		public DaySaleItem()
		{
		}

		public int id
		{
			get { return m_Id; }
			set { m_Id = value; }
		}

		/// <summary>
		/// Looks up this item's table row from its stored id.
		/// </summary>
		public ItemTable GetItemTable()
		{
			return SingletonMonoBehaviour<TableManager>.Instance.GetItem(m_Id);
		}

		/// <summary>
		/// Returns 0 when the player's inventory has no entry for this id.
		/// </summary>
		public int GetOwnPiece()
		{
			User user = SingletonMonoBehaviour<AppManager>.Instance.User;
			Item item = user.inventory.GetItem(m_Id);
			if (item != null)
			{
				return item.Piece;
			}

			return 0;
		}
	}

	//================================================이벤트 공통 데이터

	State m_State;
	DateTime m_ChangeTime;
	List<DaySaleItem> m_Items = new List<DaySaleItem>();
	bool m_IsChanged;

	public EventDaySale()
	{
		Reset();
	}

	public State state
	{
		get { return m_State; }
		set { m_State = value; }
	}

	public List<DaySaleItem> saleItems
	{
		get { return m_Items; }
		set { m_Items = value; }
	}

	public DateTime changeTime
	{
		get { return m_ChangeTime; }
		set { m_ChangeTime = value; }
	}

	/// <summary>
	/// Set only after a roll. Assigning any value clears the flag. It is left out of JSON.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public bool isChanged
	{
		get { return m_IsChanged; }
		set { m_IsChanged = false; }
	}

	public void Reset()
	{
		m_ChangeTime = DateTime.Now;
		state = State.ChangeItem;
	}

	/// <summary>
	/// Matches on the id of the looked-up table row rather than on the stored id. Returns null when
	/// no slot matches.
	/// </summary>
	public DaySaleItem GetItem(int id)
	{
		for (int i = 0; i < saleItems.Count; i++)
		{
			if (saleItems[i].GetItemTable().Id == id)
			{
				return saleItems[i];
			}
		}

		return null;
	}

	/// <summary>
	/// 데이터 업데이트 할 때 이 함수를 통해 업데이트 해 줍니다.
	/// timer, 상태가 idle인 것을 처리합니다.
	/// </summary>
	/// <param name="user">User.</param>
	public void Update(User user)
	{
		if (state == State.ChangeItem)
		{
			// Old items are dropped before rolling, so the list holds only this roll's picks.
			m_Items.Clear();

			// Each pick is added here, so later slots exclude it and no item appears twice.
			List<ItemTable> ignore = new List<ItemTable>();

			float RateNormal = SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.DaySaleDiceNormal);
			float RateRare = SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.DaySaleDiceRare);
			float RateEpic = SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.DaySaleDiceEpic);
			float RateLegend = SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.DaySaleDiceLegend);

			// The four rates act as weights and need not sum to 1. With 50, 30, 15 and 5, a roll
			// of 70 is above 50 and at most 80, so it gives Rare.
			float RateTotal = (RateNormal + RateRare + RateEpic + RateLegend);

			ItemQuality quality = ItemQuality.Normal;
			for (int i = 0; i < SlotMax; i++)
			{
				float weight = UnityEngine.Random.Range(0.0f, RateTotal);
				if (weight <= RateNormal)
				{
					quality = ItemQuality.Normal;
				}
				else if (weight <= (RateNormal + RateRare))
				{
					quality = ItemQuality.Rare;
				}
				else if (weight <= (RateNormal + RateRare + RateEpic))
				{
					quality = ItemQuality.Epic;
				}
				else if (weight <= (RateNormal + RateRare + RateEpic + RateLegend))
				{
					quality = ItemQuality.Legend;
				}

				// If no item of the rolled quality is left, it falls back to any quality. If that
				// list is also empty, the slot stays empty and fewer than four items are kept.
				List<ItemTable> list = user.inventory.GetItemsUnOwnAndUnCompleteInBox(quality, ignore);
				if (list.Count > 0)
				{
					ItemTable table = list[UnityEngine.Random.Range(0, list.Count)];
					DaySaleItem saleItem = new DaySaleItem();
					saleItem.id = table.Id;
					m_Items.Add(saleItem);

					ignore.Add(table);
				}
				else
				{
					list = user.inventory.GetItemsUnOwnAndUnCompleteInBox(ignore);
					if (list.Count > 0)
					{
						ItemTable table = list[UnityEngine.Random.Range(0, list.Count)];
						DaySaleItem saleItem = new DaySaleItem();
						saleItem.id = table.Id;
						m_Items.Add(saleItem);

						ignore.Add(table);
					}
				}
			}

			m_IsChanged = true;
			state = State.Idle;
		}
		else if (state == State.Idle)
		{
			if (GetTimeLeft().TotalSeconds <= 0)
			{
				Reset();
			}
		}
	}

	public TimeSpan GetTimeLeft()
	{
		int delay = (int)SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.DaySaleOpenTime);

		// The delay is in seconds and counts from changeTime. With a delay of 86400 and 3600
		// seconds elapsed, 23 hours remain. An overdue sale gives zero, not a negative span.
		TimeSpan result = TimeSpan.FromSeconds(delay) - (DateTime.Now - this.changeTime);
		if (result.TotalSeconds < 0)
		{
			return new TimeSpan();
		}

		return result;
	}

	public string GetTimeLeftString()
	{
		TimeSpan left = GetTimeLeft();
		// Days are dropped, so 25 hours left shows as 01:00:00.
		string result = string.Format("{0:00}:{1:00}:{2:00}", left.Hours, left.Minutes, left.Seconds);

		return result;
	}
}
