using System;
using UnityEngine;

/// <summary>
/// 광고 이벤트
/// </summary>
public class EventRoulette
{
	DateTime m_LockTime;          // 락 걸린 시간.
	int m_AdShowCount;          // 광고 시청 횟수

	/// <summary>
	/// 초기화.
	/// </summary>
	public EventRoulette()
	{
		// Starting 30 hours back makes the first wait already elapsed for periods of 30 hours or
		// less.
		m_LockTime = DateTime.Now;

		// 테스트용 결과 있게 새팅.
		TimeSpan DebugHours = new TimeSpan(-30, 0, 0);
		m_LockTime += DebugHours;
	}

	public DateTime lockTime
	{
		get { return m_LockTime; }
		set { m_LockTime = value; }
	}

	public int adShowCount
	{
		get { return m_AdShowCount; }
		set { m_AdShowCount = value; }
	}

	/// <summary>
	/// 오픈까지 남은시간.
	/// </summary>
	/// <returns>The left time.</returns>
	public TimeSpan GetLeftTime()
	{
		int seconds = (int)SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.RouletteOpenTime);

		TimeSpan PeriodSec = new TimeSpan(0, 0, seconds);


		TimeSpan LongTime = DateTime.Now - this.m_LockTime;
		TimeSpan ret = PeriodSec - LongTime;
		return ret;
	}


	public bool IsLeftAd()
	{
		// True only before any ad is counted in this period.
		if (m_AdShowCount == 0)
		{
			return true;
		}

		return false;
	}


	public void ResetLockTime()
	{
		// Restarting the period also clears the ad count.
		m_LockTime = DateTime.Now;
		m_AdShowCount = 0;
	}

} // end EventRoulette Class
