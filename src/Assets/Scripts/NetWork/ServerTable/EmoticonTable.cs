/*
 * Maps an emoticon id to the name of its icon.
 */
using Newtonsoft.Json;

public class EmoticonTable: object
{
	/// <summary>id</summary>
	public int id
	{
		get;
		set;
	}

	/// <summary>아이콘이름</summary>
	public string iconName
	{
		get;
		set;
	}

}
