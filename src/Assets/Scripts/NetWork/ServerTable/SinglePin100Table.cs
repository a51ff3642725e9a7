/*
 * Describes one single-player stage with its game type, text numbers, icon and minimum level. It
 * has three numbered goal/reward groups. Each goal N goes with rewardTypeN, rewardIdN and
 * rewardCountN in flat properties, so the data stays flat. GetRewards regroups them into Reward
 * objects for code that walks the goals in order.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class SinglePin100Table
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

    public string iconName
    {
        get;
        set;
    }


    /// <summary>
    /// The first of three groups. goal1 pairs with rewardType1, rewardId1 and rewardCount1, and
    /// GetRewards keeps each group together.
    /// </summary>
    public int goal1
    {
        get;
        set;
    }

    /// <summary>
    /// Each rewardTypeN is read from the ItemType name in JSON.
    /// </summary>
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemType rewardType1
    {
        get;
        set;
    }

    public int rewardId1
    {
        get;
        set;
    }

    public int rewardCount1
    {
        get;
        set;
    }

    public int goal2
    {
        get;
        set;
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemType rewardType2
    {
        get;
        set;
    }

    public int rewardId2
    {
        get;
        set;
    }

    public int rewardCount2
    {
        get;
        set;
    }

    public int goal3
    {
        get;
        set;
    }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public ItemType rewardType3
    {
        get;
        set;
    }

    public int rewardId3
    {
        get;
        set;
    }

    public int rewardCount3
    {
        get;
        set;
    }


    public int limitLv
    {
        get;
        set;
    }

    /// <summary>
    /// Copies the groups into a new list in order 1, 2, 3, so index 0 holds goal1 and its reward.
    /// The list always has three entries, and none is skipped, even if all its fields are zero.
    /// </summary>
    public List<Reward> GetRewards()
    {
        List<Reward> rewards = new List<Reward>();
        Reward reward1 = new Reward();
        reward1.goal = goal1;
        reward1.rewardType = rewardType1;
        reward1.rewardId = rewardId1;
        reward1.rewardCount = rewardCount1;
        rewards.Add(reward1);

        Reward reward2 = new Reward();
        reward2.goal = goal2;
        reward2.rewardType = rewardType2;
        reward2.rewardId = rewardId2;
        reward2.rewardCount = rewardCount2;
        rewards.Add(reward2);

        Reward reward3 = new Reward();
        reward3.goal = goal3;
        reward3.rewardType = rewardType3;
        reward3.rewardId = rewardId3;
        reward3.rewardCount = rewardCount3;
        rewards.Add(reward3);

        return rewards;
    }

    /// <summary>
    /// One goal and its reward. The values are copies, so changing a Reward does not change the
    /// table row it came from.
    /// </summary>
    public class Reward
    {
        public int goal
        {
            get;
            set;
        }

        public ItemType rewardType
        {
            get;
            set;
        }

        public int rewardId
        {
            get;
            set;
        }

        public int rewardCount
        {
            get;
            set;
        }
    }
}
