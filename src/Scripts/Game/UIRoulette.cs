/*
 * Keeps a callback for subclasses and passes item setup and spinning to its pan.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIRoulette : MonoBehaviour {
    [SerializeField]
    private UIRoulettePan m_pan;

    protected System.Action m_callback;

    public virtual void initialize(List<int> itemIds, System.Action callback)
    {
        m_callback = callback;

        m_pan.initialize(itemIds);
    }

    /// <summary>
    /// stopCallback goes to the pan, separate from m_callback.
    /// </summary>
    protected void run(int stopItemId, System.Action stopCallback)
    {
        m_pan.run(stopItemId, stopCallback);
    }
}
