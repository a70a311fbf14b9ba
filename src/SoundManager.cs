/*
 * Scene manager that builds the four static channels in Awake, with random pitch 0.9–1.3 for
 * effects, and serves them with a pool of AudioSources on its own GameObject, a path-keyed clip
 * cache, and per-frame cleanup of finished positional one-shots. Channels cannot be used before
 * this Awake has run.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
	public static RandomPitchSoundChannel SFX;
	public static SoundChannel UI, BGM, Ann;
	public AudioMixerGroup BGMMixerGroup,SFXMixerGroup,UIMixerGroup,AnnMixerGroup;
	public static SoundManager instance;

	[HideInInspector]
	public List<AudioSource> detectPlayCompleted = new List<AudioSource>();
	[HideInInspector]
	public Dictionary<string, AudioClip> loadedClips = new Dictionary<string, AudioClip>();

	void Awake()
	{
		instance = this;
		SFX = new RandomPitchSoundChannel(this, SFXMixerGroup, new Vector2(0.9f, 1.3f));
		BGM = new SoundChannel(this, BGMMixerGroup);
		UI = new SoundChannel(this, UIMixerGroup);
		Ann = new SoundChannel(this, AnnMixerGroup);
	}

	public AudioSource GetAvailableAudioSource()
	{
		AudioSource[] availableSources = GetComponents<AudioSource>();
		for (int i = 0; i < availableSources.Length; i++)
		{
			if (!availableSources[i].isPlaying)
			{
				return availableSources[i];
			}
		}
		// Grows the pool when every source is busy; added sources are kept for reuse.
		return this.gameObject.AddComponent<AudioSource>();
	}

	public AudioClip GetClipFromPath(string path)
	{
		if (!loadedClips.ContainsKey(path))
		{
			AudioClip clip = Resources.Load<AudioClip>(path);
			if (clip == null)
			{
				// A missing clip is reported as an exception naming the path; nothing is cached,
				// so a later call tries loading again.
				throw new System.NullReferenceException(path + " does not exists!");
			}
			loadedClips[path] = clip;
		}
		return loadedClips[path];
	}


	void Update()
	{
		for (int i = 0; i < detectPlayCompleted.Count; i++)
		{
			// The null check skips cleared entries and objects already destroyed elsewhere.
			if (detectPlayCompleted[i] && !detectPlayCompleted[i].isPlaying)
			{
				Destroy(detectPlayCompleted[i].gameObject);
				detectPlayCompleted[i] = null;
			}
		}
	}
}
