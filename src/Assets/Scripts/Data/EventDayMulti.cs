using UnityEngine;

/// <summary>
/// 데이터멀티 이벤트
/// </summary>
public class EventDayMulti
{
	long m_TimeStamp;                                                                                                          // 갱신 시간
	long m_Win;                                                                                                                     // 승
	long m_Lose;                                                                                                                    // 패

	public EventDayMulti()
	{
	}

	public long timeStamp
	{
		get { return m_TimeStamp; }
		set { m_TimeStamp = value; }
	}

	public long win
	{
		get { return m_Win; }
		set { m_Win = value; }
	}

	public long lose
	{
		get { return m_Lose; }
		set { m_Lose = value; }
	}

	/// <summary>
	/// 리셋
	/// </summary>
	public void Reset(long timeStamp)
	{
		m_TimeStamp = timeStamp;
		m_Win = 0;
		m_Lose = 0;
	}

	/// <summary>
	/// 점수를 저장용으로 변환 합니다.
	/// </summary>
	/// <returns>The score.</returns>
	/// <param name="win">Win.</param>
	/// <param name="lose">Lose.</param>
	public static long GetScore(long win, long lose)
	{
		long score = win * 1000000;
		long loseScore = 999999 - lose;

		score += loseScore;
		return score;
	}

	/// <summary>
	/// 저장용 변수를 다시 승 패로 표시.
	/// </summary>
	/// <param name="score">Score.</param>
	/// <param name="win">Win.</param>
	/// <param name="lose">Lose.</param>
	public static void GetScore(long score, out long win, out long lose)
	{
		win = 0;
		lose = 0;

		win = score / 1000000;
		lose = 999999 - (score - (win * 1000000));
	}
}
