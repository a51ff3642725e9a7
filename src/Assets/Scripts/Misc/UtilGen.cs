/// <summary>
/// Random nicknames for new users and bots.
/// </summary>
public static class UtilGen
{
    private static readonly string[] m_Adjectives =
    {
        "Lucky", "Swift", "Mighty", "Happy", "Brave", "Cool", "Super", "Golden", "Rolling", "Silent", "Crazy", "Iron"
    };

    private static readonly string[] m_Nouns =
    {
        "Bowler", "Strike", "Spare", "Pin", "Ball", "Lane", "Tiger", "Eagle", "Rocket", "King", "Turkey", "Hook"
    };

    /// <summary>
    /// Joins adjective, noun and number with no separators, such as "SwiftPin42"; Range's int
    /// overload excludes the upper bound, so indices stay inside the arrays and the number runs 1
    /// to 999.
    /// </summary>
    public static string Name()
    {
        string adjective = m_Adjectives[UnityEngine.Random.Range(0, m_Adjectives.Length)];
        string noun = m_Nouns[UnityEngine.Random.Range(0, m_Nouns.Length)];
        int number = UnityEngine.Random.Range(1, 1000);

        return adjective + noun + number;
    }
}
