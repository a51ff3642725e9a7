/*
 * Cycles random bot sprites on the image every interval seconds until stopSlotMachine halts the
 * loop and requests the opponent's image instead. stopSpin runs before each start, so repeated
 * starts never leave two spin coroutines running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 매칭 중 상대 얼굴을 돌리다가 상대가 정해지면 멈춘다.
/// </summary>
public class UISlotMachine01 : MonoBehaviour
{
    public Image image;
    public float interval = 0.1f;

    Coroutine m_Spin = null;

    public void startSlotMachine()
    {
        stopSpin();
        m_Spin = StartCoroutine(CoSpin());
    }

    public void stopSlotMachine(string opponetImage)
    {
        stopSpin();
        SingletonMonoBehaviour<ResourceManager>.Instance.RequestUserImage(image, opponetImage);
    }

    void stopSpin()
    {
        if (m_Spin != null)
        {
            StopCoroutine(m_Spin);
            m_Spin = null;
        }
    }

    IEnumerator CoSpin()
    {
        // The same exclusion list is passed on every pick.
        List<string> excepts = new List<string>();
        while (true)
        {
            image.sprite = SingletonMonoBehaviour<ResourceManager>.Instance.GetRandomBot(excepts);
            yield return new WaitForSeconds(interval);
        }
    }
}
