/// <summary>
/// Three reward tiers with explicit values 0, 1 and 2.
/// </summary>
public enum DailyRewardType
{
    Level1_2 = 0,
    Level3_5 = 1,
    Level6_ = 2
}
