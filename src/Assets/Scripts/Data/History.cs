using System;
using System.Collections.Generic;
using UnityEngine;

public class History
{
	/// <summary>
	/// 멀티 플레이의 결과 통계.
	/// </summary>
	public class Multi
	{
		public Multi()
		{ }

		// 멀티 플레이에서 승리 수
		public long win
		{
			get;
			set;
		}

		// 멀티 연승 횟수
		public long winStreak
		{
			get;
			set;
		}

		// 멀티 플레이에서 패배 수
		public long lose
		{
			get;
			set;
		}

		// 멀티 플레이에서 비긴 수
		public long draw
		{
			get;
			set;
		}

		// 멀티 플레이 보상 총합
		public long rewardTotal
		{
			get;
			set;
		}

		public long strikeCount
		{
			get;
			set;
		}

		public long spareCount
		{
			get;
			set;
		}

		public long averageScore
		{
			get;
			set;
		}

	}

	/// <summary>
	/// 스테이지(싱글)의 결과 통계.
	/// </summary>
	public class Stage
	{
		public Stage()
		{
		}

		// 스트라이크 횟수
		public long strikeCount
		{
			get;
			set;
		}

		// 스페어 횟수
		public long spareCount
		{
			get;
			set;
		}

	}

	long m_OpenBoxCount;
	Multi m_Multi = new Multi();
	Stage m_Stage = new Stage();
	DateTime m_AppFirstStartTime = DateTime.Now;              // 앱이 실행된 첨 시간.
	List<int> m_Packages = new List<int>();                 // 패키지 구매 여부.
	bool m_NoticePin100 = false;                            // 100점 알림 표시 여부. : 한번 알림이 표시 되면 다음 이벤트가 열리기 전까지 표시 안됨
	List<int> m_NoticeMulties = new List<int>();            // 멀티샵에서 아이템 구매알림 표시 여부.

	DateTime m_SaveDate = new DateTime(2017, 1, 1);             // 저장할 때 현재 시간

	bool m_ShowReview;          // 설치 리뷰 표시여부

	public History()
	{
	}

	public DateTime appFirstStartTime
	{
		get { return m_AppFirstStartTime; }
		set { m_AppFirstStartTime = value; }
	}

	public long openBoxCount
	{
		get { return m_OpenBoxCount; }
		set { m_OpenBoxCount = value; }
	}
	//===================================================================================================배틀 관련 기록 정보
	public Multi multi
	{
		get { return m_Multi; }
		set { m_Multi = value; }
	}
	//=============================================================기록 관련
	public Stage stage
	{
		get { return m_Stage; }
		set { m_Stage = value; }
	}

	public List<int> packages
	{
		get { return m_Packages; }
		set { m_Packages = value; }
	}

	public List<int> noticeMulties
	{
		get { return m_NoticeMulties; }
		set { m_NoticeMulties = value; }
	}

	public bool noticePin100
	{
		get { return m_NoticePin100; }
		set { m_NoticePin100 = value; }
	}

	public DateTime saveDate
	{
		get { return m_SaveDate; }
		set { m_SaveDate = value; }
	}

	public bool showReview
	{
		get { return m_ShowReview; }
		set { m_ShowReview = value; }
	}


	/// <summary>
	/// 패키지 아이템 획득 여부.
	/// </summary>
	/// <returns><c>true</c>, if own package was ised, <c>false</c> otherwise.</returns>
	/// <param name="id">Identifier.</param>
	public bool IsOwnPackage(int id)
	{
		for (int i = 0; i < m_Packages.Count; i++)
		{
			if (m_Packages[i] == id)
			{
				return true;
			}
		}

		return false;
	}

	public void AddOwnPackage(int id)
	{
		if (IsOwnPackage(id) == false)
		{
			m_Packages.Add(id);
		}
	}

	public bool IsNoticeMulti(int id)
	{
		for (int i = 0; i < m_NoticeMulties.Count; i++)
		{
			if (m_NoticeMulties[i] == id)
			{
				return true;
			}
		}

		return false;
	}

	public void AddNoticeMulti(int id)
	{
		if (IsNoticeMulti(id) == false)
		{
			m_NoticeMulties.Add(id);
		}
	}

} // end History Class
