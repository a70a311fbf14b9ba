/*
 * Plays the sound at SoundPaths[index] on the chosen channel: background music fades into it,
 * effects play at this object's position, and announcer and UI sounds play without a position. An
 * index outside the array throws.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{
    public SoundChannelType SoundChannel;
    public string[]         SoundPaths;

    private void DoPlaySound(int index)
    {
        switch (SoundChannel)
        {
            case SoundChannelType.BGM:
                SoundManager.BGM.FadeInto(SoundPaths[index]);

                break;
            case SoundChannelType.SFX:
                SoundManager.SFX.Play(SoundPaths[index], transform.position);

                break;
            case SoundChannelType.Announcer:
                SoundManager.Ann.Play(SoundPaths[index]);

                break;
            case SoundChannelType.UI:
                SoundManager.UI.Play(SoundPaths[index]);

                break;
        }

    }
}
