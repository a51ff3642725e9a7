using UnityEngine;

/// <summary>
/// 파티클이 날아가 닿는 목표.
/// </summary>
public class ParticleMoveTarget : MonoBehaviour
{
}
