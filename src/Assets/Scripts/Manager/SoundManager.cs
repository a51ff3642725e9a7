/*
 * Central audio player built on three kinds of AudioSource: one for background music, one for
 * one-shot effects, and a pool for looping effects. Clips are looked up by case-insensitive name
 * in audioClips. Two flags gate playback. Disabling effects stops every effect source and makes
 * later effect calls return early. Toggling music stops or restarts the music source. The loop
 * pool never grows, so a loop request is dropped when every pooled source is busy.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    public AudioSource              bgmAudio;
    public AudioSource              oneShotAudio;
    public List<AudioSource>        loopEffectAudios = new List<AudioSource>();
    public List<AudioClip>          audioClips;

    /// <summary>
    /// Both flags start enabled and are changed only through EnableBgm and EnableSfx.
    /// </summary>
    bool                            m_BgmEnable = true;
    bool                            m_SfxEnable = true;

    override public void Init()
    {

    }

    AudioClip GetClip(string clipName)
    {
        // Linear scan comparing lowercased names, so "Click" matches a clip named "click"; returns
        // null when nothing matches.
        for (int i = 0; i < audioClips.Count; i++)
        {
            if (audioClips[i].name.ToLower() == clipName.ToLower())
                return audioClips[i];
        }
        return null;
    }

    public void PlayOneShot(string clipName, float volumeScale = 1.0f)
    {
        if (!m_SfxEnable)
            return;

        AudioClip clip = GetClip(clipName);
        oneShotAudio.PlayOneShot(clip, volumeScale);
    }

    public void PlayOneShotRandom(List<string> clipNames)
    {
        if (clipNames == null)
            return;

        // The integer Random.Range excludes the count, so every listed name can be chosen.
        int index = UnityEngine.Random.Range(0, clipNames.Count);

        this.PlayOneShot(clipNames[index]);
    }

    public void PlayOneShot(AudioClip clip)
    {
        if (clip == null)
            return;

        if (!m_SfxEnable)
            return;

        oneShotAudio.PlayOneShot(clip);
    }

    public void PlayLoopEffect(string clipName)
    {
        if (!m_SfxEnable)
            return;

        bool find = false;
        // A pooled source still holding a clip of this name counts as already playing, so a second
        // request for the same loop adds nothing.
        for (int i = 0; i < loopEffectAudios.Count; i++)
        {
            if (loopEffectAudios[i].clip != null)
            {
                if (loopEffectAudios[i].clip.name.ToLower() == clipName.ToLower())
                {
                    find = true;
                    break;
                }
            }
        }

        if (find == false)
        {
            // Takes the first source that is not playing; if all are playing, the request is
            // dropped.
            for (int j = 0; j < loopEffectAudios.Count; j++)
            {
                if (loopEffectAudios[j].isPlaying == false)
                {
                    AudioClip clip = GetClip(clipName);
                    loopEffectAudios[j].clip = clip;
                    loopEffectAudios[j].Play();
                    loopEffectAudios[j].loop = true;
                    break;
                }
            }
        }
    }

    public void StopLoopEffect(string clipName)
    {
        for (int i = 0; i < loopEffectAudios.Count; i++)
        {
            if (loopEffectAudios[i].clip != null)
            {
                // Stops only the first matching source. Clearing its clip frees the slot and stops
                // it from matching later name checks.
                if (loopEffectAudios[i].clip.name.ToLower() == clipName.ToLower())
                {
                    loopEffectAudios[i].Stop();
                    loopEffectAudios[i].clip = null;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Stops the one-shot source as well as every looping source.
    /// </summary>
    public void StopAllEffect()
    {
        for (int i = 0; i < loopEffectAudios.Count; i++)
        {
            loopEffectAudios[i].Stop();
            loopEffectAudios[i].clip = null;
        }

        oneShotAudio.Stop();
    }

    public void PlayBGM(string clipName, bool loop = true)
    {
        AudioClip clip = GetClip(clipName);

        // Replaces the clip only when the name differs or none is set, so asking for the current
        // track does not restart it.
        if ((bgmAudio.clip != null && bgmAudio.clip.name.ToLower() != clipName.ToLower()) || bgmAudio.clip == null)
        {
            bgmAudio.clip = clip;
        }

        if (m_BgmEnable)
        {
            // Starts playback only if nothing is playing; while music is disabled the clip is
            // still assigned for a later EnableBgm(true).
            if (bgmAudio.isPlaying == false)
                bgmAudio.Play();
        }

        // Loop is applied even when music is disabled.
        bgmAudio.loop = loop;
    }

    public void PlayBGMRandom(List<string> clipNames, bool loop = true)
    {
        int index = UnityEngine.Random.Range(0, clipNames.Count);
        AudioClip clip = GetClip(clipNames[index]);

        // Compares by the chosen clip's own name rather than the requested string.
        if ((bgmAudio.clip != null && bgmAudio.clip.name.ToLower() != clip.name.ToLower()) || bgmAudio.clip == null)
        {
            bgmAudio.clip = clip;
        }

        if (m_BgmEnable)
        {
            if (bgmAudio.isPlaying == false)
                bgmAudio.Play();
        }

        bgmAudio.loop = loop;
    }

    public void StopBGM()
    {
        this.bgmAudio.Stop();
    }

    private void PlayBGM()
    {
        this.bgmAudio.Play();
    }

    public void EnableSfx(bool enable)
    {
        m_SfxEnable = enable;
        // Re-enabling only allows later calls to play; loops that were stopped are not resumed.
        if (m_SfxEnable == false)
            this.StopAllEffect();
    }

    public void EnableBgm(bool enable)
    {
        m_BgmEnable = enable;

        // Enabling restarts the currently assigned music clip through the private PlayBGM.
        if (m_BgmEnable == false)
            this.StopBGM();
        else
            this.PlayBGM();

    }




}
