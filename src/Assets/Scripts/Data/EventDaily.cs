using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 일일 이벤트1
/// </summary>
public class EventDaily
{
	private int m_ReceiveCount;                                                                                                                                  // 연속 수령 횟수
	private DateTime m_ReceiveTime = new DateTime();
	private int m_RewardKey = 2;

	static int ReceiveHourInterval = 24;

	/// <summary>
	/// 초기화.
	/// </summary>
	public EventDaily()
	{
		m_ReceiveTime = DateTime.Now;

		// 테스트용 보상 받을 수 있도록 데이터 조정.
		TimeSpan DebugHours = new TimeSpan(-30, 0, 0);
		m_ReceiveTime += DebugHours;

	} // end EventDaily Constructor

	public int RewardKey
	{
		get { return m_RewardKey; }
		set { m_RewardKey = value; }
	}

	public DateTime ReceiveTime
	{
		get { return m_ReceiveTime; }
		set { m_ReceiveTime = value; }
	}

	public int ReceiveCount
	{
		get { return m_ReceiveCount; }
		set { m_ReceiveCount = value; }
	}

	/// <summary>
	/// 보상 수령.
	/// </summary>
	public void Reset()
	{
		if ((DateTime.Now - m_ReceiveTime).TotalHours >= ReceiveHourInterval)
		{
			m_ReceiveCount++;

			if(m_ReceiveCount >= 7)
			{
				if(m_RewardKey == 0)
					m_RewardKey = 1;
				else if(m_RewardKey == 2)
					m_RewardKey = 1;

				m_ReceiveCount = 0;
			}

			m_ReceiveTime = DateTime.Now;
		}
	}

	/// <summary>
	/// 요일 수령
	/// </summary>
	/// <returns><c>true</c>, if available receive was ised, <c>false</c> otherwise.</returns>
	/// <param name="day">Day.</param>
	public bool IsAvailableReceive(int day)
	{
		if ((DateTime.Now - m_ReceiveTime).TotalHours >= ReceiveHourInterval && (day - 1) == m_ReceiveCount && m_ReceiveCount < 7)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// 지금받을수 있나
	/// </summary>
	/// <returns><c>true</c>, if available receive was ised, <c>false</c> otherwise.</returns>
	public bool IsAvailableReceive()
	{
		for (int i = 1; i <= 7; i++)
		{
			if ((DateTime.Now - m_ReceiveTime).TotalHours >= ReceiveHourInterval && (i - 1) == m_ReceiveCount && m_ReceiveCount < 7)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 찾은여부
	/// </summary>
	/// <returns>The can receive day.</returns>
	public EventDailyTable.Day GetCanReceiveDay()
	{
		int findday = -1;
		for (int i = 1; i <= 7; i++)
		{
			if (IsAvailableReceive(i))
			{
				findday = i;
				break;
			}
		}

		if (findday != -1)
		{
			List<EventDailyTable.Day> day_table = GetTable();
			if (day_table != null)
			{
				for (int i = 0; i < day_table.Count; i++)
				{
					if (day_table[i].Id == findday)
					{
						return day_table[i];
					}
				}
			}
		}

		return null;
	}

	/// <summary>
	/// 다음 이벤트까지 남은시간.
	/// </summary>
	/// <returns>The left time.</returns>
	public TimeSpan GetLeftTime()
	{
		TimeSpan PeriodHours = TimeSpan.FromHours(ReceiveHourInterval);

		TimeSpan LongTime = DateTime.Now - m_ReceiveTime;
		TimeSpan ret = PeriodHours - LongTime;
		return ret;
	}

	public List<EventDailyTable.Day> GetTable()
	{
		return SingletonMonoBehaviour<TableManager>.Instance.GetEventDaily(m_RewardKey);
	}

} // end EventDaily Class
