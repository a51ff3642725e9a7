/*
 * Marks one roulette slot and stores the item id UIRoulettePan assigns to it.
 */
using UnityEngine;

public class UIRoulettePanItem : MonoBehaviour
{
    private int m_id;

    virtual public int id { get { return m_id; } set { m_id = value; } }
}
