/*
 * Lets a pooled instance return itself: Despawn moves it under its container's root and has the
 * container deactivate it, and does nothing when no container is set.
 */
using UnityEngine;

public class PoolObject : MonoBehaviour, IPoolObject
{
    public virtual PoolContainer PoolContainer
    {
        get;
        set;
    }

    public virtual Transform PoolTransform
    {
        get
        {
            return transform;
        }
    }

    public void Despawn()
    {
        if (this.PoolContainer != null)
        {
            transform.SetParent(this.PoolContainer.Root, false);
            this.PoolContainer.Despawn(this);
        }
    }
}
