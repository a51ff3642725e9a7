using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

// Score sheet of one player: ten-pin rules scaled to FrameCount frames and PinCount pins per rack.
// Frames 1..N-1 end after a strike or after 2 balls; the last frame gets a 3rd ball after a strike or a spare,
// and a strike or a spare in the last frame re-racks the pins.
// Sent to the opponent as JSON (MultiTurnManager "PS") and stored in bot replays, so the whole state lives in
// public get/set properties (FrameCount, PinCount, Frames); everything else is computed from them.
public class BowlingScore
{
    public enum KnockDown
    {
        None = 0,
        Nothing = None,
        Normal = None,

        Spare = 1,

        // strike family: contiguous, in this order
        Strike = 2,
        Double = 3,
        Turkey = 4,
        Bagger4 = 5,
        Bagger5 = 6,
        Bagger6 = 7,
        PerfectGame = 8,

        // aliases used by the callers
        Strike1 = Strike,
        Strike6 = Bagger6,
        Strike7 = PerfectGame,
        Strike_Four = Strike,           // range Strike_Four..Strike_Double = any strike
        Strike_Double = PerfectGame,
    }

    public class Frame
    {
        private List<int> m_Scores = new List<int>();

        // pins knocked down by each throw of this frame
        public List<int> Scores
        {
            get { return m_Scores; }
            set { m_Scores = value ?? new List<int>(); }
        }

        // running cumulative total up to this frame (provisional until IsRecord)
        public int FinalScore { get; set; }

        // true once all bonus balls of this frame are known
        public bool IsRecord { get; set; }
    }

    private enum Mark
    {
        Open,
        Strike,
        Spare,
    }

    private const int DefaultPinCount = 10;

    private int m_FrameCount = 0;
    private int m_PinCount = DefaultPinCount;
    private List<Frame> m_Frames = new List<Frame>();

    public int FrameCount
    {
        get { return m_FrameCount; }
        set { m_FrameCount = value < 0 ? 0 : value; }
    }

    public int PinCount
    {
        get { return m_PinCount; }
        set { m_PinCount = value < 1 ? 1 : value; }
    }

    public List<Frame> Frames
    {
        get { return m_Frames; }
        set { m_Frames = value ?? new List<Frame>(); }
    }

    [JsonIgnore]
    public int TotalScore
    {
        get { return Calculate(false); }
    }

    public BowlingScore()
    {
    }

    public void Init(int frameCount, int pinCount)
    {
        FrameCount = frameCount;
        PinCount = pinCount;

        m_Frames = new List<Frame>();
        for (int i = 0; i < m_FrameCount; ++i)
        {
            m_Frames.Add(new Frame());
        }
    }

    // frame: 1-based. Throws into a finished frame are ignored; the count is clamped to the standing pins.
    public void AddScore(int frame, int knockDownCount)
    {
        Frame target = GetFrame(frame);
        if (target == null || IsTurnEnd(frame))
        {
            return;
        }

        int standing = GetStandingPins(frame);
        if (knockDownCount < 0)
        {
            knockDownCount = 0;
        }
        if (knockDownCount > standing)
        {
            knockDownCount = standing;
        }

        target.Scores.Add(knockDownCount);
        Calculate(true);
    }

    // mark of the LAST throw recorded in that frame
    public KnockDown GetKnockDown(int frame)
    {
        Frame target = GetFrame(frame);
        if (target == null || target.Scores.Count == 0)
        {
            return KnockDown.None;
        }

        List<Mark> marks = GetMarks(frame);
        Mark last = marks[marks.Count - 1];
        if (last == Mark.Spare)
        {
            return KnockDown.Spare;
        }
        if (last == Mark.Open)
        {
            return KnockDown.None;
        }

        if (IsGameEnd(frame) && IsAllStrike())
        {
            return KnockDown.PerfectGame;
        }

        // consecutive strikes so far, ending with this throw
        int strikeCount = 0;
        for (int f = frame; f >= 1; --f)
        {
            List<Mark> frameMarks = GetMarks(f);
            bool isBroken = false;
            for (int i = frameMarks.Count - 1; i >= 0; --i)
            {
                if (frameMarks[i] != Mark.Strike)
                {
                    isBroken = true;
                    break;
                }
                ++strikeCount;
            }
            if (isBroken)
            {
                break;
            }
        }

        switch (strikeCount)
        {
            case 1:
                return KnockDown.Strike;
            case 2:
                return KnockDown.Double;
            case 3:
                return KnockDown.Turkey;
            case 4:
                return KnockDown.Bagger4;
            case 5:
                return KnockDown.Bagger5;
            default:
                return KnockDown.Bagger6;
        }
    }

