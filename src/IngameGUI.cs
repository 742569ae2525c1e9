using System.Collections;
using UnityEngine;

/*
 * \brief Class to manage the menu when the player presses ESC is level.
 * 
 * \details Due to the trickyness of KeyboardInput mode, we can't use common API InputKey (...). So we need to get a special event 
 * for pause. Hence, we create this IngameGUI class to check if ESC keyCode is pressed and deals with it with a first 
 * fake button. Pause is called is response to this button being clicked. 
 */
[AddComponentMenu("Scripts/GUI/IngameGUI")]
public class IngameGUI : GUIScreen {
	/*! \brief Hide its container (in editor, for debug purpose) and call super's Awake.
	 */
	public override void Awake() {
		// The fake button container is never meant to be seen; pause is reached only through
		// OnInputKey, which calls OnInteractiveItem directly.
		transform.FindChild("Cont_Boutons").gameObject.SetActive(false);

		base.Awake();
	}

    /*! \brief Catch the click and display the pause screen.
     */
    public override void OnInteractiveItem(string item) {
        // OnPauseGame is posted before the pause screen is requested, so listeners pause the game
        // before PauseGUI is displayed.
        NotificationCenter.DefaultCenter.PostNotification(this, "OnPauseGame");

        Hashtable data = new Hashtable();
        data.Add("screenID", GUIManager.GUIType.PauseGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", data);
    }

    /*! \brief Called to check if a valid key was pushed calling corresponding callbacks (exists only for MENU_BACK).
     *  \return True if key is non-null, false otherwize.
     */
    public override bool OnInputKey() {
        if (!m_IsActive)
            return false;

        if (Input.GetKey(KeyCode.Escape)) {
            // OnInteractiveItem ignores its argument, so an empty name is enough.
            OnInteractiveItem(string.Empty);
            return true;
        }

        return false;
    }

    /*! \brief Override empty, to call base and avoid children.
     */
    public override void Activate(bool active) {
        base.Activate(active);
    }
}
