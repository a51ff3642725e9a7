// Stand-in for UnityEngine.UI.Image (Unity UI): holds its sprite and fill amount (clamped to 0..1, as in Unity).
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }
}
