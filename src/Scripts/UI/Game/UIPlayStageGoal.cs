/*
 * Drives a stage's three-goal progress bar. Init stores the goal scores and resets the marks, and
 * each later SetGoal call fills the gauge piecewise, moves the current-score marker along it and
 * checks off the goals reached. The widgets in goals line up with the goals by index, 0 for the
 * first, and the helpers skip any index outside the list. GetStar turns a score into 0 to 3 stars
 * using the same thresholds.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UIPlayStageGoal : MonoBehaviour
{
    [Serializable]
    public class UIGoal
    {
        public GameObject check;          //체크표시
        public GameObject noticeEffect;   //체크표시이펙트
        public GameObject nextGoal;       //다음 목표
        public GameObject rewardRoot;     //보상표시
        public Text reward;               //보상재화
    }

    public Text stageNum;
    public Text goalValue1;
    public Text goalValue2;
    public Text goalValue3;
    public Image goalGauge;
    public RectTransform curValuePoint;
    public Text curValue;
    public RectTransform goalStart;
    public RectTransform goalEnd;

    public List<UIGoal> goals;


    int m_GoalScore1;
    int m_GoalScore2;
    int m_GoalScore3;

    public void SetStageNum(int num)
    {
        stageNum.text = num.ToString();
    }

    /// <summary>
    /// The goal labels come from the fields set in Init, so Init must run first; maxScore only
    /// bounds the last gauge segment.
    /// </summary>
    public void SetGoal(int totalScore, int maxScore)
    {
        goalValue1.text = m_GoalScore1.ToString();
        goalValue2.text = m_GoalScore2.ToString();
        goalValue3.text = m_GoalScore3.ToString();

        // These are the gauge fractions at each goal: the fill equals ratio1 exactly when
        // totalScore equals the first goal, and likewise for the other two.
        float ratio1 = (446.0f / 1000.0f);
        float ratio2 = (659.0f / 1000.0f);
        float ratio3 = (857.0f / 1000.0f);
        if (totalScore <= m_GoalScore1)
        {            
            goalGauge.fillAmount = (totalScore * ratio1) / m_GoalScore1;
        }
        else if (totalScore <= m_GoalScore2)
        {
            // Each segment is linear. For example, goals 1000/2000/3000 and a score of 1500 give
            // 0.446 + 500 × 0.213 / 1000 ≈ 0.553.
            goalGauge.fillAmount = ratio1 + ((totalScore - m_GoalScore1) * (ratio2 - ratio1)) / (m_GoalScore2 - m_GoalScore1);
        }
        else if (totalScore <= m_GoalScore3)
        {
            goalGauge.fillAmount = ratio2 + ((totalScore - m_GoalScore2) * (ratio3 - ratio2)) / (m_GoalScore3 - m_GoalScore2);
        }
        else
        {
            float denominator = maxScore - m_GoalScore3;
            if (denominator < 0)
                denominator = 0.0f;
            goalGauge.fillAmount = ratio3 + (( 1.0f - ratio3) * (totalScore - m_GoalScore3)) / denominator;
        }

        curValue.text = totalScore.ToString();

        // The marker's x is interpolated between goalStart and goalEnd by the fill, so it tracks
        // the end of the gauge.
        curValuePoint.localPosition = new Vector3(goalStart.localPosition.x + (goalGauge.fillAmount * (goalEnd.localPosition.x - goalStart.localPosition.x)), 0.0f, 0.0f);

        // The checks run in ascending order so the last NextGoal call wins; passing the third goal
        // then clears every next-goal marker.
        if (totalScore >= m_GoalScore1)
        {
            AchieveGoal(0, true);
            NextGoal(1);
        }
        if (totalScore >= m_GoalScore2)
        {
            AchieveGoal(1, true);
            NextGoal(2);
        }
        if (totalScore >= m_GoalScore3)
        {
            AchieveGoal(2, true);
            for(var i=0;i<goals.Count;++i)
            {
                goals[i].nextGoal.SetActive(false);
            }
        }
    }

    void AchieveGoal(int index, bool check)
    {
        if (index < 0 || index >= goals.Count)
            return;

        // The pop-in only plays on the change from hidden to shown, so repeated SetGoal calls
        // leave an existing check still; its scale jumps to 8 and bounces back to 1 over half a
        // second.
        if (check)
        {
            var bShow = goals[index].check.gameObject.activeSelf;
            goals[index].check.SetActive(true);
            if (!bShow)
            {
                goals[index].noticeEffect.SetActive(true);
                goals[index].check.transform.localScale = Vector3.one * 8;
                goals[index].check.transform.DOScale(1, 0.5f).SetEase(Ease.OutBounce);
            }
        }
        else
        {
            goals[index].noticeEffect.SetActive(false);
            goals[index].check.SetActive(false);
        }
    }

    void NextGoal(int index)
    {
        if (index < 0 || index >= goals.Count)
            return;

        for(var i=0;i<goals.Count;++i)
        {
            goals[i].nextGoal.SetActive(false);
        }

        goals[index].nextGoal.SetActive(true);
    }

    /// <summary>
    /// 목표 초기화
    /// </summary>
    public void Init(int goalScore1, int goalScore2, int goalScore3)
    {
        //goals 초기화
        m_GoalScore1 = goalScore1;
        m_GoalScore2 = goalScore2;
        m_GoalScore3 = goalScore3;

        // Redraws the gauge at score zero; the three resets then hide any checks left from a
        // previous stage, and the first goal is marked as next.
        SetGoal(0, 300);
        AchieveGoal(0, false);
        AchieveGoal(1, false);
        AchieveGoal(2, false);
        NextGoal(0);
    }

    /// <summary>
    /// The highest threshold met wins. For example, goals 1000/2000/3000 and a score of 2500 give
    /// 2.
    /// </summary>
    public int GetStar(long score)
    {
        if (score >= m_GoalScore3)
            return 3;
        if (score >= m_GoalScore2)
            return 2;
        if (score >= m_GoalScore1)
            return 1;

        return 0;
    }

    public void SetReward(List<int> rewards)
    {
        // Each goal's label takes the reward at the same index, so rewards needs at least
        // goals.Count entries once the list has three or more goals.
        if(goals.Count>=3)
        {
            for(var i=0;i<goals.Count;++i)
            {
                goals[i].reward.text = rewards[i].ToString();
            }
        }
    }
}
