/*
 * Pairs a CommonId key, read from JSON as the enum's name, with a float value.
 */
using Newtonsoft.Json;

public class CommonTable
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public CommonId Id
    {
        get;
        set;
    }
    
    public float Value
    {
        get;
        set;
    }
}
