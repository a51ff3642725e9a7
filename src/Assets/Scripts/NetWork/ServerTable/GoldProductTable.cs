/*
 * Describes one product sold for gold or another price type. It gives up to two rewards: the first
 * has a min/max count range, the second a fixed count and a linked id. It also holds store ids and
 * an open delay. The delay arrives as whole seconds through the write-only openTime and is read
 * back as a TimeSpan.
 */
using Newtonsoft.Json;
using System;

public class GoldProductTable
{
    /// <summary>
    /// Filled only by the openTime setter. It stays TimeSpan.Zero when the data has no openTime.
    /// </summary>
    private TimeSpan m_OpenTimeSpan;

    public int id
    {
        get;
        set;
    }

    public string iconName
    {
        get;
        set;
    }

    public int goldName
    {
        get;
        set;
    }

    /// <summary>
    /// Enum properties marked like this are read from their names in JSON, not from numbers.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public PriceType priceType
    {
        get;
        set;
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemType receiveType1
    {
        get;
        set;
    }

    public int minCount1
    {
        get;
        set;
    }

    public int maxCount1
    {
        get;
        set;
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemType receiveType2
    {
        get;
        set;
    }

    public int count2
    {
        get;
        set;
    }

    public int link_Id2
    {
        get;
        set;
    }

    public string google_Id
    {
        get;
        set;
    }

    public string apple_Id
    {
        get;
        set;
    }

    /// <summary>
    /// The value is seconds. For example, 90 becomes 00:01:30 in openTimeSpan, and 4000 becomes
    /// 01:06:40, because the seconds carry over into minutes and hours.
    /// </summary>
    public int openTime
    {
        set
        {
            m_OpenTimeSpan = new TimeSpan(0, 0, value);
        }
    }

    public TimeSpan openTimeSpan
    {
        get
        {
            return m_OpenTimeSpan;
        }
    }

    /// <summary>
    /// Returns google_Id. This method does not use apple_Id.
    /// </summary>
    public string GetStoreId()
    {
        return google_Id;
    }
}
