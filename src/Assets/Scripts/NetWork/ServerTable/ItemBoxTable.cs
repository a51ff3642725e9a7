/*
 * Describes one item box. It has four float values per quality grade (normal, rare, epic, legend),
 * totals and chances for item outcomes, a price type, several count limits, resource names and an
 * open delay. The delay is passed in as whole seconds through the write-only openTime and is
 * exposed only as openTimeSpan.
 */
using Newtonsoft.Json;
using System;

public class ItemBoxTable
{
    /// <summary>
    /// Written only by openTime. It is TimeSpan.Zero until that setter runs.
    /// </summary>
    private TimeSpan m_OpenTimeSpan;

    public int id
    {
        get;
        set;
    }

    public int boxName
    {
        get;
        set;
    }

    public float normal
    {
        get;
        set;
    }

    public float rare
    {
        get;
        set;
    }

    public float epic
    {
        get;
        set;
    }

    public float legend
    {
        get;
        set;
    }

    public int getTotal
    {
        get;
        set;
    }

    public float getMyItem
    {
        get;
        set;
    }

    public float getNoItem
    {
        get;
        set;
    }

    /// <summary>
    /// Read from the PriceType name in JSON.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public PriceType priceType
    {
        get;
        set;
    }

    public int count
    {
        get;
        set;
    }

    public int adCount
    {
        get;
        set;
    }

    public int x5Count
    {
        get;
        set;
    }

    public int x5CountTotal
    {
        get;
        set;
    }

    /// <summary>
    /// Seconds become a TimeSpan. For example, 3600 gives 01:00:00 in openTimeSpan. A negative
    /// value gives a negative span.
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
}
