/*
 * Groups two daily-reward row views, named common and last.
 */
using UnityEngine;

public class UIEventDailyItemComposite : MonoBehaviour
{
    public UIEventDailyItem common;
    public UIEventDailyItem last;
}
