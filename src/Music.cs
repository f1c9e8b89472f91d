/*
 * Music player that persists across scenes: static wrappers forward to the single instance and do
 * nothing when none exists. Music volume ignores the listener volume, so AudioListener.volume acts
 * purely as the sound effect volume. Both volumes start from PlayerPrefs, default 1.
 */
using UnityEngine;
using System.Collections.Generic;

public class Music : MonoBehaviour 
{
	//---------------------------------------------------------------------------

	static Music instance;

	//---------------------------------------------------------------------------

	public List<AudioClip> clips;

	AudioSource audio;

	//---------------------------------------------------------------------------

	void Awake()
	{
		instance = this;
		DontDestroyOnLoad(this);

		audio = GetComponent<AudioSource>();
		// Without this the sound slider would also scale the music.
		audio.ignoreListenerVolume = true;
		audio.volume = PlayerPrefs.GetFloat("MusicVolume", 1);
		AudioListener.volume = PlayerPrefs.GetFloat("SoundVolume", 1);
	}

	//---------------------------------------------------------------------------

	void InstancePlay(int clipID)
	{
		if (audio.isPlaying)
		{
			audio.Stop();
		}

		// Volume is read again from prefs on every play, so a change saved while no instance
		// existed still applies.
		audio.volume = PlayerPrefs.GetFloat("MusicVolume", 1);
		// clipID must be a valid index into clips; Loading uses 0 for the menu and scenario plus
		// one for races.
		audio.clip = clips[clipID];
		audio.Play();
	}

	//---------------------------------------------------------------------------

	void InstanceSetMusicVolume(float val)
	{
		audio.volume = val;
	}

	//---------------------------------------------------------------------------

	public static void Play(int clipID)
	{
		if (instance)
		{
            instance.InstancePlay(clipID);
		}
	}

	//---------------------------------------------------------------------------

	public static void SetMusicVolume(float val)
	{
		if (instance)
		{
			instance.InstanceSetMusicVolume(val);
		}
	}

	//---------------------------------------------------------------------------

	public static void SetSoundVolume(float val)
	{
		AudioListener.volume = val;
	}
}
