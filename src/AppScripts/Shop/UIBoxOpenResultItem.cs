/*
 * One entry in the multi-item result grid of the box opening screen; UIBoxOpen fills its icon,
 * name and count and calls SetQuality, which activates only the back and text objects whose list
 * index equals the quality's enum value and hides all others.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBoxOpenResultItem : MonoBehaviour
{
    public Text curPiece;
    public Image icon;
    public Text name;
    public List<GameObject> qualityBacks;
    public List<GameObject> qualityTexts;

    public void SetQuality(ItemQuality quality)
    {
        for (int i = 0; i < qualityBacks.Count; i++)
        {
            if (i == (int)quality)
            {
                qualityBacks[i].SetActive(true);
            }
            else
            {
                qualityBacks[i].SetActive(false);
            }
        }
        for (int i = 0; i < qualityTexts.Count; i++)
        {
            if (i == (int)quality)
            {
                qualityTexts[i].SetActive(true);
            }
            else
            {

                qualityTexts[i].SetActive(false);
            }
        }
    }
}
