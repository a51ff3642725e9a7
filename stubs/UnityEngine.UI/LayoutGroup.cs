// Stand-in for UnityEngine.UI.LayoutGroup and GridLayoutGroup (Unity UI): the game only looks the grid up on
// its result list; nothing is laid out here (children keep the positions they are given).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup { }
}
