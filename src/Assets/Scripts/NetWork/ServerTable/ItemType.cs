/// <summary>
/// None is 0, Lane 4, then Gold through GoldProduct continue 5 to 10.
/// </summary>
public enum ItemType
{
    None = 0,
    Ball = 1,
    Glove = 2,
    Shoes = 3,
    Lane = 4,
    Gold,
    Item,
    Heart,
    RemoveAds,
    Box,
    GoldProduct
}
