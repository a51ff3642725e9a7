/// <summary>
/// Two map kinds: Pin10 with value 0 and Pin100 with value 1.
/// </summary>
public enum MapInfo
{
    Pin10,
    Pin100
}
