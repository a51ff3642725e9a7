/*
 * Shows the level-up reward popup: ShowView fills the base and ad-multiplied gold labels from the
 * current level's table row, plays a sound, reports level achievements and logs analytics. The
 * user's showReview flag is read both when showing and when claiming: it toggles the reviewLimits
 * objects, and OnAdsClick checks it to decide whether a rewarded video must play before the
 * multiplied reward is granted. OnDefaultClick grants the base amount. Both claim handlers add
 * gold to user.info, save local data, animate the gold and remove the view.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UILevelUpReward : UIView
{
    public Text title;
    public Text message;
    public Text defaultRewardTitle;
    public Text adsRewardTitle;
    public Text adsRewardAdd;
    /// <summary>
    /// Objects that are shown only while user.history.showReview is true and hidden otherwise;
    /// ShowView sets every entry each time.
    /// </summary>
    public List<GameObject> reviewLimits = new List<GameObject>();

    public override void ShowView()
    {
        User user = AppManager.Instance.User;

        LevelTable levelTable = TableManager.Instance.GetLevel(user.info.Level);
        if(levelTable != null)
        {
            float addValue = TableManager.Instance.GetCommon(CommonId.LevelUpRewardAd);

            // The multiplier is cast to int before multiplying, so a fractional common value is
            // truncated: with RewardCount1 = 100 and addValue = 2.5 the label shows the amount for
            // 2 × 100 = 200. If no row exists for the level, none of these three labels is
            // updated.
            adsRewardTitle.text = UtilString.GetComma(levelTable.RewardCount1 * (int)addValue);
            defaultRewardTitle.text = UtilString.GetComma(levelTable.RewardCount1);
            adsRewardAdd.text = "x" + ((int)addValue).ToString();
        }


        gameObject.SetActive(true);

        SoundManager.Instance.PlayOneShot("se_levelup", 1.0f);

        // Achievements are reported only for a signed-in Google Play session and only at exactly
        // levels 10, 20, 30, 40 and 50; any other level reports nothing.
        if(GooglePlayManager.Instance.IsAuth)
        {
            if (user.info.Level == 10)
                GooglePlayManager.Instance.ReportProgress("ACHIEVEMENT_ID_LEVEL_10");
            else if (user.info.Level == 20)
                GooglePlayManager.Instance.ReportProgress("ACHIEVEMENT_ID_LEVEL_20");
            else if (user.info.Level == 30)
                GooglePlayManager.Instance.ReportProgress("ACHIEVEMENT_ID_LEVEL_30");
            else if (user.info.Level == 40)
                GooglePlayManager.Instance.ReportProgress("ACHIEVEMENT_ID_LEVEL_40");
            else if (user.info.Level == 50)
                GooglePlayManager.Instance.ReportProgress("ACHIEVEMENT_ID_LEVEL_50");
        }				

        UtilAnalytics.LevelUp(user.info.Level);

        // The same showReview flag decides in OnAdsClick whether an ad must be watched, so these
        // objects stay in step with that behaviour.
        if(!user.history.showReview)
        {
            for (int i = 0; i < reviewLimits.Count; ++i)
            {
                reviewLimits[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < reviewLimits.Count; ++i)
            {
                reviewLimits[i].SetActive(true);
            }
        }
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 광고 보고 2배 클릭
    /// </summary>
    public void OnAdsClick()
    {
        User user = AppManager.Instance.User;
        // With showReview set, the multiplied reward needs a completed rewarded video; without it,
        // the else branch grants the same amount straight away.
        if(user.history.showReview)
        {
            LevelTable levelTable = TableManager.Instance.GetLevel(user.info.Level);
            if(levelTable != null)
            {
                // If no video is loaded, only the ad error is shown and the view stays open for
                // another try.
                if (AdMobManager.Instance.IsRewardVideoLoaded())
                {
                    AdMobManager.Instance.ShowRewardVideo((success) =>
                    {
                        if (success)
                        {
                            // Only gold rewards add anything; for any other reward type the view
                            // just closes.
                            if (levelTable.RewardType1 == ItemType.Gold)
                            {
                                float addValue = TableManager.Instance.GetCommon(CommonId.LevelUpRewardAd);
                                user.info.Gold += levelTable.RewardCount1 * (int)addValue;
                                AppManager.Instance.SaveLocalData();
                                UIViewManager.Instance.Top.ShowGoldMove(levelTable.RewardCount1 * (int)addValue, adsRewardTitle.transform.position);
                            }
                            // The view closes only after a successful video; a failed video shows
                            // a notice and keeps the popup open so either button can still be
                            // used.
                            UIViewManager.Instance.RemoveView(this);
                        }
                        else
                        {
                            UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                        }

                    }, "level_up_reward");
                }
                else
                {
                    
                    AdMobManager.Instance.ShowRewardVideoError();
                }
            }
        }
        else
        {
            // Unlike the ad path, this branch reads the row without a null check and grants the
            // multiplied amount, for example 100 × 2 = 200 gold, with no video.
            LevelTable levelTable = TableManager.Instance.GetLevel(user.info.Level);

            if (levelTable.RewardType1 == ItemType.Gold)
            {
                float addValue = TableManager.Instance.GetCommon(CommonId.LevelUpRewardAd);
                long rewardCount = levelTable.RewardCount1 * (int)addValue;
                user.info.Gold += rewardCount;
                AppManager.Instance.SaveLocalData();
                UIViewManager.Instance.Top.ShowGoldMove(rewardCount, adsRewardTitle.transform.position);
            }
            UIViewManager.Instance.RemoveView(this);
        }
    }

    /// <summary>
    /// 일반 보상 클릭
    /// </summary>
    public void OnDefaultClick()
    {
        User user = AppManager.Instance.User;
        // The view is removed first; the reward is then worked out from the level as it stands and
        // flies from the default reward label.
        UIViewManager.Instance.RemoveView(this);

        LevelTable levelTable = TableManager.Instance.GetLevel(user.info.Level);

        if (levelTable.RewardType1 == ItemType.Gold)
        {
            float addValue = TableManager.Instance.GetCommon(CommonId.LevelUpRewardAd);
            // Only the base RewardCount1 is added here; the multiplier value read above does not
            // change the amount.
            user.info.Gold += levelTable.RewardCount1;
            AppManager.Instance.SaveLocalData();
            UIViewManager.Instance.Top.ShowGoldMove(levelTable.RewardCount1, defaultRewardTitle.transform.position);
        }
    }
}
