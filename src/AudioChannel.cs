/*
 * Abstract behaviour base whose private helper wraps a clip loaded from Resources under "Sound/"
 * in a source that does not play on awake.
 */
using UnityEngine;

public abstract class AudioChannel : MonoBehaviour {

    AudioSource GetClipFromName(string name)
    {
        AudioSource aSource = new AudioSource();
        aSource.clip = Resources.Load("Sound/" + name) as AudioClip;
        aSource.playOnAwake = false;
        return aSource;
    }
}
