/*
 * Pause menu with seven entries, highlighted by a nav bar that follows mouse rollover or wraps
 * with the arrow keys. Choosing an entry records its index in m_CurrentEntry. Retry, Toys,
 * Secrets, Items and Options start the fade screen, and OnFadeOutStart acts on the stored index.
 * Stage and Menu first open a yes/no pop-up whose callbacks are this class's handler names. While
 * a sub-screen or pop-up is up, the menu stays inactive until the matching hide notification or
 * the "No" callback re-enables it. Escape or Back hides the menu and unpauses the game.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/GUI/PauseGUI")]
public class PauseGUI : GUIScreen
{
	/// <summary>
	/// The array index equals the value stored in m_CurrentEntry by every switch below.
	/// </summary>
	private Transform[] m_Entries		= new Transform[7];
	// Retry, Stage, Menu, Toys, Secrets, Items, Options
	private int m_CurrentEntry;

	private Animation m_NavBar;

	public override void Awake()
	{
		// Each transform's name matches an OnInteractiveItem case, which is what lets Enter
		// activate the highlighted entry by name.
		m_Entries[0]		= transform.FindChild("Cont_Menu/Cont_Txt/Cont_Txt_Up/Cont_Retry");
		m_Entries[1]		= transform.FindChild("Cont_Menu/Cont_Txt/Cont_Txt_Up/Cont_Stage");
		m_Entries[2]		= transform.FindChild("Cont_Menu/Cont_Txt/Cont_Txt_Up/Cont_Menu");
		m_Entries[3]		= transform.FindChild("Cont_Menu/Cont_Txt/Cont_Txt_Down/Cont_Toys");
		m_Entries[4]		= transform.FindChild("Cont_Menu/Cont_Txt/Cont_Txt_Down/Cont_Secrets");
		m_Entries[5]		= transform.FindChild("Cont_Menu/Cont_Txt/Cont_Txt_Down/Cont_Items");
		m_Entries[6]		= transform.FindChild("Cont_Menu/Cont_Txt/Cont_Txt_Down/Cont_Options");

		m_NavBar			= transform.FindChild("Cont_Menu/Cont_Txt/NavBar").animation;

		transform.FindChild("Cont_Back").gameObject.SetActive(true);

		base.Awake();
	}

	public override void Show()
	{
		base.Show();
		m_CurrentEntry						= 0;
		// The nav bar is re-parented under the selected entry and placed 0.5 along its local z
		// axis, so it moves with that entry.
		m_NavBar.transform.parent			= m_Entries[m_CurrentEntry];
		m_NavBar.transform.localPosition	= Vector3.forward * 0.5f;
	}

	public override void Reset()
	{
		base.Reset();

		// Fade start plus the hide notification of each sub-screen this menu can open.
		NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnOptionsHided");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnToysHided");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnItemsHided");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnSecretsHided");
	}


	public override void Hide()
	{
		base.Hide();
		// The next opening starts at Retry; Show sets the same.
		m_CurrentEntry						= 0;
	}

	public override void OnInteractiveItem(string item)
	{
		// One table per call; each case adds only the keys its notification needs.
		Hashtable args = new Hashtable();
		switch (item)
		{
			case "Cont_Retry":
				m_CurrentEntry					= 0;
				m_Fading						= true;
				// Input stays off until OnFadeOutStart runs the retry.
				m_IsActive						= false;
				args.Add("screenID", GUIManager.GUIType.FadeGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", args);
				break;
			case "Cont_Stage":
				m_CurrentEntry					= 1;
				// No fade here: the pop-up decides. m_Fading is set only if "Yes" calls
				// OnGoBackToLevelSelect.
				m_IsActive						= false;
				args.Add("caller", gameObject);
				args.Add("bodyText", m_TextManager.GetMenusText("BackToLevelSelect"));
				args.Add("choice1Text", m_TextManager.GetMenusText("Yes"));
				args.Add("choice2Text", m_TextManager.GetMenusText("No"));
				// Callbacks are passed as the names of this class's private handlers, together
				// with caller, its game object.
				args.Add("choice1CB", "OnGoBackToLevelSelect");
				args.Add("choice2CB", "OnStayInThisMenu");
				args.Add("backCB", "OnStayInThisMenu");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", args);
				break;
			case "Cont_Menu":
				m_CurrentEntry					= 2;
				m_IsActive						= false;
				args.Add("caller", gameObject);
				args.Add("bodyText", m_TextManager.GetMenusText("BackToMainMenu"));
				args.Add("choice1Text", m_TextManager.GetMenusText("Yes"));
				args.Add("choice2Text", m_TextManager.GetMenusText("No"));
				args.Add("choice1CB", "OnGoBackToMainMenu");
				args.Add("choice2CB", "OnStayInThisMenu");
				args.Add("backCB", "OnStayInThisMenu");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", args);
				break;
			case "Cont_Toys":
				m_CurrentEntry					= 3;
				m_Fading						= true;
				m_IsActive						= false;
				args.Add("screenID", GUIManager.GUIType.FadeGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", args);
				break;
			case "Cont_Secrets":
				m_CurrentEntry					= 4;
				m_Fading						= true;
				m_IsActive						= false;
				args.Add("screenID", GUIManager.GUIType.FadeGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", args);
				break;
			case "Cont_Items":
				m_CurrentEntry					= 5;
				m_Fading						= true;
				m_IsActive						= false;
				args.Add("screenID", GUIManager.GUIType.FadeGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", args);
				break;
			case "Cont_Options":
				m_CurrentEntry					= 6;
				m_Fading						= true;
				m_IsActive						= false;
				args.Add("screenID", GUIManager.GUIType.FadeGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", args);
				break;
		}

		// The confirm sound plays for any item, including unmatched names.
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_GO, false);
	}

	public override void OnInteractiveItemRollOver(string item)
	{
		base.OnInteractiveItemRollOver(item);
		// Unknown items keep the current entry, so the nav bar only moves, animates and sounds
		// when the highlight really changes.
		int newEntry		= m_CurrentEntry;
		switch (item)
		{
			case "Cont_Retry":
				newEntry	= 0;
				break;
			case "Cont_Stage":
				newEntry	= 1;
				break;
			case "Cont_Menu":
				newEntry	= 2;
				break;
			case "Cont_Toys":
				newEntry	= 3;
				break;
			case "Cont_Secrets":
				newEntry	= 4;
				break;
			case "Cont_Items":
				newEntry	= 5;
				break;
			case "Cont_Options":
				newEntry	= 6;
				break;
		}
		if (newEntry != m_CurrentEntry)
		{
			m_CurrentEntry						= newEntry;
			m_NavBar.transform.parent			= m_Entries[m_CurrentEntry];
			m_NavBar.transform.localPosition	= Vector3.forward * 0.5f;
			m_NavBar.Play("Navbar");
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE, false);
		}
	}
	
	public override void OnButton(string item)
	{
		Hashtable args = new Hashtable();
		switch (item)
		{
			case "Cont_Back":
				args.Add("screenID", GUIManager.GUIType.PauseGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", args);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");
				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE, false);
				break;
		}
	}

	public override bool OnInputKey()
	{
		if (!m_IsActive)
		{
			return false;
		}

		if (Input.GetKeyDown(KeyCode.KeypadEnter) || Input.GetKeyDown(KeyCode.Return))
		{
			// Enter activates the highlighted entry through the same path as a click, using its
			// transform name.
			OnInteractiveItem(m_Entries[m_CurrentEntry].name);
			return false;
		}

		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnButton("Cont_Back");
			return true;
		}

		int newEntry		= m_CurrentEntry;
		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			// Up from Retry (0) wraps to Options (6); Down from 6 gives (6 + 1) % 7 = 0.
			--newEntry;
			if (newEntry < 0)
			{
				newEntry	= m_Entries.Length - 1;
			}
		}
		else if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			newEntry		= (newEntry + 1) % m_Entries.Length;
		}

		if (newEntry != m_CurrentEntry)
		{
			m_CurrentEntry						= newEntry;
			m_NavBar.transform.parent			= m_Entries[m_CurrentEntry];
			m_NavBar.transform.localPosition	= Vector3.forward * 0.5f;
			m_NavBar.Play("Navbar");
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CHOICE, false);
			// Returns true only when the highlight moved.
			return true;
		}

		return false;
	}

	/// <summary>
	/// Animation events are ignored here.
	/// </summary>
	public override void OnAnimationEvent(string eventName)
	{
	}

	private void OnFadeOutStart()
	{
		// Only a fade this menu started is acted on; OptionsGUI and others post fades too.
		if (!m_Fading)
		{
			return;
		}

		m_Fading			= false;
		Hashtable args		= new Hashtable();
		// The index recorded when the entry was chosen selects the action.
		switch (m_CurrentEntry)
		{
			// Retry, Stage and Menu unpause and hide this screen before asking for the retry or
			// the scene load.
			case 0:
				NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");
				args.Add("screenID", GUIManager.GUIType.PauseGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", args);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnRetryLevel");
				break;
			case 1:
				NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");
				args.Add("screenID", GUIManager.GUIType.PauseGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", args);
				{
					GameManager gm	= (GameManager)FindObjectOfType(typeof(GameManager));
					// GameManager's world and level are passed one lower; e.g. world 2, level 3
					// becomes 1 and 2.
					args.Add("world", gm.GetCurrentWorld() - 1);
					args.Add("level", gm.GetCurrentLevel() - 1);
					args.Add("isInMenuScene", false);
					args.Add("progressAnim", false);
					NotificationCenter.DefaultCenter.PostNotification(this, "OnSetLevelSelectionParameters", args);
				}
				// The same table still holds screenID and the level keys, so later notifications
				// receive them as well.
				args.Add("state", MenuScheduler.MenuState.LevelSelection);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnSetMenuState", args);
				args.Add("scene", "Menus");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", args);
				break;
			case 2:
				NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");
				args.Add("screenID", GUIManager.GUIType.PauseGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnHideScreen", args);
				args.Add("state", MenuScheduler.MenuState.MainMenu);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnSetMenuState", args);
				args.Add("scene", "Menus");
				NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", args);
				break;
			// Cases 3 to 6 only open a sub-screen; this menu stays inactive until that screen's
			// hide notification.
			case 3:
				args.Add("screenID", GUIManager.GUIType.ToyGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", args);
				break;
			case 4:
				args.Add("screenID", GUIManager.GUIType.SecretsGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", args);
				break;
			case 5:
				args.Add("screenID", GUIManager.GUIType.ItemsGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", args);
				break;
			case 6:
				args.Add("screenID", GUIManager.GUIType.OptionsGUI);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", args);
				break;
		}
	}

	private void OnGoBackToMainMenu()
	{
		// m_CurrentEntry is already 2 from the selection, so OnFadeOutStart takes the main-menu
		// branch.
		m_Fading						= true;
		Hashtable args					= new Hashtable();
		args.Add("screenID", GUIManager.GUIType.FadeGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", args);
	}

	private void OnGoBackToLevelSelect()
	{
		// m_CurrentEntry is already 1, so the fade leads to the level-select branch.
		m_Fading						= true;
		Hashtable args					= new Hashtable();
		args.Add("screenID", GUIManager.GUIType.FadeGUI);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", args);
	}

	private void OnStayInThisMenu()
	{
		// Used for both "No" and back on the pop-up; it only restores input.
		m_IsActive						= true;
	}

	private void OnOptionsHided()
	{
		// Reactivates only if Options was the entry chosen here, so the notification from another
		// context does not wake the menu.
		if (m_CurrentEntry == 6)
		{
			m_IsActive = true;
		}
	}

	private void OnToysHided()
	{
		if (m_CurrentEntry == 3)
		{
			m_IsActive = true;
		}
	}

	private void OnItemsHided()
	{
		if (m_CurrentEntry == 5)
		{
			m_IsActive = true;
		}
	}

	private void OnSecretsHided()
	{
		if (m_CurrentEntry == 4)
		{
			m_IsActive = true;
		}
	}
}
