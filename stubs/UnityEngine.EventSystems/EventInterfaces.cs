// Stand-in for the UnityEngine.EventSystems handler interfaces (Unity UI) the game implements. Nothing raycasts
// here: the start calls the handlers of the element it presses.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
    }
}
