/*
 * Recycles its object a set time after each enable: OnEnable fixes a deadline, and the first
 * LateUpdate at or past it despawns through IPoolObject, or only deactivates the object when there
 * is none.
 */
using UnityEngine;

public sealed class RecycleAfterTime : MonoBehaviour
{
    [SerializeField] private float m_Timeout = 1.0f;

    private float m_EndTime;

    private void OnEnable()
    {
        m_EndTime = Time.time + m_Timeout;
    }

    private void LateUpdate()
    {
        if ((Time.time) >= m_EndTime)
        {
            OnDespawn();
        }
    }

    private void OnDespawn()
    {
        var poolObject = GetComponent<IPoolObject>();
        if (poolObject != null)
        {
            poolObject.Despawn();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
