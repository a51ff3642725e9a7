// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI): the base of the UI components; IsActive is
// "active and enabled", as in Unity.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}
