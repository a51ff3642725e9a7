/*
 * Gives each subclass one lazily found or created instance. The first Instance access searches the
 * scene and, if nothing is found, builds a new GameObject carrying the component. It marks the
 * instance to survive scene loads unless a DontDestroyObject is on it or a parent. ForceDestroy
 * clears the cache so the next access repeats this.
 */
using UnityEngine;

public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = (T)FindObjectOfType(typeof(T));
                if (s_instance == null)
                {
                    Debug.Log("An instance of " + typeof(T) + " is needed in the scene, but there is none.");
                    var obj = new GameObject(typeof(T).ToString());
                    s_instance = (T)obj.AddComponent(typeof(T));
                    Debug.Log("An instance of " + typeof(T) + " singleton was created");
                }
                DontDestroyObject[] dontDestroys = s_instance.GetComponentsInParent<DontDestroyObject>(true);
                if (dontDestroys.Length == 0)
                {
                    DontDestroyOnLoad(s_instance);
                }
            }
            return s_instance;
        }
    }

    public abstract void Init();
    public virtual void ForceDestroy()
    {
        if (s_instance != null)
        {
            DestroyImmediate(s_instance.gameObject);
            s_instance = null;
        }
    }
}
