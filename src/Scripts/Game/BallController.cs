/*
 * Keeps a kinematic ball at the lane start until Shot releases it, then checks each physics step
 * for a fall, the gutter, nearing the lane end and coming to rest. Flags make HitGutter,
 * StopCamera and HitFirstPin fire once until the next Init, and End stops all checks until the
 * ball is shot or replayed again.
 */
using UnityEngine;

/// <summary>
/// 볼. 레인 시작 (z = 0) 에서 던져져 +z 로 구르고, 만난 것을 GameManager 에 알린다.
/// 핀에 처음 닿으면 HitFirstPin, 닿을 때마다 HitPin, 레인 옆으로 나가면 HitGutter,
/// 핀 덱 가까이에서 StopCamera, 레인 끝을 지나 떨어지거나 멈추면 HitEnd.
/// </summary>
public class BallController : MonoBehaviour
{
    public float radius = 0.11f;
    public float mass = 7.0f;
    public float speed = 7.0f;
    public float spinScale = 4.0f;
    public float stopCameraDistance = 3.0f;
    public float maxRollTime = 10.0f;

    Rigidbody m_Rigidbody = null;
    Collider m_Floor = null;
    bool m_IsRolling = false;
    bool m_IsReplay = false;
    bool m_IsHitPin = false;
    bool m_IsGutter = false;
    bool m_IsStopCamera = false;
    float m_RollTime = 0;
    float m_StopTime = 0;
    float m_LastY = 0;

    void Awake()
    {
        SphereCollider sphere = GetComponent<SphereCollider>();
        sphere.radius = radius;
        sphere.center = Vector3.zero;

        m_Rigidbody = GetComponent<Rigidbody>();
        m_Rigidbody.mass = mass;

        Init();
    }

    public void Init()
    {
        m_IsRolling = false;
        m_IsReplay = false;
        m_IsHitPin = false;
        m_IsGutter = false;
        m_IsStopCamera = false;
        m_Floor = null;

        m_Rigidbody.isKinematic = true;
        m_Rigidbody.useGravity = true;
        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.angularVelocity = Vector3.zero;

        transform.position = new Vector3(0, radius, 0);
        transform.rotation = Quaternion.identity;
    }

    public void InitSpin()
    {
        m_RollTime = 0;
        m_StopTime = 0;
    }

    public void Shot(Vector3 direction, float spin)
    {
        RaycastHit hit;
        // Finds the StageFloor collider below the ball; its bounds give the lane edges and end,
        // and without it the gutter, camera and timeout checks are skipped.
        if (Physics.Raycast(transform.position + Vector3.up * 0.5f, Vector3.down, out hit, 2.0f, 1 << LayerMask.NameToLayer("StageFloor")))
        {
            m_Floor = hit.collider;
        }

        m_Rigidbody.isKinematic = false;
        m_Rigidbody.velocity = direction.normalized * speed;

        m_IsRolling = true;
        m_RollTime = 0;
        m_StopTime = 0;
    }

    public void Spin(float input, float spinPower)
    {
        if (m_IsRolling == false || m_IsReplay == true || m_IsGutter == true)
            return;

        // Sideways push scales with spinPower: input 1, spinScale 4 and spinPower 5 add 4 × 1.5 =
        // 6 to x velocity per call.
        m_Rigidbody.velocity += Vector3.right * input * spinScale * (1.0f + spinPower * 0.1f);
    }

    public void Despawn()
    {
        m_IsRolling = false;
        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.angularVelocity = Vector3.zero;
        m_Rigidbody.isKinematic = true;
    }

    public bool IsHitZone()
    {
        return m_IsHitPin;
    }

    public void SetReplay()
    {
        Init();
        m_IsReplay = true;
        m_IsRolling = true;
    }

    void FixedUpdate()
    {
        if (m_IsRolling == false)
            return;

        // 리플레이 볼은 리플레이의 "end" 이벤트 (볼을 10 아래로 옮긴다) 에서 끝난다.
        Vector3 pos = transform.position;
        // A live ball ends 1 below its resting height (y < radius - 1); a replay ball ends when it
        // drops more than 5 in one step.
        if (m_IsReplay ? pos.y < m_LastY - 5.0f : pos.y < radius - 1.0f)
        {
            End();
            return;
        }
        m_LastY = pos.y;

        if (m_IsReplay == true || m_Floor == null)
            return;

        Bounds bounds = m_Floor.bounds;
        // Gutter only counts before the lane end, so leaving the side past max z isn't a gutter;
        // sideways velocity is zeroed so the ball runs straight on.
        if (m_IsGutter == false && pos.z < bounds.max.z && (pos.x < bounds.min.x || pos.x > bounds.max.x))
        {
            m_IsGutter = true;
            m_Rigidbody.velocity = new Vector3(0, m_Rigidbody.velocity.y, m_Rigidbody.velocity.z);
            GameManager.Instance.HitGutter();
        }

        if (m_IsStopCamera == false && pos.z > bounds.max.z - stopCameraDistance)
        {
            m_IsStopCamera = true;
            GameManager.Instance.StopCamera();
        }

        m_RollTime += Time.fixedDeltaTime;
        // The stop timer restarts whenever speed reaches 0.05 or more; the roll ends after over a
        // second of near rest or after maxRollTime.
        m_StopTime = m_Rigidbody.velocity.magnitude < 0.05f ? m_StopTime + Time.fixedDeltaTime : 0;
        if (m_StopTime > 1.0f || m_RollTime > maxRollTime)
        {
            End();
        }
    }

    void End()
    {
        m_IsRolling = false;
        GameManager.Instance.HitEnd();
    }

    void OnCollisionEnter(Collision collision)
    {
        PinController pin = collision.gameObject.GetComponent<PinController>();
        // Only pins count, and only while a live ball is rolling; HitPin fires for every contact,
        // including repeats with the same pin.
        if (pin == null || m_IsRolling == false || m_IsReplay == true)
            return;

        if (m_IsHitPin == false)
        {
            m_IsHitPin = true;
            GameManager.Instance.HitFirstPin();
        }

        GameManager.Instance.HitPin(pin);
    }
}
