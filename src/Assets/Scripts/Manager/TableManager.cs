/*
 * Loads every game data table once from encrypted JSON text assets under Resources/Table into
 * in-memory lists, and serves them through lookup and filter methods. Init calls Load, which fills
 * each list in a fixed order and also groups bots by average score; an exception there is logged
 * and skips the rest of Load, leaving later tables null. Each table goes through Load<T>, which
 * reads and decrypts via LoadTable and deserializes a JSON array with Newtonsoft.Json. Most
 * getters hand back the stored lists themselves, so callers share that data, and single-row
 * lookups return null when no row matches.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class TableManager : SingletonMonoBehaviour<TableManager>
{
    List<ItemTable> m_Items;
    List<ItemBoxTable> m_ItemBoxes;
    List<GoldProductTable> m_GoldProducts;
    List<ShopTable> m_Shops;
    List<LevelTable> m_levels;
    List<MultiTable> m_Multies;
    List<StagePin10Table> m_StagePin10s;
    List<SinglePin100Table> m_SinglePin100s;
    List<StageTable> m_Stages;
    /// <summary>
    /// Points at the m_BotDic list for the highest AverageScore seen, so it also holds bots of that
    /// score added after it was set.
    /// </summary>
    List<BotTable> m_HighAverageBots;
    List<BotTable> m_Bots;
    /// <summary>
    /// Bots keyed by AverageScore; each key's list holds every bot with that score, in table order.
    /// </summary>
    Dictionary<int, List<BotTable>> m_BotDic = new Dictionary<int, List<BotTable>>();
    List<RouletteTable> m_Roulettes;
    List<PackageTable> m_Packages;
    List<CommonTable> m_Commons;
    /// <summary>
    /// One list of reward days per DailyRewardType key; Data stays null until Load builds it.
    /// </summary>
    EventDailyTable m_EventDaily = new EventDailyTable();
    List<RankingRewardTable> m_RankingRewards;
    List<EmoticonTable> m_Emoticons;
    public override void Init()
    {
        Load();
    }

    public void Load()
    {
        // One try covers all loading, and Load<T> catches its own errors, so an exception here
        // comes from the bot grouping or daily-reward setup and skips every table after it, Common
        // included.
        try
        {
            // level
            m_levels = Load<LevelTable>("Level");

            // item
            m_Items = Load<ItemTable>("Item");
            m_ItemBoxes = Load<ItemBoxTable>("Box");

            //shop
            m_GoldProducts = Load<GoldProductTable>("GoldProduct");
            m_Shops = Load<ShopTable>("Shop");

            // multi
            m_Multies = Load<MultiTable>("Multi");

            // stage
            m_StagePin10s = Load<StagePin10Table>("S_Pin10");
            m_SinglePin100s = Load<SinglePin100Table>("S_Pin100");
            m_Stages = Load<StageTable>("Stage");
            m_Packages = Load<PackageTable>("Package");

            //ranking
            m_RankingRewards = Load<RankingRewardTable>("Ranking_Reward");

            //emoticon
            m_Emoticons = Load<EmoticonTable>("Emoticon");

            // bot
            m_Bots = Load<BotTable>("Bot");
            // multi play bot
            int maxAverage = 0;
            // Groups bots by AverageScore while tracking the top score; with <=, a tie points
            // m_HighAverageBots at the same list again. E.g. scores 40, 60, 60 leave it on the
            // list holding both 60 bots.
            for (int i = 0; i < m_Bots.Count; i++)
            {
                if (!m_BotDic.ContainsKey(m_Bots[i].AverageScore))
                {
                    m_BotDic.Add(m_Bots[i].AverageScore, new List<BotTable>());
                }
                var bots = m_BotDic[m_Bots[i].AverageScore];
                bots.Add(m_Bots[i]);

                if(maxAverage <= m_Bots[i].AverageScore)
                {
                    maxAverage = m_Bots[i].AverageScore;
                    m_HighAverageBots = bots;
                }                
            }

            // event roulette
            m_Roulettes = Load<RouletteTable>("Roulette");

            // event daily
            var day1 = Load<EventDailyTable.Day>("Daily_Reward1");
            var day2 = Load<EventDailyTable.Day>("Daily_Reward2");
            var day3 = Load<EventDailyTable.Day>("Daily_Reward3");
            m_EventDaily.Data = new Dictionary<int, List<EventDailyTable.Day>>();
            m_EventDaily.Data.Add((int)DailyRewardType.Level1_2, day1);
            m_EventDaily.Data.Add((int)DailyRewardType.Level3_5, day2);
            m_EventDaily.Data.Add((int)DailyRewardType.Level6_, day3);

            // common
            m_Commons = Load<CommonTable>("Common");
        }
        catch (Exception e)
        {
            Global.LogError(e.ToString());
        }
    }

    public LevelTable GetLevel(int id)
    {
        return m_levels.Find(x => x.Id == id);
    }

    public List<ItemTable> GetItems()
    {
        return m_Items;
    }
    /// <summary>
    /// The type and quality filters build new lists, so callers can change the result without
    /// touching m_Items.
    /// </summary>
    public List<ItemTable> GetItems(ItemType type)
    {
        List<ItemTable> itemTables = new List<ItemTable>();

        for (int i = 0; i < m_Items.Count; i++)
        {
            if (m_Items[i].Type == type)
                itemTables.Add(m_Items[i]);
        }

        return itemTables;
    }
    public List<ItemTable> GetItems(ItemQuality quality)
    {
        List<ItemTable> itemTables = new List<ItemTable>();

        for (int i = 0; i < m_Items.Count; i++)
        {
            if(m_Items[i].Quality == quality)
                itemTables.Add(m_Items[i]);
        }

        return itemTables;
    }
    /// <summary>
    /// Box candidates are items of the given quality with IsBox set to No and of type Ball, Shoes,
    /// Glove or Lane.
    /// </summary>
    public List<ItemTable> GetItemsInBox(ItemQuality quality)
    {
        List<ItemTable> itemTables = new List<ItemTable>();
        
        for (int i = 0; i < m_Items.Count; i++)
        {
            if (m_Items[i].Quality == quality)
            {
                if(m_Items[i].IsBox == YesOrNo.No)
                {
                    if (
                    m_Items[i].Type == ItemType.Ball ||
                    m_Items[i].Type == ItemType.Shoes ||
                    m_Items[i].Type == ItemType.Glove ||
                    m_Items[i].Type == ItemType.Lane)
                    {
                        itemTables.Add(m_Items[i]);
                    }
                }
            }
        }

        return itemTables;
    }

    public List<ItemTable> GetItemsInBox(List<ItemQuality> qualities)
    {
        List<ItemTable> itemTables = new List<ItemTable>();

        // This applies the same filter for several qualities; an item is added once per matching
        // entry, so a quality listed twice yields its items twice.
        for (int i = 0; i < m_Items.Count; i++)
        {
            for (int j = 0; j < qualities.Count; j++)
            {
                if (m_Items[i].Quality == qualities[j])
                {
                    if (m_Items[i].IsBox == YesOrNo.No)
                    {
                        if (
                        m_Items[i].Type == ItemType.Ball ||
                        m_Items[i].Type == ItemType.Shoes ||
                        m_Items[i].Type == ItemType.Glove ||
                        m_Items[i].Type == ItemType.Lane)
                        {
                            itemTables.Add(m_Items[i]);
                        }
                    }
                }
            }
        }

        return itemTables;
    }


    public ItemTable GetItem(int id)
    {
        return m_Items.Find(x => x.Id == id);
    }
    public List<ShopTable> GetShops()
    {
        return m_Shops;
    }
    public GoldProductTable GetGoldProduct(int id)
    {
        return m_GoldProducts.Find(x => x.id == id);
    }
    public ItemBoxTable GetItemBox(int id)
    {
        return m_ItemBoxes.Find(x => x.id == id);
    }
    public List<ItemBoxTable> GetItemBoxes()
    {
        return m_ItemBoxes;
    }
    public List<RankingRewardTable> GetRankingRewards()
    {
        return m_RankingRewards;
    }

    /// <summary>
    /// Assumes at least one Multi row; an empty table throws ArgumentOutOfRangeException.
    /// </summary>
    public MultiTable GetMultiFirst()
    {
        return m_Multies[0];
    }
    public MultiTable GetMulti(int id)
    {
        return m_Multies.Find(x => x.id == id);
    }
    public List<MultiTable> GetMulties(MultiType multiType)
    {
        List<MultiTable> multies = new List<MultiTable>();

        for (int i = 0; i < m_Multies.Count; i++)
        {
            if(m_Multies[i].multiType == multiType)
            {
                multies.Add(m_Multies[i]);
            }
        }

        return multies;
    }

    public StagePin10Table GetPin10(int id = 1)
    {
        return m_StagePin10s.Find(x => x.Id == id);
    }
    public SinglePin100Table GetPin100(int id = 1)
    {
        return m_SinglePin100s.Find(x => x.id == id);
    }
    public StageTable GetStage(int id = 1)
    {
        return m_Stages.Find(x => x.id == id);
    }
    /// <summary>
    /// Returns the row count, which equals the highest stage id only if ids run 1..N without gaps.
    /// </summary>
    public int GetMaxStage()
    {
        return m_Stages.Count;
    }
    /// <summary>
    /// Picks a random bot whose Level is within limitLevel to limitLevel + offset, falls back to
    /// any bot at or above limitLevel, then to any bot at all. E.g. limitLevel 10 with the default
    /// offset 5 first looks at levels 10 to 15.
    /// </summary>
    public BotTable GetBot(int limitLevel, int offset = 5)
    {
        // Reseeds Unity's shared random state from the frame count, so the pick depends on the
        // frame, and the sequence other UnityEngine.Random users see is reset too.
        UnityEngine.Random.InitState(Time.frameCount);

        List<BotTable> botsInRange = new List<BotTable>();
        List<BotTable> botsAtOrAbove = new List<BotTable>();
        for (int i = 0; i < m_Bots.Count; i++)
        {
            if (m_Bots[i].Level >= limitLevel && m_Bots[i].Level <= limitLevel + offset)
            {
                botsInRange.Add(m_Bots[i]);
            }
            if(m_Bots[i].Level >= limitLevel)
            {
                botsAtOrAbove.Add(m_Bots[i]);
            }
        }

        if (botsInRange.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, botsInRange.Count);
            return botsInRange[index];
        }
        else
        {
            if (botsAtOrAbove.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, botsAtOrAbove.Count);
                return botsAtOrAbove[index];
            }
            else
            {
                int index = UnityEngine.Random.Range(0, m_Bots.Count);
                return m_Bots[index];
            }
        }
    }

    /// <summary>
    /// Scans average scores from 150 down to 1 and returns a random bot from the highest score that
    /// still has at least three bots outside exceptIds, or null if no score does. E.g. if score 120
    /// has four bots and two are excluded, it is skipped and lower scores are tried.
    /// </summary>
    public BotTable GetBotRandom(List<int> exceptIds)
    {
        for (int average = 150; average > 0; average--)
        {
            if (m_BotDic.ContainsKey(average))
            {
                var sameAverageBots = m_BotDic[average];
                List<BotTable> candidates = new List<BotTable>();
                
                // 기존에 뽑았던 봇 제외
                for (int i = 0; i < sameAverageBots.Count; i++)
                {
                    var except = false;
                    for (int j = 0; j < exceptIds.Count; j++)
                    {
                        if(sameAverageBots[i].Id == exceptIds[j])
                        {
                            except = true;
                        }
                    }
                    if(!except)
                        candidates.Add(sameAverageBots[i]);
                }

                // 제외하고 3명이 남는 최대 에버리지
                if (candidates.Count >= 3)
                {
                    int index = UnityEngine.Random.Range(0, candidates.Count);
                    return candidates[index];
                }
            }
        }

        return null;
    }


    /// <summary>
    /// Returns the stored list for the key, or null when the key was never added.
    /// </summary>
    public List<EventDailyTable.Day> GetEventDaily(int key)
    {
        if (m_EventDaily.Data.ContainsKey(key))
        {
            var days = m_EventDaily.Data[key];

            return days;
        }

        return null;
    }

    public RouletteTable GetRoulette(int id)
    {
        return m_Roulettes.Find(x => x.Id == id);
    }

    public PackageTable GetPackage(int id)
    {
        return m_Packages.Find(x => x.id == id);
    }

    public List<EmoticonTable> GetEmoticons()
    {
        return m_Emoticons;
    }
    public EmoticonTable GetEmoticon(int id)
    {
        return m_Emoticons.Find(x => x.id == id);
    }

    #region Common
    /// <summary>
    /// A linear scan returns the first matching row's Value, or 0 when the id is absent; callers
    /// cast the float, e.g. to long for starting gold.
    /// </summary>
    public float GetCommon(CommonId id)
    {
        for (int i = 0; i < m_Commons.Count; i++)
        {
            if (m_Commons[i].Id == id)
            {
                return m_Commons[i].Value;
            }
        }

        return 0;
    }
    #endregion


    #region Load Function

    /// <summary>
    /// Deserializes a JSON array of T; on any failure it logs with the file name and returns the
    /// empty list created here.
    /// </summary>
    public List<T> Load<T>(string fileName)
    {
        List<T> listData = new List<T>();

        try
        {
            string data = LoadTable(fileName);
            listData = JsonConvert.DeserializeObject<List<T>>(data);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message + " FileName:" + fileName);
        }

        return listData;
    }

    /// <summary>
    /// The untyped variant yields one dictionary per row keyed by field name, and its errors are
    /// logged without the file name.
    /// </summary>
    public List<Dictionary<string, JToken>> Load(string fileName)
    {
        List<Dictionary<string, JToken>> listData = new List<Dictionary<string, JToken>>();

        try
        {
            string data = LoadTable(fileName);
            listData = JsonConvert.DeserializeObject<List<Dictionary<string, JToken>>>(data);
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
        }

        return listData;
    }

    /// <summary>
    /// Reads the text asset at Table/&lt;fileName&gt; under Resources and decrypts it; a missing
    /// asset throws on .text, which the calling Load catches.
    /// </summary>
    private string LoadTable(string fileName)
    {
        var path = "Table/" + fileName;
        TextAsset textAsset = (TextAsset)Resources.Load(path, typeof(TextAsset));

        var data = UtilCryption.Decrypt(textAsset.text);
        // An empty decrypt result is logged and passed on as string.Empty.
        if (!string.IsNullOrEmpty(data))
        {
            return data;
        }
        else
        {
            Debug.LogError("not exist file:" + fileName);
        }

        return string.Empty;
    }
    #endregion
}
