/*
 * Shows the live scoreboard during play. Init builds one widget set per frame from two prefabs,
 * clears their texts and dims them all. SetFrame lights up the current frame. SetScore writes each
 * frame's roll marks and its finished score. When the total changes, it animates a count-up that
 * starts from m_OldScore.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UISinglePlayScore : MonoBehaviour
{
    [SerializeField] private Text m_TotalScore;
    /// <summary>
    /// Rebuilt by Init; entry i holds the widgets for frame number i + 1.
    /// </summary>
    [SerializeField] private List<Frame> m_Frames;
    [SerializeField] private GameObject m_FirstFramePrefab;
    [SerializeField] private GameObject m_LastFramePrefab;
    [SerializeField] private GameObject m_RootFrames;

    /// <summary>
    /// The last total shown, used as the starting value of the next count-up.
    /// </summary>
    private int m_OldScore;

    public void Init(int frameCount)
    {
        // Unity defers Destroy to the end of the frame, so childCount does not shrink while this
        // loop runs.
        for (int i=0; i < m_RootFrames.transform.childCount; i++)
            {
                Transform child = m_RootFrames.transform.GetChild(i);
                Destroy(child.gameObject);
            }
        m_Frames.Clear();

        for (int i = 0; i < frameCount; i++)
        {
            GameObject inst = null;
            // Every frame but the last uses the first prefab with two roll slots; the last frame
            // uses the other prefab with three. With frameCount 10, that makes nine two-slot
            // frames and one three-slot frame.
            if (i < frameCount - 1)
            {
                inst =
                    SingletonMonoBehaviour<ResourceManager>.Instance.Instantiate(m_FirstFramePrefab,
                        m_RootFrames.transform, false);
                // Each copy is switched on, whatever the prefab's own active state is.
                inst.SetActive(true);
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
                inst.SetActive(true);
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

        m_OldScore = 0;
        // The total text is optional here and is reset only when it is assigned.
        if(m_TotalScore != null)
            m_TotalScore.text = "0";

        // All frames start dimmed with the notice hidden; SetFrame then lights one of them.
        for (int i = 0; i < m_Frames.Count; i++)
        {
            m_Frames[i].SetActive(false);
        }
    }

    public void SetFrame(int frameNum)
    {
        // frameNum is 1-based: frame 3 is index 2. A value outside 1..Count throws from the list
        // indexer, after all frames have already been dimmed.
        int frameIndex = frameNum - 1;

        for (int i = 0; i < m_Frames.Count; i++)
        {
            m_Frames[i].SetActive(false);
        }
        
        m_Frames[frameIndex].SetActive(true);
    }
    
    public void SetActive(bool isActive)
    {
        if (isActive)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void SetScore(BowlingScore score)
    {
        for (int i = 0; i < score.Frames.Count; i++)
        {
            // GetUIScore takes the 1-based frame number. It must not return more strings than that
            // frame has slots: two, or three for the last frame.
            List<string> detailScore = score.GetUIScore(i + 1);
            for (int j = 0; j < detailScore.Count; j++)
            {
                m_Frames[i].DetailScore[j].text = detailScore[j];
            }

            // A frame's total is written only once it is recorded; until then its text stays as it
            // was, which is empty after Init.
            if (score.Frames[i].IsRecord)
            {
                m_Frames[i].Score.text = score.Frames[i].FinalScore.ToString();
            }
        }

        //총 점수 갱신
        if (m_TotalScore != null)
        {
            if (score.TotalScore == 0)
            {
                // A zero total is written directly, with no punch and no count-up.
                m_TotalScore.text = score.TotalScore.ToString();
            }
            else if(m_OldScore != score.TotalScore)
            {
                // The text shakes upward by 13 units for 0.1 s, repeated 5 times.
                m_TotalScore.transform.DOPunchPosition(Vector3.up * 13f, 0.1f, 10, 1f)
                    .SetLoops(5);		
			    
                // Counts linearly from the old total to the new one over 0.5 s. Going from 90 to
                // 120 shows the intermediate values, each truncated to long and comma-formatted.
                DOVirtual.Float(m_OldScore, score.TotalScore, 0.5f, (value) =>
                    {
                        m_TotalScore.text = UtilString.GetComma((long)value);
                    })
                    .SetEase(Ease.Linear);
            }

            // Saved even when the total did not change, so the next count-up starts from the value
            // on screen.
            m_OldScore = score.TotalScore;
        }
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
        /// The active frame gets a white number and a blinking notice. The image fades in 0.1 s
        /// steps over 12 yo-yo loops, which is 1.2 s or six fade-out-and-back cycles. The inactive
        /// frame keeps its number's color but drops alpha to 91/255, about 0.36. PlayNotice must be
        /// set; CurFrame may be null.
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
                
                Image image = PlayNotice.GetComponent<Image>();
                if (image != null)
                {
                    image.DOFade(0.0f, 0.1f).SetLoops(12, LoopType.Yoyo).SetEase(Ease.InOutFlash);
                }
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
