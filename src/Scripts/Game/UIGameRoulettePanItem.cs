/*
 * Shows, for one roulette slot, either its item count or a bomb marker, chosen from the roulette
 * table row for the slot's id.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameRoulettePanItem : UIRoulettePanItem {
    public override int id
    {
        set
        {
            base.id = value;
            // Assigning an id refreshes the display right away, reading back the value just stored
            // in the base.
            setCount(id);
        }
        get
        {
            return base.id;
        }
    }

    [SerializeField]
    private Text m_count;
    [SerializeField]
    private GameObject m_bomb;

    private void setCount( int itemId )
    {
        // Both markers are hidden first, so leftovers from a previous id are cleared; either
        // reference may be unassigned.
        if (null != m_bomb)
        {
            m_bomb.SetActive(false);
        }
        if (null != m_count)
        {
            m_count.gameObject.SetActive(false);
        }

        RouletteTable rt = TableManager.Instance.GetRoulette(itemId);

        int point = rt.Count;
        // Count 0 shows the bomb and no number; Count 5 shows the text "5".
        if ( 0 == point)
        {
            if (null != m_bomb)
            {
                m_bomb.SetActive(true);
            }
            return;
        }

        if (null != m_count)
        {
            m_count.gameObject.SetActive(true);
            m_count.text = point.ToString();
        }
    }
}
