/*
 * Builds and updates a two-row bowling scoreboard, one row for the local player and one for the
 * opponent. Init on the outer class clears the frame-number labels and rebuilds both rows from
 * prefabs. Only the local row hands its frame-number labels back through AddFrameNum, so one
 * shared set of numbers serves both rows. After that, SetMeScore and SetOpponetScore copy
 * BowlingScore data into each row. SetMeTurn and SetOpponetTurn blink the active frame's marker,
 * and SetCurFrame highlights the current frame number.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMultiPlayScore : MonoBehaviour
{
    /// <summary>
    /// One frame cell's UI references: the detail texts per roll, the frame total text and a turn
    /// marker object.
    /// </summary>
    [Serializable]
    public class Frame
    {
        [SerializeField]
        private Text m_Score;
        public Text Score
        {
            get { return m_Score; }
            set { m_Score = value; }
        }

        [SerializeField]
        private GameObject m_PlayNotice;
        public GameObject PlayNotice
        {
            get { return m_PlayNotice; }
            set { m_PlayNotice = value; }
        }

        [SerializeField]
        private List<Text> m_DetailScores = new List<Text>();
        public List<Text> DetailScore
        {
            get { return m_DetailScores; }
            set { m_DetailScores = value; }
        }

        /// <summary>
        /// Showing activates the marker and, if it has an Image, blinks it; hiding only deactivates
        /// it and leaves any running fade alone.
        /// </summary>
        public void ShowNotice(bool isShow)
        {
            if (isShow == true)
            {
                PlayNotice.SetActive(true);

                var image = PlayNotice.GetComponent<Image>();
                if (image != null)
                {
                    // Fades to alpha 0 over 0.1 s with 12 yoyo loops, which is six out-and-back
                    // blinks over about 1.2 s; an even loop count ends back at the starting alpha.
                    image
                        .DOFade(0.0f, 0.1f)
                        .SetLoops(12, LoopType.Yoyo)
                        .SetEase(Ease.InOutFlash);
                }
            }
            else
            {
                PlayNotice.SetActive(false);
            }
        }
    }
    /// <summary>
    /// One player's row: root object, frame container, total score, name and avatar, plus the
    /// prefabs used to build frames.
    /// </summary>
    [Serializable]
    public class Score
    {
        [SerializeField]
        private GameObject m_Root;
        public void SetActive(bool active)
        {
            m_Root.SetActive(active);
        }

        [SerializeField]
        private GameObject m_RootFrames;
        [SerializeField]
        private Text m_TotalScore;
        [SerializeField]
        private Text m_UserName;
        [SerializeField]
        private Image m_UserImage;
        [SerializeField]
        private GameObject m_FirstFramePrefab;
        [SerializeField]
        private GameObject m_LastFramePrefab;
        /// <summary>
        /// Filled only by Init from spawned prefabs, not from the inspector, so it is empty until
        /// Init runs.
        /// </summary>
        private List<Frame> m_Frames = new List<Frame>();
        public List<Frame> Frame
        {
            get { return m_Frames; }
            set { m_Frames = value; }
        }

        /// <summary>
        /// Destroys the existing frame objects, spawns frameCount new ones, collects their Text
        /// references by child name, then blanks all texts, sets the total to 0 and hides every
        /// marker.
        /// </summary>
        public void Init(int frameCount, UIMultiPlayScore owner = null)
        {
            for (int i = 0; i < m_RootFrames.transform.childCount; i++)
            {
                var child = m_RootFrames.transform.GetChild(i);
                if (child != null)
                {
                    SingletonMonoBehaviour<ResourceManager>.Instance.ForceDestroy(child.gameObject);
                }
            }

            m_Frames.Clear();
            for (int i = 0; i < frameCount; i++)
            {
                GameObject frameObject = null;
                // Every frame but the last uses the first-frame prefab with two detail texts; the
                // last uses the other prefab with three. With frameCount 10, frames 1 to 9 get two
                // and frame 10 gets three.
                if (i < frameCount - 1)
                {
                    frameObject = SingletonMonoBehaviour<ResourceManager>.Instance.Instantiate(m_FirstFramePrefab, m_RootFrames.transform, false);
                    frameObject.SetActive(true);

                    var frame = new Frame();
                    frame.PlayNotice = frameObject.GetGameObjectInChildren("PlayNotice");
                    frame.DetailScore.Add(frameObject.GetComponentInChildren<Text>("DetailScore1"));
                    frame.DetailScore.Add(frameObject.GetComponentInChildren<Text>("DetailScore2"));
                    frame.Score = frameObject.GetComponentInChildren<Text>("TotalScore");
                    // Only a row given an owner reports its FrameNum labels. The owner then
                    // numbers them in spawn order.
                    if (owner != null)
                    {
                        owner.AddFrameNum(frameObject.GetComponentInChildren<Text>("FrameNum"));
                    }
                    m_Frames.Add(frame);
                }
                else
                {
                    frameObject = SingletonMonoBehaviour<ResourceManager>.Instance.Instantiate(m_LastFramePrefab, m_RootFrames.transform, false);
                    frameObject.SetActive(true);

                    var frame = new Frame();
                    frame.PlayNotice = frameObject.GetGameObjectInChildren("PlayNotice");
                    frame.DetailScore.Add(frameObject.GetComponentInChildren<Text>("DetailScore1"));
                    frame.DetailScore.Add(frameObject.GetComponentInChildren<Text>("DetailScore2"));
                    frame.DetailScore.Add(frameObject.GetComponentInChildren<Text>("DetailScore3"));
                    frame.Score = frameObject.GetComponentInChildren<Text>("TotalScore");
                    if (owner != null)
                    {
                        owner.AddFrameNum(frameObject.GetComponentInChildren<Text>("FrameNum"));
                    }
                    m_Frames.Add(frame);
                }
            }

            // Clears the texts so a reused row shows no scores left over from a previous game.
            for (int i = 0; i < m_Frames.Count; i++)
            {
                var frame = m_Frames[i];
                frame.Score.text = string.Empty;
                for (int j = 0; j < m_Frames[i].DetailScore.Count; j++)
                {
                    m_Frames[i].DetailScore[j].text = string.Empty;
                }
            }

            m_TotalScore.text = 0.ToString();
            for (int i = 0; i < m_Frames.Count; i++)
            {
                m_Frames[i].ShowNotice(false);
            }
        }

        /// <summary>
        /// Last total shown. It is the start value of the count-up tween and is also used to detect
        /// a change. Init does not reset it.
        /// </summary>
        private int m_OldScore;
        /// <summary>
        /// Copies each recorded frame's roll strings into the detail texts by position, so
        /// GetUIScore(n) must return no more entries than frame n has detail texts. The frame total
        /// is written only once the frame is recorded.
        /// </summary>
        public void SetScore(BowlingScore score)
        {
            for (int i = 0; i < score.Frames.Count; i++)
            {
                // GetUIScore takes a 1-based frame number, while m_Frames is 0-based.
                var frameScore = score.GetUIScore(i + 1);
                for (int j = 0; j < frameScore.Count; j++)
                {
                    m_Frames[i].DetailScore[j].text = frameScore[j];
                }

                if (score.Frames[i].IsRecord == true)
                {
                    m_Frames[i].Score.text = score.Frames[i].FinalScore.ToString();
                }
            }

            // A zero total is written directly with no animation. A changed nonzero total bounces
            // and counts up from m_OldScore, for example 0 to 150 over 0.5 s, formatted with
            // separators.
            if (score.TotalScore == 0)
            {
                m_TotalScore.text = score.TotalScore.ToString();
            }
            else
            {
                if (m_OldScore != score.TotalScore)
                {
                    m_TotalScore.transform
                        .DOPunchPosition(Vector3.up * 13.0f, 0.1f, 10, 1.0f, false)
                        .SetLoops(5);

                    DOVirtual.Float(m_OldScore, score.TotalScore, 0.5f, (value) =>
                    {
                        m_TotalScore.text = UtilString.GetComma((long)value);
                    })
                    .SetEase(Ease.Linear);
                }
            }
            // Stored after every call, so an unchanged total on the next call triggers no
            // animation.
            m_OldScore = score.TotalScore;
        }

        /// <summary>
        /// frameNum is 1-based. All markers are hidden first so only one blinks; an out-of-range
        /// frameNum throws after that loop.
        /// </summary>
        public void ShowNotice(int frameNum)
        {
            var index = frameNum - 1;
            for (int i = 0; i < m_Frames.Count; i++)
            {
                m_Frames[i].ShowNotice(false);
            }
            m_Frames[index].ShowNotice(true);
        }

        public void SetUser(UserInfo userInfo)
        {
            m_UserName.text = userInfo.UserName;
            SingletonMonoBehaviour<ResourceManager>.Instance.RequestUserImage(m_UserImage, userInfo.Image);
        }
    }

    [SerializeField]
    private Score m_Me;
    [SerializeField]
    private Score m_Opponet;

    /// <summary>
    /// Frame-number labels from the local row only, in frame order, filled through AddFrameNum
    /// while m_Me.Init runs.
    /// </summary>
    private List<Text> m_FrameNums = new List<Text>();

    public void AddFrameNum(Text num)
    {
        m_FrameNums.Add(num);
    }

    /// <summary>
    /// Clearing first matters because m_Me.Init appends labels; without it, repeated Init calls
    /// would keep stale ones. Labels are then numbered 1 to frameCount.
    /// </summary>
    public void Init(int frameCount)
    {
        m_FrameNums.Clear();

        m_Me.Init(frameCount, this);
        m_Opponet.Init(frameCount);

        for (int i = 0; i < m_FrameNums.Count; i++)
        {
            m_FrameNums[i].text = (i + 1).ToString();
        }
    }

    /// <summary>
    /// Dims every frame number to a fixed alpha, keeping the selected label's RGB, then sets the
    /// selected one to white. frameNum is 1-based.
    /// </summary>
    public void SetCurFrame(int frameNum)
    {
        var index = frameNum - 1;
        for (int i = 0; i < m_FrameNums.Count; i++)
        {
            m_FrameNums[i].color = new Color
            (
                m_FrameNums[index].color.r,
                m_FrameNums[index].color.g,
                m_FrameNums[index].color.b,
                0.35686275f
            );
        }
        m_FrameNums[index].color = Color.white;
    }

    public void SetMe(UserInfo userInfo)
    {
        m_Me.SetUser(userInfo);
    }

    public void SetMeTurn(int frameNum)
    {
        m_Me.ShowNotice(frameNum);
    }

    public void SetOpponet(UserInfo userInfo)
    {
        m_Opponet.SetUser(userInfo);
    }

    public void SetOpponetTurn(int frameNum)
    {
        m_Opponet.ShowNotice(frameNum);
    }

    /// <summary>
    /// Shows or hides both players' rows together.
    /// </summary>
    public void SetActive(bool isActive)
    {
        if (isActive == true)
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

    public void SetMeScore(BowlingScore score)
    {
        m_Me.SetScore(score);
    }

    public void SetOpponetScore(BowlingScore score)
    {
        m_Opponet.SetScore(score);
    }
}
