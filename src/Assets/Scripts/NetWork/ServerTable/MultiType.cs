/// <summary>
/// Two modes: Normal is 0 and EventDay is 1.
/// </summary>
public enum MultiType
{
    Normal,
    EventDay
}
