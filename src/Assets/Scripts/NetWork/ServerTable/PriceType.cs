/// <summary>
/// Five price kinds numbered 0 (Gold) to 4 (RealTime) in order.
/// </summary>
public enum PriceType
{
    Gold,
    InApp,
    AdsPurchase,
    Free,
    RealTime
}
