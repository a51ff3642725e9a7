/*
 * Shows a player's progress toward three score goals as a filling gauge, a reward icon and target
 * score per goal, and a check mark once a goal is reached. Init fills goal slots 0 to 2 from the
 * table's reward types and goal scores with checks hidden, and Set then maps the running score
 * onto the gauge and pops in checks. Init should run before Set so the slots show icons and
 * targets. Both helpers skip indices outside the goals list.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UISinglePin100PlayGoal : MonoBehaviour
{
    public Image goalGauge;

    [Serializable]
    public class UIGoal
    {
        public Image icon;
        public GameObject check;
        public GameObject goalScoreRoot;
        public Text goalScore;
    }

    public Text curScore;

    public List<UIGoal> goals;

    public void Set(int totalScore, SinglePin100Table pin100Table)
    {
        if (totalScore < pin100Table.goal1)
        {
            // Below goal1 the fill rises linearly to 0.460 at goal1, e.g. goal1 = 30 and score 15
            // gives 15 * 0.460 / 30 = 0.23.
            goalGauge.fillAmount = totalScore * 0.460f / pin100Table.goal1;
        }
        else if (totalScore < pin100Table.goal2)
        {
            // The fill here is the score's share of goal2 scaled to 0.699, the value reached at
            // goal2.
            goalGauge.fillAmount = totalScore * 0.699f / pin100Table.goal2;
        }
        else if (totalScore < pin100Table.goal3)
        {
            goalGauge.fillAmount = totalScore * 0.921f / pin100Table.goal3;
        }
        else
        {
            // Past goal3 the last 0.079 fills over the next 20 points, e.g. goal3 + 10 gives 0.921
            // + 0.079 * 10 / 20 = 0.9605, and the clamp holds it at 1.0 from goal3 + 20 on.
            goalGauge.fillAmount = 0.921f + (0.079f * Mathf.Clamp(totalScore - pin100Table.goal3, 0, 20) / 20);
        }

        // Checks are only turned on here, never off, so Set can be called repeatedly as the score
        // grows.
        if (totalScore >= pin100Table.goal1)
        {
            SetGoalCheck(0, true);
        }

        if (totalScore >= pin100Table.goal2)
        {
            SetGoalCheck(1, true);
        }

        if (totalScore >= pin100Table.goal3)
        {
            SetGoalCheck(2, true);
        }

        if (curScore != null)
        {
            curScore.text = totalScore.ToString();
        }
    }

    /// <summary>
    /// A true check shows the check mark and hides the target score, otherwise the reverse. Text
    /// and icon are set in both cases.
    /// </summary>
    private void InitGoal(int index, bool check, Sprite icon, int score)
    {
        if (index < 0 || index >= goals.Count)
        {
            return;
        }

        if (check == true)
        {
            goals[index].check.SetActive(true);
            goals[index].goalScoreRoot.SetActive(false);
        }
        else
        {
            goals[index].check.SetActive(false);
            goals[index].goalScoreRoot.SetActive(true);
        }

        goals[index].goalScore.text = score.ToString();
        goals[index].icon.sprite = icon;
    }

    private void SetGoalCheck(int index, bool check)
    {
        if (index < 0 || index >= goals.Count)
        {
            return;
        }

        if (check)
        {
            // The state read before activation lets the bounce from scale 8 to 1 over 0.5 seconds
            // play only when a check first appears, not on every Set.
            bool active = goals[index].check.gameObject.activeSelf;

            goals[index].check.SetActive(true);

            if( active == false)
            {
                goals[index].check.transform.localScale = Vector3.one * 8.0f;
                goals[index].check.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutBounce);
            }
        }
        else
        {
            goals[index].check.SetActive(false);
        }
    }

    public void Init(SinglePin100Table pin100Table)
    {
        Sprite sprite1 = null;
        Sprite sprite2 = null;
        Sprite sprite3 = null;

        // For reward types other than Gold or Box the sprite stays null.
        if (pin100Table.rewardType1 == ItemType.Gold)
        {
            sprite1 = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("Icon_Gold");
        }
        else if (pin100Table.rewardType1 == ItemType.Box)
        {
            ItemBoxTable itemBoxTable = SingletonMonoBehaviour<TableManager>.Instance.GetItemBox(pin100Table.rewardId1);
            sprite1 = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(itemBoxTable.iconName);
        }

        if (pin100Table.rewardType2 == ItemType.Gold)
        {
            sprite2 = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("Icon_Gold");
        }
        else if (pin100Table.rewardType2 == ItemType.Box)
        {
            ItemBoxTable itemBoxTable = SingletonMonoBehaviour<TableManager>.Instance.GetItemBox(pin100Table.rewardId2);
            sprite2 = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(itemBoxTable.iconName);
        }

        if (pin100Table.rewardType3 == ItemType.Gold)
        {
            sprite3 = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("Icon_Gold");
        }
        else if (pin100Table.rewardType3 == ItemType.Box)
        {
            ItemBoxTable itemBoxTable = SingletonMonoBehaviour<TableManager>.Instance.GetItemBox(pin100Table.rewardId3);
            sprite3 = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(itemBoxTable.iconName);
        }

        // Every goal starts unchecked whatever the current score.
        InitGoal(0, false, sprite1, pin100Table.goal1);
        InitGoal(1, false, sprite2, pin100Table.goal2); 
        InitGoal(2, false, sprite3, pin100Table.goal3);
    }
}
