/*
 * Shows a short notice with a stage number and three goal scores, then hides itself. The scores
 * are formatted by UtilString.GetComma. Show activates the object before starting the coroutine,
 * because Unity cannot start a coroutine on an inactive object. CoShow then restarts every
 * DOTweenAnimation on this object and deactivates it after 2.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 2019/01/14
/// UIStageGoalNotice.cs
/// </summary>
public class UIStageGoalNotice : MonoBehaviour
{
    public Text stageNum;
    public Text goalScore1;
    public Text goalScore2;
    public Text goalScore3;

    public void Show(int stageNum, int goalScore1, int goalScore2, int goalScore3)
    {
        this.gameObject.SetActive(true);
        this.stageNum.text = stageNum.ToString();
        this.goalScore1.text = UtilString.GetComma(goalScore1);
        this.goalScore2.text = UtilString.GetComma(goalScore2);
        this.goalScore3.text = UtilString.GetComma(goalScore3);
        StartCoroutine(CoShow());
    }

    IEnumerator CoShow()
    {
        DG.Tweening.DOTweenAnimation[] anims = this.gameObject.GetComponents<DG.Tweening.DOTweenAnimation>();
        if(anims != null)
        {
            for(int i=0; i<anims.Length; i++)
            {
                anims[i].DORestart();
            }
        }

        yield return new WaitForSeconds(2.5f);
        this.gameObject.SetActive(false);
        yield return null;
    }
}
