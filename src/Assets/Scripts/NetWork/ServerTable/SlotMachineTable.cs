using Newtonsoft.Json;

/// <summary>
/// 슬롯머신
/// </summary>
public class SlotMachineTable: object
{
	/// <summary>Id</summary>
	public int id
	{
		get;
		set;
	}

	/// <summary>골드획득량</summary>
	public int goldUp
	{
		get;
		set;
	}

	/// <summary>당첨 확률</summary>
	public float dice
	{
		// No range is enforced here; the value is stored as given.
		get;
		set;
	}
}
