/*
 * Holds one level's row: id, level number, experience needed, and one reward type with its count.
 */
using Newtonsoft.Json;

public class LevelTable
{
    public LevelTable()
    {
    }

    public int Id { get; set; }

    public int Level { get; set; }

    public long NeedExp { get; set; }

    /// <summary>
    /// Newtonsoft.Json writes and reads RewardType1 as its enum member name, not its number.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemType RewardType1 { get; set; }
    public long RewardCount1 { get; set; }
}
