// Stand-in for UnityEngine.UI.Selectable (Unity UI): the base of Button and Toggle; it holds `interactable`,
// which decides whether a press reaches the element.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }

        public virtual bool IsInteractable() { return m_Interactable; }
    }
}
