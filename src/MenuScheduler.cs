/*
 * Keeps the menu state in a static field so it outlives scene loads, and shows the matching screen
 * when the Menus scene starts. Notifications set the state and load scenes by name. On Start in
 * Menus, the state is mapped to a GUIManager screen ID and posted as OnDisplayScreen.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Loads the scenes and, in the "Menus" scene, shows the screen of the menu state, which survives the scene loads.
/// </summary>
[AddComponentMenu("Scripts/GUI/MenuScheduler")]
public class MenuScheduler : MonoBehaviour
{
	public enum MenuState { MainMenu, LevelSelection, UnlockScreen }

	/// <summary>
	/// Static, so a state set before leaving for a level is still there when Menus loads again.
	/// </summary>
	private static MenuState s_State = MenuState.MainMenu;

	void Awake()
	{
		NotificationCenter.DefaultCenter.AddObserver(this, "OnSetMenuState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLoadScene");
	}

	void Start()
	{
		if (Application.loadedLevelName != "Menus")
			return;

		Hashtable data = new Hashtable();
		switch (s_State)
		{
			case MenuState.MainMenu:
				data.Add("screenID", GUIManager.GUIType.MainMenuGUI);
				break;
			case MenuState.LevelSelection:
				data.Add("screenID", GUIManager.GUIType.LevelSelectionGUI);
				break;
			case MenuState.UnlockScreen:
				data.Add("screenID", GUIManager.GUIType.UnlockGUI);
				break;
		}
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", data);
	}

	private void OnSetMenuState(NotificationCenter.Notification notif)
	{
		s_State = (MenuState)notif.data["state"];
	}

	private void OnLoadScene(NotificationCenter.Notification notif)
	{
		Application.LoadLevel((string)notif.data["scene"]);
	}
}
