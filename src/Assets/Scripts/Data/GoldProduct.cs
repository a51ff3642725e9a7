using System;
using UnityEngine;

public class GoldProduct
{
	int m_Id;
	DateTime m_LockTime;                                      // 상품이 오픈된 시간.

	public GoldProduct()
	{
		m_LockTime = DateTime.Now;

		// 테스트용
		TimeSpan DebugHours = new TimeSpan(-30, 0, 0);
		m_LockTime += DebugHours;
	}

	public int id
	{
		get { return m_Id; }
		set { m_Id = value; }
	}

	public DateTime lockTime
	{
		get { return m_LockTime; }
		set { m_LockTime = value; }
	}

	[Newtonsoft.Json.JsonIgnore]
	public GoldProductTable goldProductTable
	{
		get { return SingletonMonoBehaviour<TableManager>.Instance.GetGoldProduct(m_Id); }
	}

	/// <summary>
	/// 잠금시간 리셋하기. --> 상품을 구매 하였을 때 사용
	/// </summary>
	public void ResetLockTime()
	{
		m_LockTime = DateTime.Now;
	}

	/// <summary>
	/// 오픈되었는지 체크 합니다.
	/// </summary>
	/// <returns><c>true</c>, if open was ised, <c>false</c> otherwise.</returns>
	public bool IsOpen()
	{
		if ((DateTime.Now - lockTime).TotalSeconds >= goldProductTable.openTimeSpan.TotalSeconds)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// 다시 구매 가능할때 까지 남은시간.
	/// </summary>
	/// <returns>The left time.</returns>
	public TimeSpan GetTimeLeft()
	{
		TimeSpan result = goldProductTable.openTimeSpan - (DateTime.Now - this.lockTime);
		if (result.TotalSeconds < 0)
		{
			return new TimeSpan();
		}

		return result;
	}

	public bool IsHaveLockTime()
	{
		if (goldProductTable.openTimeSpan.TotalSeconds > 0) return true;
		return false;
	}

	public string GetTimeLeftString()
	{
		TimeSpan left = GetTimeLeft();
		string result = string.Format("{0:00}:{1:00}:{2:00}", left.Hours, left.Minutes, left.Seconds);

		return result;
	}
}
