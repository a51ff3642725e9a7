/*
 * Shows the final scoreboard. Init builds the per-frame widgets only when the frame list is empty,
 * so later calls reuse them and just clear the texts. UpdateScore writes each roll as its plain
 * number, not as the formatted marks the play scoreboard uses. It then sets the frame totals and
 * the overall total directly, with no animation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UISingleResultScore : MonoBehaviour
{
    private GameObject m_Root;
    [SerializeField] private Text m_TotalScore;
    /// <summary>
    /// If this list already holds entries, Init keeps them and builds no new frames.
    /// </summary>
    [SerializeField] private List<Frame> m_Frames;
    [SerializeField] private GameObject m_FirstFramePrefab;
    [SerializeField] private GameObject m_LastFramePrefab;
    [SerializeField] private GameObject m_RootFrames;

    public void Init(int frameCount)
    {
        // Frames are built only once; calling Init again with a different frameCount does not
        // change how many there are.
        if (m_Frames.Count == 0)
        {
            for (int i = 0; i < frameCount; i++)
            {
                GameObject inst = null;
                // As on the play scoreboard, the last frame gets three roll slots and the others
                // two. The copies are not switched on here, so each keeps its prefab's active
                // state.
                if (i < frameCount - 1)
                {
                    inst =
                        SingletonMonoBehaviour<ResourceManager>.Instance.Instantiate(m_FirstFramePrefab,
                            m_RootFrames.transform, false);
                    Frame frame = new Frame();
                    frame.CurFrame = UtilFind.GetComponentInChildren<Text>(inst, "FrameNum");
                    frame.PlayNotice = UtilFind.GetGameObjectInChildren(inst, "PlayNotice");
                    frame.DetailScore.Add(UtilFind.GetComponentInChildren<Text>(inst, "DetailScore1"));
                    frame.DetailScore.Add(UtilFind.GetComponentInChildren<Text>(inst, "DetailScore2"));
                    frame.Score = UtilFind.GetComponentInChildren<Text>(inst, "TotalScore");
                    m_Frames.Add(frame);
                }
                else
                {
                    inst =
                        SingletonMonoBehaviour<ResourceManager>.Instance.Instantiate(m_LastFramePrefab,
                            m_RootFrames.transform, false);
                    Frame frame = new Frame();
                    frame.CurFrame = UtilFind.GetComponentInChildren<Text>(inst, "FrameNum");
                    frame.PlayNotice = UtilFind.GetGameObjectInChildren(inst, "PlayNotice");
                    frame.DetailScore.Add(UtilFind.GetComponentInChildren<Text>(inst, "DetailScore1"));
                    frame.DetailScore.Add(UtilFind.GetComponentInChildren<Text>(inst, "DetailScore2"));
                    frame.DetailScore.Add(UtilFind.GetComponentInChildren<Text>(inst, "DetailScore3"));
                    frame.Score = UtilFind.GetComponentInChildren<Text>(inst, "TotalScore");
                    m_Frames.Add(frame);
                }
                
            }
        }

        // Runs on every Init, clearing each frame's number, roll slots and total, including frames
        // that were reused.
        for (int i = 0; i < m_Frames.Count; i++)
        {
            var frame = m_Frames[i];
            frame.CurFrame.text = (i + 1).ToString();
            frame.Score.text = string.Empty;
            for (int j = 0; j < m_Frames[i].DetailScore.Count; j++)
            {
                m_Frames[i].DetailScore[j].text = string.Empty;
            }
        }

        // Unlike the play scoreboard, this text has no null check, so it must be assigned.
        m_TotalScore.text = "0";
    }

    public void SetActive(bool isActive)
    {
        if (isActive)
        {
            m_Root.SetActive(true);
        }
        else
        {
            m_Root.SetActive(false);
        }
    }

    /// <summary>
    /// Frame i writes into m_Frames[i], so the score must not have more frames than were built.
    /// Each frame's Scores must fit its slots, which is two, or three for the last frame.
    /// </summary>
    public void UpdateScore(BowlingScore score)
    {
        for (int i = 0; i < score.Frames.Count; i++)
        {
            for (int j = 0; j < score.Frames[i].Scores.Count; j++)
            {
                m_Frames[i].DetailScore[j].text = score.Frames[i].Scores[j].ToString();
            }

            // Only recorded frames get a total; an unrecorded frame keeps whatever its total text
            // already held.
            if (score.Frames[i].IsRecord)
            {
                m_Frames[i].Score.text = score.Frames[i].FinalScore.ToString();
            }
        }

        m_TotalScore.text = score.TotalScore.ToString();
    }

    [System.Serializable]
    public class Frame
    {
        [SerializeField] private Text m_Score;
        [SerializeField] private Text m_CurFrame;
        [SerializeField] private GameObject m_PlayNotice;
        [SerializeField] private List<Text> m_DetailScores = new List<Text>();

        public List<Text> DetailScore
        {
            get => m_DetailScores;
            set => m_DetailScores = value;
        }

        public Text Score
        {
            get => m_Score;
            set => m_Score = value;
        }

        public Text CurFrame
        {
            get => m_CurFrame;
            set => m_CurFrame = value;
        }

        public GameObject PlayNotice
        {
            get => m_PlayNotice;
            set => m_PlayNotice = value;
        }

        /// <summary>
        /// Works like the play scoreboard's frame toggle, with white or 91/255 alpha on the number,
        /// but without the blinking notice.
        /// </summary>
        public void SetActive(bool isActive)
        {
            if (isActive)
            {
                if (CurFrame != null)
                {
                    CurFrame.color = Color.white;
                }
                PlayNotice.SetActive(true);
            }
            else
            {
                if (CurFrame != null)
                {
                    CurFrame.color = new Color(CurFrame.color.r, CurFrame.color.g, CurFrame.color.b, 91.0f/255.0f);
                }
                PlayNotice.SetActive(false);
            }
        }
    }
}
