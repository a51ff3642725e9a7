/*
 * Records and replays object motion for a bowling game, sampling each tracked object's position
 * and rotation into keyframes grouped by frame, turn and tag. Init(maxFrame) must run before
 * recording, since RecordStart indexes the frame list with the 1-based frame number. RecordStart
 * opens a turn and its first track, RecordAdd and RecordEvent extend that turn, Update samples
 * every RecordAnimInterval seconds, and RecordEnd stops sampling. Save(score) keeps a finished
 * game and Save() writes it as compressed JSON under the Bot resources folder. Load replaces the
 * frame list with such a file, chosen by name or by average score, and GetTurnData reads it back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class ReplayManager : SingletonMonoBehaviour<ReplayManager>
{
    #region 클래스
    
    /// <summary>
    /// One tracked object's motion within a turn: its tag, its start offset in seconds from the
    /// turn start, its sampled keyframes and its named events; the JsonProperty names shorten the
    /// keys in the saved JSON to one or two letters.
    /// </summary>
    [System.Serializable]
    public class AnimData
    {
        public struct QuaternionData
        {
            public float x { get; set; }
            public float y { get; set; }
            public float z { get; set; }
            public float w { get; set; }
        }
        
        /// <summary>
        /// Both setters round to two decimals, so an x of 1.23456 is stored as Mathf.Round(123.456)
        /// / 100 = 1.23 and reads back that way.
        /// </summary>
        public class KeyFrame
        {
            private Vector3 m_Position;
            private Quaternion m_Rotation;
            private QuaternionData m_RotationData;
            
            [JsonProperty(PropertyName = "P")]
            public Vector3 Position
            {
                get { return m_Position; }
                set
                {
                    m_Position = value;
                    m_Position.x = Mathf.Round(m_Position.x * 100) / 100;
                    m_Position.y = Mathf.Round(m_Position.y * 100) / 100;
                    m_Position.z = Mathf.Round(m_Position.z * 100) / 100;
                }
            }
            
            /// <summary>
            /// Excluded from JSON; on load it is rebuilt from the rounded components when the
            /// serializer assigns RotationData.
            /// </summary>
            [JsonIgnore]
            public Quaternion Rotation
            {
                get { return m_Rotation; }
                set { m_Rotation = value; }
            }
            
            [JsonProperty(PropertyName = "R")]
            public QuaternionData RotationData
            {
                get { return m_RotationData; }
                set
                {
                    m_RotationData = value;
                    m_RotationData.x = Mathf.Round(m_RotationData.x * 100) / 100;
                    m_RotationData.y = Mathf.Round(m_RotationData.y * 100) / 100;
                    m_RotationData.z = Mathf.Round(m_RotationData.z * 100) / 100;
                    m_RotationData.w = Mathf.Round(m_RotationData.w * 100) / 100;
                    // Built from the rounded components as they are, so a live recording holds the
                    // same rotation a loaded replay will.
                    var rot = Quaternion.identity;
                    rot.Set(m_RotationData.x, m_RotationData.y, m_RotationData.z, m_RotationData.w);
                    m_Rotation = rot;
                }
            }
        }
        
        public class Event
        {
            private float m_Time;
            private string m_EventName;
            
            [JsonProperty(PropertyName = "T")]
            public float Time
            {
                get { return m_Time; }
                set
                {
                    m_Time = value;
                    // Rounds to milliseconds: 0.73456 becomes Mathf.Round(734.56) / 1000 = 0.735.
                    m_Time = Mathf.Round(m_Time * 1000) / 1000;
                }
            }
            [JsonProperty(PropertyName = "E")]
            public string EventName
            {
                get { return m_EventName; }
                set { m_EventName = value; }
            }
        }
        
        private float m_StartTime = 0;
        /// <summary>
        /// Tag carries no JsonProperty, so it is saved under its own name.
        /// </summary>
        private string m_Tag = string.Empty;
        private List<KeyFrame> m_KeyFrames = new List<KeyFrame>();
        private List<Event> m_Events = new List<Event>();
        
        public string Tag
        {
            get { return m_Tag; }
            set { m_Tag = value; }
        }
        
        [JsonProperty(PropertyName = "St")]
        public float StartTime
        {
            get { return m_StartTime; }
            set { m_StartTime = value; }
        }
        
        [JsonProperty(PropertyName = "Ke")]
        public List<KeyFrame> KeyFrames
        {
            get { return m_KeyFrames; }
            set { m_KeyFrames = value; }
        }
        
        [JsonProperty(PropertyName = "Ev")]
        public List<Event> Events
        {
            get { return m_Events; }
            set { m_Events = value; }
        }
    }

    /// <summary>
    /// 턴정보
    /// </summary>
    [System.Serializable]
    public class TurnData
    {
        private List<AnimData> m_AnimDatas = new List<AnimData>();
        
        public List<AnimData> AnimDatas
        {
            get { return m_AnimDatas; }
            set { m_AnimDatas = value; }
        }

        /// <summary>
        /// Returns the first track whose tag matches exactly, or null when the turn has none with
        /// that tag.
        /// </summary>
        public AnimData GetAnimData(string tag)
        {
            for (int i = 0; i < m_AnimDatas.Count; i++)
            {
                if (m_AnimDatas[i].Tag == tag)
                {
                    return m_AnimDatas[i];
                }
            }

            return null;
        }
    }
    
    private class FrameData
    {
        private List<TurnData> m_TurnDatas = new List<TurnData>();
        
        public List<TurnData> TurnDatas
        {
            get { return m_TurnDatas; }
            set { m_TurnDatas = value; }
        }
    }

    /// <summary>
    /// Pairs a track being recorded with the object Update samples into it.
    /// </summary>
    private class RecordInfo
    {
        public AnimData AnimData;
        public GameObject Target;
        public Vector3 OldPos = Vector3.zero;
        public Vector3 OldRot = Vector3.zero;
    }
    
    [SerializeField]
    private bool m_IsRecord;
    
    /// <summary>
    /// One entry per bowling frame, created by Init and indexed by frame number minus one; Load
    /// swaps in the list from a file.
    /// </summary>
    private List<FrameData> m_FrameDatas = new List<FrameData>();
    
    private TurnData m_CurTurnData;
    
    private List<RecordInfo> m_RecordInfos = new List<RecordInfo>();
    
    //녹화 시간
    public static float RecordAnimInterval = 0.125f;
    
    //경과 시간
    private float m_RecordElapsedTime = 0;
    private float m_SaveElapsedTime = 0;
    
    [SerializeField]
    private string m_TestBotName = string.Empty;
    
    private SaveData m_SaveData = new SaveData();
    
    /// <summary>
    /// Starts true, so Update runs before any RecordStart, but with no RecordInfos it adds nothing;
    /// RecordEnd clears it and RecordStart sets it again.
    /// </summary>
    private bool m_IsRecordStart = true;
    
    /// <summary>
    /// The whole replay file: the frames, the final score and the sampling interval in force when
    /// recording, so playback can use the same spacing.
    /// </summary>
    private class SaveData
    {
        public List<ReplayManager.FrameData> frameDatas;
        public BowlingScore score;
        public float animInterval;
    }
    
    #endregion

    public bool IsRecord
    {
        get { return m_IsRecord; }
        set { m_IsRecord = value; }
    }
    
    public override void Init()
    {

    }
    
    /// <summary>
    /// Appends maxFrame empty frames to the existing list, so a second call lengthens the list
    /// rather than resetting it.
    /// </summary>
    public void Init(int maxFrame)
    {
        for (var i = 0; i < maxFrame; i++)
        {
            FrameData frameData = new FrameData();
            m_FrameDatas.Add(frameData);
        }
    }

    #region 녹화

    /// <summary>
    /// Starts a new turn in the given 1-based frame and makes it current for RecordAdd. It resets
    /// both clocks and the tracked list, so tracks from earlier turns stop being sampled. The first
    /// keyframe is taken at once, giving each track a pose at time zero before Update's first
    /// sample.
    /// </summary>
    public void RecordStart(GameObject target, string tag, int frame, int turn)
    {
        int frameIndex = frame - 1;
        
        m_IsRecordStart = true;

        TurnData turnData = new TurnData();

        AnimData animData = new AnimData();
        animData.StartTime = 0;
        animData.Tag = tag;

        turnData.AnimDatas.Add(animData);
        
        // Turns are appended, so the order of RecordStart calls within a frame sets the turn
        // numbers GetTurnData later uses.
        m_FrameDatas[frameIndex].TurnDatas.Add(turnData);

        m_CurTurnData = turnData;

        m_RecordElapsedTime = 0;
        m_SaveElapsedTime = 0;
        
        m_RecordInfos.Clear();
        
        RecordInfo info = new RecordInfo();
        info.AnimData = animData;
        info.Target = target;
            
        m_RecordInfos.Add(info);
        
        AnimData.KeyFrame keyFrame = new AnimData.KeyFrame();
        keyFrame.Position = info.Target.transform.position;
        keyFrame.RotationData = new AnimData.QuaternionData() {
            x = info.Target.transform.rotation.x,
            y = info.Target.transform.rotation.y,
            z = info.Target.transform.rotation.z,
            w = info.Target.transform.rotation.w
        };
        
        info.AnimData.KeyFrames.Add(keyFrame);
    }

    /// <summary>
    /// Ignored after RecordEnd. The event time counts seconds since RecordStart, not since the
    /// track's own StartTime.
    /// </summary>
    public void RecordEvent(string tag, string eventName)
    {
        if(m_IsRecordStart == false)
        {
            return;
        }
        
        AnimData animData = null;
            
        // No break, so when several tracks share the tag the last one added gets the event; an
        // unknown tag records nothing.
        for (int i = 0; i < m_RecordInfos.Count; i++)
        {
            if (m_RecordInfos[i].AnimData.Tag == tag)
            {
                animData = m_RecordInfos[i].AnimData;
            }
        }

        if (animData != null)
        {
            AnimData.Event animEvent = new AnimData.Event();
            animEvent.Time = m_RecordElapsedTime;
            animEvent.EventName = eventName;
            animData.Events.Add(animEvent);
        }
    }
    
    /// <summary>
    /// Adds a track to the current turn mid-recording, with StartTime set to the seconds since
    /// RecordStart; a prior RecordStart must have set m_CurTurnData.
    /// </summary>
    public void RecordAdd(GameObject target, string tag)
    {
        if(m_IsRecordStart == false)
        {
            return;
        }
            
        AnimData animData = new AnimData();
        animData.Tag = tag;
        animData.StartTime = m_RecordElapsedTime;
        m_CurTurnData.AnimDatas.Add(animData);
        
        RecordInfo info = new RecordInfo();
        info.AnimData = animData;
        info.Target = target;
        
        m_RecordInfos.Add(info);
        
        AnimData.KeyFrame keyFrame = new AnimData.KeyFrame();
        
        keyFrame.Position = info.Target.transform.position;
        keyFrame.RotationData = new AnimData.QuaternionData() {
            x = info.Target.transform.rotation.x,
            y = info.Target.transform.rotation.y,
            z = info.Target.transform.rotation.z,
            w = info.Target.transform.rotation.w
        };
        
        info.AnimData.KeyFrames.Add(keyFrame);
    }
    
    public void RecordEnd()
    {
        m_IsRecordStart = false;
    }

    public void Save(BowlingScore score)
    {
        // Only a game that IsGameEnd(5) reports as finished is kept, and the frame list is stored
        // by reference rather than copied.
        if (score.IsGameEnd(5) == false)
        {
            return;
        }

        m_SaveData.frameDatas = m_FrameDatas;
        m_SaveData.score = score;
        m_SaveData.animInterval = RecordAnimInterval;
    }

    /// <summary>
    /// Writes at most once per stored score: clearing it after writing makes a repeat call do
    /// nothing until Save(score) stores another game.
    /// </summary>
    public void Save()
    {
        if (m_SaveData.score != null)
        {
            SaveByEditor();
            m_SaveData.score = null;
        }
    }

    #endregion

    #region 재생

    public void Load(int average)
    {
        // A bot name set in the inspector takes precedence over the score-based pick.
        if (m_TestBotName != string.Empty)
        {
            LoadByEditor(m_TestBotName);
        }
        else
        {
            LoadByScore(average);
        }
    }
    
    /// <summary>
    /// Both arguments are 1-based. A turn past those recorded gives null, while a frame outside the
    /// list throws from the list indexer.
    /// </summary>
    public TurnData GetTurnData(int frame, int turn)
    {
        int frameIndex = frame - 1;
        int turnIndex = turn - 1;

        if (m_FrameDatas[frameIndex].TurnDatas.Count > turnIndex)
        {
            return m_FrameDatas[frameIndex].TurnDatas[turnIndex];
        }
        else
        {
            turnIndex = 1;
        }

        return null;
    }

    /// <summary>
    /// Before any Save(score) or Load, m_SaveData is the instance from its initializer, whose
    /// animInterval is 0, so this returns 0 then.
    /// </summary>
    public float GetAnimInterval()
    {
        if (m_SaveData != null)
        {
            return m_SaveData.animInterval;
        }
        return RecordAnimInterval;
    }

    #endregion

    private void Update()
    {
        if (m_IsRecordStart == true)
        {
            // Subtracting the interval instead of zeroing keeps the leftover time, and at most one
            // sample is taken per Update. With 0.125 and a steady deltaTime of 0.1 the clock reads
            // 0, 0.1 and 0.2, so the first sample after the opening one comes on the third Update
            // and leaves 0.075.
            if (m_SaveElapsedTime >= RecordAnimInterval)
            {
                m_SaveElapsedTime -= RecordAnimInterval;
                
                for (int i = 0; i < m_RecordInfos.Count; ++i)
                {
                    AnimData.KeyFrame keyFrame = new AnimData.KeyFrame();
                    
                    keyFrame.Position = m_RecordInfos[i].Target.transform.position;
                    keyFrame.RotationData = new AnimData.QuaternionData() {
                        x = m_RecordInfos[i].Target.transform.rotation.x,
                        y = m_RecordInfos[i].Target.transform.rotation.y,
                        z = m_RecordInfos[i].Target.transform.rotation.z,
                        w = m_RecordInfos[i].Target.transform.rotation.w
                    };
                    
                    m_RecordInfos[i].AnimData.KeyFrames.Add(keyFrame);
                }
            }
            
            // m_RecordElapsedTime feeds event times and RecordAdd start offsets, while
            // m_SaveElapsedTime only paces the sampling.
            m_RecordElapsedTime += Time.deltaTime;
            m_SaveElapsedTime += Time.deltaTime;
        }
    }

    public string GetLocalPath()
    {
        // Built from the process's current directory, so written files land in the project's
        // Resources/Bot folder, where LoadByScore and LoadByEditor find them through
        // Resources.Load.
        return System.IO.Directory.GetCurrentDirectory() + "/Assets/Resources/Bot/";
    }

    /// <summary>
    /// bot_list is a JSON array of resource names whose text before the first underscore is a
    /// score, matching the names SaveByEditor writes. The first entry in list order whose score is
    /// at least the average sets the target score, and one file with that score is picked at
    /// random. With 150_00, 150_01 and 200_00 listed, an average of 160 gives 200_00 and an average
    /// of 120 gives one of the two 150 files.
    /// </summary>
    private void LoadByScore(int score)
    {
        var ta = Resources.Load ("Bot/bot_list") as TextAsset;
        
        var targetBotList = JsonConvert.DeserializeObject<List<string>>(ta.text);
        
        string selectedFile = string.Empty;
        int selectedScore = 0;
        
        for (int i = 0; i < targetBotList.Count; i++)
        {
            string path = targetBotList[i];
            
            var names = path.Split('_');
            // Assigned on every pass, so when no entry reaches the average the loop ends holding
            // the last entry's score and the pick comes from that group; an average of 250 with
            // the list above gives 200_00.
            selectedScore = int.Parse(names[0]);

            if (score <= selectedScore)
            {
                selectedFile = path;
                break;
            }
        }

        var searchedList = new List<string>();
        
        for (int i = 0; i < targetBotList.Count; i++)
        {
            string path = targetBotList[i];
            
            var names = path.Split('_');
            int fileScore = int.Parse(names[0]);

            if (selectedScore == fileScore)
            {
                searchedList.Add(targetBotList[i]);
            }
        }

        if (searchedList.Count > 0)
        {
            selectedFile = searchedList[Random.Range(0, searchedList.Count)];
        }
        
        if (selectedFile == string.Empty)
        {
            selectedFile = targetBotList[targetBotList.Count - 1];
        }
        
        ta = Resources.Load ("Bot/" + selectedFile) as TextAsset;
        // The resource text holds the compressed JSON SaveByEditor writes, so it is decompressed
        // before parsing.
        string data = UtilSharpZip.Decompress(ta.text);
        
        m_SaveData = JsonConvert.DeserializeObject<SaveData>(data);
        // Replaces the list Init built, so playback frame numbers follow the file's frames.
        m_FrameDatas = m_SaveData.frameDatas;
    }

    private void LoadByEditor(string botName)
    {
        var ta = Resources.Load ("Bot/" + botName) as TextAsset;
        string data = UtilSharpZip.Decompress(ta.text);
        
        m_SaveData = JsonConvert.DeserializeObject<SaveData>(data);
        m_FrameDatas = m_SaveData.frameDatas;
    }
    
    private void SaveByEditor()
    {
        var replaydata = JsonConvert.SerializeObject(m_SaveData);
        
        string compress = UtilSharpZip.Compress(replaydata);
        
        // Tries suffixes 00 to 09 and writes to the first free one, so a total of 187 with 187_00
        // and 187_01 present goes to 187_02.txt; once all ten exist nothing is written.
        for (var i = 0; i < 10; i++)
        {
            var path = GetLocalPath() + m_SaveData.score.TotalScore.ToString() + "_" + string.Format("{0:00}", i) + ".txt";
            
            if (UtilFile.IsExist(path))
                continue;
            
            UtilFile.Write(path, compress);
            
            break;
        }
    }
}
