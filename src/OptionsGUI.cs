/*
 * Settings screen backed by StaticSave. Show copies the stored music and FX flags, volume and nine
 * key bindings into the widgets. Items toggle sound, set volume in steps of 0.2 and broadcast the
 * new volumes. A key button enters a rebinding mode: Update pulses that key's label, OnGUI
 * captures the next key event, and Escape cancels. Arrows, Escape and keys bound to another action
 * are refused. Leaving saves, requests the fade screen, and on OnFadeOutStart hides and posts
 * OnOptionsHided.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/OptionsGUI")]
public class OptionsGUI : GUIScreen
{
	private GameObject m_MusicOn;
	private GameObject m_MusicOff;

	private GameObject m_FXOn;
	private GameObject m_FXOff;

	/// <summary>
	/// One transform per volume step, Cont_01 to Cont_05; each holds a lit bar and a back bar.
	/// </summary>
	private Transform[] m_VolumeBars		= new Transform[5];
	/// <summary>
	/// Indexed by the InputWrapper.KeyType value cast to int. The loops over nine key types depend
	/// on this length.
	/// </summary>
	private tk2dTextMesh[] m_KeysText		= new tk2dTextMesh[9];
	private GameObject m_ControlsMask;

	/// <summary>
	/// While true, every click, rollover and button handler returns early, so only key capture and
	/// Escape work.
	/// </summary>
	private bool m_AffectKeyMode;
	private InputWrapper.KeyType m_AffectKeyType;

	/// <summary>
	/// Phase of the label pulse, reset to zero on entering rebinding mode.
	/// </summary>
	private float m_AffectTimer;

	public override void Awake()
	{
		m_MusicOn			= transform.Find("Cont_Sound/Cont_Music/Bt_On").gameObject;
		m_MusicOff			= transform.Find("Cont_Sound/Cont_Music/Bt_Off").gameObject;

		m_FXOn				= transform.Find("Cont_Sound/Cont_FX/Bt_On").gameObject;
		m_FXOff				= transform.Find("Cont_Sound/Cont_FX/Bt_Off").gameObject;

		for(int i = 0; i < 5; ++i)
		{
			m_VolumeBars[i]	= transform.Find("Cont_Sound/Cont_Volume/Cont_Volume/Cont_0" + (i + 1));
		}

		// Each label is stored at its key type's index, so key type and label stay paired across
		// SetKeyValue, Update and LeaveAffectKeyMode.
		m_KeysText[(int)InputWrapper.KeyType.KEY_CAMERA_UP]			= transform.Find("Cont_Controls_PC/Cont_Bt_U/Bt/Txt").GetComponent<tk2dTextMesh>();
		m_KeysText[(int)InputWrapper.KeyType.KEY_CAMERA_DOWN]		= transform.Find("Cont_Controls_PC/Cont_Bt_D/Bt/Txt").GetComponent<tk2dTextMesh>();
		m_KeysText[(int)InputWrapper.KeyType.KEY_CAMERA_LEFT]		= transform.Find("Cont_Controls_PC/Cont_Bt_L/Bt/Txt").GetComponent<tk2dTextMesh>();
		m_KeysText[(int)InputWrapper.KeyType.KEY_CAMERA_RIGHT]		= transform.Find("Cont_Controls_PC/Cont_Bt_R/Bt/Txt").GetComponent<tk2dTextMesh>();
		m_KeysText[(int)InputWrapper.KeyType.KEY_INVENTORY_1]		= transform.Find("Cont_Controls_PC/Cont_Bt_Item1/Bt/Txt").GetComponent<tk2dTextMesh>();
		m_KeysText[(int)InputWrapper.KeyType.KEY_INVENTORY_2]		= transform.Find("Cont_Controls_PC/Cont_Bt_Item2/Bt/Txt").GetComponent<tk2dTextMesh>();
		m_KeysText[(int)InputWrapper.KeyType.KEY_INVENTORY_3]		= transform.Find("Cont_Controls_PC/Cont_Bt_Item3/Bt/Txt").GetComponent<tk2dTextMesh>();
		m_KeysText[(int)InputWrapper.KeyType.KEY_TELEPORT]			= transform.Find("Cont_Controls_PC/Cont_Bt_Enter/Bt/Txt").GetComponent<tk2dTextMesh>();
		m_KeysText[(int)InputWrapper.KeyType.KEY_ACTION]			= transform.Find("Cont_Controls_PC/Cont_Bt_Action/Bt/Txt").GetComponent<tk2dTextMesh>();

		m_ControlsMask		= transform.Find("Filtre").gameObject;

		// The PC key layout is forced visible and the touch layout hidden.
		transform.Find("Cont_Controls_PC").gameObject.SetActive(true);
		transform.Find("Cont_Controls_Tactil").gameObject.SetActive(false);

		base.Awake();
	}

	public override void Update()
	{
		base.Update();
		if (m_AffectKeyMode)
		{
			// cos(t)*0.5+0.5 swings between 0 and 1. Multiplying white scales alpha too, so the
			// label fades out and in. At t = 0 it is fully white, and with the timer advancing 4
			// per second one cycle takes about 1.57 s.
			m_KeysText[(int)m_AffectKeyType].color	= Color.white * (Mathf.Cos(m_AffectTimer) * 0.5f + 0.5f);
			m_KeysText[(int)m_AffectKeyType].Commit();
			m_AffectTimer							+= Time.deltaTime * 4;
		}
	}

	public override void Reset()
	{
		base.Reset();

		// Registered in Reset so the fade screen's start notification reaches OnFadeOutStart.
		NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
	}

	public override void Show()
	{
		base.Show();
		SetMusicValue();
		SetFXValue();
		SetVolumeValue();
		SetKeysValue();
		// Clears any pending rebind and restores the label colour each time the screen opens.
		LeaveAffectKeyMode();
	}

	public override void OnInteractiveItem (string item)
	{
		if (!m_IsActive || m_AffectKeyMode)
		{
			return;
		}
		
		base.OnInteractiveItem(item);
		
		switch (item)
		{
		case ("Cont_FX"):
			ToggleFX();
			break;
		case ("Cont_Music"):
			ToggleMusic();
			break;
		case ("Cont_01"):
			ChangeVolume(0.2f);
			break;
		case ("Cont_02"):
			ChangeVolume(0.4f);
			break;
		case ("Cont_03"):
			ChangeVolume(0.6f);
			break;
		case ("Cont_04"):
			ChangeVolume(0.8f);
			break;
		case ("Cont_05"):
			ChangeVolume(1.0f);
			break;
		}
		// The choice sound plays for any item that gets past the guard, matched or not.
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE, false);
	}
	
	public override void OnButton(string item)
	{
		if (!m_IsActive || m_AffectKeyMode)
		{
			return;
		}

		// Default sound for key buttons and unmatched items; only Cont_Back switches to the close
		// sound.
		SoundType.FXSoundType soundType	= SoundType.FXSoundType.FX_GUI_GO;

		switch (item)
		{
		case "Cont_Back":
			soundType	= SoundType.FXSoundType.FX_GUI_CLOSE;
			GoBack();
			break;

		case "Cont_Bt_U":
			EnterAffectKeyMode(InputWrapper.KeyType.KEY_CAMERA_UP);
			break;
		case "Cont_Bt_D":
			EnterAffectKeyMode(InputWrapper.KeyType.KEY_CAMERA_DOWN);
			break;
		case "Cont_Bt_L":
			EnterAffectKeyMode(InputWrapper.KeyType.KEY_CAMERA_LEFT);
			break;
		case "Cont_Bt_R":
			EnterAffectKeyMode(InputWrapper.KeyType.KEY_CAMERA_RIGHT);
			break;
		case "Cont_Bt_Item1":
			EnterAffectKeyMode(InputWrapper.KeyType.KEY_INVENTORY_1);
			break;
		case "Cont_Bt_Item2":
			EnterAffectKeyMode(InputWrapper.KeyType.KEY_INVENTORY_2);
			break;
		case "Cont_Bt_Item3":
			EnterAffectKeyMode(InputWrapper.KeyType.KEY_INVENTORY_3);
			break;
		case "Cont_Bt_Enter":
			EnterAffectKeyMode(InputWrapper.KeyType.KEY_TELEPORT);
			break;
		case "Cont_Bt_Action":
			EnterAffectKeyMode(InputWrapper.KeyType.KEY_ACTION);
			break;
		}
		SoundHelper.PlayFXSound(this, soundType, false);
	}
	
	public override void OnInteractiveItemRollOver (string item)
	{
		if (!m_IsActive || m_AffectKeyMode)
		{
			return;
		}
		
		base.OnInteractiveItemRollOver (item);
	}

	public override bool OnInputKey()
	{
		if (!m_IsActive)
		{
			return false;
		}

		// In rebinding mode only Escape is handled here, and it cancels without changing the
		// binding. Other keys return false and are captured in OnGUI.
		if (m_AffectKeyMode)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE, false);
				LeaveAffectKeyMode();
				return true;
			}
		}
		else if (Input.GetKeyDown(KeyCode.Escape))
		{
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE, false);
			GoBack();
			return true;
		}
		return false;
	}

	public void OnGUI()
	{
		if (!m_IsActive)
		{
			return;
		}

		// Mouse and layout events carry KeyCode.None, so only key events can complete a rebind. A
		// refused key leaves the mode running.
		if (m_AffectKeyMode && Event.current.keyCode != KeyCode.None)
		{
			if (!PressForbiddenKeys(Event.current.keyCode))
			{
				SetKeyValue(m_AffectKeyType, Event.current.keyCode);
				LeaveAffectKeyMode();			
			}
		}
	}

	private void GoBack()
	{
		// Deactivating first blocks further input while the fade runs. m_Fading marks this screen
		// as the one that asked for it.
		m_IsActive		= false;
		m_Fading		= true;
		// Settings, including new key bindings, are persisted before leaving.
		StaticSave.Save(); 

		Hashtable args = new Hashtable();
		args.Add("screenID", GUIManager.GUIType.FadeGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", args);
	}

	private void EnterAffectKeyMode(InputWrapper.KeyType type)
	{
		m_AffectKeyMode					= true;
		m_AffectKeyType					= type;
		m_ControlsMask.SetActive(true);
		m_AffectTimer					= 0.0f;
	}

	private void LeaveAffectKeyMode()
	{
		m_AffectKeyMode					= false;
		m_ControlsMask.SetActive(false);
		m_KeysText[(int)m_AffectKeyType].color	= Color.white;
		m_KeysText[(int)m_AffectKeyType].Commit();

	}

	private bool PressForbiddenKeys(KeyCode code)
	{
		// Arrows and Escape can never be bound, and Escape is already the cancel key in
		// OnInputKey.
		return code == KeyCode.UpArrow || code == KeyCode.DownArrow || code == KeyCode.RightArrow || code == KeyCode.LeftArrow || code == KeyCode.Escape || AlreadyUsedKey(code);
	}

	private bool AlreadyUsedKey(KeyCode code)
	{
		for (int i = 0; i < 9; ++i)
		{
			// The action being rebound is skipped, so pressing its current key again is accepted
			// and rebinds it to the same key.
			if (i != (int)m_AffectKeyType && StaticSave.GetKey((InputWrapper.KeyType)i) == code)
			{
				return true;
			}
		}
		return false;
	}

	private void OnFadeOutStart()
	{
		// Other screens also trigger fades, so only a fade started by GoBack closes this screen.
		if (!m_Fading)
		{
			return;
		}

		m_Fading = false;

		// PauseGUI listens for this to become active again.
		NotificationCenter.DefaultCenter.PostNotification(this, "OnOptionsHided");
		Hide();
	}

	private void SetMusicValue()
	{
		if (StaticSave.GetMusicOn() == 1)
		{
			m_MusicOn.SetActive(true);
			m_MusicOff.SetActive(false);
		}
		else
		{
			m_MusicOn.SetActive(false);
			m_MusicOff.SetActive(true);
		}
	}

	private void SetFXValue()
	{
		if (StaticSave.GetFXOn() == 1)
		{
			m_FXOn.SetActive(true);
			m_FXOff.SetActive(false);
		}
		else
		{
			m_FXOn.SetActive(false);
			m_FXOff.SetActive(true);
		}
	}

	private void SetVolumeValue()
	{
		// Turns the stored volume into a bar count; e.g. 0.4 gives 2, so bars 1 and 2 are lit and
		// bars 3 to 5 show their back sprite.
		float volumeNum			= StaticSave.GetVolume() / 0.2f;
		for (int i = 0; i < 5; ++i)
		{
			// Each step container holds children named by step number, e.g. "3" lit and "3b"
			// background.
			GameObject bar		= m_VolumeBars[i].Find((i + 1) + "").gameObject;
			GameObject barBack	= m_VolumeBars[i].Find((i + 1) + "b").gameObject;
			if (i < volumeNum)
			{
				bar.SetActive(true);
				barBack.SetActive(false);
			}
			else
			{
				bar.SetActive(false);
				barBack.SetActive(true);
			}
		}
	}

	private void SetKeysValue()
	{
		for (int i = 0; i < 9; ++i)
		{
			SetKeyValue((InputWrapper.KeyType)i, StaticSave.GetKey((InputWrapper.KeyType)i));
		}
	}

	private void SetKeyValue(InputWrapper.KeyType key, KeyCode code)
	{
		// Writes to StaticSave too, so SetKeysValue in Show re-stores the current values while
		// refreshing labels.
		StaticSave.SetKey(key, code);
		m_KeysText[(int)key].text	= code.ToString();
		m_KeysText[(int)key].Commit();
	}

	private void ToggleMusic()
	{
		// (x + 1) % 2 flips 1 to 0 and 0 to 1; SetMusicValue then treats anything but 1 as off.
		StaticSave.SetMusicOn((StaticSave.GetMusicOn() + 1) % 2);
		SetMusicValue();
		Hashtable args = new Hashtable();
		// Broadcasts the effective music volume read back from StaticSave, not the flag.
		args.Add("volume", StaticSave.GetMusicVolume());
		NotificationCenter.DefaultCenter.PostNotification(this, "OnChangeMusicVolume", args);
	}

	private void ToggleFX()
	{
		StaticSave.SetFXOn((StaticSave.GetFXOn() + 1) % 2);
		SetFXValue();
		Hashtable args = new Hashtable();
		args.Add("volume", StaticSave.GetFXVolume());
		NotificationCenter.DefaultCenter.PostNotification(this, "OnChangeFXVolume", args);
	}

	private void ChangeVolume(float volume)
	{
		StaticSave.SetVolume(volume);
		SetVolumeValue();

		Hashtable args = new Hashtable();
		args.Add("volume", StaticSave.GetMusicVolume());
		NotificationCenter.DefaultCenter.PostNotification(this, "OnChangeMusicVolume", args);

		// The same table is reused; overwriting "volume" sends the FX value with the second
		// notification.
		args["volume"]	= StaticSave.GetFXVolume();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnChangeFXVolume", args);

	}

	private void SetTextInCont(GameObject cont, string text)
	{
		// Writes the same text into every tk2dTextMesh under cont and commits each one.
		tk2dTextMesh[] texts		= cont.GetComponentsInChildren<tk2dTextMesh>();
		
		foreach(tk2dTextMesh curText in texts)
		{
			curText.text			= text;
			curText.Commit();
		}
	}
}
