/*
 * Shows a two-row bowling scoreboard for a multiplayer result, with one row for the local player
 * and one for the opponent. Init builds both rows from frame prefabs once. While doing so it
 * collects the opponent row's frame-number labels through AddFrameNum, so the owner can number
 * them 1, 2, 3 and so on. UpdateMe and UpdateOpponet then copy a BowlingScore into the matching
 * row, and UpdateMe also writes the local total to a separate label. Init must run before any
 * update, because the updates index frames that Init creates.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UIMultiResultScore : MonoBehaviour
{
    /// <summary>
    /// Text slots of one built frame: per-throw marks in Scores, the frame total in FinalScore, and
    /// a PlayNotice object. Scores holds two entries for normal frames and three for the last
    /// frame.
    /// </summary>
    [System.Serializable]
    public class Frame
    {
        [SerializeField]
        private Text m_Score;
        [SerializeField]
        private GameObject m_PlayNotice;
        [SerializeField]
        private List<Text> m_Scores = new List<Text>();

        public List<Text> Scores { get => m_Scores; set => m_Scores = value; }
        public Text FinalScore { get => m_Score; set => m_Score = value; }
        public GameObject PlayNotice { get => m_PlayNotice; set => m_PlayNotice = value; }

        /// <summary>
        /// Only the PlayNotice object is toggled; the score texts stay visible either way.
        /// </summary>
        public void SetActive(bool isActive)
        {
            if (isActive)
            {
                PlayNotice.SetActive(true);
            }
            else
            {
                PlayNotice.SetActive(false);
            }
        }
    }

    [System.Serializable]
    public class Player
    {
        [SerializeField]
        private GameObject m_Root;
        [SerializeField]
        private GameObject m_RootFrames;
        [SerializeField]
        private Text m_TotalScore;
        [SerializeField]
        private GameObject m_FirstFramePrefab;
        [SerializeField]
        private GameObject m_LastFramePrefab;

        private List<Frame> m_Frames = new List<Frame>();

        public List<Frame> Frame { get => m_Frames; set => m_Frames = value; }

        public void SetActive(bool active)
        {
            m_Root.SetActive(active);
        }

        /// <summary>
        /// Builds frames only while the list is empty, so a second call leaves the existing frames
        /// and their texts unchanged. When owner is given, it receives each frame's FrameNum label
        /// in frame order.
        /// </summary>
        public void Init(int frameCount, UIMultiResultScore owner = null)
        {
            if (m_Frames.Count == 0)
            {
                for (int i = 0; i < frameCount; i++)
                {
                    GameObject newObject = null;
                    // Every frame but the last uses the first prefab with two throw slots, and the
                    // last uses the other prefab with three. With frameCount 10, frames 0 to 8 get
                    // two slots and frame 9 gets three.
                    if (i < frameCount - 1)
                    {
                        newObject = SingletonMonoBehaviour<ResourceManager>.Instance.Instantiate(m_FirstFramePrefab, m_RootFrames.transform, false);
                        Frame frame = new Frame();
                        frame.PlayNotice = UtilFind.GetGameObjectInChildren(newObject, "PlayNotice");
                        frame.Scores.Add(UtilFind.GetComponentInChildren<Text>(newObject, "Score1"));
                        frame.Scores.Add(UtilFind.GetComponentInChildren<Text>(newObject, "Score2"));
                        frame.FinalScore = UtilFind.GetComponentInChildren<Text>(newObject, "FinalScore");
                        if (owner != null)
                        {
                            owner.AddFrameNum(UtilFind.GetComponentInChildren<Text>(newObject, "FrameNum"));
                        }
                        m_Frames.Add(frame);
                    }
                    else
                    {
                        newObject = SingletonMonoBehaviour<ResourceManager>.Instance.Instantiate(m_LastFramePrefab, m_RootFrames.transform, false);
                        Frame frame = new Frame();
                        frame.PlayNotice = UtilFind.GetGameObjectInChildren(newObject, "PlayNotice");
                        frame.Scores.Add(UtilFind.GetComponentInChildren<Text>(newObject, "Score1"));
                        frame.Scores.Add(UtilFind.GetComponentInChildren<Text>(newObject, "Score2"));
                        frame.Scores.Add(UtilFind.GetComponentInChildren<Text>(newObject, "Score3"));
                        frame.FinalScore = UtilFind.GetComponentInChildren<Text>(newObject, "FinalScore");
                        if (owner != null)
                        {
                            owner.AddFrameNum(UtilFind.GetComponentInChildren<Text>(newObject, "FrameNum"));
                        }
                        m_Frames.Add(frame);
                    }
                }

                // Blanks every throw and frame total, so a fresh row shows empty frames with a
                // total of 0.
                for (int i = 0; i < m_Frames.Count; i++)
                {
                    Frame frame = m_Frames[i];
                    frame.FinalScore.text = string.Empty;
                    for (int j = 0; j < m_Frames[i].Scores.Count; j++)
                    {
                        m_Frames[i].Scores[j].text = string.Empty;
                    }
                }
                m_TotalScore.text = "0";
            }
        }

        /// <summary>
        /// Expects the row to hold at least as many frames as score.Frames, since it indexes
        /// m_Frames by the same position.
        /// </summary>
        public void UpdateUI(BowlingScore score)
        {
            for (int i = 0; i < score.Frames.Count; i++)
            {
                // GetUIScore takes a 1-based frame number, hence i + 1. Each returned string goes
                // into the throw slot at the same position.
                List<string> uiScores = score.GetUIScore(i + 1);
                for (int j = 0; j < uiScores.Count; j++)
                {
                    m_Frames[i].Scores[j].text = uiScores[j];
                }

                // A frame total is written only once the frame is marked as recorded, so
                // unfinished frames keep their blank or earlier total.
                if (score.Frames[i].IsRecord)
                {
                    m_Frames[i].FinalScore.text = score.Frames[i].FinalScore.ToString();
                }
            }
            m_TotalScore.text = score.TotalScore.ToString();
        }
    }

    [SerializeField]
    private Player m_Me;
    [SerializeField]
    private Player m_Opponet;
    [SerializeField]
    private Text m_MeTotal;

    private List<Text> m_FrameNums = new List<Text>();

    public void AddFrameNum(Text num)
    {
        m_FrameNums.Add(num);
    }

    /// <summary>
    /// Clearing first drops labels from an earlier Init. Only the opponent row is given this owner,
    /// so labels are collected only when that row is built during this call. If the row already
    /// existed, the numbering loop has nothing to do.
    /// </summary>
    public void Init(int frameCount)
    {
        m_FrameNums.Clear();
        m_Me.Init(frameCount);
        m_Opponet.Init(frameCount, this);
        for (int i = 0; i < m_FrameNums.Count; i++)
        {
            m_FrameNums[i].text = (i + 1).ToString();
        }
    }

    public void SetActive(bool isActive)
    {
        if (isActive)
        {
            m_Me.SetActive(true);
            m_Opponet.SetActive(true);
        }
        else
        {
            m_Me.SetActive(false);
            m_Opponet.SetActive(false);
        }
    }

    /// <summary>
    /// Updates the local row and mirrors its total into m_MeTotal; the opponent update has no such
    /// extra label.
    /// </summary>
    public void UpdateMe(BowlingScore score)
    {
        m_Me.UpdateUI(score);
        m_MeTotal.text = score.TotalScore.ToString();
    }

    public void UpdateOpponet(BowlingScore score)
    {
        m_Opponet.UpdateUI(score);
    }
}
