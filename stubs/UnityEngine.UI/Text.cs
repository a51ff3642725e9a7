// Stand-in for UnityEngine.UI.Text (Unity UI): holds its string (null becomes "", as in Unity) and font size.
// There are no font metrics here: preferredWidth counts each character of the longest line as half the font
// size wide.
namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        string m_Text = "";

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }

        public int fontSize { get; set; } = 14;

        public virtual float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (var line in m_Text.Split('\n'))
                    longest = Mathf.Max(longest, line.Length);
                return longest * fontSize * 0.5f;
            }
        }
    }
}
