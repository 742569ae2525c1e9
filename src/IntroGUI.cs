using System.Collections;
using UnityEngine;

/*
 * \brief Class to manage intro "menu" when the player starts the first level of every zone.
 * 
 * \details Simple gallery with two arrows.
 */
[AddComponentMenu("Scripts/GUI/IntroGUI")]
public class IntroGUI : GUIScreen {
    public float m_Speed = 2000;                        /*!< Variable used to customize sliding speed. */

    /// <summary>
    /// Horizontal distance between two images: image n sits at base x minus n * 1376, so image 2 is
    /// at base x - 2752.
    /// </summary>
    static float IMAGE_OFFSET = 1376.0f;                /*!< Offset offset for 2 following images. */
    int m_ImagesCount;                                  /*!< Total number of images to display. */

    Transform m_ContImages;                             /*!< Transform to images container. */
    GameObject m_ContArrows;                            /*!< Arrows container. */
    Vector3 m_BasePosition, m_TargetPosition;           /*!< Base position and target position of m_ContImages. */
    int m_Offset;                                       /*!< Offset value. */

    bool m_StartGame;                                   /*!< Boolean to check is user has validated menu or want to go back. */

	/*! \brief Retrieves references to different containers and calculate initial parameters.
	 */
	public override void Awake() {
        m_ContImages = transform.Find("Cont_Images");
        // The image count comes from the container's children, so adding an image only needs a new
        // child; reaching index m_ImagesCount starts the game.
        m_ImagesCount = m_ContImages.childCount;
        m_ContArrows = transform.Find("Cont_Bt").gameObject;
        m_BasePosition = m_ContImages.localPosition;

		base.Awake();

        m_GuiManager.AddToMiddleCenter(transform);
	}

    /*! \brief Add this class to subscibed events.
     */
	public override void Reset() {
        base.Reset();

        // OnFadeOutStart finishes the transition that ChangeImage or OnGoBackToMainMenu starts
        // with a fade.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
    }

    /*! \brief Called by parent to start GUI animations and reset its state.
     */
    public override void Show() {
        base.Show();

        m_ContImages.localPosition = m_BasePosition;
        // A zero target means no slide is in progress; Update only moves the container when the
        // target is not zero.
        m_TargetPosition = Vector3.zero;
        m_Offset = 0;
        m_ContArrows.SetActive(true);
    }

    /*! \brief Called by parent, override to return always true.
     *  \return True.
     */
    public override bool IsDetachable() {
        return true;
    }


    /*! \brief Called each frame to manage animations (only slides).
     */ 
    public override void Update() {
        // Because zero is the idle value, a real target whose components were all zero would never
        // animate.
        if (m_TargetPosition != Vector3.zero) {
            float position = m_ContImages.localPosition.x;
            float sign = Mathf.Sign(m_TargetPosition.x - position);

            // The step is speed times frame time; at 2000 and 60 frames per second that is about
            // 33.3 units per frame.
            position += sign * Time.deltaTime * m_Speed;

            // When the step overshoots the target, snap to it, end the slide and show the arrows
            // again.
            if ((sign < 0 && position < m_TargetPosition.x) || (sign > 0 && position > m_TargetPosition.x)) {
                position = m_TargetPosition.x;
                m_TargetPosition = Vector3.zero;
                m_ContArrows.SetActive(true);
            }

            Vector3 newPos = m_ContImages.localPosition;
            newPos.x = position;
            m_ContImages.localPosition = newPos;
        } 
    }

    /*! \brief Called to check which arrow the user has clicked and calls ChangeImage accordingly.
     */
    public override void OnButton(string item) {
        if (!m_IsActive)
            return;

        switch (item) {
            case "Bt_Left":
                ChangeImage(-1);
                break;
            case "Bt_Right":
                ChangeImage(1);
                break;
        }
    }

