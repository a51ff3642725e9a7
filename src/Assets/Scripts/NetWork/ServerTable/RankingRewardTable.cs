/*
 * One ranking reward: RewardCount of RewardType for ranks in the band from RankMin to RankMax. The
 * type is read from its enum name.
 */
using Newtonsoft.Json;

public class RankingRewardTable : object
{
    public int Id
    {
        get;
        set;
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemType RewardType
    {
        get;
        set;
    }

    public int RewardCount
    {
        get;
        set;
    }

    public int RankMin
    {
        get;
        set;
    }

    public int RankMax
    {
        get;
        set;
    }
}
