/*
 * Cycles a deal between Lock and Open on timers read from the table. While locked, Update waits
 * HotDealOpenTime seconds from lockTime, then opens, stamps openTime and picks a reward item and
 * count. While open, it waits HotDealMaintainTime seconds from openTime, then locks again. State
 * is stored by its enum name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// HOT DEAL 이벤트
/// </summary>
public class EventHotDeal
{
	DateTime m_LockTime;                                                                     // 락 걸린 시간
	DateTime m_OpenTime;                                                                   // 오픈 시간

	public enum State
	{
		Lock		= 0,                                                                                // 아이템 러시 닫힘, 락걸림
		Open,                                                                                          // 아이템 러시 오픈
	}

	State m_State;                                                                               // 상태

	int m_GetItemCount = 0;                                                            // 획득 아이템 갯수
	/// <summary>
	/// -1 means no reward was picked because no eligible item was left.
	/// </summary>
	int m_GetItemId = -1;                                                                     // 획득 아이템 테이블 id

	public EventHotDeal()
	{
		m_LockTime = DateTime.Now;
		m_OpenTime = DateTime.Now;

		state = State.Lock;
	}

	public DateTime lockTime
	{
		get { return m_LockTime; }
		set { m_LockTime = value; }
	}

	public DateTime openTime
	{
		get { return m_OpenTime; }
		set { m_OpenTime = value; }
	}

	[Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
	public State state
	{
		get { return m_State; }
		set { m_State = value; }
	}

	public int getItemId
	{
		get { return m_GetItemId; }
		set { m_GetItemId = value; }
	}


	public int getItemCount
	{
		get { return m_GetItemCount; }
		set { m_GetItemCount = value; }
	}


	/// <summary>
	/// 오픈까지 남은시간.
	/// </summary>
	/// <returns>The left open time.</returns>
	public TimeSpan GetLeftOpenTime()
	{
		int seconds = (int)SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.HotDealOpenTime);

		TimeSpan PeriodSec = new TimeSpan(0, 0, seconds);


		// Not clamped, so the result goes negative once the wait is over. Update treats zero or
		// less as time to open.
		TimeSpan LongTime = DateTime.Now - this.lockTime;
		TimeSpan ret = PeriodSec - LongTime;
		return ret;
	}

	public TimeSpan GetLeftEndTime()
	{
		int seconds = (int)SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.HotDealMaintainTime);

		TimeSpan PeriodSec = new TimeSpan(0, 0, seconds);


		TimeSpan LongTime = DateTime.Now - this.openTime;
		TimeSpan ret = PeriodSec - LongTime;
		return ret;
	}

	/// <summary>
	/// 리셋
	/// </summary>
	public void Reset()
	{
		// openTime is left as is. It is stamped again when the next Open begins.
		lockTime = DateTime.Now;

		state = State.Lock;
	}


	public void Update(User user)
	{
		if (state == State.Lock)
		{
			if (GetLeftOpenTime().TotalSeconds <= 0)
			{
				state = State.Open;
				openTime = DateTime.Now;

				//====================획득 아이템 결정
				List<Item> list = user.inventory.GetItemsUnComplete(ItemQuality.Rare, ItemQuality.Epic, ItemQuality.Legend);
				if (list.Count > 0)
				{
					// remain is the number of pieces still needed. Random.Range on ints excludes
					// its upper bound, so remain 2 gives 1 or 2 and remain 3 or more gives 1 to 3,
					// never more than needed. If remain is 0 or less, getItemCount keeps its
					// previous value.
					Item item = list[UnityEngine.Random.Range(0, list.Count)];

					int remain = item.ItemTable.Piece - item.Piece;
					getItemId = item.ItemTable.Id;

					if (remain == 1)
					{
						getItemCount = 1;
					}
					else if (remain == 2)
					{
						getItemCount = UnityEngine.Random.Range(1, 3);
					}
					else if (remain >= 3)
					{
						getItemCount = UnityEngine.Random.Range(1, 4);
					}
				}
				else
				{
					// 모두 가지고 있는 경우.
					getItemId = -1;
				}
			}
		}
		else if (state == State.Open)
		{
			if (GetLeftEndTime().TotalSeconds <= 0)
			{
				lockTime = DateTime.Now;
				state = State.Lock;
			}
		}
	}

	public State GetState()
	{
		return m_State;
	}

	public string GetLeftTimeEndTimeString()
	{
		TimeSpan left = GetLeftEndTime();
		// Days are dropped. A negative span, after the deal ends, gives negative parts.
		string result = string.Format("{0:00}:{1:00}:{2:00}", left.Hours, left.Minutes, left.Seconds);

		return result;
	}

}  //===========================================class EventHotDeal
