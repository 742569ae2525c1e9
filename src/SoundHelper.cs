using UnityEngine;

/// <summary>
/// Plays the game's sounds on the object's AudioSource at the saved FX volume, none while FX are off.
/// <para> A sound played once leaves a looping one playing: it goes on another AudioSource of the object. </para>
/// </summary>
public static class SoundHelper
{
	private static AudioSource s_Jingle;

	public static void PlayFXSound(MonoBehaviour owner, SoundType.FXSoundType sound, bool loop = false)
	{
		Play(owner, sound, loop);
	}

	public static void PlayFXSoundByPassJingle(MonoBehaviour owner, SoundType.FXSoundType sound, bool loop)
	{
		Play(owner, sound, loop);
	}

	public static void StopFXSound(MonoBehaviour owner)
	{
		AudioSource source = owner.GetComponent<AudioSource>();
		if (source != null)
			source.Stop();
	}

	public static void PlayJingle(MonoBehaviour owner, SoundType.FXSoundType sound)
	{
		AudioSource source = Play(owner, sound, false);
		if (source != null)
			s_Jingle = source;
	}

	public static void StopJingle(MonoBehaviour owner)
	{
		if (s_Jingle != null)
			s_Jingle.Stop();
		s_Jingle = null;
	}

	private static AudioSource Play(MonoBehaviour owner, SoundType.FXSoundType sound, bool loop)
	{
		if (StaticSave.GetFXOn() == 0)
			return null;
		AudioSource source = owner.GetComponent<AudioSource>();
		if (!loop)
			source = System.Array.Find(owner.GetComponents<AudioSource>(), other => !other.loop || !other.isPlaying);
		if (source == null)
			source = owner.gameObject.AddComponent<AudioSource>();
		source.clip = (AudioClip)Resources.Load("Sounds/" + sound, typeof(AudioClip));
		source.loop = loop;
		source.volume = StaticSave.GetFXVolume();
		source.Play();
		return source;
	}
}
