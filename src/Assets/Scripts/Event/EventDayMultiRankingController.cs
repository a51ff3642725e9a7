/*
 * Keeps a shared score ranking for a timed event in a Firebase Realtime Database and restarts it
 * every period. InitFirebase starts the dependency check, and Update later picks up the ready
 * flag, takes the root reference and reports to the caller; every database call below uses that
 * reference, so it must come after initialisation. RequestScore reads the server clock first, then
 * loads the period start stamp, derives the close time and either loads and ranks the scores or,
 * once the period is over, moves the whole event node to a backup node and starts a new period.
 * AddScore writes through a transaction that caps the list at MaxScores entries, and the backup
 * methods read that old period to find a player's rank and mark the reward as claimed.
 */
using Firebase.Database;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// MonoBehaviour so that Update can run the last step of initialisation on the main loop after the
/// Firebase callback has set m_dbReady.
/// </summary>
public class EventDayMultiRankingController : MonoBehaviour
{
    /// <summary>
    /// Current period's ranked list; RequestScoreInternal clears and refills this same instance and
    /// hands it to callbacks, so callers hold a live reference.
    /// </summary>
    [SerializeField]
    private List<UserScore> m_userScores = new List<UserScore>();
    /// <summary>
    /// Holds the local UTC clock until RequestScore succeeds and replaces it with the server's
    /// clock.
    /// </summary>
    private DateTime m_serverTime = DateTime.UtcNow;
    /// <summary>
    /// Placeholder one hour ahead; CreateCloseTime replaces it whenever the period start stamp is
    /// read.
    /// </summary>
    private DateTime m_closeTime = DateTime.UtcNow + TimeSpan.FromHours(1f);
    private bool m_initialize;
    /// <summary>
    /// Set from the Firebase dependency callback; Update waits for it before touching FirebaseApp
    /// or the database.
    /// </summary>
    private bool m_dbReady;
    private bool m_initServerTime;
    private DatabaseReference m_dbref;
    /// <summary>
    /// Cleared after each call so the caller hears once, with false on a dependency failure or true
    /// from Update.
    /// </summary>
    private Action<bool> m_initCallback;
    [SerializeField]
    private List<UserScore> m_backups = new List<UserScore>();
    /// <summary>
    /// Node that RequestServerTime overwrites with the server timestamp so it can read the server
    /// clock back.
    /// </summary>
    private const string TimeStampPath = "ts";
    private const string ScoreDataRoot = "evt_dm_v1";
    private const string ScoreDataPath = "evt_dm_v1/scores";
    /// <summary>
    /// Holds the server time when the current period began; the close time is derived from it.
    /// </summary>
    private const string ScoreDataCreatedPath = "evt_dm_v1/created";
    /// <summary>
    /// Receives a full copy of ScoreDataRoot at rollover, so its "scores" child has the same layout
    /// as ScoreDataPath.
    /// </summary>
    private const string ScoreDataBackupRootPath = "evt_dm_backup_v1";
    private const string ScoreDataBackupPath = "evt_dm_backup_v1/scores";
    private const string TimeStampUrl = "https://us-central1-YOUR_PROJECT_ID.cloudfunctions.net/getTimeStamp";
    /// <summary>
    /// Upper bound on stored entries; once reached, a new player only gets in by replacing the
    /// lowest score.
    /// </summary>
    private const int MaxScores = 20;

    public bool isInit
    {
        get
        {
            return this.m_initialize;
        }
    }

