/*
 * Sizes a pin's box collider and rigidbody, records where the pin stands, and judges whether it
 * has fallen. Init must run while the pin is standing on its spot, because IsKnockDown measures
 * tilt, sideways drift and drop against that recorded spot.
 */
using UnityEngine;

/// <summary>
/// 핀. 선 자리에서 넘어지거나 밀려나면 쓰러진 핀이다.
/// </summary>
public class PinController : MonoBehaviour
{
    public Vector3 size = new Vector3(0.12f, 0.38f, 0.12f);
    public float mass = 1.5f;
    public float drag = 1.0f;
    public float fallAngle = 30.0f;
    public float moveDistance = 0.15f;

    Rigidbody m_Rigidbody = null;
    Vector3 m_Spot;

    public int PinNumber { get; set; }

    void Awake()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        box.size = size;
        // Centering at half height puts the bottom of the box at the pin's origin.
        box.center = new Vector3(0, size.y * 0.5f, 0);

        m_Rigidbody = GetComponent<Rigidbody>();
        m_Rigidbody.mass = mass;
        m_Rigidbody.drag = drag;

        Init();
    }

    public void Init()
    {
        m_Spot = transform.position;
        m_Rigidbody.velocity = Vector3.zero;
        m_Rigidbody.angularVelocity = Vector3.zero;
    }

    public bool IsKnockDown()
    {
        Vector3 offset = transform.position - m_Spot;
        offset.y = 0;

        // A pin counts as down if it tilts past 30°, slides past 0.15 on the floor plane, or sinks
        // 0.3 below its spot. For example, a shift of 0.1 in both x and z is 0.141, so that pin
        // still stands.
        return Vector3.Angle(transform.up, Vector3.up) > fallAngle || offset.magnitude > moveDistance || transform.position.y < m_Spot.y - 0.3f;
    }

    public void SetReplay()
    {
        m_Rigidbody.isKinematic = true;
    }
}
