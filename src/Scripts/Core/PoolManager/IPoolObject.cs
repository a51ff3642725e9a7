/*
 * Contract for pooled objects: their Transform and a Despawn method.
 */
using UnityEngine;

public interface IPoolObject
{
    Transform PoolTransform { get; }

    void Despawn();
}
