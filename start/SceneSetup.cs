// What the Lobby scene's views hold beyond a plain prefab: the lists their code indexes and the named children
// their code looks up (UtilFind, Transform.Find), as the scene and its prefabs would give them.
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    public static class SceneSetup
    {
        public static void View(UIView view)
        {
            switch (view)
            {
                case UIShop shop:
                    Scenes.FillList(shop, "boxes", 4);
                    Scenes.FillList(shop, "goldItems", 4);
                    break;
            }
        }
    }
}
