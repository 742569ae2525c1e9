/*
 * Reads and writes settings as PlayerPrefs keys, each getter returning a default when its key is
 * absent, and keeps one lazily created current profile. The setters do not flush; Save calls
 * PlayerPrefs.Save to write the values out.
 */
using UnityEngine;

/// <summary>
/// The saved settings (keys, music, FX, volume, unlocked game) and the current profile, on PlayerPrefs.
/// </summary>
public static class StaticSave
{
	/// <summary>
	/// The default for a key type is the entry at its enum integer value. GetKey evaluates that
	/// default even when a key is saved, so a key type with value 9 or more throws
	/// IndexOutOfRangeException.
	/// </summary>
	private static readonly KeyCode[] s_DefaultKeys = { KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D,
		KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Return, KeyCode.E };

	private static Profile s_Profile;

	public static KeyCode GetKey(InputWrapper.KeyType key)
	{
		return (KeyCode)PlayerPrefs.GetInt("Key_" + key, (int)s_DefaultKeys[(int)key]);
	}

	public static void SetKey(InputWrapper.KeyType key, KeyCode code)
	{
		PlayerPrefs.SetInt("Key_" + key, (int)code);
	}

	public static int GetMusicOn()
	{
		return PlayerPrefs.GetInt("MusicOn", 1);
	}

	public static void SetMusicOn(int on)
	{
		PlayerPrefs.SetInt("MusicOn", on);
	}

	public static int GetFXOn()
	{
		return PlayerPrefs.GetInt("FXOn", 1);
	}

	public static void SetFXOn(int on)
	{
		PlayerPrefs.SetInt("FXOn", on);
	}

	public static float GetVolume()
	{
		return PlayerPrefs.GetFloat("Volume", 1.0f);
	}

	public static void SetVolume(float volume)
	{
		PlayerPrefs.SetFloat("Volume", volume);
	}

	public static float GetMusicVolume()
	{
		// The on flag is a multiplier: with volume 0.8 this gives 0.8 when music is on (1) and 0
		// when off (0).
		return GetVolume() * GetMusicOn();
	}

	public static float GetFXVolume()
	{
		return GetVolume() * GetFXOn();
	}

	public static bool IsUnlocked()
	{
		return PlayerPrefs.GetInt("Unlocked", 0) == 1;
	}

	public static void SetUnlocked(bool unlocked)
	{
		PlayerPrefs.SetInt("Unlocked", unlocked ? 1 : 0);
	}

	public static Profile GetCurrentProfile()
	{
		// The first call creates the profile named Profile0, and later calls return that same
		// instance; nothing here replaces it.
		if (s_Profile == null)
			s_Profile = new Profile("Profile0");
		return s_Profile;
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}
}
