/// <summary>
/// Four quality grades numbered 0 to 3 in declared order.
/// </summary>
public enum ItemQuality
{
    Normal = 0,
    Rare,
    Epic,
    Legend
}