    // pins of the last throw in that frame (0 if none)
    public int GetFrameLastScore(int frame)
    {
        Frame target = GetFrame(frame);
        if (target == null || target.Scores.Count == 0)
        {
            return 0;
        }
        return target.Scores[target.Scores.Count - 1];
    }

    // copy of the throws of that frame (empty, never null)
    public List<int> GetFrameScore(int frame)
    {
        Frame target = GetFrame(frame);
        if (target == null)
        {
            return new List<int>();
        }
        return new List<int>(target.Scores);
    }

    // per-throw marks for the score boxes: "X" strike, "/" spare, "-" zero, otherwise the number
    public List<string> GetUIScore(int frame)
    {
        List<string> result = new List<string>();
        Frame target = GetFrame(frame);
        if (target == null)
        {
            return result;
        }

        List<Mark> marks = GetMarks(frame);
        for (int i = 0; i < target.Scores.Count; ++i)
        {
            if (marks[i] == Mark.Strike)
            {
                result.Add("X");
            }
            else if (marks[i] == Mark.Spare)
            {
                result.Add("/");
            }
            else if (target.Scores[i] == 0)
            {
                result.Add("-");
            }
            else
            {
                result.Add(target.Scores[i].ToString());
            }
        }
        return result;
    }

    // throws so far in the game
    public int GetRollCount()
    {
        int count = 0;
        for (int i = 0; i < m_Frames.Count; ++i)
        {
            if (m_Frames[i] != null)
            {
                count += m_Frames[i].Scores.Count;
            }
        }
        return count;
    }

    // 1-based index of the NEXT throw in that frame
    public int GetTurn(int frame)
    {
        Frame target = GetFrame(frame);
        if (target == null)
        {
            return 1;
        }
        return target.Scores.Count + 1;
    }

    public bool IsTurnEnd(int frame)
    {
        Frame target = GetFrame(frame);
        if (target == null || target.Scores.Count == 0)
        {
            return false;
        }

        List<Mark> marks = GetMarks(frame);
        int count = marks.Count;
        if (IsLastFrame(frame) == false)
        {
            return marks[0] == Mark.Strike || count >= 2;
        }

        if (count >= 3)
        {
            return true;
        }
        return count == 2 && marks[0] == Mark.Open && marks[1] == Mark.Open;
    }

    public bool IsGameEnd(int frame)
    {
        return IsLastFrame(frame) && IsTurnEnd(frame);
    }

    [OnDeserialized]
    internal void OnDeserialized(StreamingContext context)
    {
        for (int i = 0; i < m_Frames.Count; ++i)
        {
            if (m_Frames[i] == null)
            {
                m_Frames[i] = new Frame();
            }
        }
        while (m_Frames.Count < m_FrameCount)
        {
            m_Frames.Add(new Frame());
        }
        Calculate(true);
    }

    #region private

    private Frame GetFrame(int frame)
    {
        int index = frame - 1;
        if (index < 0 || index >= m_Frames.Count)
        {
            return null;
        }
        if (m_Frames[index] == null)
        {
            m_Frames[index] = new Frame();
        }
        return m_Frames[index];
    }

    private bool IsLastFrame(int frame)
    {
        return m_FrameCount > 0 && frame == m_FrameCount;
    }

