/// <summary>
/// Game modes. TwoPlayer has the same value as SinglePin10, so the two compare equal.
/// </summary>
public enum GameType
{
    SinglePin10,
    Pin100,
    Stage,
    MultiPin10,
    TwoPlayer = SinglePin10
}
