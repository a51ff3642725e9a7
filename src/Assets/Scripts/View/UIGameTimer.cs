/*
 * Shows remaining time as a fill gauge: 15 of 30 seconds fills half.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGameTimer : MonoBehaviour
{
    [SerializeField]
    Image m_RemainGauage;

    public void Set(float remainTime, float maxTime)
    {
        m_RemainGauage.fillAmount = remainTime / maxTime;
    }
}
