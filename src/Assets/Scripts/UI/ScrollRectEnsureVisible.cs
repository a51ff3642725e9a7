/*
 * Scrolls a ScrollRect so a target item is centred in the viewport, on each axis that scrolls and
 * overflows.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 스크롤 안의 아이템이 가운데 오도록 스크롤한다.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ScrollRectEnsureVisible : MonoBehaviour
{
    public void CenterOnItem(RectTransform target)
    {
        ScrollRect scrollRect = GetComponent<ScrollRect>();
        RectTransform content = scrollRect.content;
        RectTransform viewport = scrollRect.viewport != null ? scrollRect.viewport : (RectTransform)scrollRect.transform;

        Vector3 itemPos = content.InverseTransformPoint(target.position);
        Vector2 scrollSize = content.rect.size - viewport.rect.size;
        Vector2 position = scrollRect.normalizedPosition;

        // Item offset from the content's left edge minus half the viewport, over the overflow:
        // content 1000 wide, viewport 400, item at 500 gives (500 - 200) / 600 = 0.5.
        if (scrollRect.horizontal == true && scrollSize.x > 0)
            position.x = Mathf.Clamp01((itemPos.x - content.rect.xMin - viewport.rect.width * 0.5f) / scrollSize.x);

        if (scrollRect.vertical == true && scrollSize.y > 0)
            position.y = Mathf.Clamp01((itemPos.y - content.rect.yMin - viewport.rect.height * 0.5f) / scrollSize.y);

        scrollRect.normalizedPosition = position;
    }
}
