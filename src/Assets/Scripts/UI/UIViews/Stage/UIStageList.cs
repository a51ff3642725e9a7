/*
 * Drives a scrollable stage-select screen. ShowView refreshes the play-point counter and restyles
 * every stage token through UpdateAll, then moves a fog overlay, resizes the scroll content and
 * centres the view on the last played or current stage. Clicking a token does one of three things:
 * it collects a pending bonus reward for a passed stage, spends one play point to start the stage,
 * or opens a purchase box offering play points for gold, a reward video, or both. Update refreshes
 * the regen countdown every frame. All progress lives on AppManager.Instance.User.stagePlay, and
 * gold or play-point changes are written with SaveLocalData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIStageList : UIView
{
    public ScrollRectEnsureVisible ensureVisible;
    public Transform scrollParent;
    public GameObject curPlayMark;
    /// <summary>
    /// Tokens ordered by stageNum. UpdateAll treats index i as stage i + 1 when it stops at the
    /// table's max stage. FindStage falls back to the first entry and UpdateAll to the last, so an
    /// empty list throws.
    /// </summary>
    public List<UIStageItem> stages;

    public Text playPoint;
    public GameObject playPointRegenTimeRoot;
    public Text playPointRegenTime;

    public GameObject stagePrefab;

    /// <summary>
    /// Moved vertically by ShowView so that it sits just above the player's current group of
    /// stages.
    /// </summary>
    public RectTransform fog;
    public RectTransform content;


    /// <summary>
    /// Each token's stage number is copied into a local before the lambda so that every closure
    /// captures its own value instead of the loop variable. Clearing listeners first stops a
    /// repeated InitView from firing OnStageClick twice per click.
    /// </summary>
    public override void InitView()
    {
        for (int i = 0; i < stages.Count; i++)
        {
            int stageNum = stages[i].stageNum;
            stages[i].button.onClick.RemoveAllListeners();
            stages[i].button.onClick.AddListener(() =>
            {
                OnStageClick(stageNum);
            });
        }
    }

    public override void ShowView()
    {
        base.gameObject.SetActive(true);

        UpdatePlayPoint();
        // UpdateAll returns the current stage token, or the last token when no stage matches, so
        // it is null only if that list entry is null.
        UIStageItem curStageItem = UpdateAll();
        if (curStageItem != null)
        {
            User user = AppManager.Instance.User;
            RectTransform curStageRect = curStageItem.transform.GetComponent<RectTransform>();

            int stageMax = TableManager.Instance.GetMaxStage();

            // Stages are laid out in groups of three. For example, stage 7 gives CeilToInt(7 / 3f)
            // = 3, and with 30 stages maxIndex is 10, so the fog goes to y = (3 + 1) * 330 = 1320.
            int progressIndex = Mathf.CeilToInt(curStageItem.stageNum / 3f);
            int maxIndex = Mathf.CeilToInt(stageMax / 3f);

            if (progressIndex < maxIndex)
            {
                fog.localPosition = new Vector3(fog.localPosition.x, (progressIndex + 1) * 330, fog.localPosition.z);
            }
            else
            {
                // In the last group the fog gets an extra 200 units of offset.
                fog.localPosition = new Vector3(fog.localPosition.x, (progressIndex + 1) * 330 + 200, fog.localPosition.z);
            }

            int maxPosValue = Mathf.CeilToInt((stageMax + 1) / 3f);
            // Content height grows with progress. With progressIndex 3 and 30 stages it is 4 * 320
            // + 1000 = 2280, clamped between 300 and CeilToInt(31 / 3f) * 1000 + 200 = 11200.
            int value = Mathf.Clamp((progressIndex + 1) * 320 + 1000, 300, maxPosValue * 1000 + 200);
            content.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, value);

            // Prefers centring on the last played stage when that number is a valid stage. If no
            // token carries that number, nothing is centred.
            if (user.stagePlay.lastPlayStage >= 1 && user.stagePlay.lastPlayStage <= stageMax)
            {
                for (int i = 0; i < stages.Count; i++)
                {
                    if (stages[i].stageNum == user.stagePlay.lastPlayStage)
                    {
                        ensureVisible.CenterOnItem(stages[i].transform.GetComponent<RectTransform>());
                        break;
                    }
                }
            }
            else
            {
                ensureVisible.CenterOnItem(curStageRect);
            }
        }
    }

    public override void HideView()
    {
        base.gameObject.SetActive(false);
    }

    private void UpdatePlayPoint()
    {
        User user = AppManager.Instance.User;
        // The table value is cast to int, so any fraction is dropped before it is shown as the cap
        // in "current/max".
        int playPointMax = (int)TableManager.Instance.GetCommon(CommonId.StagePlayPointMax);
        this.playPoint.text = user.stagePlay.playPoint + "/" + playPointMax.ToString();
    }

    private void OnStageClick(int stageNum)
    {
        User user = AppManager.Instance.User;
        StageTable stage = TableManager.Instance.GetStage(stageNum);
        // A passed stage with a pending bonus reward is handled first. Clicking it collects the
        // reward instead of replaying, and no play point is spent.
        if (user.stagePlay.IsBonusReward(stageNum) && user.stagePlay.GetPlayStage() > stageNum)
        {
            StartCoroutine(CoReceiveBonusReward(stage));
            return;
        }
        
        // A stage with no table row or no stageResource cannot start, so a text notice is shown
        // instead.
        if (stage != null && !string.IsNullOrEmpty(stage.stageResource))
        {
            if (user.stagePlay.playPoint >= 1)
            {
                // The point is taken and saved before GameStart, so the cost is recorded even if
                // the game scene takes over.
                user.stagePlay.playPoint--;
                AppManager.Instance.SaveLocalData(null);
                AppManager.Instance.GameStart(GameType.Stage, stageNum);
            }
            else
            {
                BuyPlayPointAndGo(stageNum);
            }
        }
        else
        {
            UIViewManager.Instance.Common.ShowTextNotice("미구현.....");
        }
    }

    /// <summary>
    /// The coroutine runs all of its work synchronously up to its single yield. The reward is
    /// marked received before UpdateAll redraws the tokens. Gold and Heart rewards are applied and
    /// saved here, while a Box reward is handed to UIBoxOpen using the table's link_Id.
    /// </summary>
    private IEnumerator CoReceiveBonusReward(StageTable stageTable)
    {
        User user = AppManager.Instance.User;
        user.stagePlay.AddReceiveEventReward(stageTable.id);
        this.UpdateAll();

        if (stageTable.rewardItem == ItemType.Gold)
        {
            user.info.Gold += stageTable.count;
            AppManager.Instance.SaveLocalData(null);

            // FindStage returns the first token when no number matches, so in that case the gold
            // animation starts from that token.
            var stageItem = FindStage(stageTable.id);
            if(stageItem != null)
            {
                UIViewManager.Instance.Top.ShowGoldMove(stageTable.count, stageItem.transform.position);
            }
        }
        else if (stageTable.rewardItem == ItemType.Heart)
        {
            user.stagePlay.playPoint += stageTable.count;
            AppManager.Instance.SaveLocalData(null);
            this.UpdatePlayPoint();
        }
        else if (stageTable.rewardItem == ItemType.Box)
        {
            Dictionary<string, object> viewParams = new Dictionary<string, object>();
            viewParams.Add("box_id", stageTable.link_Id);
            UIViewManager.Instance.PushView(typeof(UIBoxOpen), viewParams);
        }
        yield return null;
    }

    /// <summary>
    /// Linear search by stageNum. It returns stages[0] when nothing matches.
    /// </summary>
    UIStageItem FindStage(int stageNum)
    {
        for (int i = 0; i < this.stages.Count; i++)
        {
            if (this.stages[i].stageNum == stageNum)
            {
                return this.stages[i];
            }
        }
        return this.stages[0];
    }

    /// <summary>
    /// -1 means the player only buys points. BuyPlayPointAndGo starts a stage only when stageNum
    /// &gt; 0, and it uses -1 to pick the shop analytics label.
    /// </summary>
    public void OnPlayPointClick()
    {
        BuyPlayPointAndGo(-1);
    }

    /// <summary>
    /// Builds four callbacks and passes them to UIMessageBoxStage01.Create, which decides which
    /// button runs which callback. mainAction buys Type1Count points for Type1Price gold,
    /// actionType1 grants Type1Count points after a reward video, and actionType2 charges
    /// Type2Price gold after a reward video for Type2Count points.
    /// </summary>
    private void BuyPlayPointAndGo(int stageNum)
    {
        User user = AppManager.Instance.User;
        // The price is read once when the box opens, and the gold check inside mainAction runs
        // later, when the button is pressed.
        int playPointPrice = (int)TableManager.Instance.GetCommon(CommonId.StagePlayPointType1Price);
        Action mainAction = () =>
        {
            if (user.info.Gold >= playPointPrice)
            {
                int value = (int)TableManager.Instance.GetCommon(CommonId.StagePlayPointType1Count);
                user.info.Gold -= playPointPrice;
                user.stagePlay.playPoint += value;
                AppManager.Instance.SaveLocalData(null);

                // After a purchase made from a stage click, one point is spent at once to start
                // that stage, so the counter is saved twice.
                if (stageNum > 0)
                {
                    user.stagePlay.playPoint--;
                    AppManager.Instance.SaveLocalData(null);
                    AppManager.Instance.GameStart(GameType.Stage, stageNum);
                }
                UIViewManager.Instance.Top.SetGold(user.info.Gold, true);
                UpdatePlayPoint();

                // Analytics label example: a stage 12 start with price 100 logs
                // "ppoint_start_12_100", while a shop purchase at price 100 logs "ppoint_shop100".
                if (stageNum == -1)
                {
                    UtilAnalytics.UseGold("ppoint_shop" + playPointPrice.ToString());
                }
                else
                {
                    UtilAnalytics.UseGold("ppoint_start_" + stageNum.ToString() + "_" + playPointPrice.ToString());
                }
            }
            else
            {
                // When gold is short, the player is offered the shop: all views are cleared, the
                // bottom bar is switched to Shop, and the game returns to the lobby.
                Action gotoShop = () =>
                {
                    UIViewManager.Instance.RemoveAll();
                    UIViewManager.Instance.Bottom.SetCategory(UIBottom.Category.Shop);
                    AppManager.Instance.GotoLobby();
                };

                Action cancel = () =>
                {

                };

                UIViewManager.Instance.ShowGoldMessageBox(gotoShop, cancel);
            }
        };

        Action cancelAction = () =>
        {

        };

        // A free option that needs a loaded reward video. No gold changes; the top bar is
        // refreshed only to redraw.
        Action actionType1 = () =>
        {
            if (AdMobManager.Instance.IsRewardVideoLoaded())
            {
                AdMobManager.Instance.ShowRewardVideo((bool success) =>
                {
                    if (success)
                    {
                        int value = (int)TableManager.Instance.GetCommon(CommonId.StagePlayPointType1Count);
                        user.stagePlay.playPoint += value;
                        AppManager.Instance.SaveLocalData(null);

                        if (stageNum > 0)
                        {
                            user.stagePlay.playPoint--;
                            AppManager.Instance.SaveLocalData(null);
                            AppManager.Instance.GameStart(GameType.Stage, stageNum);
                        }
                        UIViewManager.Instance.Top.SetGold(user.info.Gold, true);
                        UpdatePlayPoint();
                    }
                    else
                    {
                        // Shown when the video reports failure. No points are granted.
                        UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                    }
                }, "lobby_stage_fill_type1");
            }
            else
            {
                AdMobManager.Instance.ShowRewardVideoError();
            }
        };

        Action actionType2 = () =>
        {
            // Gold is checked before the video plays but deducted only in the success callback.
            int type2Price = (int)TableManager.Instance.GetCommon(CommonId.StagePlayPointType2Price);
            if (user.info.Gold >= type2Price)
            {
                if (AdMobManager.Instance.IsRewardVideoLoaded())
                {
                    AdMobManager.Instance.ShowRewardVideo((bool success) =>
                    {
                        if (success)
                        {
                            int value = (int)TableManager.Instance.GetCommon(CommonId.StagePlayPointType2Count);
                            user.info.Gold -= type2Price;
                            user.stagePlay.playPoint += value;
                            AppManager.Instance.SaveLocalData(null);

                            if (stageNum > 0)
                            {
                                user.stagePlay.playPoint--;
                                AppManager.Instance.SaveLocalData(null);
                                AppManager.Instance.GameStart(GameType.Stage, stageNum);
                            }
                            UIViewManager.Instance.Top.SetGold(user.info.Gold, true);
                            UpdatePlayPoint();

                            if (stageNum == -1)
                            {
                                UtilAnalytics.UseGold("ppoint_shop" + type2Price.ToString());
                            }
                            else
                            {
                                UtilAnalytics.UseGold("ppoint_start_" + stageNum.ToString() + "_" + type2Price.ToString());
                            }
                        }
                        else
                        {
                            UIViewManager.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                        }
                    }, "lobby_stage_fill_type2");
                }
                else
                {
                    AdMobManager.Instance.ShowRewardVideoError();
                }
            }
            else
            {
                Action gotoShop = () =>
                {
                    UIViewManager.Instance.RemoveAll();
                    UIViewManager.Instance.Bottom.SetCategory(UIBottom.Category.Shop);
                    AppManager.Instance.GotoLobby();
                };

                Action cancel = () =>
                {

                };

                UIViewManager.Instance.ShowGoldMessageBox(gotoShop, cancel);
            }
        };

        // PushView returns the base view, which is cast to the concrete box type so that Create
        // can receive the localized title and the four callbacks.
        UIMessageBoxStage01 uimessageBoxStage = (UIMessageBoxStage01)UIViewManager.Instance.PushView(typeof(UIMessageBoxStage01));
        uimessageBoxStage.Create(UtilLocal.Get(242, UtilLocal.Get(273)), mainAction, cancelAction, actionType1, actionType2);
    }

    /// <summary>
    /// Ascending comparer used by FindStagesInEditor to order tokens by stageNum.
    /// </summary>
    private int CompareStageNum(UIStageItem x, UIStageItem y)
    {
        if (x.stageNum < y.stageNum)
        {
            return -1;
        }
        if (x.stageNum > y.stageNum)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Runs every frame. The regen countdown is shown only while points are below the table's max.
    /// Only the Hours component (0–23) is printed, so a left time of 1 day 2 hours reads
    /// "02:00:00".
    /// </summary>
    private void Update()
    {
        StagePlay stagePlay = AppManager.Instance.User.stagePlay;
        int playPointMax = (int)TableManager.Instance.GetCommon(CommonId.StagePlayPointMax);
        if (stagePlay.playPoint < playPointMax)
        {
            this.playPointRegenTimeRoot.SetActive(true);
            TimeSpan playPointRegenLeftTime = stagePlay.GetPlayPointRegenLeftTime();
            this.playPointRegenTime.text = $"{playPointRegenLeftTime.Hours:00}:{playPointRegenLeftTime.Minutes:00}:{playPointRegenLeftTime.Seconds:00}";
        }
        else
        {
            this.playPointRegenTimeRoot.SetActive(false);
        }

        UpdatePlayPoint();
    }

    /// <summary>
    /// Restyles each token by comparing its stageNum with GetPlayStage(). Stages below it are shown
    /// complete, with stars, and are clickable. The equal stage is the current one: it gets the
    /// play mark, is clickable, and shows its reward if the table has one. Stages above it are
    /// shown normal, but their buttons are disabled. A bonus-reward overlay is applied afterwards.
    /// </summary>
    private UIStageItem UpdateAll()
    {
        User user = AppManager.Instance.User;
        UIStageItem curStageItem = null;
        this.curPlayMark.SetActive(false);
        for (int i = 0; i < this.stages.Count; i++)
        {
            // Tokens beyond the table's max stage are left untouched. This relies on index i
            // holding stage i + 1.
            if (i >= TableManager.Instance.GetMaxStage())
            {
                break;
            }
            StageTable stage = TableManager.Instance.GetStage(this.stages[i].stageNum);
            // Reward and stars are reset first, so that a token changing state does not keep the
            // previous state's visuals.
            this.stages[i].reward.SetActive(false);
            this.stages[i].ShowStar(0);
            if (this.stages[i].stageNum < user.stagePlay.GetPlayStage())
            {
                this.stages[i].normal.SetActive(false);
                this.stages[i].complete.SetActive(true);
                this.stages[i].button.interactable = true;
                int star = user.stagePlay.GetStar(this.stages[i].stageNum);
                this.stages[i].ShowStar(star);
            }
            else if (this.stages[i].stageNum == user.stagePlay.GetPlayStage())
            {
                this.stages[i].normal.SetActive(true);
                this.stages[i].complete.SetActive(false);
                this.stages[i].normalLock.SetActive(false);
                if (stage.rewardItem != ItemType.None)
                {
                    this.stages[i].reward.SetActive(true);
                }
                else
                {
                    this.stages[i].reward.SetActive(false);
                }
                // The single play mark is re-parented under the current token. SetAsFirstSibling
                // puts it before the token's other children, and the zeroed local position centres
                // it on the token.
                this.curPlayMark.transform.SetParent(this.stages[i].transform);
                this.curPlayMark.transform.SetAsFirstSibling();
                this.curPlayMark.transform.position = Vector3.zero;
                this.curPlayMark.transform.localPosition = Vector3.zero;
                this.curPlayMark.SetActive(true);
                this.stages[i].button.interactable = true;
                curStageItem = this.stages[i];
            }
            else
            {
                this.stages[i].normal.SetActive(true);
                this.stages[i].normalLock.SetActive(false);
                this.stages[i].complete.SetActive(false);
                this.stages[i].button.interactable = false;
            }
            // The bonus overlay shows exactly one of the gold, play-point or box icons, chosen by
            // the table's rewardItem.
            if (user.stagePlay.IsBonusReward(stage.id))
            {
                this.stages[i].reward.SetActive(true);
                this.stages[i].rewardGold.SetActive(false);
                this.stages[i].rewardPlayPoint.SetActive(false);
                this.stages[i].rewardBox.SetActive(false);
                if (stage.rewardItem == ItemType.Gold)
                {
                    this.stages[i].rewardGold.SetActive(true);
                    this.stages[i].rewardGoldValue.text = UtilString.GetComma(stage.count);
                }
                else if (stage.rewardItem == ItemType.Heart)
                {
                    this.stages[i].rewardPlayPoint.SetActive(true);
                    this.stages[i].rewardPlayPointValue.text = stage.count.ToString();
                }
                else if (stage.rewardItem == ItemType.Box)
                {
                    ItemBoxTable itemBox = TableManager.Instance.GetItemBox(stage.link_Id);
                    this.stages[i].rewardBox.SetActive(true);
                    this.stages[i].rewardBoxIcon.sprite = ResourceManager.Instance.GetSprite(itemBox.iconName);
                }
                // The "ready to receive" notice appears only for passed stages. This is the same
                // condition OnStageClick uses to allow collection.
                if (this.stages[i].stageNum < user.stagePlay.GetPlayStage())
                {
                    this.stages[i].rewardReceiveNotice.SetActive(true);
                }
            }
            else
            {
                this.stages[i].reward.SetActive(false);
                this.stages[i].rewardReceiveNotice.SetActive(false);
            }
        }
        // When no token equals the play stage, for example after all stages are passed, the last
        // token stands in as the current one.
        if (curStageItem == null)
        {
            curStageItem = this.stages[this.stages.Count - 1];
        }
        return curStageItem;
    }

    /// <summary>
    /// Editor helper that replaces every token under scrollParent with a fresh stagePrefab copy at
    /// the same world position. It removes the originals with DestroyImmediate, which works outside
    /// play mode, then rebuilds the stages list.
    /// </summary>
    public void FindStagesInEditor()
    {
        stages = new List<UIStageItem>();

        var tokens = scrollParent.GetComponentsInChildren<UIStageItem>(true);
        for (int i = 0; i < tokens.Length; ++i)
        {
            var pos = tokens[i].transform.position;
            // Each copy is added under the original's parent after the existing children, so the
            // copies keep the originals' relative order.
            var stageObject = GameObject.Instantiate(stagePrefab, tokens[i].transform.parent);
            stageObject.transform.position = pos;
        }

        for (int i = 0; i < tokens.Length; ++i)
        {
            DestroyImmediate(tokens[i].gameObject);
        }

        tokens = scrollParent.GetComponentsInChildren<UIStageItem>(true);
        for (int i = 0; i < tokens.Length; i++)
        {
            stages.Add(tokens[i]);
            Button button = tokens[i].GetComponent<Button>();
            if (button != null)
            {
                // Numbers follow GetComponentsInChildren order starting at 1. Tokens without a
                // Button keep the stageNum from the prefab, which then affects the sort.
                tokens[i].stageNum = i + 1;
                int stageNum = i + 1;
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(() =>
                {
                    this.OnStageClick(stageNum);
                    return;
                });
            }
        }

        stages.Sort(CompareStageNum);
        for (int i = 0; i < stages.Count; i++)
        {
            // Renaming to "Token" plus the number makes the hierarchy reflect the sorted order.
            // FindUiInEditor then lets each token collect its own UI references.
            stages[i].gameObject.name = "Token" + stages[i].stageNum.ToString();
            stages[i].FindUiInEditor();
        }
    }
}
