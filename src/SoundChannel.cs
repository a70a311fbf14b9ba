/*
 * Wraps one mixer group: Play loads a clip through SoundManager's cache, routes it to that group
 * and starts it, either on a pooled source on the manager or, when a position other than the
 * manager's is given, on a new GameObject there. The most recent source is remembered, which lets
 * FadeInto crossfade from it to a new clip by running Fade as a coroutine on the manager. The enum
 * at the end names the four channels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SoundChannel
{
    SoundManager parent;
    AudioMixerGroup mixerGroup;
    /// <summary>
    /// Source from the latest Play; FadeInto fades away from it and StopAll stops it.
    /// </summary>
    AudioSource lastRequestedSource;
    AudioSource fadeOutSource;
    /// <summary>
    /// True while a crossfade coroutine is running.
    /// </summary>
    bool isCurrentlyFading;

    AudioSource bufferSource;

    public SoundChannel(SoundManager parent, AudioMixerGroup mixerGroup)
    {
        this.parent = parent;
        this.mixerGroup = mixerGroup;
    }

    public AudioSource Play(string audioClipPath)
    {
        return Play(audioClipPath, parent.transform.position, false);
    }
    public AudioSource Play(string audioClipPath, Vector3 position)
    {
        return Play(audioClipPath, position, false);
    }
    public virtual AudioSource Play(string audioClipPath, Vector3 position, bool isLooping)
    {
        AudioClip clip = parent.GetClipFromPath(audioClipPath);
        AudioSource src;

        // Positional playback is chosen by comparing with the manager's own position, so a sound
        // requested exactly at the manager uses the shared pool.
        if (parent.transform.position != position)
        {
            GameObject newGO = new GameObject("Play at Location");
            src = newGO.AddComponent<AudioSource>();
            newGO.transform.position = position;
            // Non-looping positional sources are handed to SoundManager.Update for destruction
            // once finished; looping ones are not registered.
            if (!isLooping)
                parent.detectPlayCompleted.Add(src);
        }
        else
        {
            src = parent.GetAvailableAudioSource();
        }
        // Pitch is reset because pooled sources are reused with whatever pitch a previous caller
        // left.
        src.pitch = 1;
        src.loop = isLooping;
        src.outputAudioMixerGroup = mixerGroup;
        src.clip = clip;
        src.Play();

        lastRequestedSource = src;
        return src;
    }

    public void FadeInto(string audioClipPath)
    {
        FadeInto(audioClipPath, parent.transform.position, true, 5f);
    }
    public void FadeInto(string audioClipPath, float delay)
    {
        FadeInto(audioClipPath, parent.transform.position, true, delay);
    }
    public void FadeInto(string audioClipPath, bool isLooping, float delay)
    {
        FadeInto(audioClipPath, parent.transform.position, isLooping, delay);
    }
    public void FadeInto(string audioClipPath, Vector3 position, bool isLooping, float delay)
    {
        // A fade already in progress is cut short: the new target jumps to full volume, the old
        // one is silenced, and all coroutines on the manager are stopped, not only this channel's.
        if (isCurrentlyFading)
        {
            lastRequestedSource.volume = 1;
            fadeOutSource.volume = 0f;
            fadeOutSource.Stop();
            parent.StopAllCoroutines();
        }

        // Implicit Unity object-to-bool conversion: crossfade only when an earlier source exists;
        // otherwise the clip starts at full volume.
        isCurrentlyFading = lastRequestedSource;
        fadeOutSource = lastRequestedSource;
        Play(audioClipPath, position, isLooping);
        lastRequestedSource.volume = isCurrentlyFading ? 0 : 1;
        if (isCurrentlyFading)
            parent.StartCoroutine(Fade(delay));
    }

    public IEnumerator Fade(float delay)
    {
        // Step size is computed once from the frame time at start: delay 5 at deltaTime 0.02 gives
        // 0.1 per step, with steps 0.1 seconds apart, so about ten steps.
        float amount = Mathf.Lerp(0, 1, delay * Time.deltaTime);
        while (fadeOutSource.volume > 0)
        {
            lastRequestedSource.volume += amount;
            fadeOutSource.volume -= amount;
            // AudioSource volume is clamped to 0–1, so once the subtraction passes zero it reads
            // exactly 0 here and the loop ends.
            if (fadeOutSource.volume == 0)
            {
                isCurrentlyFading = false;
                fadeOutSource.Stop();
            }
            yield return new WaitForSeconds(delay * Time.deltaTime);
        }
    }

    public void StopAll()
    {
        if (lastRequestedSource)
        {
            lastRequestedSource.Stop();
        }
        if (fadeOutSource)
        {
            fadeOutSource.Stop();
        }
    }
}
public enum SoundChannelType
{
    BGM, SFX, Announcer, UI
}
