/*
 * Holds one stage's per-frame pin layout and obstacles. Callers pass 1-based frame numbers, so
 * frame n reads FrameDatas[n - 1], and the obstacle methods switch those objects on and off.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Stage
{
    [System.Serializable]
    public class FrameData
    {
        public List<Vector3> pinPositions = new List<Vector3>();
        public List<GameObject> obstacles = new List<GameObject>();
    }

    /// <summary>
    /// 스테이지 하나의 목표 점수와 프레임별 핀 배치, 장애물.
    /// </summary>
    public class StageData : MonoBehaviour
    {
        public int goalTotalScore;
        public int goalTotalScore2;
        public int goalTotalScore3;
        public List<FrameData> FrameDatas = new List<FrameData>();

        public void ShowObstacle(int frame)
        {
            for (int i = 0; i < FrameDatas.Count; i++)
            {
                for (int j = 0; j < FrameDatas[i].obstacles.Count; j++)
                {
                    // Only the given frame's obstacles stay active, and a frame outside 1..Count
                    // hides them all.
                    FrameDatas[i].obstacles[j].SetActive(i == frame - 1);
                }
            }
        }

        public bool IsPins(int frame)
        {
            // Throws for a frame outside 1..FrameDatas.Count.
            return FrameDatas[frame - 1].pinPositions.Count > 0;
        }

        public List<Vector3> GetPinPosition(int frame)
        {
            List<Vector3> positions = new List<Vector3>();
            List<Vector3> pins = FrameDatas[frame - 1].pinPositions;
            for (int i = 0; i < pins.Count; i++)
            {
                // Pin positions are stored local to the stage object and returned in world space.
                positions.Add(transform.TransformPoint(pins[i]));
            }

            return positions;
        }

        public void RestartPlayerMaker(int frame)
        {
            List<GameObject> obstacles = FrameDatas[frame - 1].obstacles;
            for (int i = 0; i < obstacles.Count; i++)
            {
                // Switching off then on gives each obstacle's components OnDisable then OnEnable,
                // even when the obstacle was already active.
                obstacles[i].SetActive(false);
                obstacles[i].SetActive(true);
            }
        }
    }
}
