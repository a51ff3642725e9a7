/*
 * A roulette reward: an id, a reward type and a count.
 */
using Newtonsoft.Json;

public class RouletteTable : object
{
    public int Id
    {
        get;
        set;
    }

    public ItemType RewardType
    {
        get;
        set;
    }

    public int Count
    {
        get;
        set;
    }
}
