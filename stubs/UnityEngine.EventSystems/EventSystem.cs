// Stand-in for UnityEngine.EventSystems.EventSystem (Unity UI): no pointer raycasts are made here. `current` is
// the first enabled EventSystem of an active object, or one made on first use (as a scene would hold one).
// IsPointerOverGameObject is false: the start presses buttons by calling their handlers, and swipes are made on
// the 3D lane. No object is ever selected (the selected object is null).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        GameObject m_Selected;

        static EventSystem()
        {
            EngineLoop.OnReset += () => s_Systems.Clear();
        }

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(x => x == null);
                if (s_Systems.Count == 0)
                    new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject { get { return m_Selected; } }

        public bool IsPointerOverGameObject() { return false; }

        void OnEnable()
        {
            if (!s_Systems.Contains(this))
                s_Systems.Add(this);
        }

        void OnDisable() { s_Systems.Remove(this); }
    }
}
