/*
 * Finds a descendant by exact name, including inactive ones, and returns it or one of its
 * components.
 */
using UnityEngine;

public static class UtilFind
{
    /// <summary>
    /// 이름으로 자식 (비활성 포함) 을 찾아 컴포넌트를 돌려준다.
    /// </summary>
    public static T GetComponentInChildren<T>(this GameObject root, string name) where T : Component
    {
        GameObject child = GetGameObjectInChildren(root, name);
        if (child == null)
            return null;

        return child.GetComponent<T>();
    }

    public static GameObject GetGameObjectInChildren(this GameObject root, string name)
    {
        if (root == null)
            return null;

        // Passing true includes inactive objects, and root itself is first in the list, so a root
        // with that name wins the match.
        Transform[] children = root.GetComponentsInChildren<Transform>(true);
        for (int i = 0; i < children.Length; i++)
        {
            if (children[i].name == name)
                return children[i].gameObject;
        }

        return null;
    }
}
