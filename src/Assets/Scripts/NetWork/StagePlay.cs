/*
 * Holds a player's stage progress: play points and their timed regeneration, stars earned per
 * stage, stage rewards already claimed, and an ad lock time. RegenPlayPoint is meant to be called
 * repeatedly. It starts the regeneration timer when points fall below the table maximum and adds
 * one point each time a full regeneration interval has passed. Stars live in the AchieveGoal
 * dictionary keyed by stage id, and GetPlayStage derives the next stage to play from it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

public class StagePlay
{
    private int m_PlayPoint;
    private bool m_IsRegenPlayPoint;
    private DateTime m_RegenStart;

    public static int StarMax = 3;
    private int m_PlayStage = 1;
       
    private DateTime m_AdLockTime;
    private List<int> m_ReceiveBonusRewards = new List<int>();

    private Dictionary<int, StagePlay.Goal> m_AchieveGoal = new Dictionary<int, Goal>();


    /// <summary>
    /// The ad lock time starts 24 hours before construction, and the regeneration timer starts at
    /// construction time.
    /// </summary>
    public StagePlay()
    {
        m_RegenStart = DateTime.Now;
        m_AdLockTime = DateTime.Now;
        TimeSpan span = new TimeSpan(-24, 0, 0);
        m_AdLockTime += span;
    }
    
    public Dictionary<int, StagePlay.Goal> AchieveGoal
    {
        get { return m_AchieveGoal; }
        set { m_AchieveGoal = value; }
    }

    public int playPoint
    {
        get
        {
            return m_PlayPoint;
        }
        set
        {
            m_PlayPoint = value;
        }
    }

    public int playStage
    {
        get
        {
            return m_PlayStage;
        }
        set
        {
            m_PlayStage = value;
        }
    }

    public DateTime regenStart
    {
        get
        {
            return m_RegenStart;
        }
        set
        {
            m_RegenStart = value;
        }
    }

    public bool isRegenPlayPoint
    {
        get
        {
            return m_IsRegenPlayPoint;
        }
        set
        {
            m_IsRegenPlayPoint = value;
        }
    }

    public List<int> receiveBonusRewards
    {
        get
        {
            return m_ReceiveBonusRewards;
        }
        set
        {
            m_ReceiveBonusRewards = value;
        }
    }


    public DateTime adLockTime
    {
        get { return m_AdLockTime; }
        set { m_AdLockTime = value; }
    }


    /// <summary>
    /// JsonIgnore keeps this out of the Newtonsoft JSON, so a deserialized object keeps the initial
    /// value of -1.
    /// </summary>
    private int m_LastPlayStage = -1;
    [JsonIgnoreAttribute]
    public int lastPlayStage
    {
        get
        {
            return m_LastPlayStage;
        }
        set
        {
            m_LastPlayStage = value;
        }
    }

    /// <summary>
    /// Returns true only when a point was added. At or above the max, it stops regenerating and
    /// returns false; below the max with no timer running, it starts the timer now and returns
    /// false.
    /// </summary>
    public bool RegenPlayPoint()
    {
        int max = (int)SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.StagePlayPointMax);
        if (m_PlayPoint >= max)
        {
            m_IsRegenPlayPoint = false;
            return false;
        }

        if (m_IsRegenPlayPoint)
        {
            TimeSpan span = DateTime.Now - m_RegenStart;
            int regenSecTime = (int)SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.StagePlayPointRegenTime);
            if (span.TotalSeconds >= regenSecTime)
            {
                // The start moves forward by exactly one interval rather than resetting to now, so
                // extra elapsed time carries over. For example, with a 300-second interval and 650
                // seconds elapsed, one call adds a point and leaves 350 seconds, the next call
                // adds another, and a third call adds none.
                TimeSpan newSpan = new TimeSpan(0, 0, regenSecTime);
                m_RegenStart += newSpan;
                if (m_PlayPoint < max)
                {
                    ++m_PlayPoint;
                    if (m_PlayPoint >= max)
                    {
                        m_IsRegenPlayPoint = false;
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        else
        {
            if (m_PlayPoint < max)
            {
                m_RegenStart = DateTime.Now;
                m_IsRegenPlayPoint = true;            
            }
        }

        return false;
    }

    /// <summary>
    /// Interval minus time since the start. For example, a 300-second interval with 120 seconds
    /// elapsed gives 180 seconds; the value goes negative when overdue or when the timer was never
    /// restarted.
    /// </summary>
    public TimeSpan GetPlayPointRegenLeftTime()
    {
        TimeSpan span = DateTime.Now - m_RegenStart;
        int regenSecTime = (int)SingletonMonoBehaviour<TableManager>.Instance.GetCommon(CommonId.StagePlayPointRegenTime);
        TimeSpan regenTime = new TimeSpan(0, 0, regenSecTime);
        regenTime -= span;

        return regenTime;
    }

    /// <summary>
    /// True only if the stage exists, has a reward item, and its id is not yet in the received
    /// list.
    /// </summary>
    public bool IsBonusReward(int id)
    {
        StageTable stage = SingletonMonoBehaviour<TableManager>.Instance.GetStage(id);
        if (stage == null)
        {
            return false;
        }
        
        if (stage.rewardItem == ItemType.None)
        {
            return false;
        }
        
        for(int i = 0; i < m_ReceiveBonusRewards.Count; ++i)
        {
            if (m_ReceiveBonusRewards[i] == id)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Adds the id only when the reward is still available, so the list never holds an id twice.
    /// </summary>
    public void AddReceiveEventReward(int id)
    {
        if (IsBonusReward(id))
        {
            m_ReceiveBonusRewards.Add(id);
        }
    }
    

    /// <summary>
    /// Stars add up per stage and are capped at StarMax (3) for new and existing entries alike;
    /// only the upper bound is enforced.
    /// </summary>
    public void AddStar(int stageId, int addStar)
    {
        Goal goal = null;
        if (m_AchieveGoal.ContainsKey(stageId))
        {
            goal = m_AchieveGoal[stageId];
            goal.star += addStar;
            if (goal.star > StarMax)
            {
                goal.star = StarMax;
            }
            return;
        }

        StagePlay.Goal target = new StagePlay.Goal();
        target.star = addStar;
        if (target.star > StarMax)
        {
            target.star = StarMax;
        }

        m_AchieveGoal.Add(stageId, target);
    }

    public int GetStar(int stageId)
    {
        if (m_AchieveGoal.ContainsKey(stageId))
        {
            return m_AchieveGoal[stageId].star;
        }

        return 0;
    }

    public bool IsStarMax(int stageId)
    {
        if (GetStar(stageId) >= StarMax)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The highest stage id with at least one star, plus one; gaps are ignored. For example, stars
    /// on stages 1, 2 and 5 give 6, and an empty dictionary gives 1.
    /// </summary>
    public int GetPlayStage()
    {
        int stage = 0;
        foreach (KeyValuePair<int, StagePlay.Goal> pair in m_AchieveGoal)
        {
            if (pair.Key > stage)
            {
                if (pair.Value.star >= 1)
                {
                    stage = pair.Key;
                }
            }
        }

        return stage + 1;
    }

    public class Goal
    {
        public int star
        {
            get;
            set;
        }

        public Goal()
        {

        }
    }
}
