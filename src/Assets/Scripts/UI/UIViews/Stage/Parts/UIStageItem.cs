/*
 * Holds the references for one entry in a stage list: its number label, normal, locked and
 * completed states, reward displays, button and star images. ShowStar decides which star image is
 * visible, and FindUiInEditor fills the number label and hides three reward box images.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 2019/07/17
/// UIStageItem.cs
/// </summary>
public class UIStageItem : MonoBehaviour
{
    public int stageNum;
    public Text num;
    public GameObject normal;           // Item.StageNum.StageNum.Normal.Image
    public GameObject normalLock;       // Item.StageNum.StageNum.Normal.NormalLock.Image.Lock
    public GameObject complete;         // Item.StageNum.StageNum.Complete.Image
    public GameObject reward;           // Item.StageNum.Reward.Image
    public GameObject rewardGold;
    public Text rewardGoldValue;
    public GameObject rewardPlayPoint;
    public Text rewardPlayPointValue;
    public GameObject rewardBox;
    public Image rewardBoxIcon;
    public GameObject rewardReceiveNotice;
    public Button button;
    public List<Image> stars;           // Item.StageNum.Star.star

    public UIStageItem()
    {

    }

    /// <summary>
    /// Hides every star image first, then shows only the one at index star - 1. For star 2,
    /// stars[1] is shown and stars[0] stays hidden. Any value other than 1 to 3, such as 0, leaves
    /// all stars hidden. Star 3 needs at least three entries in stars.
    /// </summary>
    public void ShowStar(int star)
    {
        for(int i=0; i<stars.Count; i++)
        {
            stars[i].gameObject.SetActive(false);
        }

        if(star == 1)
        {
            stars[0].gameObject.SetActive(true);
        }
        else if(star == 2)
        {
            stars[1].gameObject.SetActive(true);
        }
        else if(star == 3)
        {
            stars[2].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Writes stageNum into the label, then hides the Image children of rewardBox looked up by the
    /// names "02", "03" and "04".
    /// </summary>
    public void FindUiInEditor()
    {
        num.text = stageNum.ToString();

        Image box02 = UtilFind.GetComponentInChildren<Image>(rewardBox.gameObject, "02");
        Image box03 = UtilFind.GetComponentInChildren<Image>(rewardBox.gameObject, "03");
        Image box04 = UtilFind.GetComponentInChildren<Image>(rewardBox.gameObject, "04");
        box02.gameObject.SetActive(false);
        box03.gameObject.SetActive(false);
        box04.gameObject.SetActive(false);
    }
}
