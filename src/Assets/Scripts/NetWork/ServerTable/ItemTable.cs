/*
 * Defines one item. It holds its type, whether it is a default item, the level needed to use it,
 * resource and icon names, stat numbers (Spin, Power, GoldUp), price, quality, piece count and
 * whether it is a box. The enum fields are read from their names, and the yes/no flags use YesOrNo
 * rather than bool.
 */
using Newtonsoft.Json;
using System;

public class ItemTable
{
    public int Id
    {
        get;
        set;
    }

    /// <summary>
    /// Read from the ItemType name in JSON.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemType Type
    {
        get;
        set;
    }

    public int ItemName
    {
        get;
        set;
    }

    /// <summary>
    /// A YesOrNo value read by name, not a JSON boolean.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public YesOrNo Default
    {
        get;
        set;
    }

    public int NeedLevel
    {
        get;
        set;
    }

    public string ResourceName
    {
        get;
        set;
    }

    public string IconName
    {
        get;
        set;
    }

    public int Spin
    {
        get;
        set;
    }

    public int Power
    {
        get;
        set;
    }

    public float GoldUp
    {
        get;
        set;
    }

    public int Price
    {
        get;
        set;
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemQuality Quality
    {
        get;
        set;
    }

    public int Piece
    {
        get;
        set;
    }

    /// <summary>
    /// Also YesOrNo by name. Check it against YesOrNo values, not true/false.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public YesOrNo IsBox
    {
        get;
        set;
    }

    public int itemDesc
    {
        get;
        set;
    }
}