    // classify each throw of the frame, following the racks (the last frame re-racks after a strike or a spare)
    private List<Mark> GetMarks(int frame)
    {
        List<Mark> marks = new List<Mark>();
        Frame target = GetFrame(frame);
        if (target == null)
        {
            return marks;
        }

        int standing = m_PinCount;
        int ballInRack = 0;
        for (int i = 0; i < target.Scores.Count; ++i)
        {
            int knock = target.Scores[i];
            if (ballInRack == 0 && knock >= m_PinCount)
            {
                marks.Add(Mark.Strike);
                standing = m_PinCount;
                ballInRack = 0;
            }
            else if (ballInRack > 0 && knock >= standing)
            {
                marks.Add(Mark.Spare);
                standing = m_PinCount;
                ballInRack = 0;
            }
            else
            {
                marks.Add(Mark.Open);
                standing -= knock;
                ++ballInRack;
            }
        }
        return marks;
    }

    // pins standing for the next throw of the frame
    private int GetStandingPins(int frame)
    {
        Frame target = GetFrame(frame);
        if (target == null)
        {
            return m_PinCount;
        }

        int standing = m_PinCount;
        int ballInRack = 0;
        for (int i = 0; i < target.Scores.Count; ++i)
        {
            int knock = target.Scores[i];
            bool isClear = ballInRack == 0 ? knock >= m_PinCount : knock >= standing;
            if (isClear)
            {
                standing = m_PinCount;
                ballInRack = 0;
            }
            else
            {
                standing -= knock;
                ++ballInRack;
            }
        }
        return standing;
    }

    private bool IsAllStrike()
    {
        if (m_FrameCount <= 0 || m_Frames.Count < m_FrameCount)
        {
            return false;
        }
        for (int f = 1; f <= m_FrameCount; ++f)
        {
            List<Mark> marks = GetMarks(f);
            if (marks.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < marks.Count; ++i)
            {
                if (marks[i] != Mark.Strike)
                {
                    return false;
                }
            }
        }
        return true;
    }

    // provisional total: pins of every frame plus the bonus balls seen so far.
    // apply: also write FinalScore (running total, 0 for unplayed frames) and IsRecord into Frames.
    private int Calculate(bool apply)
    {
        List<int> rolls = new List<int>();
        List<int> frameStarts = new List<int>();
        for (int i = 0; i < m_Frames.Count; ++i)
        {
            frameStarts.Add(rolls.Count);
            if (m_Frames[i] != null)
            {
                rolls.AddRange(m_Frames[i].Scores);
            }
        }

        int total = 0;
        for (int i = 0; i < m_Frames.Count; ++i)
        {
            Frame target = m_Frames[i];
            if (target == null)
            {
                continue;
            }

            int frame = i + 1;
            List<int> scores = target.Scores;
            int frameScore = 0;
            bool isRecord = false;

            if (scores.Count > 0)
            {
                for (int j = 0; j < scores.Count; ++j)
                {
                    frameScore += scores[j];
                }

                if (IsLastFrame(frame))
                {
                    isRecord = IsTurnEnd(frame);
                }
                else
                {
                    List<Mark> marks = GetMarks(frame);
                    int bonusCount = 0;
                    if (marks[0] == Mark.Strike)
                    {
                        bonusCount = 2;
                    }
                    else if (marks.Count >= 2 && marks[1] == Mark.Spare)
                    {
                        bonusCount = 1;
                    }

                    int next = frameStarts[i] + scores.Count;
                    int seen = 0;
                    while (seen < bonusCount && next + seen < rolls.Count)
                    {
                        frameScore += rolls[next + seen];
                        ++seen;
                    }
                    isRecord = IsTurnEnd(frame) && seen == bonusCount;
                }
                total += frameScore;
            }

            if (apply)
            {
                target.FinalScore = scores.Count > 0 ? total : 0;
                target.IsRecord = isRecord;
            }
        }
        return total;
    }

    #endregion
}
