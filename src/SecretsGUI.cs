/*
 * Shows, for one world at a time, which of four secret parts the current profile has unlocked.
 * Each refresh hides every world container and the null placeholder, then activates the current
 * world and each part whose bank is opened. If no part is opened, the placeholder is shown
 * instead. The arrows step through the worlds with wraparound but refuse any world whose first
 * level is locked. Back starts a fade through FadeGUI, and OnFadeOutStart, subscribed in Reset,
 * then posts OnSecretsHided and hides the screen.
 */
using UnityEngine;
using System.Collections;

public class SecretsGUI : GUIScreen
{
	int m_CurrentWorld;
	GameObject[] m_Secrets = new GameObject[Profile.WORLD_COUNT];
	GameObject m_NullSecret;
	GameObject m_ContWorld;

	public override void Awake()
	{
		for (int i = 0; i < Profile.WORLD_COUNT; ++i)
		{
			// Containers are looked up as Cont_01, Cont_02 and so on, one for each world index.
			m_Secrets[i] = transform.FindChild("Cont_secrets/Cont_0" + (i + 1)).gameObject;
		}

		m_NullSecret = transform.FindChild("Null").gameObject;
		m_ContWorld = transform.FindChild("Cont_World").gameObject;

		base.Awake();
	}

	public override void Show()
	{
		base.Show();

		m_CurrentWorld = 0;
		HideAllSecrets();
		DisplayCurrentSecret();
	}
	
	public override void Reset()
	{
		base.Reset();
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
	}

	public override void 
	OnButton (string item)
	{
		if (!m_IsActive) return;

		switch (item)
		{
			case "Cont_Back":
				SoundHelper.PlayFXSound (this, SoundType.FXSoundType.FX_GUI_CLOSE);
				GoBack();
				break;
			case "Cont_ArrowL":
				ChangeWorld(-1);
				break;
			case "Cont_ArrowR":
				ChangeWorld(1);
				break;
		}
	}

	public override bool 
	OnInputKey()
	{
		if (!m_IsActive) return (false);

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnButton("Cont_Back");
			return (false);
		}
		if (Input.GetKeyDown (KeyCode.LeftArrow))
		{
			OnButton("Cont_ArrowL");
			return (true);
		}
		if (Input.GetKeyDown (KeyCode.RightArrow))
		{
			OnButton("Cont_ArrowR");
			return (true);
		}

		return false;
	}
	
	// SecretsGUI specific methods

	void
	HideAllSecrets()
	{
		for (int i = 0; i < Profile.WORLD_COUNT; ++i)
		{
			m_Secrets[i].SetActive(false);
		}

		m_NullSecret.SetActive (false);
	}

	void
	DisplayCurrentSecret()
	{
		m_Secrets[m_CurrentWorld].SetActive(true);
		int secretCount = 0;

		// Each world has four parts, Part01 to Part04. The profile call is 1-based, so world index
		// 0 with i = 2 checks IsBankOpened(1, 3).
		for (int i = 0; i < 4; ++i)
		{
			GameObject secret = m_Secrets[m_CurrentWorld].transform.FindChild("Part0" + (i + 1)).gameObject;

			if (StaticSave.GetCurrentProfile ().IsBankOpened(m_CurrentWorld + 1, i + 1))
			{
				secret.SetActive(true);
				++secretCount;
			}
			else
			{
				secret.SetActive(false);
			}
		}

		if (secretCount == 0)
		{
			m_NullSecret.SetActive (true);
		}

		tk2dTextMesh[] textComponents = m_ContWorld.GetComponentsInChildren<tk2dTextMesh>();
		foreach (tk2dTextMesh textComponent in textComponents)
		{
			// The label is the localized World text followed by the 1-based number, so index 2
			// shows 3.
			textComponent.text = m_TextManager.GetMenusText ("World") + " " + (m_CurrentWorld + 1);
			textComponent.Commit();
		}
	}

	void
	ChangeWorld(int worldChange)
	{
		int newWorld = m_CurrentWorld + worldChange;
		// Left from world 0 gives -1 and wraps to the last world. Right from the last world gives
		// WORLD_COUNT and wraps to 0. Only steps of plus or minus one land on these checks.
		if (newWorld < 0)
		{
			newWorld = Profile.WORLD_COUNT - 1;
		}
		else if (newWorld == Profile.WORLD_COUNT)
		{
			newWorld = 0;
		}

		// A locked target plays the error sound and leaves m_CurrentWorld and the display
		// unchanged.
		if (!StaticSave.GetCurrentProfile().IsLevelUnlocked(newWorld, 0))
		{
			SoundHelper.PlayFXSound (this, SoundType.FXSoundType.FX_GUI_ERROR);
			return;
		}

		SoundHelper.PlayFXSound (this, SoundType.FXSoundType.FX_GUI_ARROW);

		m_CurrentWorld = newWorld;		
		HideAllSecrets();
		DisplayCurrentSecret();
	}

	void 
	GoBack()
	{
		m_IsActive = false;
		// m_Fading marks that the next OnFadeOutStart belongs to this screen.
		m_Fading = true;
		Hashtable parameters = new Hashtable();
		parameters.Add("screenID", GUIManager.GUIType.FadeGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", parameters);
	}
	
	void 
	OnFadeOutStart()
	{
		// Other screens receive OnFadeOutStart too. Only the screen that started a fade acts on
		// it.
		if (!m_Fading)
			return;
		
		m_Fading = false;
		NotificationCenter.DefaultCenter.PostNotification(this, "OnSecretsHided");
		
		Hide ();
	}
}
