/*
 * Describes one stage and its rewards, which grow with the stars earned. Experience comes at one
 * star, the first gold at two, and the second gold at three. The Get methods turn a star count
 * into totals. Extra reward fields give an item type, linked id and count, plus stage and map
 * resource names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class StageTable
{
    public int id
    {
        get;
        set;
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public GameType type
    {
        get;
        set;
    }

    public int stageDesc
    {
        get;
        set;
    }

    public int rewardExp1
    {
        get;
        set;
    }

    public int rewardGold1
    {
        get;
        set;
    }

    public int rewardGold2
    {
        get;
        set;
    }

    /// <summary>
    /// Returns a new list in the order exp, gold1, gold2, so index 0 is experience, not gold.
    /// </summary>
    public List<int> GetRewards()
    {
        return new List<int>() { rewardExp1, rewardGold1, rewardGold2 };
    }

    /// <summary>
    /// Star thresholds stack. With rewardGold1 = 50 and rewardGold2 = 100, 1 star gives 0, 2 stars
    /// give 50, and 3 or more give 150. Zero or negative stars give 0.
    /// </summary>
    public int GetRewardTotalGold(int getStar)
    {
        int total = 0;

        if (getStar >= 2)
        {
            total += rewardGold1;
        }

        if (getStar >= 3)
        {
            total += rewardGold2;
        }

        return total;
    }

    /// <summary>
    /// Any count of 1 or more earns rewardExp1 in full; extra stars add nothing. Zero or negative
    /// earns 0.
    /// </summary>
    public int GetRewardTotalExp(int getStar)
    {
        int total = 0;

        if (getStar >= 1)
        {
            total += rewardExp1;
        }

        return total;
    }

    public int mapName
    {
        get;
        set;
    }

    /// <summary>
    /// Read from the ItemType name in JSON.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemType rewardItem
    {
        get;
        set;
    }

    public int link_Id
    {
        get;
        set;
    }

    public int count
    {
        get;
        set;
    }

    public string stageResource
    {
        get;
        set;
    }

    public string mapResource
    {
        get;
        set;
    }

}
