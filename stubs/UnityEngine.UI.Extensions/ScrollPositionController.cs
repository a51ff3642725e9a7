// Stand-in for ScrollPositionController v1 (Unity UI Extensions): holds the scroll position in items;
// ScrollTo selects the item at once (OnItemSelected) and moves the position there over the duration with an
// in-out cubic ease, reporting each frame's position through OnUpdatePosition. Dragging is not stood in for.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI.Extensions
{
    public class ScrollPositionController : MonoBehaviour
    {
        [Serializable]
        public class UpdatePositionEvent : UnityEvent<float>
        {
        }

        [Serializable]
        public class ItemSelectedEvent : UnityEvent<int>
        {
        }

        public UpdatePositionEvent OnUpdatePosition = new UpdatePositionEvent();
        public ItemSelectedEvent OnItemSelected = new ItemSelectedEvent();

        int dataCount;
        float position;
        bool scrolling;
        float startPosition;
        float endPosition;
        float startTime;
        float duration;

        public void SetDataCount(int dataCount)
        {
            this.dataCount = dataCount;
        }

        // The third argument is the game's own addition to this library; its callers don't show what it
        // changes, so it changes nothing here.
        public void ScrollTo(int index, float duration, bool option)
        {
            int target = Mathf.Clamp(index, 0, Mathf.Max(0, dataCount - 1));
            startPosition = position;
            endPosition = target;
            startTime = Time.unscaledTime;
            this.duration = duration;
            scrolling = true;
            OnItemSelected.Invoke(target);
        }

        void Update()
        {
            if (!scrolling)
                return;
            float t = duration > 0f ? Mathf.Clamp01((Time.unscaledTime - startTime) / duration) : 1f;
            float eased = t < 0.5f ? 4f * t * t * t : 1f - Mathf.Pow(-2f * t + 2f, 3f) / 2f;
            position = Mathf.LerpUnclamped(startPosition, endPosition, eased);
            if (t >= 1f)
                scrolling = false;
            OnUpdatePosition.Invoke(position);
        }
    }
}
