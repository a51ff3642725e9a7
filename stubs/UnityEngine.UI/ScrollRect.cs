// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): nothing scrolls by itself here. It holds its viewport and
// content (made in Awake as the children "Viewport/Content" of a default Scroll View when none were given), and
// normalizedPosition is computed from, and moves, the content's rect against the viewport's, as in Unity.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        RectTransform m_Content;
        RectTransform m_Viewport;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;

        void Awake()
        {
            if (m_Content != null)
                return;
            var own = (RectTransform)transform;
            if (m_Viewport == null)
            {
                m_Viewport = (RectTransform)new GameObject("Viewport").transform;
                m_Viewport.SetParent(own, false);
                m_Viewport.sizeDelta = own.sizeDelta;
            }
            m_Content = (RectTransform)new GameObject("Content").transform;
            m_Content.SetParent(m_Viewport, false);
            m_Content.sizeDelta = m_Viewport.sizeDelta;
        }

        RectTransform View { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalizedPosition(0), GetNormalizedPosition(1)); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        Bounds ViewBounds()
        {
            var r = View.rect;
            return new Bounds(new Vector3(r.center.x, r.center.y, 0f), new Vector3(r.size.x, r.size.y, 0f));
        }

        Bounds ContentBounds()
        {
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            var view = View;
            var bounds = new Bounds(view.InverseTransformPoint(corners[0]), Vector3.zero);
            for (int i = 1; i < 4; i++)
                bounds.Encapsulate(view.InverseTransformPoint(corners[i]));
            return bounds;
        }

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null)
                return 0f;
            Bounds content = ContentBounds(), view = ViewBounds();
            if (content.size[axis] <= view.size[axis])
                return view.min[axis] > content.min[axis] ? 1f : 0f;
            return (view.min[axis] - content.min[axis]) / (content.size[axis] - view.size[axis]);
        }

        void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
                return;
            Bounds content = ContentBounds(), view = ViewBounds();
            float hiddenLength = content.size[axis] - view.size[axis];
            float contentMin = view.min[axis] - value * hiddenLength;
            var position = m_Content.anchoredPosition;
            float newPosition = position[axis] + contentMin - content.min[axis];
            // Unity moves the content's localPosition by this offset and also stops any scroll
            // velocity. This stub has no velocity, and it shifts anchoredPosition instead, which
            // moves the content by the same amount.
            if (Mathf.Abs(position[axis] - newPosition) > 0.01f)
            {
                position[axis] = newPosition;
                m_Content.anchoredPosition = position;
            }
        }
    }
}