    /*! \brief Called to check if a valid key was pushed calling corresponding callbacks.
     *  \return True if key is non-null, false otherwize.
     */
    public override bool OnInputKey() {
        if (!m_IsActive)
            return false;

        if (Input.GetKeyDown(KeyCode.LeftArrow)) {
            OnButton("Bt_Left");
            return true;
        } else if (Input.GetKeyDown(KeyCode.RightArrow)) {
            OnButton("Bt_Right");
            return true;
        } else if (Input.GetKeyDown(KeyCode.Escape)) {
            // Input stays off until the popup answers: OnStayInThisMenu turns it back on, and
            // OnGoBackToMainMenu keeps it off.
            m_IsActive = false;

            Hashtable data = new Hashtable();
            data.Add("caller", gameObject);
            data.Add("bodyText", m_TextManager.GetMenusText("BackToMainMenu"));
            data.Add("choice1Text", m_TextManager.GetMenusText("Yes"));
            data.Add("choice2Text", m_TextManager.GetMenusText("No"));
            // Callbacks are given by method name, so a rename of OnGoBackToMainMenu or
            // OnStayInThisMenu must be mirrored in these strings.
            data.Add("choice1CB", "OnGoBackToMainMenu");
            data.Add("choice2CB", "OnStayInThisMenu");
            data.Add("backCB", "OnStayInThisMenu");
            NotificationCenter.DefaultCenter.PostNotification(this, "OnActivatePopUp", data);

            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE);
        }

        return false;
    }

    /*! \brief Called when an animation is over to dispatch to correspond deal.
     */
    public override void OnAnimationEvent(string eventName) {}

    /*! \brief Start animations to change image (or go back to first item of main menu or start the game if the user reach the last image).
     *  \params[in] offset The index offset. Either -1 to go back to previous image or +1 to go to the following.
     */
    void ChangeImage(int offset) {
        int newOffset = m_Offset + offset;
        // There is no wrap before the first image; going left from it only plays the error sound.
        if (newOffset < 0) {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ERROR);
            return;
        }
        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ARROW);

        // Moving past the last image starts the game through a fade instead of sliding, and
        // m_Offset is left unchanged.
        if (newOffset >= m_ImagesCount) {
            m_Fading = true;
            m_IsActive = false;

            Hashtable data = new Hashtable();
            data.Add("screenID", GUIManager.GUIType.FadeGUI);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", data);

            m_StartGame = true;
        } else {
            m_Offset = newOffset;
            m_TargetPosition = m_ContImages.position;
            // Only x is used by Update; with offset 1 the target x is base x - 1376.
            m_TargetPosition.x = m_BasePosition.x - m_Offset * IMAGE_OFFSET;
            // The arrows stay hidden until Update ends the slide.
            m_ContArrows.SetActive(false);
        }
    }

    /*! \brief Go back to Main menu.
     */
    void OnGoBackToMainMenu() {
        m_IsActive = false;
        m_Fading = true;
        Hashtable data = new Hashtable();
        data.Add("screenID", GUIManager.GUIType.FadeGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", data);

        m_StartGame = false;
    }

    /*! \brief Set bool to stay in this menu.
     */
    void OnStayInThisMenu() {
        m_IsActive = true;
    }

    /*! \brief Catch the event to start game or switch to Main menu.
     */
    void OnFadeOutStart() {
        // OnFadeOutStart can also come from fades this screen did not start; m_Fading keeps it to
        // its own.
        if (!m_Fading)
            return;

        m_Fading = false;

        Hashtable data = new Hashtable();
        if (m_StartGame) {
            data.Add("world", 0);
            data.Add("level", 0);
            data.Add("isInMenuScene", true);
            data.Add("progressAnim", false);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnSetLevelSelectionParameters", data);

            // The same table is reused, so OnLoadScene also receives the level selection keys
            // added above.
            data.Add("scene", "ExWorld1_Lvl1");
            NotificationCenter.DefaultCenter.PostNotification(this, "OnLoadScene", data);
        } else {
            data.Add("state", MenuScheduler.MenuState.MainMenu);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnSetMenuState", data);

            // This table also still holds the "state" key posted just before.
            data.Add("screenID", GUIManager.GUIType.MainMenuGUI);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", data);
        }

        Hide();
    }
}
