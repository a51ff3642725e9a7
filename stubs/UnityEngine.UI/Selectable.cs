// Stand-in for UnityEngine.UI.Selectable (Unity UI): the base of Button and Toggle; it holds `interactable`.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }
}
