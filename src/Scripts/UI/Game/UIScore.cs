/*
 * Shows a bowling scorecard. Init builds or reuses one Frame per bowling frame and clears its
 * texts, SetFrame highlights the frame being played, and UpdateScore copies roll and frame totals
 * from a BowlingScore into the matching Frame. Frames are matched by list index, so frame i of the
 * score writes to m_Frames[i] and roll j writes to its DetailScore[j]. Init has to run before the
 * other calls so the list is populated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIScore : MonoBehaviour
{
    /// <summary>
    /// Holds the text references of one frame cell, either set in the inspector or found by child
    /// name when Init instantiates a prefab.
    /// </summary>
    [Serializable]
    public class Frame
    {
        [SerializeField]
        private Text m_CompleteScore;
        [SerializeField]
        private Text m_CurFrame;
        [SerializeField]
        private GameObject m_PlayNotice;
        [SerializeField]
        private List<Text> m_DetailScores = new List<Text>();

        public List<Text> DetailScore
        {
            get { return m_DetailScores; }
            set { m_DetailScores = value; }
        }

        public Text CompleteScore
        {
            get { return m_CompleteScore; }
            set { m_CompleteScore = value; }
        }

        public Text CurFrame
        {
            get { return m_CurFrame; }
            set { m_CurFrame = value; }
        }

        public GameObject PlayNotice
        {
            get { return m_PlayNotice; }
            set { m_PlayNotice = value; }
        }
        /// <summary>
        /// The current frame gets full white; the others keep their colour but drop alpha to
        /// 91/255, about 36 %, and hide the play notice.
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
                    CurFrame.color = new Color(CurFrame.color.r, CurFrame.color.g, CurFrame.color.b, 91f / 255f);
                }

                PlayNotice.SetActive(false);
            }
        }
    }

    private GameObject m_Root;

    [SerializeField]
    private Text m_TotalScore;
    [SerializeField]
    private List<Frame> m_Frames;
    [SerializeField]
    private GameObject m_FirstFramePrefab;  //처음 ~ 6프레임 까지 사용
    [SerializeField]
    private GameObject m_LastFramePrefab;   //7 프레임 이상 사용
    [SerializeField]
    private GameObject m_RootFrames;
    /// <summary>
    /// Frames are created only when the list is empty, so a later call reuses the existing cells
    /// and just clears them, whatever frameCount is.
    /// </summary>
    public void Init(int frameCount)
    {
        if (m_Frames.Count == 0)
        {
            for (int i = 0; i < frameCount; ++i)
            {
                GameObject frameObject = null;
                // Every frame except the last uses the first prefab with two roll slots, and the
                // last frame gets the other prefab with a third roll slot. For example, a
                // frameCount of 10 gives nine two-roll cells and one three-roll cell.
                if (i < frameCount - 1)
                {
                    frameObject = SingletonMonoBehaviour<ResourceManager>.Instance.Instantiate(m_FirstFramePrefab, m_RootFrames.transform, false);
                    var newFrame = new Frame();
                    newFrame.CurFrame = UtilFind.GetComponentInChildren<Text>(frameObject, "FrameNum");
                    newFrame.PlayNotice = UtilFind.GetGameObjectInChildren(frameObject, "PlayNotice");
                    newFrame.DetailScore.Add(UtilFind.GetComponentInChildren<Text>(frameObject, "DetailScore1"));
                    newFrame.DetailScore.Add(UtilFind.GetComponentInChildren<Text>(frameObject, "DetailScore2"));
                    newFrame.CompleteScore = UtilFind.GetComponentInChildren<Text>(frameObject, "TotalScore");
                    m_Frames.Add(newFrame);
                }
                else
                {
                    frameObject = SingletonMonoBehaviour<ResourceManager>.Instance.Instantiate(m_LastFramePrefab, m_RootFrames.transform, false);
                    var newFrame = new Frame();
                    newFrame.CurFrame = UtilFind.GetComponentInChildren<Text>(frameObject, "FrameNum");
                    newFrame.PlayNotice = UtilFind.GetGameObjectInChildren(frameObject, "PlayNotice");
                    newFrame.DetailScore.Add(UtilFind.GetComponentInChildren<Text>(frameObject, "DetailScore1"));
                    newFrame.DetailScore.Add(UtilFind.GetComponentInChildren<Text>(frameObject, "DetailScore2"));
                    newFrame.DetailScore.Add(UtilFind.GetComponentInChildren<Text>(frameObject, "DetailScore3"));
                    newFrame.CompleteScore = UtilFind.GetComponentInChildren<Text>(frameObject, "TotalScore");
                    m_Frames.Add(newFrame);
                }
            }
        }

        for (int i = 0; i < m_Frames.Count; ++i)
        {
            var frame = m_Frames[i];
            // Frame numbers are 1-based labels; the roll and frame scores are blanked and the
            // total is reset to zero.
            frame.CurFrame.text = (i + 1).ToString();
            frame.CompleteScore.text = string.Empty;
            for (int j = 0; j < m_Frames[i].DetailScore.Count; ++j)
            {
                m_Frames[i].DetailScore[j].text = string.Empty;
            }
        }
        m_TotalScore.text = "0";
    }

    /// <summary>
    /// frameNum is 1-based, so frame 1 maps to index 0; all frames are dimmed first so only the
    /// chosen one ends up highlighted.
    /// </summary>
    public void SetFrame(int frameNum)
    {
        int index = frameNum - 1;
        for (int i = 0; i < m_Frames.Count; ++i)
        {
            m_Frames[i].SetActive(false);
        }
        m_Frames[index].SetActive(true);
    }

    public void SetActiveScore(bool isActive)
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
    /// Every known roll is rewritten on each call rather than diffed, so passing the full score
    /// each time is enough.
    /// </summary>
    public void UpdateScore(BowlingScore score)
    {
        for (int i = 0; i < score.Frames.Count; ++i)
        {
            for (int j = 0; j < score.Frames[i].Scores.Count; ++j)
            {
                m_Frames[i].DetailScore[j].text = score.Frames[i].Scores[j].ToString();
            }
            // A FinalScore of 0 leaves the total text as it was, so a frame still in progress
            // stays blank after Init.
            if (score.Frames[i].FinalScore != 0)
            {
                m_Frames[i].CompleteScore.text = score.Frames[i].FinalScore.ToString();
            }
        }
        m_TotalScore.text = score.TotalScore.ToString();
    }

}
