/*
 * Replays recorded keyframes onto a target GameObject inside a coroutine. Play first waits out the
 * animation's start delay, then interpolates between keyframes spaced m_AnimInterval apart. Named
 * events fire on the frame whose time window covers them, and "end" fires once the last keyframe
 * is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectReplay : MonoBehaviour {
	GameObject m_Target;

	float m_StartTime;

	ReplayManager.AnimData m_AnimData;

	Action<string> m_EventCallback;

	float m_AnimInterval;

	void Start() {
	}

	public void Play(GameObject target, ReplayManager.AnimData animData, float animInterval, Action<string> eventCallback) {
		m_Target = target;
		m_StartTime = animData.StartTime;
		m_AnimInterval = animInterval;
		m_AnimData = animData;
		// Any playback already running on this component is stopped before the new one starts, so
		// only one replay drives the target at a time.
		StopAllCoroutines();

		m_EventCallback = eventCallback;
		StartCoroutine(PlayFrom(0f));
	}

	public void Stop() {
		StopAllCoroutines();
	}

	IEnumerator PlayFrom(float time = 0f) {
		float startTime = 0f;
		// The test uses >=, so even a StartTime of 0 waits one frame. The overshoot past the delay
		// becomes the initial playback time.
		while(m_StartTime >= startTime) {
			startTime += Time.deltaTime;
			yield return null;
		}

		time = startTime - m_StartTime;
		while(Playback(time)) {
			yield return null;
			if(m_AnimData.Events.Count > 0) {
				for(int i = 0; i < m_AnimData.Events.Count; i++) {
					// An event fires when its time falls in the half-open window (time, time +
					// deltaTime], so each event fires at most once as the window advances.
					if(m_AnimData.Events[i].Time > time && m_AnimData.Events[i].Time <= time + Time.deltaTime && m_EventCallback != null) {
						m_EventCallback(m_AnimData.Events[i].EventName);
					}
				}
			}
			time = time + Time.deltaTime;
		}
		if(m_EventCallback != null) {
			m_EventCallback("end");
		}
	}

	bool Playback(float time) {
		// With an interval of 0.1 and a time of 0.25, animTime is 2.5, so the pose lies halfway
		// between keyframes 2 and 3.
		float animTime = time / m_AnimInterval;
		int framesAgo = (int)animTime;
		int endFrame = m_AnimData.KeyFrames.Count - 1;
		if(framesAgo < endFrame) {
			int nextFrame = framesAgo + 1;
			float lerpRate = animTime - framesAgo;
			m_Target.transform.position = Vector3.Lerp(m_AnimData.KeyFrames[framesAgo].Position, m_AnimData.KeyFrames[nextFrame].Position, lerpRate);
			m_Target.transform.rotation = Quaternion.Lerp(m_AnimData.KeyFrames[framesAgo].Rotation, m_AnimData.KeyFrames[nextFrame].Rotation, lerpRate);

			return true;
		} else {
			// Past the last segment, the target snaps to the final keyframe and false is returned,
			// which ends the coroutine loop.
			m_Target.transform.position = m_AnimData.KeyFrames[endFrame].Position;
			m_Target.transform.rotation = m_AnimData.KeyFrames[endFrame].Rotation;
			return false;
		}
	}
}
