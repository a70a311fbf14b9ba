/*
 * Extends the base sound channel so the standard three-argument play call picks a random pitch
 * from a stored range, while an extra overload takes an explicit pitch.
 */
using System;
using UnityEngine;

public class RandomPitchSoundChannel : SoundChannel
{
    /// <summary>
    /// x is the lower and y the upper pitch bound; SoundManager passes (0.9, 1.3).
    /// </summary>
    Vector2 pitchData;

    public RandomPitchSoundChannel(SoundManager parent, UnityEngine.Audio.AudioMixerGroup mixerGroup, Vector2 pitchData) : base(parent, mixerGroup)
    {
        this.pitchData = pitchData;
    }
    public override AudioSource Play(string audioClipPath, Vector3 position, bool isLooping)
    {
        return Play(audioClipPath, position, isLooping, UnityEngine.Random.Range(pitchData.x, pitchData.y));
    }
    public AudioSource Play(string audioClipPath, Vector3 position, bool isLooping, float pitch)
    {
        AudioSource src = base.Play(audioClipPath, position, isLooping);
        // Set after base.Play because the base resets pitch to 1 before starting playback.
        src.pitch = pitch;
        return src;
    }
}
