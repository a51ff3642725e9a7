using UnityEngine;

//=====================================아이템 정보 class
public class Item
{
	public static Color ColorNormal = new Color(21.0f / 255.0f, 217.0f / 255.0f, 117.0f / 255.0f, 1.0f);
	public static Color ColorRare = new Color(18.0f / 255.0f, 209.0f / 255.0f, 248.0f / 255.0f, 1.0f);
	public static Color ColorEpic = new Color(179.0f / 255.0f, 18.0f / 255.0f, 248.0f / 255.0f, 1.0f);
	public static Color ColorLegend = new Color(231.0f / 255.0f, 190.0f / 255.0f, 0.0f / 255.0f, 1.0f);

	int m_Id;                                                                    // id
	int m_Piece;                                                                // 보유 조각 수
	bool m_IsNoticeLobby;                                      // 로비에서 new 표시 여부 flag
	bool m_IsNoticeEquip;                                       // 장비탭에서 new 표시 여부 flag

	public Item()
	{
	} // end Item Constructor

	/// <summary>
	/// 아이템 테이블 id
	/// </summary>
	public int Id
	{
		get { return m_Id; }
		set { m_Id = value; }
	}
	/// <summary>
	/// 가지고 있는 아이템의 조각의 갯수 
	/// </summary>
	public int Piece
	{
		get { return m_Piece; }
		set { m_Piece = value; }
	}

	/// <summary>
	/// 로비에서 new 표시 여부
	/// </summary>
	public bool isNoticeLobby
	{
		get { return m_IsNoticeLobby; }
		set { m_IsNoticeLobby = value; }
	}
	/// <summary>
	/// 장비탭에서 new 표시 여부
	/// </summary>
	public bool isNoticeEquip
	{
		get { return m_IsNoticeEquip; }
		set { m_IsNoticeEquip = value; }
	}

	/// <summary>
	/// 아이템 테이블에서 가져오는 것 
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public ItemTable ItemTable
	{
		get { return SingletonMonoBehaviour<TableManager>.Instance.GetItem(m_Id); }
	}
}
