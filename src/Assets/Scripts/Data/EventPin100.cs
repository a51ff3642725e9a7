using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 하루1회100점(아이템) 이벤트
/// </summary>
public class EventPin100
{
	/// <summary>
	/// 目標	
	/// </summary>
	public class Goal
	{
		int m_Score;            // 목표 점수
		bool m_Complete;        // 완료 여부

		public Goal()
		{
		}

		public int score
		{
			get { return m_Score; }
			set { m_Score = value; }
		}

		public bool complete
		{
			get { return m_Complete; }
			set { m_Complete = value; }
		}
	}


	DateTime m_LockTime;          // 락 걸린 시간.
	int m_AdShowCount;          // 광고 시청 횟수

	List<Goal> m_Goals = new List<Goal>();

	/// <summary>
	/// 초기화.
	/// </summary>
	public EventPin100()
	{
		// Shifting the start back 30 hours means the first wait is already over whenever the
		// configured period is 30 hours or less.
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

	public List<Goal> goals
	{
		get { return m_Goals; }
		set { m_Goals = value; }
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
		int seconds = (int)SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.Pin100OpenTime);

		TimeSpan PeriodSec = new TimeSpan(0, 0, seconds);


		// Can go negative once the period has passed; callers compare against zero.
		TimeSpan LongTime = DateTime.Now - this.m_LockTime;
		TimeSpan ret = PeriodSec - LongTime;
		return ret;
	}


	public bool IsLeftAd()
	{
		// Only the first ad per period is offered; any count above zero counts as used.
		if (m_AdShowCount == 0)
		{
			return true;
		}

		return false;
	}


	public void ResetLockTime()
	{
		// Starts a new period and clears the ad count together, so the ad becomes available again.
		m_LockTime = DateTime.Now;
		m_AdShowCount = 0;
	}
	/// <summary>
	/// 레벨 오픈
	/// </summary>
	/// <returns>The limit level.</returns>
	public int GetLimitLevel()
	{
		// Row 1 of the Pin100 table supplies the level; 20 is used when that row is absent.
		SinglePin100Table pin = SingletonMonoBehaviour<TableManager>.Instance.GetPin100(1);
		if (pin != null)
		{
			return pin.limitLv;
		}

		return 20;
	}

} // end EventPin100 Class
