/*
 * Tracks when a box was locked and how many ads were watched. The wait length comes from the table
 * looked up by Id, the time left is that wait minus the time since LockTime (never below zero),
 * and ResetLockTime restarts the wait and clears the ad count.
 */
using System;
using UnityEngine;

/// <summary>
/// 박스 데이터
/// </summary>
public class ItemBox
{
	int m_Id;
	DateTime m_LockTime;              // 상품이 오픈된 시간.
	int m_AdShowCount;              // 광고 시청 횟수


	public ItemBox()
	{
		// 초기화.
		m_LockTime = DateTime.Now;

		// 테스트용
		TimeSpan DebugHours = new TimeSpan(-30, 0, 0);
		// Starting 30 hours in the past means any wait of up to 30 hours has already passed.
		m_LockTime += DebugHours;

	}

	public int Id
	{
		get { return m_Id; }
		set { m_Id = value; }
	}

	public DateTime LockTime
	{
		get { return m_LockTime; }
		set { m_LockTime = value; }
	}

	public int adShowCount
	{
		get { return m_AdShowCount; }
		set { m_AdShowCount = value; }
	}

	[Newtonsoft.Json.JsonIgnore]
	public ItemBoxTable BoxTable
	{
		get { return SingletonMonoBehaviour<TableManager>.Instance.GetItemBox(m_Id); }
	}

	public bool IsLeftAd()
	{
		// An ad is offered only while none has been watched since the last reset.
		if (m_AdShowCount == 0)
		{
			return true;
		}

		return false;
	}

	public void ResetLockTime()
	{
		m_LockTime = DateTime.Now;
		m_AdShowCount = 0;
	}

	public TimeSpan GetTimeLeft()
	{
		// For example, a 4h wait locked 1h ago gives 3h, while a lock 5h ago gives -1h, which is
		// returned as zero.
		TimeSpan result = BoxTable.openTimeSpan - (DateTime.Now - this.LockTime);
		if (result.TotalSeconds < 0)
		{
			return new TimeSpan();
		}

		return result;
	}

	public string GetTimeLeftString()
	{
		TimeSpan left = GetTimeLeft();
		string result = string.Format("{0:00}:{1:00}:{2:00}", left.Hours, left.Minutes, left.Seconds);

		return result;
	}
}
