/*
 * Keeps a reusable set of instances of one prefab under a shared parent transform. Create fills
 * the set with inactive copies, each carrying a PoolObject that points back to this container.
 * Spawn hands out the first inactive copy and grows the set by one when none is free. Despawn
 * deactivates a copy and moves it back under the root, and destroying the container destroys every
 * copy it made.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolContainer : MonoBehaviour
{
    /// <summary>
    /// Set only through the Id setter or the id overload of Create; the other overload leaves it
    /// unchanged.
    /// </summary>
    private string m_Id;
    /// <summary>
    /// Prefab that Spawn clones when it has to grow; DespawnAll sets it to null.
    /// </summary>
    private GameObject m_Cached;
    [SerializeField] private Transform m_ItemRoot;

    /// <summary>
    /// Every instance this container made, active or not; a copy counts as free while its own
    /// activeSelf is false.
    /// </summary>
    [SerializeField] List<PoolObject> m_Stores = new List<PoolObject>();

    public string Id
    {
        get
        {
            return m_Id;
        }
        set
        {
            m_Id = value;
        }
    }

    public Transform Root
    {
        get
        {
            return m_ItemRoot;
        }
    }

    /// <summary>
    /// Instantiates max copies; zero or a negative max creates none, and new copies are appended to
    /// whatever m_Stores already holds.
    /// </summary>
    public void Create(GameObject prefab, Transform itemRoot, int max)
    {
        m_Cached = prefab;
        m_ItemRoot = itemRoot;

        for (int i = 0; i < max; ++i)
        {
            var obj = GameObject.Instantiate(m_Cached, Vector3.zero, Quaternion.identity);
            obj.transform.SetParent(m_ItemRoot, false);
            // Inactive so Spawn treats it as free; with worldPositionStays false the zero local
            // position is kept, so the copy sits at the root's origin.
            obj.SetActive(false);
            // Reuses a PoolObject already on the prefab or adds one, so every stored entry can
            // reach this container.
            PoolObject poolObject = obj.GetComponent<PoolObject>();
            if (null == poolObject)
            {
                poolObject = obj.AddComponent<PoolObject>();
            }

            poolObject.PoolContainer = this;
            m_Stores.Add(poolObject);
        }
    }

    public void Create(string id, GameObject prefab, Transform itemRoot, int max)
    {
        m_Id = id;
        m_Cached = prefab;
        m_ItemRoot = itemRoot;

        for (int i = 0; i < max; ++i)
        {
            var obj = GameObject.Instantiate(m_Cached, Vector3.zero, Quaternion.identity);
            obj.transform.SetParent(m_ItemRoot, false);
            obj.SetActive(false);
            PoolObject poolObject = obj.GetComponent<PoolObject>();
            if (null == poolObject)
            {
                poolObject = obj.AddComponent<PoolObject>();
            }

            poolObject.PoolContainer = this;
            m_Stores.Add(poolObject);
        }
    }

    /// <summary>
    /// Linear scan that returns the first copy whose own active flag is off, after switching it on.
    /// With three copies all in use, the loop finds none and the block below clones a fourth,
    /// stores it and returns it active.
    /// </summary>
    public GameObject Spawn()
    {
        for (int i = 0; i < m_Stores.Count; i++)
        {
            if (!m_Stores[i].gameObject.activeSelf)
            {
                m_Stores[i].gameObject.SetActive(true);
                return m_Stores[i].gameObject;
            }
        }

        {
            var obj = GameObject.Instantiate(m_Cached, Vector3.zero, Quaternion.identity);
            obj.transform.SetParent(m_ItemRoot, false);
            obj.SetActive(false);
            PoolObject poolObject = obj.GetComponent<PoolObject>();
            if (null == poolObject)
            {
                poolObject = obj.AddComponent<PoolObject>();
            }

            poolObject.PoolContainer = this;
            m_Stores.Add(poolObject);
            obj.SetActive(true);
            return obj;
        }
    }

    /// <summary>
    /// Accepts any IPoolObject and ignores a null object or a null transform; the copy is not
    /// checked against m_Stores.
    /// </summary>
    public void Despawn(IPoolObject obj)
    {
        if (obj != null)
        {
            var trans = obj.PoolTransform;
            if (null != trans)
            {
                trans.gameObject.SetActive(false);
                trans.SetParent(m_ItemRoot, false);
            }
        }
    }

    public static PoolContainer CreatePool(GameObject root, GameObject prefab, Transform itemsRoot, int max)
    {
        var poolContainer = root.AddComponent<PoolContainer>();
        poolContainer.Create(prefab, itemsRoot, max);

        return poolContainer;
    }

    public static PoolContainer CreatePool(string id, GameObject root, GameObject prefab, Transform itemsRoot, int max)
    {
        var poolContainer = root.AddComponent<PoolContainer>();
        poolContainer.Create(id, prefab, itemsRoot, max);

        return poolContainer;
    }

    /// <summary>
    /// Skips entries already destroyed elsewhere, then empties the list.
    /// </summary>
    public void DespawnAll()
    {
        m_Cached = null;

        for (int i = 0; i < m_Stores.Count; i++)
        {
            if (m_Stores[i] != null)
            {
                Destroy(m_Stores[i].gameObject);
            }
        }
        m_Stores.Clear();
    }

    /// <summary>
    /// Ties the lifetime of all copies to this component.
    /// </summary>
    void OnDestroy()
    {
        DespawnAll();
    }
}
