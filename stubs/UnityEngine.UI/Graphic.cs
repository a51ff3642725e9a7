// Stand-in for UnityEngine.UI.Graphic (Unity UI): the base of Text and Image. Nothing is drawn: it holds its
// color, and its rect is the one of its RectTransform.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        /// <summary>
        /// This stub never pixel-snaps the rect, unlike Unity, which adjusts it on a pixel-perfect
        /// canvas.
        /// </summary>
        public Rect GetPixelAdjustedRect() { return ((RectTransform)transform).rect; }
    }
}
