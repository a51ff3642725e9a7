/*
 * Spins a roulette wheel UI and brings it to rest at an angle derived from a slot that holds a
 * requested item id. initialize must run first. It restores the wheel and arrow to the poses
 * captured in Awake, writes the ids into the slots, computes the per-slot angle and the arrow's
 * angle, and groups slot indices by id. run then chains two coroutines on the wheel's z rotation.
 * coStart speeds up along the ready curve through one full turn. coStop picks a slot, computes a
 * total angle, slows along the stop curve to exactly that angle, waits, and calls back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIRoulettePan : MonoBehaviour
{
    /// <summary>
    /// Start while run's coroutines are active; coStop sets it back to Stop just before invoking
    /// the callback.
    /// </summary>
    public enum eStatus
    {
        Stop,
        Start,
    }

    [System.Serializable]
    public class Options
    {
        public float readyTime = 10f;           // 준비 하는 시간.
        public float spinV = 2000f;             // 돌리는 속도.
        public float minSpinV = 0.05f;          // 최소 스핀 속도.
        public int minSpinCount = 6;            // 최소 회전 수.
        public int maxSpinCount = 7;            // 최대 회전 수.

        public float startWaitTime = 0.5f;      // 시작 대기 시간.
        public float stopWaitTime = 2f;         // 종료 대기 시간.

        [Range(0f, 0.7f)]
        public float randAddRotationZRate = 0.617f;     // 항목별 회전값에 추가할 랜덤 회전값의 비율.
    }

    [SerializeField]
    private Options             m_options = new Options();
    [SerializeField]
    private GameObject          m_arrow;                    // 화살표.
    [SerializeField]
    private AnimationCurve      m_readyAnimationCurve;      // 준비를 위한 애니메이션 커브.
    [SerializeField]
    private AnimationCurve      m_stopAnimationCurve;       // 종료를 위한 애니매이션 커브.

    [SerializeField]
    private List<UIRoulettePanItem>                     m_items = new List<UIRoulettePanItem>();            // 회전 판의 항목들.      
    private Dictionary<int, List<int>>                  m_groupByItemId = new Dictionary<int, List<int>>();         // item id 별로 배열. item id 를 통해서 item index를 찾아내기 위해서.
    private Vector3                                     m_initLocalPosition = Vector3.zero;                         // 회전 판의 초기 위치값.
    private Quaternion                                  m_initLocalRotation = Quaternion.identity;                  // 회전 판의 초기 회전값.
    private Quaternion                                  m_initArrowLocalRotation = Quaternion.identity;             // 화살표의 초기 회전값.
    private Vector3                                     m_initArrowLocalPosition = Vector3.zero;                    // 화살표의 초기 위치값.
    private float                                       m_arrowAngle;                                   // 화살표가 가리키는 각도.(회전판의 상단을 가리킬때 각도.)
    private float                                       m_itemAngle;                                    // 한개의 회전판 항목이 가지는 각도.
    private eStatus                                     m_status = eStatus.Stop;                        // 상태.

    /// <summary>
    /// Captures the poses once, so each initialize resets to the same layout regardless of where
    /// the last spin ended.
    /// </summary>
    private void Awake()
    {
        m_initLocalPosition = this.transform.localPosition;
        m_initLocalRotation = this.transform.localRotation;
        m_initArrowLocalPosition = m_arrow.transform.localPosition;
        m_initArrowLocalRotation = m_arrow.transform.localRotation;
    }

    /// <summary>
    /// 초기화.
    /// </summary>
    /// <param name="itemIds"></param>
    public void initialize(List<int> itemIds)
    {
        // The restore has to come before calcArrowAngle, which measures the arrow from current
        // world positions.
        this.transform.localPosition = m_initLocalPosition;
        this.transform.localRotation = m_initLocalRotation;
        m_arrow.transform.localPosition = m_initArrowLocalPosition;
        m_arrow.transform.localRotation = m_initArrowLocalRotation;

        m_status = eStatus.Stop;

        // Ids must be written before makeGroupByItemId, which reads each item's id.
        initItemIds(itemIds);
        calcItemAngle();
        calcArrowAngle();

        makeGroupByItemId();
    }

    /// <summary>
    /// 회전판의 항목 id 셋팅.
    /// </summary>
    /// <param name="itemIds"></param>
    private void initItemIds(List<int> itemIds)
    {
        // On a count mismatch the slots keep their previous ids, and the grouping is then built
        // from those.
        if (m_items.Count != itemIds.Count)
        {
            Debug.LogErrorFormat("Not equal item id count, m_items.Count {0}, itemIds.Count {1}", m_items.Count, itemIds.Count);
            return;
        }

        for (int i = 0; i < m_items.Count; ++i)
        {
            m_items[i].id = itemIds[i];
        }
    }

    /// <summary>
    /// 각 항목이 가지는 각도.
    /// </summary>
    private void calcItemAngle()
    {
        // For example, 8 slots give 45 degrees each.
        m_itemAngle = 360f / m_items.Count;
    }

    /// <summary>
    /// 화살표가 가리키는 각도 구하기.
    /// </summary>
    private void calcArrowAngle()
    {
        // Uses world positions. Vector3.Angle is unsigned (0 to 180): an arrow straight above the
        // wheel gives 0, and one directly to the right or left gives 90.
        Vector3 dir = m_arrow.transform.position - this.transform.position;
        dir.Normalize();

        // YZ
        m_arrowAngle = Vector3.Angle(Vector3.up, dir);
    }

    /// <summary>
    /// 항목별 id로 판을 그루핑한다
    /// 룰렛이 멈췄을때 순서대로 아이템을 지급하기 위해서
    /// </summary>
    private void makeGroupByItemId()
    {
        // Clearing first keeps indices from an earlier initialize out of the map. For example, ids
        // [5, 3, 5] give {5: [0, 2], 3: [1]}.
        m_groupByItemId.Clear();
        for (int i = 0; i < m_items.Count; ++i)
        {
            var item = m_items[i];

            List<int> group = null;
            if (!m_groupByItemId.TryGetValue(item.id, out group))
            {
                group = new List<int>();
                m_groupByItemId.Add(item.id, group);
            }

            group.Add(i);
        }
    }

    /// <summary>
    /// 회전을 위한 초기화.
    /// </summary>
    private void initRun()
    {
        m_status = eStatus.Start;
    }

    public void run(int stopItemId, System.Action stopCallback)
    {
        // Cancels any spin still in progress so only one pair of coroutines drives the rotation.
        // The status is set before starting because coStart ends its turn only when the status is
        // not Stop.
        StopAllCoroutines();

        initRun();
        StartCoroutine(coRun(stopItemId, stopCallback));
    }

    private IEnumerator coRun(int stopItemId, System.Action stopCallback)
    {
        // Yielding on StartCoroutine waits for completion, so the stop phase begins right after
        // the ready turn.
        yield return StartCoroutine(coStart());
        yield return StartCoroutine(coStop(stopItemId, stopCallback));
    }

    /// <summary>
    /// 회전을 시작한다.
    /// </summary>
    private IEnumerator coStart()
    {
        yield return new WaitForSeconds(m_options.startWaitTime);

        // Keeps the current x and y rotation; only z is driven.
        var euler = this.transform.localRotation.eulerAngles;

        float elapsedTime = 0f;
        float z = 0f;
        bool loop = true;
        while (loop)
        {
            elapsedTime += Time.deltaTime;
            // Clamping keeps t at most 1, so after readyTime the curve is held at its last value.
            if (elapsedTime > m_options.readyTime)
                elapsedTime = m_options.readyTime;

            var t = elapsedTime / m_options.readyTime;
            var animationX = m_readyAnimationCurve.Evaluate(t);

            // For example, with spinV 2000, a 1/60 second frame and a curve value of 0.5, the
            // wheel turns about 16.7 degrees that frame.
            var spinV = m_options.spinV * Time.deltaTime * animationX;         // 회전 속도.
            z += spinV;

            // With status Start the loop ends on reaching 360 and z snaps to 0, which matches a
            // full turn up to that frame's overshoot. coStop also counts from 0. Under Stop the
            // angle wraps and spinning continues.
            if (360f <= z)
            {
                if (eStatus.Stop == m_status)
                {
                    z -= 360f;
                }
                else
                {
                    z = 0f;
                    loop = false;
                }
            }
            euler.z = z;
            this.transform.localRotation = Quaternion.Euler(euler);

            yield return null;
        }
    }

    /// <summary>
    /// 회전을 종료한다.
    /// </summary>
    private IEnumerator coStop(int itemId, System.Action stopCallback)
    {
        // Chooses one of the slots carrying the id; an unknown id falls back to slot 0.
        int itemIndex = getRandItemIndex(itemId);

        var rotationZ = calcRotationZ(itemIndex);

        // z counts up from 0, so the target angle is an absolute rotation from the wheel's zero
        // orientation.
        var euler = this.transform.localRotation.eulerAngles;

        float z = 0f;
        while (z < rotationZ)
        {
            // t is the fraction of distance covered, not of time, so the stop curve maps progress
            // to speed.
            var t = z / rotationZ;
            var animationX = m_stopAnimationCurve.Evaluate(t);

            var spinV = m_options.spinV * Time.deltaTime * animationX;         // 회전 속도.
            // The floor keeps z moving when the curve nears zero, so the loop always reaches
            // rotationZ.
            spinV = Mathf.Max(m_options.minSpinV, spinV);
            z += spinV;

            // Clamping makes the final frame land exactly on rotationZ.
            z = Mathf.Min(rotationZ, z);
            euler.z = z;
            this.transform.localRotation = Quaternion.Euler(euler);

            if (t >= 0.9f)
            {
                setSpinSelect(z);
            }

            yield return null;
        }

        // The callback fires only after the wheel has rested for stopWaitTime seconds.
        yield return new WaitForSeconds(m_options.stopWaitTime);

        m_status = eStatus.Stop;

        if (stopCallback != null)
            stopCallback();
    }

    private void setSpinSelect(float curRotationZ)
    {
        float itemHalfAngle = m_itemAngle * 0.5f;
        float minAngle = m_arrowAngle - itemHalfAngle;
        float maxAngle = m_arrowAngle + itemHalfAngle;

        if (360f < curRotationZ)
        {
            int count = (int)(curRotationZ / 360f);
            curRotationZ -= 360f * count;
        }

        for (int i=0; i < m_items.Count; ++i)
        {
            // 각 항목이 회전해야되는 각도.
            var addAngle = i * m_itemAngle;
            var angle = curRotationZ + addAngle;

            if (360 < angle)
                angle -= 360f;

            // 화살표가 가리키는 항목 찾음.
            if (minAngle <= angle && maxAngle > angle)
            {
                break;
            }
        }
    }

    /// <summary>
    /// 보상 아이템 id 로 판의 아이템 index 을 얻는다
    /// </summary>
    private int getRandItemIndex(int itemId)
    {
        List<int> groupItems = null;
        if(!m_groupByItemId.TryGetValue(itemId, out groupItems))
        {
            return 0;
        }

        // The integer Random.Range excludes its upper bound, so each slot in the group is equally
        // likely. For example, group [0, 2] returns 0 or 2.
        var randIndex = Random.Range(0, groupItems.Count);
        return groupItems[randIndex];
    }

    /// <summary>
    /// 회전해야 되는 범위를 구한다.
    /// </summary>
    /// <param name="itemIndex"> m_items 의 index </param>
    /// <returns></returns>
    private float calcRotationZ(int itemIndex)
    {
        UIRoulettePanItem item = m_items[itemIndex];

        // Negates the slot's own z rotation and shifts it into 0 to 360. For example, a slot
        // rotated 90 degrees gives -90, then 270.
        var itemAngle = -item.transform.localRotation.eulerAngles.z;
        if (0f > itemAngle)
            itemAngle += 360f;

        // The +1 makes maxSpinCount reachable, since the integer overload excludes the maximum;
        // the defaults give 6 or 7 turns.
        var spinCount = Random.Range(m_options.minSpinCount, m_options.maxSpinCount + 1);
        var angle = spinCount * 360f;
        angle += itemAngle;
        angle += m_arrowAngle;
        // For example, 8 slots with 6 turns, a slot angle of 270 and an arrow angle of 0 give 2160
        // + 270 + 0, plus a random offset between 0 and 45 × 0.617 = 27.765.
        angle += Random.Range(0f, m_itemAngle * m_options.randAddRotationZRate);

        return angle;
    }

    private void stopCoroutine(MonoBehaviour obj, ref Coroutine coroutine)
    {
        if (null != coroutine)
        {
            obj.StopCoroutine(coroutine);
            coroutine = null;
        }
    }

    /// <summary>
    ///  설정된 값만큼 오브젝트를 커지게 만들었다가 원래대로 돌아오게한다.
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="bounceScale"></param>
    /// <param name="bounceScaleTime"></param>
    /// <param name="oriScaleTime"></param>
    private IEnumerator coBounceLocalScaleByTime(GameObject obj, float bounceScale, float bounceScaleTime, float oriScaleTime)
    {
        float curScale = obj.transform.localScale.x;
        float scale = curScale;
        float scaleDiff = Mathf.Abs(bounceScale - curScale);
        float bounceScaleV = scaleDiff / bounceScaleTime;
        float oriScaleV = scaleDiff / oriScaleTime;

        if (bounceScale < curScale)
        {
            // down
            while (scale > bounceScale)
            {
                setBounceLocalScaleDown(ref scale, bounceScale, bounceScaleV, obj);
                yield return null;
            }

            // up
            while (scale < curScale)
            {
                setBounceLocalScaleUp(ref scale, curScale, oriScaleV, obj);
                yield return null;
            }
        }
        else
        {
            // up
            while (scale < bounceScale)
            {
                setBounceLocalScaleUp(ref scale, bounceScale, bounceScaleV, obj);
                yield return null;
            }

            // down
            while (scale > curScale)
            {
                setBounceLocalScaleDown(ref scale, curScale, oriScaleV, obj);
                yield return null;
            }
        }

        yield return null;
    }

    private void setBounceLocalScaleDown(ref float scale, float minScale, float scaleV, GameObject obj)
    {
        scale = scale - Time.deltaTime * scaleV;
        scale = Mathf.Max(minScale, scale);

        obj.transform.localScale = new Vector3(scale, scale, scale);
    }

    private void setBounceLocalScaleUp(ref float scale, float maxScale, float scaleV, GameObject obj)
    {
        scale = scale + Time.deltaTime * scaleV;
        scale = Mathf.Min(maxScale, scale);
        obj.transform.localScale = new Vector3(scale, scale, scale);
    }

    private IEnumerator coFadeColor(UnityEngine.UI.Image image, Color srcColor, Color destColor, float fadeInTime)
    {
        float curTime = 0f;
        while (curTime < fadeInTime)
        {
            curTime += Time.deltaTime;
            if (curTime > fadeInTime)
                curTime = fadeInTime;

            var t = curTime / fadeInTime;
            image.color = Color.Lerp(srcColor, destColor, t);
            yield return null;
        }
    }
}
