/*
 * Shows the daily multiplayer event's ranking board: a pooled list of ranked players, a pinned row
 * for the local user, the reward brackets, the entry fee and the time the ranking closes. ShowView
 * clears the screen, then either initializes the ranking controller with OnFirebaseInit as
 * callback or asks it for scores directly; both routes end in OnUpdateScore. OnUpdateScore
 * rebuilds the rows and the user's row, then requests the backup scores, whose callback
 * OnUpdateScoreBackup decides whether the reward button or the start-game button is shown.
 * OnRewardClick pays a gold bracket reward, and OnStartGameClick starts a match if the player can
 * afford the fee.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIEventDayMulti : UIView
{
    [SerializeField]
    GameObject m_AllItemPrefab;
    /// <summary>
    /// Rows are taken from this pool and returned to it on each refresh, so scroll rows are reused
    /// rather than created per update.
    /// </summary>
    private PoolContainer m_ItemPool;
    [SerializeField]
    GameObject m_Me;

    [SerializeField]
    Button m_Reward;
    [SerializeField]
    Text m_RewardDesc;

    public Button startGame;
    public EventDayMultiRankingController eventDayMultiRankingController;

    [SerializeField]
    Text m_RankingResetTime;

    [SerializeField]
    Transform m_ScrollRoot;

    /// <summary>
    /// Rows currently spawned from m_ItemPool; OnUpdateScore despawns all of them before adding new
    /// ones.
    /// </summary>
    private List<GameObject> m_ScrollItems = new List<GameObject>();

    [Serializable]
    public class Reward
    {
        public Text Ranking;
        public Text Count;
    }

    /// <summary>
    /// One entry per reward bracket label; ShowView reads the ranking-reward table by the same
    /// index, so the table must have at least this many entries.
    /// </summary>
    [SerializeField]
    private List<Reward> m_Rewards = new List<Reward>();
    public Text fee;

    /// <summary>
    /// Set on every ShowView; a null lookup leaves the fee label unchanged and makes
    /// OnStartGameClick do nothing.
    /// </summary>
    private MultiTable m_MultiTable;

    public override void InitView()
    {
        m_ItemPool = PoolContainer.CreatePool("Ranking", gameObject, m_AllItemPrefab, transform, 30);
    }

    public override void ShowView()
    {
        gameObject.SetActive(true);

        // Both action buttons start hidden and the user row shows dashes until the score callbacks
        // decide what to show.
        m_RankingResetTime.text = string.Empty;

        m_Reward.gameObject.SetActive(false);
        startGame.gameObject.SetActive(false);

        SetMe(null, 0);

        // The controller is initialized only once; later shows go straight to the score request.
        if (eventDayMultiRankingController.isInit == false)
        {
            eventDayMultiRankingController.InitFirebase(OnFirebaseInit);
        }
        else
        {
            eventDayMultiRankingController.RequestScore(OnUpdateScore);
        }

        var rankingRewards = TableManager.Instance.GetRankingRewards();
        for (int i = 0; i < m_Rewards.Count; i++)
        {
            m_Rewards[i].Ranking.text = rankingRewards[i].RankMin.ToString() + "-" + rankingRewards[i].RankMax.ToString();
            m_Rewards[i].Count.text = UtilString.GetComma(rankingRewards[i].RewardCount);
        }

        m_MultiTable = TableManager.Instance.GetMulti(100);

        if (m_MultiTable != null)
        {
            fee.text = UtilString.GetComma(m_MultiTable.fee);
        }
    }

    public void OnFirebaseInit(bool success)
    {
        if (success)
        {
            eventDayMultiRankingController.RequestScore(OnUpdateScore);
        }
    }

    static UnityEngine.Color ColorTopRanker = new UnityEngine.Color(246.0f / 255.0f, 206.0f / 255.0f, 82.0f / 255.0f, 255.0f);
    static UnityEngine.Color ColorSubRanker = new UnityEngine.Color(170.0f / 255.0f, 169.0f / 255.0f, 169.0f / 255.0f, 255.0f);

    /// <summary>
    /// Chooses between the reward and start-game buttons from the user's ranking. The cutoff is the
    /// largest RankMax in the reward table, but never below 10: with RankMax values 3, 10 and 50, a
    /// ranking of 42 shows the reward button and 51 shows start game. A ranking of -1, or a failed
    /// request, also shows start game.
    /// </summary>
    private void OnUpdateScoreBackup(bool success, long ranking)
    {
        if (success)
        {
            var rankingRewards = TableManager.Instance.GetRankingRewards();
            long max = 10;
            for (int i = 0; i < rankingRewards.Count; i++)
            {
                if (max < rankingRewards[i].RankMax)
                {
                    max = rankingRewards[i].RankMax;
                }
            }

            if (ranking != -1 && ranking <= max)
            {
                m_RewardDesc.text = UtilLocal.Get(211, new object[] { ranking });

                m_Reward.gameObject.SetActive(true);
                startGame.gameObject.SetActive(false);
            }
            else
            {
                m_Reward.gameObject.SetActive(false);
                startGame.gameObject.SetActive(true);
            }
        }
        else
        {
            m_Reward.gameObject.SetActive(false);
            startGame.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Despawns the previous rows first, even when success is false, so repeated refreshes don't
    /// stack rows. The backup request at the end is made in both cases, leaving the button choice
    /// to OnUpdateScoreBackup.
    /// </summary>
    public void OnUpdateScore(bool success, List<EventDayMultiRankingController.UserScore> scores, long createdTimeStamp)
    {
        for (int i = 0; i < m_ScrollItems.Count; i++)
        {
            m_ItemPool.Despawn(m_ScrollItems[i].GetComponent<IPoolObject>());
        }
        m_ScrollItems.Clear();

        User user = AppManager.Instance.User;
        if (success)
        {
            bool isMeRanking = false;

            for (int i = 0; i < scores.Count; i++)
            {
                GameObject item = m_ItemPool.Spawn();
                item.transform.SetParent(m_ScrollRoot);
                item.transform.localScale = Vector3.one;
                m_ScrollItems.Add(item);
                Text Ranking = UtilFind.GetComponentInChildren<Text>(item, "Ranking");
                Image UserImage = UtilFind.GetComponentInChildren<Image>(item, "UserImage");
                Image Flag = UtilFind.GetComponentInChildren<Image>(item, "Flag");
                Text Level = UtilFind.GetComponentInChildren<Text>(item, "Level");
                Text Name = UtilFind.GetComponentInChildren<Text>(item, "Name");
                Text Score = UtilFind.GetComponentInChildren<Text>(item, "Score");
                Text Date = UtilFind.GetComponentInChildren<Text>(item, "Date");

                Ranking.text = scores[i].ranking.ToString();
                Name.text = scores[i].name;

                long win;
                long lose;
                // GetScore turns the stored score back into win and loss counts for localized
                // label 321.
                EventDayMulti.GetScore(scores[i].score, out win, out lose);
                Score.text = UtilLocal.Get(321, new object[] { win, lose });

                Level.text = "Lv." + scores[i].lv;
                Flag.sprite = ResourceManager.Instance.GetFlag(scores[i].country);

                // Ranks 1 to 3 use the gold-toned color, all others the gray one.
                if(scores[i].ranking <= 3)
                {
                    Ranking.color = ColorTopRanker;
                }
                else
                {
                    Ranking.color = ColorSubRanker;
                }

                ResourceManager.Instance.RequestUserImage(UserImage, scores[i].url);

                if (scores[i].id == user.uniqueId)
                {
                    SetMe(scores[i], (int)scores[i].ranking);

                    isMeRanking = true;
                }
            }

            // When the user isn't in the list, an estimate is shown only if the list is non-empty,
            // was created for the same timestamp as the user's local event data, and the user has
            // at least one win or loss.
            if(isMeRanking == false && scores.Count > 0 && createdTimeStamp == user.eventDayMulti.timeStamp)
            {
                if (user.eventDayMulti.win > 0 || user.eventDayMulti.lose > 0)
                {
                    EventDayMultiRankingController.UserScore lastScore = scores[scores.Count - 1];
                    long score = EventDayMulti.GetScore(user.eventDayMulti.win, user.eventDayMulti.lose);
                    EventDayMultiRankingController.UserScore userScore = new EventDayMultiRankingController.UserScore(user.uniqueId, user.info.UserName, user.info.Level, user.info.Country, user.info.Image, score, -1);

                    // Estimate: one past the last listed rank, plus one more place per 100000 of
                    // score gap, using long integer division. Example: last rank 100 with score
                    // 1,250,000 and a user score of 1,000,000 gives 101 + 250000 / 100000 = 103.
                    userScore.ranking = (lastScore.ranking + 1) + ((lastScore.score - score) / 100000);

                    SetMe(userScore, (int)userScore.ranking);
                }
            }

            // The close time is converted to local time, and only its hours, minutes and seconds
            // are shown, each padded to two digits.
            DateTime resetTime = eventDayMultiRankingController.GetCloseTime();
            resetTime = resetTime.ToLocalTime();
            m_RankingResetTime.text = UtilLocal.Get(206, new object[] { string.Format("{0:00}:{1:00}:{2:00}", resetTime.Hour, resetTime.Minute, resetTime.Second) });
        }

        eventDayMultiRankingController.RequestScoresBackup(user.uniqueId, OnUpdateScoreBackup);
    }

    /// <summary>
    /// Fills the pinned user row, finding its parts under m_Me by child name. A null userScore
    /// resets it to dashes and hides the flag, level and image; the Date label is written only in
    /// that case.
    /// </summary>
    private void SetMe(EventDayMultiRankingController.UserScore userScore, int userRanking)
    {
        Text Rank = UtilFind.GetComponentInChildren<Text>(m_Me, "Ranking");
        Image UserImage = UtilFind.GetComponentInChildren<Image>(m_Me, "UserImage");
        Image Flag = UtilFind.GetComponentInChildren<Image>(m_Me, "Flag");
        Text Level = UtilFind.GetComponentInChildren<Text>(m_Me, "Level");
        Text Name = UtilFind.GetComponentInChildren<Text>(m_Me, "Name");
        Text Score = UtilFind.GetComponentInChildren<Text>(m_Me, "Score");
        Text Date = UtilFind.GetComponentInChildren<Text>(m_Me, "Date");

        if (userScore != null)
        {
            Rank.text = userRanking.ToString();
            Level.text = "Lv." + userScore.lv.ToString();
            Name.text = userScore.name;

            long win;
            long lose;
            EventDayMulti.GetScore(userScore.score, out win, out lose);
            Score.text = UtilLocal.Get(321, new object[] { win, lose });

            ResourceManager.Instance.RequestUserImage(UserImage, userScore.url);

            Flag.sprite = ResourceManager.Instance.GetFlag(userScore.country);
            Flag.gameObject.SetActive(true);
            Level.gameObject.SetActive(true);
            UserImage.gameObject.SetActive(true);
        }
        else
        {
            Rank.text = "-";
            Level.text = "-";
            Name.text = "-";
            Score.text = "-";
            Date.text = "-";

            Flag.gameObject.SetActive(false);
            Level.gameObject.SetActive(false);
            UserImage.gameObject.SetActive(false);
        }
    }

    public override void HideView()
    {
        gameObject.SetActive(false);
    }

    public void OnCancelClick()
    {
        UIViewManager.Instance.RemoveView(this);
    }

    /// <summary>
    /// Pays the first bracket whose RankMin..RankMax range contains the user's reward ranking, but
    /// only if its reward type is Gold; a matching non-gold bracket is passed over and the search
    /// continues. Gold is added and saved before ReceiveReward is called, and if no gold bracket
    /// matches nothing changes and the reward button stays.
    /// </summary>
    public void OnRewardClick()
    {
        User user = AppManager.Instance.User;
        long rewardRanking = eventDayMultiRankingController.GetRewardRanking(user.uniqueId);

        var rankingRewards = TableManager.Instance.GetRankingRewards();
        for (int i = 0; i < rankingRewards.Count; i++)
        {
            if (rewardRanking >= rankingRewards[i].RankMin && rewardRanking <= rankingRewards[i].RankMax)
            {
                if (rankingRewards[i].RewardType == ItemType.Gold)
                {
                    user.info.Gold += rankingRewards[i].RewardCount;
                    AppManager.Instance.SaveLocalData();

                    UIViewManager.Instance.Top.ShowGoldMove(rankingRewards[i].RewardCount, m_Reward.transform.position);

                    eventDayMultiRankingController.ReceiveReward(user.uniqueId);

                    m_Reward.gameObject.SetActive(false);
                    startGame.gameObject.SetActive(true);

                    break;
                }
            }
        }
    }

    /// <summary>
    /// With enough gold the match starts with the loaded table's id; otherwise a gold prompt
    /// appears whose yes callback closes all views and opens the shop tab, and whose no callback
    /// does nothing.
    /// </summary>
    public void OnStartGameClick()
    {
        if (m_MultiTable != null)
        {
            User user = AppManager.Instance.User;
            if (user.info.Gold >= m_MultiTable.fee)
            {
                AppManager.Instance.GameStart(GameType.MultiPin10, m_MultiTable.id);
            }
            else
            {
                Action yesCB = () =>
                {
                    UIViewManager.Instance.RemoveAll();
                    UIViewManager.Instance.Bottom.SetCategory(UIBottom.Category.Shop);
                };

                Action noCB = () =>
                {
                };

                UIViewManager.Instance.ShowGoldMessageBox(yesCB, noCB);
            }
        }
    }
}
