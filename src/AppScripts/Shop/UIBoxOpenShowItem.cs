/*
 * Large reveal card for one item from an opened box, filled by UIBoxOpen.ShowItemDetail with icon,
 * names, piece count and a completion gauge.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIBoxOpenShowItem : MonoBehaviour
{
    public Text bigName;
    public Text bigQuality;
    public Image compGauage;
    public Text compCount;
    public GameObject comp;
    public Text curPiece;
    public Image icon;
    public Text name;
    public List<GameObject> qualityBacks;
    public List<GameObject> qualityFronts;
    public List<GameObject> qualityTexts;

    public GameObject itemDeailRoot;
    
    /// <summary>
    /// Activates the back, front and text objects whose index equals the quality's enum value and
    /// hides the rest; qualityFronts is indexed inside the qualityBacks loop, so it needs at least
    /// as many entries. The big quality label gets a localized name and the matching Item color for
    /// the four listed qualities; any other value leaves the label unchanged.
    /// </summary>
    public void SetQuality(ItemQuality quality)
    {
        for(int i = 0; i < qualityBacks.Count; ++i)
        {
            if(i == (int)quality)
            {
                qualityBacks[i].SetActive(true);
                qualityFronts[i].SetActive(true);
            } else
            {
                qualityBacks[i].SetActive(false);
                qualityFronts[i].SetActive(false);
            }
        }
        for (int i = 0; i < qualityTexts.Count; ++i)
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

        if(quality == ItemQuality.Normal)
        {
            bigQuality.text = UtilLocal.Get(153);
            bigQuality.color = Item.ColorNormal;
        } else if(quality == ItemQuality.Rare)
        {
            bigQuality.text = UtilLocal.Get(154);
            bigQuality.color = Item.ColorRare;
        } else if (quality == ItemQuality.Epic)
        {
            bigQuality.text = UtilLocal.Get(155);
            bigQuality.color = Item.ColorEpic;
        } else if (quality == ItemQuality.Legend)
        {
            bigQuality.text = UtilLocal.Get(156);
            bigQuality.color = Item.ColorLegend;
        }
    }
}
