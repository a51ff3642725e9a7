/*
 * Drives a pin display: Init turns on every pin and picks the image root or text root by pin type,
 * then SetRemainPins hides all pins, re-shows the listed ones and writes their count over ten.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class UIPin : MonoBehaviour
{
    public enum PinType
    {
        HitZone,
        Random
    }

    public GameObject pinImageRoot;
    public GameObject pinTextRoot;      //핀 컨테이너
    public Text pinText;

    [SerializeField]
    private List<GameObject> m_Pins = new List<GameObject>();

    /// <summary>
    /// Any type other than HitZone shows the text root instead of the image root; a null root is
    /// skipped.
    /// </summary>
    public void Init(PinType pinType = PinType.HitZone)
    {
        for (int i = 0; i < m_Pins.Count; ++i)
        {
            m_Pins[i].SetActive(true);
        }
        if (pinType == PinType.HitZone)
        {
            if (pinImageRoot != null)
                pinImageRoot.SetActive(true);
            if (pinTextRoot != null)
                pinTextRoot.SetActive(false);
        }
        else
        {
            if (pinImageRoot != null)
                pinImageRoot.SetActive(false);
            if (pinTextRoot != null)
                pinTextRoot.SetActive(true);
        }
        }

    public void SetRemainPins(IList<int> remainPins)
    {
        for (int i = 0; i < m_Pins.Count; ++i)
        {
            m_Pins[i].SetActive(false);
        }

        if (remainPins != null)
        {
            for (int i = 0; i < remainPins.Count; ++i)
            {
                // Pin numbers are 1-based, so 1 maps to m_Pins[0]; numbers outside 1..m_Pins.Count
                // are ignored.
                int pinIndex = remainPins[i] - 1;
                if (pinIndex >= 0 && pinIndex <= m_Pins.Count - 1)
                {
                    m_Pins[pinIndex].SetActive(true);
                }
            }
        }

        // A null list gives "0 / 10"; duplicates still count, so {3,3} gives "2 / 10".
        if(pinText!=null)
            pinText.text = (remainPins != null ? remainPins.Count : 0).ToString() + " / 10";
    }
}
