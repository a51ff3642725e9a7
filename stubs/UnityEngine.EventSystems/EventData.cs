// Stand-in for UnityEngine.EventSystems event data (Unity UI): BaseEventData and PointerEventData, the types the
// game's handlers take; nothing raises pointer events here, so they carry nothing.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }
}
