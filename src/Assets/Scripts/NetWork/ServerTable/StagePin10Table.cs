/*
 * Describes one stage of this kind: type, text numbers, icon, minimum level, and gold and
 * experience rewards. The type is read from its enum name.
 */
using Newtonsoft.Json;
using System;

public class StagePin10Table : object
{
    /// <summary>고유번호</summary>
    public int Id
    {
        get;
        set;
    }
    
    /// <summary>스테이지 종류</summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public GameType Type
    {
        get;
        set;
    }
    
    public int MapName
    {
        get;
        set;
    }
    
    public int StageDesc
    {
        get;
        set;
    }
    
    /// <summary>
    /// Gold and experience rewards here are floats, so they need rounding wherever whole amounts
    /// are needed.
    /// </summary>
    public float RewardGold
    {
        get;
        set;
    }
    
    public float RewardExp
    {
        get;
        set;
    }
    
    public int LimitLv
    {
        get;
        set;
    }
    
    public string IconName
    {
        get;
        set;
    }
}
