/*
 * Places the main camera at one of three fixed poses (aim, lobby, preview) or makes it track a
 * ball. Init, Lobby and Preview snap the transform through SetView and turn tracking off. Shot,
 * ShotPin100 and OpponetMove go through Follow, which stores the ball and an offset. LateUpdate
 * then moves the camera each frame until HitGutter, HitGutter02, HitPin or Stop clears m_Follow.
 * Preview keeps m_Target, but nothing tracks it until Follow runs again.
 */
using UnityEngine;

/// <summary>
/// 메인 카메라. 레인 시작에서 +z 로 레인을 내려다보고, 굴러가는 공을 따라간다.
/// </summary>
public class CameraController : MonoBehaviour
{
    public Vector3 aimPosition = new Vector3(0f, 0.9f, -1.6f);
    public Vector3 aimAngle = new Vector3(20f, 0f, 0f);
    public Vector3 followOffset = new Vector3(0f, 0.8f, -1.8f);
    public Vector3 followPin100Offset = new Vector3(0f, 2.0f, -3.0f);
    public Vector3 previewPosition = new Vector3(0f, 1.6f, 13.5f);
    public Vector3 previewAngle = new Vector3(15f, 0f, 0f);
    public Vector3 lobbyPosition = new Vector3(0f, 1.2f, -3.0f);
    public Vector3 lobbyAngle = new Vector3(10f, 0f, 0f);
    public float followEndZ = 14.0f;

    Transform m_Target = null;
    Vector3 m_Offset;
    bool m_Follow = false;

    public void Init(Transform target = null)
    {
        m_Target = target;
        m_Follow = false;
        SetView(aimPosition, aimAngle);
    }

    public void Lobby()
    {
        m_Target = null;
        m_Follow = false;
        SetView(lobbyPosition, lobbyAngle);
    }

    public void Preview()
    {
        m_Follow = false;
        SetView(previewPosition, previewAngle);
    }

    public void Shot(Transform ball)
    {
        Follow(ball, followOffset);
    }

    public void ShotPin100(Transform ball)
    {
        Follow(ball, followPin100Offset);
    }

    public void OpponetWaiting(Transform target = null)
    {
        Init(target);
    }

    public void OpponetMove(Transform ball)
    {
        Follow(ball, followOffset);
    }

    public void HitGutter()
    {
        m_Follow = false;
    }

    public void HitGutter02()
    {
        m_Follow = false;
    }

    public void HitPin()
    {
        m_Follow = false;
    }

    public void Stop()
    {
        m_Follow = false;
    }

    void Follow(Transform ball, Vector3 offset)
    {
        m_Target = ball;
        m_Offset = offset;
        // A null ball leaves tracking off, so LateUpdate never reads a missing transform.
        m_Follow = ball != null;
        // The tilt is set only here, once; LateUpdate changes only the position.
        transform.rotation = Quaternion.Euler(aimAngle);
    }

    void SetView(Vector3 position, Vector3 angle)
    {
        transform.position = position;
        transform.rotation = Quaternion.Euler(angle);
    }

    void LateUpdate()
    {
        if (m_Follow == false || m_Target == null)
            return;

        Vector3 pos = m_Target.position + m_Offset;
        // x is half the ball's x, not the ball's x plus the offset, so the camera moves only
        // halfway to the side: a ball at x = 0.4 puts the camera at x = 0.2.
        pos.x = m_Target.position.x * 0.5f;
        // With followOffset, a ball at z = 13.5 gives z = 11.7. A ball at z = 16 would give 14.2,
        // which is held to followEndZ = 14.
        pos.z = Mathf.Min(pos.z, followEndZ);
        transform.position = pos;
    }
}
