/*
 * Keeps at most one stage instance: loading destroys the current one, instantiates the table's
 * prefab under this object and keeps its StageData for curStageData.
 */
using UnityEngine;

namespace Stage
{
    /// <summary>
    /// 스테이지 테이블의 stageResource 프리팹으로 스테이지 (목표 점수, 프레임, 핀 배치, 장애물) 를 만든다.
    /// </summary>
    public class StageManager : SingletonMonoBehaviour<StageManager>
    {
        public bool isEdit = false;

        StageData m_CurStageData = null;

        public StageData curStageData { get { return m_CurStageData; } }

        public override void Init()
        {
        }

        public void LoadStage(StageTable table)
        {
            // Unity defers Destroy to the end of the frame, so the old and new stage objects
            // briefly exist together.
            DestroyStage();

            GameObject prefab = SingletonMonoBehaviour<ResourceManager>.Instance.LoadPrefab(table.stageResource);
            GameObject stageObject = Instantiate(prefab, transform, false);
            // This is null if the prefab has no StageData on its root object.
            m_CurStageData = stageObject.GetComponent<StageData>();
        }

        public void DestroyStage()
        {
            if (m_CurStageData != null)
            {
                Destroy(m_CurStageData.gameObject);
                m_CurStageData = null;
            }
        }
    }
}
