/*
 * Holds the player's tutorial progress as a TutorialManager.State that Json.NET writes by member
 * name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

public class Tutorial
{
    TutorialManager.State m_CurState;

    [JsonConverter(typeof(StringEnumConverter))]
    public TutorialManager.State curState { get { return m_CurState; } set { m_CurState = value; } }
}
