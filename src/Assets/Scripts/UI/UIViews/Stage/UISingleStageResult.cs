/*
 * Runs the result screen shown after a single-player bowling stage. SetResult stores the stage
 * table and passes the score to SaveStep. SaveStep works out stars, gold and experience, adds them
 * to the user, applies at most one level-up and starts a timed reveal. CoShowStep then CoEndStep
 * show the goals, rewards, a possible level-up popup and finally the buttons, then notify
 * GameManager. The retry and next-stage buttons go through BuyPlayPointAndGo, which spends one
 * play point or offers a popup to get points with gold or ads. SetResult must run before any
 * handler, since m_StageTable and m_MeScore are set only there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.IO;

/// <summary>
/// 2019/07/16
/// UISingleStageResult.cs
/// </summary>
public class UISingleStageResult : UIView
{
    /// <summary>
    /// Set in SaveStep to one of two localized strings, depending on whether the score reached the
    /// first goal.
    /// </summary>
    public Text tryResult;   // "싫패               성공"
    public Text stageNum;
    public Text meScore;
    /// <summary>
    /// Hidden at the start of SaveStep and shown again in CoEndStep only when the stage is failed.
    /// </summary>
    public GameObject failButtonRoot;      // "로비로             다시하기"
    public GameObject successButtonRoot;   // "로비로             다시하기             다음단계"
    public GameObject successRetryButton;
    /// <summary>
    /// Shown only when the star count reaches StagePlay.StarMax. It is hidden while a reward video
    /// plays and shown again if the video fails.
    /// </summary>
    public GameObject successAdButton;
    public Text successAdTitle;
    public GameObject nextButton;
    public GameObject rewardRoot;
    /// <summary>
    /// These icon transforms give the screen positions where the flying exp and gold animations
    /// start.
    /// </summary>
    public Transform rewardTotalExpIcon;       // StageResult.Reward.TotalGoldGoup.ExpUp.Image.exp
    public Text rewardTotalExp;            // StageResult.Reward.TotalGoldGoup.ExpUp.TotalExp
    public Transform rewardTotalGoldIcon;   // StageResult.Reward/TotalGoldGoup/GoldUp/Image/gold
    public Text rewardTotalGold;             // StageResult.Reward.TotalGoldGoup.GoldUp.count
    public GameObject closeButton;              // StageResult.Close
    /// <summary>
    /// Shows the inventory gold bonus percent. It is visible only when that bonus is above zero and
    /// rewards were given.
    /// </summary>
    public GameObject utilRoot;
    public Text utilStat;

    /// <summary>
    /// Holds the three goal scores. Its GetStar turns a total score into a star count, both for
    /// rewards and for the ad button check.
    /// </summary>
    public UIPlayStageGoal stageGoal;

    /// <summary>
    /// Null until SetResult runs. Every button handler reads its id.
    /// </summary>
    StageTable m_StageTable;      // 스테이지 정보.
    BowlingScore m_MeScore;

    /// <summary>
    /// Pushes the current user into the top bar before the view is shown.
    /// </summary>
    public override void ShowViewFirst()
    {
        User user = AppManager.Instance.User;
        UIViewManager.Instance.Top.SetUser(user);
    }

    public override void ShowView()
    {
        this.gameObject.SetActive(true);
        // Switches the top bar to its simple mode. RemoveView switches it back to Detail.
        UIViewManager.Instance.Top.SetActive(UITop.Show.Simple);
    }

    public override void HideView()
    {
        this.gameObject.SetActive(false);
    }

    public override void RemoveView()
    {
        UIViewManager.Instance.Top.SetActive(UITop.Show.Detail);
    }

    // 로비로 버튼.
    /** 공통으로 사용되던 부분을 로비로 돌아가기로 변경 2020.02.27 **/
    public void OnGotoLobby()
    {
        // Runs only on Yes: it clears the view stack, selects the Lobby category, pushes the stage
        // list, then calls GotoLobby. Cancel does nothing.
        System.Action OnYes = () => {
            UIViewManager.Instance.RemoveAll();
            UIViewManager.Instance.Bottom.SetCategory(UIBottom.Category.Lobby);
            UIViewManager.Instance.PushView(typeof(UIStageList));

            // Lobby.
            AppManager.Instance.GotoLobby();
        };
        System.Action OnCancel = () => {
        };
        UIViewManager.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(76), OnYes, OnCancel);
    }

    // 다시하기 버튼.
    public void OnRetryClick()
    {
        // Play type 0 takes the restart path in BuyPlayPointAndGo.
        BuyPlayPointAndGo(0);
    }

    // 다음단계.
    public void OnNextStageClick()
    {
        User user = AppManager.Instance.User;
        int stageMax = TableManager.Instance.GetMaxStage();

        // If this stage is the last one, a notice is shown and no play point is spent. For
        // example, with a max of 100 and an id of 100, play stops here.
        if(m_StageTable.id >= stageMax)
        {
            UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(306));
            return;
        }

        BuyPlayPointAndGo(1);
    }

    // 광고.
    public void OnAdx2Click()            // 성공시만. 2X
    {
        // The button is hidden before the video so it cannot start a second one. A successful view
        // adds the full-star gold times the table rate, on top of the reward SaveStep already
        // added. For example, a reward of 500 with a rate of 2 adds 1000.
        if(AdMobManager.Instance.IsRewardVideoLoaded())
        {
            successAdButton.SetActive(false);
            AdMobManager.Instance.ShowRewardVideo((success) => {
                if(success)
                {
                    int rewardRate = (int)TableManager.Instance.GetCommon(CommonId.StagePlayResultAd);
                    User user = AppManager.Instance.User;
                    user.info.Gold += m_StageTable.GetRewardTotalGold(StagePlay.StarMax) * rewardRate;
                    // Saved at once, before the gold animation starts.
                    AppManager.Instance.SaveLocalData();                                // 금화 저장.
                    UIViewManager.Instance.Top.ShowGoldMove(m_StageTable.GetRewardTotalGold(StagePlay.StarMax) * rewardRate, successAdButton.transform.position); // 금화 날리기.
                }
                else
                {
                    // 실패.
                    UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                    // After a failed video the button comes back so the player can try again.
                    successAdButton.SetActive(true);
                }
            }, "stage_result_2x");
        }
        else
        {
            // With no video loaded, an error is shown and the button stays visible.
            AdMobManager.Instance.ShowRewardVideoError();
        }
    }

    // SAVE STAGE DATA AND GO TO PLAY.
    // 플레이 포인트 체크 후, 결여분 구매하고 다시하기.
    // 마지막일때만 사용중.(2020-02-27)
    void BuyPlayPointAndGo(int playType)       // 0 : 다시하기. 1 : 다음단계.
    {
        // playType 0 restarts the current stage after clearing views. playType 1 destroys the
        // current game and starts stage id + 1.
        User user = AppManager.Instance.User;

        // With a point on hand, it is deducted and saved before the game starts.
        if(user.stagePlay.playPoint >= 1)        // 플레이 포인트 1개 이상이면 비교없이 바로 시작.
        {
            user.stagePlay.playPoint -= 1;
            AppManager.Instance.SaveLocalData();

            if(playType == 0)
            {
                UIViewManager.Instance.RemoveAll();
                SingletonMonoBehaviour<GameManager>.Instance.GameRestart();      // 다시하기.
            }
            else if(playType == 1)
            {
                // The next stage needs GameDestroy before GameStart. The retry path uses
                // GameRestart instead.
                SingletonMonoBehaviour<GameManager>.Instance.GameDestroy();
                SingletonMonoBehaviour<GameManager>.Instance.GameStart(GameType.Stage, m_StageTable.id + 1);
            }
        }
        else
        {
            // 팝업 출력. ---------------------------
            // 광고 보고 얻기 / 포인트 얻기 / 취소 / 열쇠 얻기.
            int playPointPrice = (int)TableManager.Instance.GetCommon(CommonId.StagePlayPointType1Price);
            // Buys points with gold. For example, with price 100, count 5, gold 300 and 0 points:
            // gold becomes 200 and points 5, then 4 after the point for this play is used. Each
            // step is saved. With too little gold, a gold message box opens instead.
            System.Action OnClickType1 = () => {
                // 돈이 있는지 체크.
                if(user.info.Gold >= playPointPrice)
                {
                    int playPointCount = (int)TableManager.Instance.GetCommon(CommonId.StagePlayPointType1Count);
                    // 돈 있으면.
                    user.info.Gold -= playPointPrice;                       // 금화차감.
                    user.stagePlay.playPoint += playPointCount;

                    // 저장.
                    AppManager.Instance.SaveLocalData();

                    // 차감처리.
                    user.stagePlay.playPoint -= 1;
                    AppManager.Instance.SaveLocalData();

                    // Play----------.
                    if(playType == 0)
                    {
                        UIViewManager.Instance.RemoveAll();
                        SingletonMonoBehaviour<GameManager>.Instance.GameRestart();      // 다시하기.
                    }
                    else if(playType == 1)
                    {
                        SingletonMonoBehaviour<GameManager>.Instance.GameDestroy();
                        SingletonMonoBehaviour<GameManager>.Instance.GameStart(GameType.Stage, m_StageTable.id + 1);
                    }
                    // --------------------

                    // 분석.
                    if(playType == 0)
                    {
                        // Stage id and price are joined with no separator. Stage 12 at price 100
                        // gives "ppoint_r_12100". The next-stage key uses id + 1.
                        UtilAnalytics.UseGold("ppoint_r_" + m_StageTable.id.ToString() + playPointPrice.ToString());
                    }
                    else if(playType == 1)
                    {
                        UtilAnalytics.UseGold("ppoint_n_" + (m_StageTable.id + 1).ToString() + playPointPrice.ToString());
                    }
                }
                else
                {
                    // 샵으로 이동. 메세지박스 처리.
                    System.Action OnOk = () => {
                        UIViewManager.Instance.RemoveAll();
                        UIViewManager.Instance.Bottom.SetCategory(UIBottom.Category.Shop);

                        // 로비이동.
                        AppManager.Instance.GotoLobby();
                    };
                    System.Action OnCancel = () => {
                    };
                    // OK clears the views, selects Shop in the bottom bar and returns to the
                    // lobby. Cancel does nothing.
                    UIViewManager.Instance.ShowGoldMessageBox(OnOk, OnCancel);
                }
            };
            System.Action OnClickType1AD = () => {

            };
            // Gives the Type1 point count for free after a successful video, uses one point and
            // starts play. If the video fails, a notice is shown and no points are added.
            System.Action OnClickType2 = () => {
                // 광고시청으로 플레이 포인트 얻기.
                if(AdMobManager.Instance.IsRewardVideoLoaded())
                {
                    AdMobManager.Instance.ShowRewardVideo((success) =>{
                        if(success)
                        {
                            int playPointCount = (int)TableManager.Instance.GetCommon(CommonId.StagePlayPointType1Count);
                            user.stagePlay.playPoint += playPointCount;

                            // 저장.
                            AppManager.Instance.SaveLocalData();

                            // 차감처리.
                            user.stagePlay.playPoint -= 1;
                            AppManager.Instance.SaveLocalData();

                            // Play.
                            if(playType == 0)
                            {
                                UIViewManager.Instance.RemoveAll();
                                SingletonMonoBehaviour<GameManager>.Instance.GameRestart();      // 다시하기.
                            }
                            else if(playType == 1)
                            {
                                SingletonMonoBehaviour<GameManager>.Instance.GameDestroy();
                                SingletonMonoBehaviour<GameManager>.Instance.GameStart(GameType.Stage, m_StageTable.id + 1);
                            }
                        }
                        else
                        {
                            UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                        }
                    }, "game_stage_retry_fill_type1");
                }
                else
                {
                    AdMobManager.Instance.ShowRewardVideoError();
                }
            };
            // Needs gold of at least the Type2 price before the video. Gold is taken only after a
            // successful video, then the Type2 count is added, one point is used and everything is
            // saved once.
            System.Action OnClickType2AD = () => {
                int type2Price = (int)TableManager.Instance.GetCommon(CommonId.StagePlayPointType2Price);
                // 돈이 있는지 체크.
                if(user.info.Gold >= type2Price)
                {
                    // Gold is checked before the video but only taken in its callback. A failed or
                    // missing video takes no gold.
                    if(AdMobManager.Instance.IsRewardVideoLoaded())
                    {
                        AdMobManager.Instance.ShowRewardVideo((success) =>{
                            if(success)
                            {
                                int playPointCount = (int)TableManager.Instance.GetCommon(CommonId.StagePlayPointType2Count);
                                // 광고 다보고 금화 차감, 플레이포인트 추가.
                                user.info.Gold -= type2Price;                       // 금화차감.
                                user.stagePlay.playPoint += playPointCount;

                                // 차감처리.
                                user.stagePlay.playPoint -= 1;
                                AppManager.Instance.SaveLocalData();

                                // Play.
                                if(playType == 0)
                                {
                                    UIViewManager.Instance.RemoveAll();
                                    SingletonMonoBehaviour<GameManager>.Instance.GameRestart();      // 다시하기.
                                }
                                else if(playType == 1)
                                {
                                    SingletonMonoBehaviour<GameManager>.Instance.GameDestroy();
                                    SingletonMonoBehaviour<GameManager>.Instance.GameStart(GameType.Stage, m_StageTable.id + 1);
                                }

                                // 분석.
                                if(playType == 0)
                                {
                                    UtilAnalytics.UseGold("ppoint_r_" + m_StageTable.id.ToString() + type2Price.ToString());
                                }
                                else if(playType == 1)
                                {
                                    UtilAnalytics.UseGold("ppoint_n_" + (m_StageTable.id + 1).ToString() + type2Price.ToString());
                                }
                            }
                            else
                            {
                                UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                            }
                        }, "game_stage_retry_fill_type2");
                    }
                    else
                    {
                        AdMobManager.Instance.ShowRewardVideoError();
                    }
                }
                else
                {
                    // 샵으로 이동. 메세지박스 처리.
                    System.Action OnOk = () => {
                        UIViewManager.Instance.RemoveAll();
                        UIViewManager.Instance.Bottom.SetCategory(UIBottom.Category.Shop);

                        // 로비이동.
                        AppManager.Instance.GotoLobby();
                    };
                    System.Action OnCancel = () => {
                    };
                    UIViewManager.Instance.ShowGoldMessageBox(OnOk, OnCancel);
                }
            };
            // Create receives the message text and the four callbacks in the order shown.
            // UIMessageBoxStage01 decides which popup button calls which one.
            UIMessageBoxStage01 messageBox = (UIMessageBoxStage01)UIViewManager.Instance.PushView(typeof(UIMessageBoxStage01), null);
            messageBox.Create(UtilLocal.Get(242, UtilLocal.Get(273)), OnClickType1, OnClickType1AD, OnClickType2, OnClickType2AD);
            // ---------------------------
        }
    }

    /// <summary>
    /// Entry point for this view. It stores the table, shows the stage id and runs SaveStep, which
    /// adds the rewards immediately.
    /// </summary>
    public void SetResult(BowlingScore meScore, StageTable stageTable)
    {
        m_StageTable = stageTable;
        stageNum.text = m_StageTable.id.ToString();
        SaveStep(meScore);
    }

    //플레이 결과에 적용.
    void SaveStep(BowlingScore meScore)
    {
        // maxScoreStar ---------------------------------
        User user = AppManager.Instance.User;
        m_MeScore = meScore;
        this.meScore.text = m_MeScore.TotalScore.ToString();
        // All result controls start hidden so the coroutines can reveal them one by one.
        failButtonRoot.SetActive(false);
        successButtonRoot.SetActive(false);
        rewardRoot.SetActive(false);
        closeButton.SetActive(false);

        // --------------------------------------------
        // 스테이지 목표점수 등록.
        // --------------------------------------------
        List<int> rewardList = m_StageTable.GetRewards();
        // Goal scores come from StageManager's current stage data, not from m_StageTable. Index 0
        // is the pass threshold used below.
        List<int> goalScores = new List<int>();
        goalScores.Add(Stage.StageManager.Instance.curStageData.goalTotalScore);
        goalScores.Add(Stage.StageManager.Instance.curStageData.goalTotalScore2);
        goalScores.Add(Stage.StageManager.Instance.curStageData.goalTotalScore3);

        // --------------------------------------------
        // 별 날리기. 목표점수 날리기. 보상 날리기.
        // --------------------------------------------
        stageGoal.Init(goalScores[0], goalScores[1], goalScores[2]);
        // Frames.Count*30 is the highest score those frames could reach, at 30 per frame. Ten
        // frames give 300.
        stageGoal.SetGoal(meScore.TotalScore, (meScore.Frames.Count*30));
        stageGoal.gameObject.SetActive(false);
        stageGoal.SetReward(rewardList);

        // Only new stars are added. If 2 were stored and 3 are earned, AddStar adds 1. If 1 is
        // earned, Max(-1, 0) adds 0.
        int curStar = user.stagePlay.GetStar(m_StageTable.id);
        int getStar = stageGoal.GetStar(m_MeScore.TotalScore);
        // Gold includes the inventory bonus, floored. A reward of 1000 with a bonus of 0.15 gives
        // 1000 + 150 = 1150. Exp gets no bonus.
        long maxRewardGold = m_StageTable.GetRewardTotalGold(getStar) + Mathf.FloorToInt(m_StageTable.GetRewardTotalGold(getStar) * user.inventory.GetGoldUp());
        long maxRewardExp = m_StageTable.GetRewardTotalExp(getStar);
        // --------------------------------------------
        // 유저정보에 업로드.
        // --------------------------------------------
        user.info.Gold += maxRewardGold;
        user.info.Exp += maxRewardExp;
        user.stagePlay.AddStar(m_StageTable.id, Mathf.Max(getStar - curStar, 0));
        // --------------------------------------------

        if(meScore.TotalScore >= goalScores[0])                     // 성공.
        {
            tryResult.text = UtilLocal.Get(274);
            bool isLevelUp = false;
            LevelTable level = TableManager.Instance.GetLevel(user.info.Level);
            LevelTable levelNext = TableManager.Instance.GetLevel(user.info.Level+1);
            // A null next level means the player is at max level, where Exp is capped at NeedExp.
            // Below max, at most one level is gained. With NeedExp 100 and Exp 250, Exp becomes
            // 150 and Level rises by one, even if 150 still covers the next level.
            if(levelNext != null)       // 최대 레벨 아님.
            {
                level = TableManager.Instance.GetLevel(user.info.Level);
                // 레벨업 했으면 Exp 남은 만큼만 등록. 2022-04-26.
                if(user.info.Exp >= level.NeedExp)
                {
                    user.info.Exp -= level.NeedExp;
                    user.info.Level += 1;
                    isLevelUp = true;
                }
            }    
            else
            {
                level = TableManager.Instance.GetLevel(user.info.Level);
                if(user.info.Exp >= level.NeedExp)
                {
                    user.info.Exp = level.NeedExp;
                }
            }    

            // True when either reward is positive. This decides whether CoShowStep shows the
            // amounts and animations.
            bool isGetReward = false;
            if(maxRewardExp > 0 || maxRewardGold > 0)
            {
                isGetReward = true;
            }

            // The coroutine first waits one second, so the save below runs before any reveal.
            StartCoroutine(CoShowStep(true, isGetReward, isLevelUp, maxRewardGold, maxRewardExp));
            AppManager.Instance.SaveLocalData();
        }
        else                // 실패.
        {
            tryResult.text = UtilLocal.Get(275);
            // On failure there is no save and no level check. The reward panel shows zeros because
            // isGetReward is false.
            StartCoroutine(CoShowStep(false, false, false, maxRewardGold, maxRewardExp));
        }
    }

    /// <summary>
    /// Timing: the goal appears after 1.0s and the rewards 1.6s later, followed by 2.0s more if
    /// rewards were shown. A level-up then waits 0.3s, shows the effect, waits 2.0s and pushes
    /// UILevelUpReward. Otherwise CoEndStep starts directly.
    /// </summary>
    IEnumerator CoShowStep(bool success, bool isGetReward, bool isLevelUp, long getTotalGold, long getTotalExp)
    {
        User user = SingletonMonoBehaviour<AppManager>.Instance.User;
        yield return new WaitForSeconds(1.0f);
        stageGoal.gameObject.SetActive(true);

        yield return new WaitForSeconds(1.6f);
        rewardRoot.SetActive(true);
        utilRoot.SetActive(false);

        // 보상 날리기.
        rewardTotalExp.text = "0";
        rewardTotalGold.text = "0";
        if(isGetReward)
        {
            rewardTotalExp.text = getTotalExp.ToString();
            rewardTotalGold.text = getTotalGold.ToString();

            // 금화업 % 표시.
            if(user.inventory.GetGoldUp() > 0)
            {
                utilRoot.SetActive(true);
                // A bonus of 0.15 is shown as "+ 15%".
                utilStat.text = "+ " + Mathf.FloorToInt(user.inventory.GetGoldUp()*100).ToString() + "%";
            }
            else
            {
                utilRoot.SetActive(false);
            }

            // 돈이 사라지는 것같이 처리 하기.
            if(getTotalExp > 0)
            {
                // Flying animations start only for positive amounts.
                UIViewManager.Instance.Top.ShowExpMove(getTotalExp, rewardTotalExpIcon.position);
            }
            if(getTotalGold > 0)
            {
                UIViewManager.Instance.Top.ShowGoldMove(getTotalGold, rewardTotalGoldIcon.position);
            }

            yield return new WaitForSeconds(2.0f);
        }

        if(isLevelUp)
        {
            yield return new WaitForSeconds(0.3f);
            UIViewManager.Instance.Common.ShowLevelUp();        // 레벨업 기다리기.
            yield return new WaitForSeconds(2.0f);
            // CoEndStep waits until this view closes and calls OnLevelUpClose.
            UIViewManager.Instance.PushView(typeof(UILevelUpReward), null, OnLevelUpClose);
        }
        else
        {
            StartCoroutine(CoEndStep(success));
        }

        yield return null;
    }

    /// <summary>
    /// Passes true, since a level-up only happens on the success path.
    /// </summary>
    void OnLevelUpClose(Dictionary<string, object> message)
    {
        StartCoroutine(CoEndStep(true));
    }

    /// <summary>
    /// On success, the ad button appears only at full stars, with the rated gold shown with commas,
    /// and retry is hidden. Below full stars, retry is shown instead. The close button then appears
    /// and, 1.5s later, GameManager and analytics are told the result.
    /// </summary>
    IEnumerator CoEndStep(bool success)
    {
        if(success)
        {
            User user = SingletonMonoBehaviour<AppManager>.Instance.User;
            successButtonRoot.SetActive(true);
            nextButton.SetActive(true);
            if(stageGoal.GetStar(m_MeScore.TotalScore) >= StagePlay.StarMax)
            {
                int rewardRate = (int)TableManager.Instance.GetCommon(CommonId.StagePlayResultAd);
                // 광고 2X 배율 보상 표기.
                successAdButton.SetActive(true);
                successAdTitle.text = UtilString.GetComma(m_StageTable.GetRewardTotalGold(StagePlay.StarMax) * rewardRate);
                successRetryButton.SetActive(false);
            }
            else
            {
                successAdButton.SetActive(false);
                if(stageGoal.GetStar(m_MeScore.TotalScore) >= StagePlay.StarMax)
                {
                    successRetryButton.SetActive(false);
                }
                else
                {
                    successRetryButton.SetActive(true);
                }
            }

            // Reports the user's play stage as an analytics user property.
            UtilAnalytics.UserPropertyStage(user.stagePlay.GetPlayStage());
        }
        else
        {
            failButtonRoot.SetActive(true);
        }
        closeButton.SetActive(true);        // 닫기.

        yield return new WaitForSeconds(1.5f);      // 성공 실패 보여주기 대기.

        // Called 1.5s after the buttons appear, so they can be pressed before GameManager is told.
        SingletonMonoBehaviour<GameManager>.Instance.GameResultEnd(success);

        // 분석.
        if(success)
        {
            UtilAnalytics.StageComplete(m_StageTable.id, stageGoal.GetStar(m_MeScore.TotalScore));
        }
        else
        {
            UtilAnalytics.StageFail(m_StageTable.id);
        }

        yield return null;
    }

    /// <summary>
    /// Escape opens the lobby confirmation only when this view is in front. Otherwise it calls
    /// BackView.
    /// </summary>
    void Update()
    {
        if( Input.GetKeyDown(KeyCode.Escape) )
        {
            if( UIViewManager.Instance.GetFrontView().GetType() == typeof(UISingleStageResult) )
            {
                // Lobby.
                System.Action OnYes = () => {
                    UIViewManager.Instance.RemoveAll();

                    // 로비로 시작.--------------------
                    if(TutorialManager.Instance.IsPlay() == false)
                    {
                        UIViewManager.Instance.PushView(typeof(UILobby));
                        UIViewManager.Instance.PushView(typeof(UIStageList));
                    }
                    else
                    {
                        TutorialManager.Instance.ChangeState(TutorialManager.State.PlayEnd);
                        UIViewManager.Instance.PushView(typeof(UILobby));
                    }
                    // 로비로 시작.--------------------

                    AppManager.Instance.GotoLobby();
                };
                System.Action OnCancel = () => {
                };
                UIViewManager.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(76), OnYes, OnCancel);

            }
            else
            {
                UIViewManager.Instance.BackView();
            }
        }

    }
}
