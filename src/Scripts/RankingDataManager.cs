/*
 * Keeps weekly leaderboards for each game type on the device, filled with up to 100 generated bot
 * entries plus the player's own entry, and saves them as an encrypted JSON file. Init loads that
 * file; once the stored week has ended, it clears boards, starts a new seven-day week from
 * GetResetDate, regenerates the bot entries and saves. RecordScore adds or improves the player's
 * entry, re-sorts that board and saves. A board ranks higher scores first, breaks score ties by
 * shorter play time, and numbers ranks from 1 after each sort.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class RankingDataManager : SingletonMonoBehaviour<RankingDataManager>
{
    const int PlayTimeMax = 7200;
    const float PlayTimeCast = 10000.0f;

    public class RankingData
    {
        int m_Ranking;
        int m_Level;
        int m_Score;
        string m_UserName;
        string m_Image = string.Empty;
        int m_PlayTime;
        string m_CountryCode = string.Empty;
        bool m_IsMe;

        public int ranking
        {
            get { return m_Ranking; }
            set { m_Ranking = value; }
        }

        public int level
        {
            get { return m_Level; }
            set { m_Level = value; }
        }

        public int score
        {
            get { return m_Score; }
            set { m_Score = value; }
        }

        public string userName
        {
            get { return m_UserName; }
            set { m_UserName = value; }
        }

        public string image
        {
            get { return m_Image; }
            set { m_Image = value; }
        }

        public int playTime
        {
            get { return m_PlayTime; }
            set { m_PlayTime = value; }
        }

        public string countryCode
        {
            get { return m_CountryCode; }
            set { m_CountryCode = value; }
        }

        public bool isMe
        {
            get { return m_IsMe; }
            set { m_IsMe = value; }
        }
    }

    public class RankingBoard
    {
        int m_RewardRanking = 0;

        List<RankingData> m_Rankings = new List<RankingData>();


        public int rewardRanking
        {
            get { return m_RewardRanking; }
            set { m_RewardRanking = value; }
        }

        public List<RankingData> rankings
        {
            get { return m_Rankings; }
            set { m_Rankings = value; }
        }

        /// <summary>
        /// Returns the first entry flagged isMe, or null when the player has no entry on this
        /// board.
        /// </summary>
        public RankingData GetMe()
        {
            for (int i = 0; i < m_Rankings.Count; i++)
            {
                if (m_Rankings[i].isMe)
                {
                    return m_Rankings[i];
                }
            }

            return null;
        }

        public void AddRankingData(string userName, int level, int score, int playTime, string imageUrl, string countryCode, bool isMe = false)
        {
            RankingData rankingData = new RankingData();
            rankingData.level = level;
            rankingData.score = score;
            rankingData.userName = userName;
            rankingData.image = imageUrl;
            rankingData.countryCode = countryCode;
            rankingData.playTime = playTime;
            rankingData.isMe = isMe;
            m_Rankings.Add(rankingData);
        }

        /// <summary>
        /// Ranks are reassigned after every sort, so positions always match list order starting at
        /// 1.
        /// </summary>
        public void Sort()
        {
            m_Rankings.Sort(Compare);

            for (int i = 0; i < m_Rankings.Count; i++)
            {
                m_Rankings[i].ranking = i + 1;
            }
        }

        /// <summary>
        /// Score descending, then play time ascending. Example: two entries with 150 points at 80 s
        /// and 95 s rank the 80 s entry first.
        /// </summary>
        int Compare(RankingData x, RankingData y)
        {
            int xScore = x.score;
            int yScore = y.score;
            int xPlayTime = x.playTime;
            int yPlayTime = y.playTime;

            if (xScore > yScore)
            {
                return -1;
            }
            else if (xScore < yScore)
            {
                return 1;
            }

            if (xPlayTime > yPlayTime)
            {
                return 1;
            }
            else if (xPlayTime < yPlayTime)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Only a board holding the player's entry saves that entry's rank into rewardRanking and
        /// is emptied; other boards are left as they are.
        /// </summary>
        public void ResetRanking()
        {
            if (GetMe() != null)
            {
                m_RewardRanking = GetMe().ranking;

                for (int i = 0; i < m_Rankings.Count; i++)
                {
                    m_Rankings[i] = null;
                }
                m_Rankings.Clear();
            }
        }
    }

    /// <summary>
    /// Stores the current week's start and end times together with one board per game type; this
    /// whole object is what gets serialized.
    /// </summary>
    class RankingAll
    {
        DateTime m_StartTime;
        DateTime m_EndTime;
        Dictionary<GameType, RankingBoard> m_RankingBoards = new Dictionary<GameType, RankingBoard>();

        public DateTime startTime
        {
            get { return m_StartTime; }
            set { m_StartTime = value; }
        }

        public DateTime endTime
        {
            get { return m_EndTime; }
            set { m_EndTime = value; }
        }

        public Dictionary<GameType, RankingBoard> RankingBoards
        {
            get { return m_RankingBoards; }
            set { m_RankingBoards = value; }
        }

        public void Sort()
        {
            foreach (KeyValuePair<GameType, RankingBoard> kv in m_RankingBoards)
            {
                kv.Value.Sort();
            }
        }

        public void ResetRanking()
        {
            foreach (KeyValuePair<GameType, RankingBoard> kv in m_RankingBoards)
            {
                kv.Value.ResetRanking();
            }
        }
    }

    RankingAll m_RankingAll = new RankingAll();

    // 기록 있음
    public bool IsRecord(GameType gameType)
    {
        if (m_RankingAll.RankingBoards.ContainsKey(gameType))
        {
            RankingBoard rankingBoard = m_RankingAll.RankingBoards[gameType];
            if (rankingBoard.GetMe() != null)
            {
                return true;
            }
        }

        return false;
    }

    public int GetPlayTime(GameType gameType)
    {
        if (m_RankingAll.RankingBoards.ContainsKey(gameType))
        {
            RankingBoard rankingBoard = m_RankingAll.RankingBoards[gameType];
            if (rankingBoard.GetMe() != null)
            {
                return rankingBoard.GetMe().playTime;
            }
        }

        // With no player entry, 7200 seconds is returned, which GetPlayTimeString shows as
        // 2:00:00.
        return PlayTimeMax;
    }

    public string GetPlayTimeString(GameType gameType)
    {
        int playTime = GetPlayTime(gameType);

        // Uses only the hours, minutes and seconds parts of the TimeSpan, so a value of 95 seconds
        // becomes 0:01:35.
        TimeSpan ts = new TimeSpan(0, 0, playTime);

        return string.Format("{0:0}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
    }

    public int GetScore(GameType gameType)
    {
        if (m_RankingAll.RankingBoards.ContainsKey(gameType))
        {
            RankingBoard rankingBoard = m_RankingAll.RankingBoards[gameType];
            if (rankingBoard.GetMe() != null)
            {
                return rankingBoard.GetMe().score;
            }
        }

        // -1 means the player has no entry on this board.
        return -1;
    }

    public override void Init()
    {
        LoadLocalData();

        // When the file is missing or fails to load, endTime keeps the DateTime default, which is
        // always earlier than now, so the reset path runs.
        if (DateTime.Now > m_RankingAll.endTime)
        {
            m_RankingAll.ResetRanking();

            m_RankingAll.startTime = GetResetDate();
            m_RankingAll.endTime = m_RankingAll.startTime;
            m_RankingAll.endTime = m_RankingAll.endTime.AddDays(7);

            GenerateRankingAll();

            SaveLocalData();
        }
    }

    /// <summary>
    /// Moves back 19 hours and then back to that week's Monday, returning 19:00 on that day, so
    /// each week starts on Monday at 19:00 local time. Example: Tuesday 10:00 becomes Monday 15:00
    /// with gap 0, giving Monday 19:00. Monday 18:00 becomes Sunday 23:00 with gap 6, giving the
    /// previous Monday at 19:00.
    /// </summary>
    public DateTime GetResetDate()
    {
        DateTime today = DateTime.Now.AddHours(-19);

        DayOfWeek firstDayOfWeek = DayOfWeek.Monday;

        int gap = ((int)today.DayOfWeek - (int)firstDayOfWeek + 7) % 7;

        today = today.AddDays(-gap);

        return new DateTime(today.Year, today.Month, today.Day, 19, 0, 0);
    }

    void GenerateRankingAll()
    {
        AppManager appManager = SingletonMonoBehaviour<AppManager>.Instance;
        User user = appManager.User;

        GenerateRanking(GameType.TwoPlayer, 90, 150);
        GenerateRanking(GameType.Pin100, 90, 1000);
        GenerateRanking(GameType.Stage, 300, 30);
    }

    /// <summary>
    /// Rebuilds a board from scratch, which also removes the player's entry. Up to 100 distinct
    /// bots are drawn, stopping early when GetBotRandom returns null.
    /// </summary>
    void GenerateRanking(GameType gameType, int playTimeSec = 180, int maxScore = 150)
    {
        RankingBoard rankingBoard = null;
        if (m_RankingAll.RankingBoards.ContainsKey(gameType))
        {
            rankingBoard = m_RankingAll.RankingBoards[gameType];
        }
        else
        {
            rankingBoard = new RankingBoard();
            m_RankingAll.RankingBoards.Add(gameType, rankingBoard);
        }

        rankingBoard.rankings.Clear();

        List<int> exceptBotIds = new List<int>();
        for (int i = 0; i < 100; i++)
        {
            BotTable botTable = SingletonMonoBehaviour<TableManager>.Instance.GetBotRandom(exceptBotIds);
            if (botTable == null)
            {
                break;
            }

            exceptBotIds.Add(botTable.Id);

            string name = botTable.BotName;

            if (string.IsNullOrEmpty(name))
            {
                name = UtilGen.Name();
            }

            // The bot's AverageScore is scaled from a 150-point base to maxScore; for example, 120
            // with maxScore 1000 gives 800. Play times rise by one second per bot from playTimeSec
            // minus 30, so 90 gives values from 60 to 159.
            rankingBoard.AddRankingData(name, botTable.Level, (int)((botTable.AverageScore / 150.0f) * maxScore), playTimeSec - 30 + i, botTable.ImageResource, botTable.Country);
        }

        rankingBoard.Sort();
    }

    public RankingBoard GetRankingBoard(GameType gameType)
    {
        if (m_RankingAll.RankingBoards.ContainsKey(gameType))
        {
            return m_RankingAll.RankingBoards[gameType];
        }

        return null;
    }

    public void RequestIsGetReward(string uniqueId, GameType gameType, Action<bool, int> callback)
    {

    }

    public void RequestReward(string uniqueId, GameType gameType, Action<int> callback)
    {
    }

    // 최고기록 갱신
    public bool RecordScore(GameType gameType, string userName, int score, int playTime, string imageUrl, int level, string countryCode)
    {
        RankingBoard rankingBoard = null;
        if (m_RankingAll.RankingBoards.ContainsKey(gameType))
        {
            rankingBoard = m_RankingAll.RankingBoards[gameType];
        }
        else
        {
            rankingBoard = new RankingBoard();
            m_RankingAll.RankingBoards.Add(gameType, rankingBoard);
        }

        if (rankingBoard.GetMe() == null)
        {
            rankingBoard.AddRankingData(userName, level, score, playTime, imageUrl, countryCode, true);
        }
        else
        {
            RankingData rankingData = rankingBoard.GetMe();
            int prevScore = rankingData.score;
            int prevPlayTime = rankingData.playTime;

            if (score < prevScore)
            {
                return false;
            }
            else if (score == prevScore)
            {
                if (playTime > prevPlayTime)
                {
                    return false;
                }
            }

            rankingData.level = level;
            rankingData.score = score;
            rankingData.playTime = playTime;
        }

        rankingBoard.Sort();

        SaveLocalData();

        return true;
    }

    public string GetLocalFileName()
    {
        // The file name includes AppManager.IsLive, so each value of that flag reads and writes
        // its own file.
        return UnityEngine.Application.persistentDataPath + "/rrrr_" + AppManager.IsLive.ToString() + ".txt";
    }

    void LoadLocalData()
    {
        // Any read or parse error is ignored, and the current in-memory data is kept.
        try
        {
            if (UtilFile.IsExist(GetLocalFileName()))
            {
                string json = string.Empty;
                json = UtilFile.ReadDecrypt(GetLocalFileName());
                m_RankingAll = JsonConvert.DeserializeObject<RankingAll>(json);

                // Sorting again after loading rebuilds ranks from the scores and play times that
                // were read.
                m_RankingAll.Sort();
            }
        }
        catch (Exception)
        {
        }
    }

    public void SaveLocalData(Action<bool> callback = null)
    {
        // The whole RankingAll, including the week bounds and all boards, is written as indented
        // JSON, encrypted, and then stored in the local file.
        string jsonStr = JsonConvert.SerializeObject(m_RankingAll, Formatting.Indented);
        string jsonStrEn = UtilCryption.Encrypt(jsonStr);
        UtilFile.Write(GetLocalFileName(), jsonStrEn);
    }
}
