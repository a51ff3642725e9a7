/*
 * Describes one multiplayer ground: its mode and game type, resources, entry fee, text numbers, a
 * minimum level, and experience for a win and for a defeat.
 */
using Newtonsoft.Json;

public class MultiTable
{
    public int id
    {
        get;
        set;
    }

    /// <summary>
    /// Both multiType and gameType are read from enum names in JSON.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public MultiType multiType
    {
        get;
        set;
    }

    public int groundName
    {
        get;
        set;
    }

    public string resourceName
    {
        get;
        set;
    }

    public string iconName
    {
        get;
        set;
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public GameType gameType
    {
        get;
        set;
    }

    public int fee
    {
        get;
        set;
    }

    public int mapName
    {
        get;
        set;
    }

    public int stageDesc
    {
        get;
        set;
    }

    /// <summary>
    /// rewardExp is a float, while defeatExp below is an int, so the two need different handling
    /// when combined.
    /// </summary>
    public float rewardExp
    {
        get;
        set;
    }

    public int defeatExp
    {
        get;
        set;
    }

    public int limitLv
    {
        get;
        set;
    }
}
