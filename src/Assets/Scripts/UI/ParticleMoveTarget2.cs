/*
 * StartEffect starts a coroutine per call; it emits count particles at startPos and lerps the
 * system's position toward endPos, with t capped at 1 by Vector3.Lerp. Unscaled time keeps it
 * running while Time.timeScale is 0, and the particles are cleared just before the event fires.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 골드, 경험치 파티클을 목표까지 날리고 도착하면 onCollisionEnter 를 부른다.
/// </summary>
public class ParticleMoveTarget2 : MonoBehaviour
{
    public ParticleSystem particle;
    public float moveTime = 0.8f;
    public UnityEvent onCollisionEnter = new UnityEvent();

    public void StartEffect(int count, long total, Vector3 startPos, Vector3 endPos)
    {
        StartCoroutine(CoMove(count, startPos, endPos));
    }

    IEnumerator CoMove(int count, Vector3 startPos, Vector3 endPos)
    {
        particle.transform.position = startPos;
        particle.Emit(count);

        float time = 0;
        while (time < moveTime)
        {
            time += Time.unscaledDeltaTime;
            particle.transform.position = Vector3.Lerp(startPos, endPos, time / moveTime);
            yield return null;
        }

        particle.Clear();
        onCollisionEnter.Invoke();
    }
}
