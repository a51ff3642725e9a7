/*
 * Plain row of bot settings: an id, a name, country and image strings, level, average score and
 * four Item integers. Every field is a get/set property, so a serializer can fill it.
 */
using Newtonsoft.Json;

public class BotTable
{
    public int Id
	{
		get;
		set;
	}

	public string BotName
	{
		get;
		set;
	}

	public string Country
	{
		get;
		set;
	}

	public string ImageResource
	{
		get;
		set;
	}

	public int Level
	{
		get;
		set;
	}

	public int AverageScore
	{
		get;
		set;
	}

	public int ItemBall
	{
		get;
		set;
	}

	public int ItemShoes
	{
		get;
		set;
	}

	public int ItemGlove
	{
		get;
		set;
	}

	public int ItemLane
	{
		get;
		set;
	}
}