    /// <summary>
    /// The callback is stored rather than called here because success is reported from Update, not
    /// from the Firebase callback.
    /// </summary>
    public void InitFirebase(Action<bool> callback)
    {
        this.m_initCallback = callback;
        FirebaseInitializer.Initialize(delegate (Firebase.DependencyStatus dependencyStatus)
        {
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                Debug.Log("Firebase database ready.");
                // Only flags readiness; taking the database reference is deferred to Update.
                this.m_dbReady = true;
            }
            else
            {
                Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
                if (this.m_initCallback != null)
                {
                    this.m_initCallback(false);
                    this.m_initCallback = null;
                }
            }
        });
    }

    /// <summary>
    /// Runs initialisation once: after m_initialize is true this block is skipped on every later
    /// frame.
    /// </summary>
    private void Update()
    {
        if (!this.m_initialize && this.m_dbReady)
        {
            Firebase.FirebaseApp defaultInstance = Firebase.FirebaseApp.DefaultInstance;
            if (defaultInstance.Options.DatabaseUrl != null)
            {
                // Points the editor build at the project's database URL when the app options carry
                // one.
                Firebase.Unity.Editor.FirebaseEditorExtensions.SetEditorDatabaseUrl(defaultInstance, defaultInstance.Options.DatabaseUrl);
            }
            this.m_dbref = FirebaseDatabase.DefaultInstance.RootReference;
            if (this.m_initCallback != null)
            {
                this.m_initCallback(true);
                this.m_initCallback = null;
            }
            this.m_initialize = true;
        }
    }

    /// <summary>
    /// Reports the current period's start stamp in milliseconds, or -1 when the read fails.
    /// </summary>
    public async void RequestTimeStamp(Action<long> callback)
    {
        DataSnapshot snap;
        try
        {
            snap = await m_dbref.Child(ScoreDataCreatedPath).GetValueAsync();
            if (snap != null)
            {
                if (callback != null)
                {
                    callback((long)snap.Value);
                }
            }
            else
            {
                if (callback != null)
                {
                    callback(-1);
                }
            }
        }
        catch (Exception)
        {
            if (callback != null)
            {
                callback(-1);
            }
        }
    }

    /// <summary>
    /// Refreshes server time first so the close check compares against the server clock, not the
    /// device clock.
    /// </summary>
    public void RequestScore(Action<bool, List<UserScore>, long> callback)
    {
        RequestServerTime(delegate (bool success, long timeStamp)
        {
            if (success)
            {
                // Firebase timestamps are milliseconds since the Unix epoch; a value of 90,000
                // gives the epoch plus 1 minute 30 seconds.
                DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                this.m_serverTime = epoch.AddMilliseconds(timeStamp);
                this.m_initServerTime = true;
                this.RequestScoreInternal(callback);
            }
            else if (callback != null)
            {
                // On failure the caller gets the list from the last successful load, with -1 as
                // the stamp.
                callback(false, this.m_userScores, -1L);
            }
        });
    }

    /// <summary>
    /// Loads the ranking for the current period and, when it has ended, archives it and opens a new
    /// one before calling back.
    /// </summary>
    private async void RequestScoreInternal(Action<bool, List<UserScore>, long> callback)
    {
        DataSnapshot snap;
        long createTimeStamp = 0L;
        bool isClose;
        try
        {
            snap = await m_dbref.Child(ScoreDataCreatedPath).GetValueAsync();

            // A missing start stamp means no period exists yet, so one is opened now.
            if (snap.Value == null)
            {
                await m_dbref.Child(ScoreDataCreatedPath).SetValueAsync(ServerValue.Timestamp);
            }
            // Read again because ServerValue.Timestamp is a placeholder the server resolves; only
            // the stored value holds the real number.
            snap = await m_dbref.Child(ScoreDataCreatedPath).GetValueAsync();
            if (snap.Value != null)
            {
                createTimeStamp = (long)snap.Value;
                this.CreateCloseTime((long)snap.Value);
                isClose = false;
                // Closed once the server time has passed the close time.
                if ((this.m_closeTime - this.m_serverTime).TotalSeconds < 0f)
                {
                    isClose = true;
                }

                snap = await this.m_dbref.Child(ScoreDataPath).GetValueAsync();
                // Cleared even when the period is closed, so a rollover returns an empty list.
                this.m_userScores.Clear();
                if (snap.Value != null && !isClose)
                {
                    foreach (DataSnapshot userData in snap.Children)
                    {
                        UserScore userScore = new UserScore((string)userData.Child("id").Value, (string)userData.Child("name").Value, (long)userData.Child("lv").Value, (string)userData.Child("co").Value, (string)userData.Child("url").Value, (long)userData.Child("score").Value, (long)userData.Child("date").Value);
                        this.m_userScores.Add(userScore);
                    }
                    // Standard competition ranking: scores 500, 400, 400, 300 get ranks 1, 2, 2,
                    // 4, because the rank only moves to i + 1 when the score changes.
                    this.m_userScores.Sort(new Comparison<UserScore>(this.CompareRanking));
                    long ranking = 0;
                    long preScore = -1L;
                    for (int i = 0; i < this.m_userScores.Count; i++)
                    {
                        if (preScore != this.m_userScores[i].score)
                        {
                            ranking = i + 1;
                        }
                        this.m_userScores[i].ranking = ranking;
                        preScore = this.m_userScores[i].score;
                    }
                }
                if (isClose)
                {
                    // Rollover: the whole event node, scores and start stamp, is copied over the
                    // previous backup, then removed and given a new start stamp.
                    snap = await m_dbref.Child(ScoreDataRoot).GetValueAsync();
                    if (snap != null)
                    {
                        await m_dbref.Child(ScoreDataBackupRootPath).SetRawJsonValueAsync(snap.GetRawJsonValue());
                    }
                    await snap.Reference.RemoveValueAsync();
                    await m_dbref.Child(ScoreDataCreatedPath).SetValueAsync(ServerValue.Timestamp);
                    snap = await m_dbref.Child(ScoreDataCreatedPath).GetValueAsync();
                    // Close time moves to the new period, but the callback still gets the start
                    // stamp read before rollover.
                    this.CreateCloseTime((long)snap.Value);
                }
                if (callback != null)
                {
                    callback(true, m_userScores, createTimeStamp);
                }
            }
        }
        catch (Exception exception)
        {
            // Any failure, including a cast of an unexpected value type, ends here and the caller
            // gets a null list.
            Debug.Log(exception.Message);
            if (callback != null)
            {
                callback(false, null, -1L);
            }
        }
    }

    /// <summary>
    /// Writes the server timestamp to a scratch node and reads it back, since that is how this
    /// class learns the server's clock.
    /// </summary>
    private async void RequestServerTime(Action<bool, long> callback)
    {
        DataSnapshot dataSnapshot;
        try
        {
            await this.m_dbref.Child(TimeStampPath).SetValueAsync(ServerValue.Timestamp);
            dataSnapshot = await this.m_dbref.Child(TimeStampPath).GetValueAsync();
        }
        catch (Exception)
        {
            dataSnapshot = null;
        }
        if (dataSnapshot == null || dataSnapshot.Value == null)
        {
            if (callback != null)
            {
                callback(false, -1L);
            }
        }
        else
        {
            if (callback != null)
            {
                callback(true, (long)dataSnapshot.Value);
            }
        }
    }

    /// <summary>
    /// Ranks the previous period and reports the player's rank only if the player is in it and has
    /// not yet claimed the reward.
    /// </summary>
    public async void RequestScoresBackup(string id, Action<bool, long> callback)
    {
        try
        {
            DataSnapshot snap = await this.m_dbref.Child(ScoreDataBackupPath).GetValueAsync();
            this.m_backups.Clear();
            if (snap.Value != null)
            {
                foreach (DataSnapshot dataSnapshot in snap.Children)
                {
                    UserScore userScore = new UserScore((string)dataSnapshot.Child("id").Value, (string)dataSnapshot.Child("name").Value, (long)dataSnapshot.Child("lv").Value, (string)dataSnapshot.Child("co").Value, (string)dataSnapshot.Child("url").Value, (long)dataSnapshot.Child("score").Value, (long)dataSnapshot.Child("date").Value);
                    // Presence of a "recv" child marks the reward as claimed; ReceiveReward writes
                    // it.
                    if (dataSnapshot.Child("recv").Value != null)
                    {
                        userScore.isReceiveReward = true;
                    }
                    else
                    {
                        userScore.isReceiveReward = false;
                    }
                    this.m_backups.Add(userScore);
                }
                this.m_backups.Sort(new Comparison<UserScore>(this.CompareRanking));
                long ranking = 0L;
                long preScore = -1L;
                UserScore myUserScore = null;
                for (int i = 0; i < this.m_backups.Count; i++)
                {
                    if (preScore != this.m_backups[i].score)
                    {
                        ranking = i + 1;
                    }
                    this.m_backups[i].ranking = ranking;
                    // If the id appears more than once, the last match after sorting is used.
                    if (this.m_backups[i].id == id)
                    {
                        myUserScore = this.m_backups[i];
                    }
                    preScore = this.m_backups[i].score;
                }
                if (myUserScore != null && !myUserScore.isReceiveReward)
                {
                    if (callback != null)
                    {
                        callback(true, myUserScore.ranking);
                    }
                }
                else if (callback != null)
                {
                    callback(false, -1L);
                }
            }
            else if (callback != null)
            {
                callback(false, -1L);
            }
        }
        catch (Exception)
        {
            if (callback != null)
            {
                callback(false, -1L);
            }
        }
    }

    /// <summary>
    /// Answers from the cached backup list without reading the database, so RequestScoresBackup
    /// must run first; returns -1 when the list is empty or the id is absent.
    /// </summary>
    public long GetRewardRanking(string id)
    {
        if (this.m_backups.Count == 0)
        {
            return -1L;
        }
        for (int i = 0; i < this.m_backups.Count; i++)
        {
            if (this.m_backups[i].id == id)
            {
                return this.m_backups[i].ranking;
            }
        }
        return -1L;
    }

    /// <summary>
    /// Sets "recv" on every backup entry for this id that lacks it; there is no callback, and
    /// entries without an id are skipped.
    /// </summary>
    public async void ReceiveReward(string id)
    {
        DataSnapshot snap = await this.m_dbref.Child(ScoreDataBackupPath).GetValueAsync();

        foreach (DataSnapshot dataSnapshot in snap.Children)
        {
            if (dataSnapshot != null)
            {
                string userId = (string)dataSnapshot.Child("id").Value;
                if (userId != null)
                {
                    if ((userId == id) && dataSnapshot.Child("recv").Value == null)
                    {
                        await this.m_dbref.Child(ScoreDataBackupPath).Child(dataSnapshot.Key).Child("recv")
                            .SetValueAsync(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sorts by descending score and treats ties as equal; List.Sort is not stable, so tied entries
    /// may appear in any order.
    /// </summary>
    private int CompareRanking(UserScore userScoreX, UserScore userScoreY)
    {
        if (userScoreX.score > userScoreY.score)
        {
            return -1;
        }
        if (userScoreX.score < userScoreY.score)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Rounds the start time down to the hour and adds 12 hours: a start at 09:47:30 closes at
    /// 21:00 the same day.
    /// </summary>
    private DateTime CreateCloseTime(long createdTimeStamp)
    {
        DateTime dateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        dateTime = dateTime.AddMilliseconds(createdTimeStamp);
        // The new DateTime has no kind set, but DateTime subtraction compares ticks only, so the
        // close check against UTC server time still lines up.
        this.m_closeTime = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day, dateTime.Hour, 0, 0);
        this.m_closeTime = this.m_closeTime.AddHours(12.0);
        return this.m_closeTime;
    }

    public DateTime GetCloseTime()
    {
        return this.m_closeTime;
    }

    /// <summary>
    /// Drops the submission without notice for a zero score, an empty id or before initialisation;
    /// date -1 is replaced by a server timestamp on write.
    /// </summary>
    public void AddScore(string id, string name, long level, string country, string url, long score)
    {
        if (score == 0L)
        {
            return;
        }
        if (string.IsNullOrEmpty(id))
        {
            return;
        }
        if (this.m_dbref == null)
        {
            return;
        }
        UserScore userScore = new UserScore(id, name, level, country, url, score, -1L);
        this.AddScore(userScore);
    }

    /// <summary>
    /// Firebase may run the transaction handler several times with fresh data, so it rebuilds the
    /// list from mutableData each time.
    /// </summary>
    public void AddScore(UserScore userScore)
    {
        this.m_dbref.Child(ScoreDataPath).RunTransaction(delegate (MutableData mutableData)
        {
            // Scores are stored as an array; an empty node starts a new list.
            List<object> list = mutableData.Value as List<object>;
            if (list == null)
            {
                list = new List<object>();
            }
            // With room left, a known player's entry is overwritten even by a lower score, and a
            // new player is appended.
            if (mutableData.ChildrenCount < MaxScores)
            {
                object existing = null;
                foreach (object entry in list)
                {
                    if (entry is Dictionary<string, object>)
                    {
                        string entryId = (string)((Dictionary<string, object>)entry)["id"];
                        long entryScore = (long)((Dictionary<string, object>)entry)["score"];
                        if (userScore.id == entryId)
                        {
                            existing = entry;
                        }
                    }
                }
                if (existing != null)
                {
                    Dictionary<string, object> existingEntry = (Dictionary<string, object>)existing;
                    existingEntry["score"] = userScore.score;
                    existingEntry["lv"] = userScore.lv;
                    existingEntry["date"] = ServerValue.Timestamp;
                    existingEntry["name"] = userScore.name;
                    existingEntry["url"] = userScore.url;
                }
                else
                {
                    list.Add(new Dictionary<string, object>
                    {
                        {
                            "id",
                            userScore.id
                        },
                        {
                            "name",
                            userScore.name
                        },
                        {
                            "lv",
                            userScore.lv
                        },
                        {
                            "co",
                            userScore.country
                        },
                        {
                            "url",
                            userScore.url
                        },
                        {
                            "score",
                            userScore.score
                        },
                        {
                            "date",
                            ServerValue.Timestamp
                        }
                    });
                }
            }
            else
            {
                // With the list full, a known player's entry changes only on a strictly higher
                // score; otherwise the transaction aborts.
                object existing = null;
                bool isHigherScore = false;
                foreach (object entry in list)
                {
                    if (entry is Dictionary<string, object>)
                    {
                        string entryId = (string)((Dictionary<string, object>)entry)["id"];
                        long entryScore = (long)((Dictionary<string, object>)entry)["score"];
                        if (userScore.id == entryId)
                        {
                            existing = entry;
                            if (entryScore < userScore.score)
                            {
                                isHigherScore = true;
                            }
                        }
                    }
                }
                if (existing != null)
                {
                    if (isHigherScore)
                    {
                        Dictionary<string, object> existingEntry = (Dictionary<string, object>)existing;
                        existingEntry["score"] = userScore.score;
                        existingEntry["lv"] = userScore.lv;
                        existingEntry["date"] = ServerValue.Timestamp;
                    }
                    else
                    {
                        return TransactionResult.Abort();
                    }
                }
                else
                {
                    // A new player replaces the lowest entry: with a lowest of 120, a score of 150
                    // or 120 replaces it, while 100 aborts.
                    long lowestScore = long.MaxValue;
                    object lowest = null;
                    foreach (object entry in list)
                    {
                        if (entry is Dictionary<string, object>)
                        {
                            long entryScore = (long)((Dictionary<string, object>)entry)["score"];
                            if (entryScore < lowestScore)
                            {
                                lowestScore = entryScore;
                                lowest = entry;
                            }
                        }
                    }
                    if (lowestScore > userScore.score)
                    {
                        return TransactionResult.Abort();
                    }
                    Dictionary<string, object> lowestEntry = (Dictionary<string, object>)lowest;
                    lowestEntry["id"] = userScore.id;
                    lowestEntry["name"] = userScore.name;
                    lowestEntry["lv"] = userScore.lv;
                    lowestEntry["co"] = userScore.country;
                    lowestEntry["url"] = userScore.url;
                    lowestEntry["score"] = userScore.score;
                    lowestEntry["date"] = ServerValue.Timestamp;
                }
            }
            // The whole array is written back, so every entry in it is stored again on success.
            mutableData.Value = list;
            return TransactionResult.Success(mutableData);
        }).ContinueWith(delegate (Task<DataSnapshot> task)
        {
            // Only logs the outcome; callers get no result from AddScore.
            Debug.Log(string.Format("AddScore::IsCompleted:{0} IsCanceled:{1} IsFaulted:{2}", task.IsCompleted, task.IsCanceled, task.IsFaulted));
        });
    }

    /// <summary>
    /// One ranking row, serializable so the two lists show in the Inspector; ranking is filled
    /// after sorting and isReceiveReward only from the backup node.
    /// </summary>
    [Serializable]
    public class UserScore
    {
        public UserScore(string id, string name, long lv, string country, string url, long score, long date)
        {
            this.id = id;
            this.name = name;
            this.lv = lv;
            this.country = country;
            this.url = url;
            this.score = score;
            this.date = date;
        }

        public string id;
        public long ranking;
        public string name;
        public long lv;
        public string country;
        public string url;
        public long score;
        public long date;
        public bool isReceiveReward;
    }
}
