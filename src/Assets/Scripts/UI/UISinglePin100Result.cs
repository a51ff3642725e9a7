/*
 * Shows the result screen for one round: the total score, a row of reward slots and the goal
 * progress. SetResult fills each slot from the table's rewards and enables a slot's button only
 * when the score reaches that reward's goal. A claim either adds gold at once or opens a box view.
 * After each claim, ShowCheckButton and ShowAds count the disabled buttons. Once every slot is
 * disabled, the lobby and retry buttons appear and GameResultEnd(false) is called once. Retrying
 * costs a rewarded video and needs the user's remaining ad count.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class UISinglePin100Result : UIView
{
    public Text totalScore;
    public UISinglePin100PlayGoal goal;
    /// <summary>
    /// Slot i is filled from reward i of the table, so the table must supply at least as many
    /// rewards as there are slots.
    /// </summary>
    public List<UIReward> rewards;
    public GameObject buttonRoot;
    public GameObject retryRoot;
    public Animator animator;

    /// <summary>
    /// Set by the first ShowView and cleared by RemoveView, so the first show after a removal can
    /// be told apart from later shows.
    /// </summary>
    private bool m_FirstShow;
    private int m_TotalScore;
    private List<SinglePin100Table.Reward> m_RewardDatas;
    /// <summary>
    /// Makes ShowAds call GameResultEnd at most once; it is cleared only on the first ShowView
    /// after a removal.
    /// </summary>
    private bool m_StepEnd;
    
    
    /// <summary>
    /// Widgets for one reward slot; isReceive stays visible only while the reward can still be
    /// claimed.
    /// </summary>
    [Serializable]
    public class UIReward
    {
        public GameObject root;
        public Image icon;
        public Text itemName;
        public Text count;
        public Button button;
        public GameObject isReceive;
    }
    
    public override void InitView()
    {
    }

    public override void ShowView()
    {
        gameObject.SetActive(true);
        // The top bar switches to its simple form while this view is up; RemoveView puts it back
        // to the detailed form.
        SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetActive(UITop.Show.Simple);
        var user = SingletonMonoBehaviour<AppManager>.Instance.User;
        SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetUser(user);
        if (!m_FirstShow)
        {
            m_FirstShow = true;
            m_StepEnd = false;
        }
        else
        {
            // Later shows keep m_StepEnd, so a result that was already reported is not reported
            // again when the player returns here.
            animator.SetTrigger("hold");
        }
        
        // Re-evaluated on every show because rewards may have been claimed while the view was
        // hidden.
        ShowCheckButton();
    }

    public override void HideView()
    {
        animator.StopPlayback();
        gameObject.SetActive(false);
    }

    public override void RemoveView()
    {
        m_FirstShow = false;
        SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetActive(UITop.Show.Detail);
    }

    public void OnGotoLobby()
    {
        // Clears the whole view stack before pushing the lobby, so no result view is left beneath
        // it.
        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
        SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILobby), null, null);
        SingletonMonoBehaviour<AppManager>.Instance.GotoLobby();
    }

    /// <summary>
    /// A restart needs three things: IsLeftAd must allow another ad, the rewarded video must be
    /// loaded, and it must report success.
    /// </summary>
    public void OnRetryClick()
    {
        var eventPin100 = SingletonMonoBehaviour<AppManager>.Instance.User.eventPin100;
        //광고 노출 횟수 체크
        if (eventPin100.IsLeftAd())
        {
            if (!SingletonMonoBehaviour<AdMobManager>.Instance.IsRewardVideoLoaded())
            {
                SingletonMonoBehaviour<AdMobManager>.Instance.ShowRewardVideoError();
            }
            else
            {
                SingletonMonoBehaviour<AdMobManager>.Instance.ShowRewardVideo(success =>
                {
                    //광고 보상
                    if (success)
                    {
                        //광고 횟수 차감
                        eventPin100.adShowCount++;
                        // The ad count is raised and saved before the restart, so the limit holds
                        // even if the session ends right after.
                        SingletonMonoBehaviour<AppManager>.Instance.SaveLocalData();

                        SingletonMonoBehaviour<GameManager>.Instance.GameRestart();
                        // The game restarts first and only then is this view removed.
                        SingletonMonoBehaviour<UIViewManager>.Instance.RemoveView(this);
                    }
                    else
                    {
                        //광고 재생 중 오류발생
                        SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowTextNotice(UtilLocal.Get(21));
                    }
                }, "game_pin100_retry");
            }
        }
        else
        {
            // Shown when no ads are left; in this case no video is attempted.
            SingletonMonoBehaviour<UIViewManager>.Instance.Common.ShowTextNotice(UtilLocal.Get(282));
        }
    }

    public void SetResult(int totalScore, SinglePin100Table pin100Table)
    {
        m_TotalScore = totalScore;
        // The table's rewards are kept so OnRewardClick can later read each slot's type, amount
        // and goal by index.
        m_RewardDatas = pin100Table.GetRewards();
        this.totalScore.text = m_TotalScore.ToString();

        for (int i = 0; i < rewards.Count; i++)
        {
            // Only Gold and Box are filled in; for any other type the slot keeps its previous icon
            // and texts.
            if (m_RewardDatas[i].rewardType == ItemType.Gold)
            {
                var gold = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite("Icon_Gold");
                var itemName = UtilLocal.Get(6);
                rewards[i].icon.sprite = gold;
                rewards[i].itemName.text = itemName;
                rewards[i].count.text = UtilString.GetComma(m_RewardDatas[i].rewardCount);
            }
            else if (m_RewardDatas[i].rewardType == ItemType.Box)
            {
                var box = SingletonMonoBehaviour<TableManager>.Instance.GetItemBox(m_RewardDatas[i].rewardId);
                var icon = SingletonMonoBehaviour<ResourceManager>.Instance.GetSprite(box.iconName);
                var itemName = UtilLocal.Get(box.boxName);
                rewards[i].icon.sprite = icon;
                rewards[i].itemName.text = itemName;
                rewards[i].count.text = "x 1";
            }

            rewards[i].root.SetActive(true);
            // Each slot starts turned 90 degrees about Y and rotates back to zero over 1.5 s. The
            // start delay is 1 + 0.2 × index seconds, so slot 0 starts at 1.0 s and slot 2 at 1.4
            // s.
            rewards[i].root.transform.localEulerAngles += Vector3.up * 90;
            rewards[i].root.transform.DORotate(Vector3.zero, 1.5f).SetEase(Ease.InOutBack).SetDelay(1+(i*0.2f));
            // The index is copied so that each listener captures its own value rather than the
            // shared loop variable.
            int rewardIndex = i;
            // Old listeners are removed first, so calling SetResult again does not stack duplicate
            // claim handlers.
            rewards[i].button.onClick.RemoveAllListeners();
            rewards[i].button.onClick.AddListener(() => OnRewardClick(rewardIndex));
            
            // A score of 80 against a goal of 100 leaves the slot disabled. A disabled slot counts
            // as finished in ShowCheckButton, the same as a claimed one.
            if (m_TotalScore >= m_RewardDatas[i].goal)
            {
                rewards[i].button.interactable = true;
                rewards[i].isReceive.SetActive(true);
            }
            else
            {
                rewards[i].button.interactable = false;
                rewards[i].isReceive.SetActive(false);
            }
            
            
            goal.Init(pin100Table);
            goal.Set(totalScore, pin100Table);
        }
        
        // If no goal was reached, every button is already disabled, so the buttons show and the
        // result ends right here.
        ShowCheckButton();
        ShowAds();
    }

    /// <summary>
    /// The button is disabled before anything else, so a second tap cannot claim the same reward
    /// twice.
    /// </summary>
    private void OnRewardClick(int rewardIndex)
    {
        rewards[rewardIndex].button.interactable = false;
        rewards[rewardIndex].isReceive.SetActive(false);
        if (m_RewardDatas[rewardIndex].rewardType == ItemType.Gold)
        {
            var user = SingletonMonoBehaviour<AppManager>.Instance.User;
            // The gold is added and saved immediately, and the top bar is refreshed with the new
            // total.
            user.info.Gold += m_RewardDatas[rewardIndex].rewardCount;
            SingletonMonoBehaviour<AppManager>.Instance.SaveLocalData();
            SingletonMonoBehaviour<UIViewManager>.Instance.Top.SetGold(user.info.Gold, true);
            ShowCheckButton();
            ShowAds();
        }
        else
        {
            int boxId = m_RewardDatas[rewardIndex].rewardId;
            Dictionary<string, object> data = new Dictionary<string, object>();
            data.Add("box_id", boxId);
            data.Add("link_equip", false);
            // For boxes, the finished checks run only in CompleteBoxCallback, which is handed to
            // PushView together with the box id.
            SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UIBoxOpen), data, CompleteBoxCallback);
        }
    }

    private void CompleteBoxCallback(Dictionary<string, object> message)
    {
        ShowCheckButton();
        ShowAds();
    }
    
    
    /// <summary>
    /// Shows the lobby and retry buttons only when every slot's button is non-interactable. Retry
    /// is shown only if IsLeftAd allows another ad. With an empty slot list the count is 0 == 0, so
    /// the buttons show at once.
    /// </summary>
    private void ShowCheckButton()
    {
        int checkCount = 0;
        for (int i = 0; i < rewards.Count; i++)
        {
            if (!rewards[i].button.interactable)
            {
                checkCount++;
            }
        }

        if (checkCount == rewards.Count)
        {
            var user = SingletonMonoBehaviour<AppManager>.Instance.User;
            if (user.eventPin100.IsLeftAd())
            {
                retryRoot.SetActive(true);
            }
            else
            {
                retryRoot.SetActive(false);
            }
            buttonRoot.SetActive(true);
        }
        else
        {
            buttonRoot.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the same count as ShowCheckButton. When every slot is done and m_StepEnd is still
    /// false, it sets the flag and calls GameResultEnd(false) once.
    /// </summary>
    private void ShowAds()
    {
        int checkCount = 0;
        for (int i = 0; i < rewards.Count; i++)
        {
            if (!rewards[i].button.interactable)
            {
                checkCount++;
            }
        }
        
        if (checkCount == rewards.Count && !m_StepEnd)
        {
            m_StepEnd = true;
            SingletonMonoBehaviour<GameManager>.Instance.GameResultEnd(false);
        }
    }
    
    
    private void Update()
    {
        // Escape asks for confirmation only when this view is at the front. The confirm action
        // matches OnGotoLobby, and cancel does nothing. When another view is at the front, Escape
        // just goes back.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (SingletonMonoBehaviour<UIViewManager>.Instance.GetFrontView().GetType() == typeof(UISinglePin100Result))
            {
                Action comfirm = () =>
                {
                    SingletonMonoBehaviour<UIViewManager>.Instance.RemoveAll();
                    SingletonMonoBehaviour<UIViewManager>.Instance.PushView(typeof(UILobby), null, null);
                    SingletonMonoBehaviour<AppManager>.Instance.GotoLobby();
                };
			
                Action cancel = () =>
                {
                    //nothing
                };
                SingletonMonoBehaviour<UIViewManager>.Instance.ShowMessageBox(UtilLocal.Get(199), UtilLocal.Get(76), comfirm, cancel);
            }
            else
            {
                SingletonMonoBehaviour<UIViewManager>.Instance.BackView();
            }
        }
    }
}
