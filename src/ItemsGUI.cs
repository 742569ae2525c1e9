using System.Collections;
using UnityEngine;

/*
 * \brief Class to manage items menu which allows player to discovery (or not if he doesn't have unlocked object) unlockable items.
 * 
 * \details Due to its gamplay consequences, this class uses static strings and array.
 */
[AddComponentMenu("Scripts/GUI/ItemsGUI")]
public class ItemsGUI : GUIScreen {
    static float ITEM_OFFSET = 480.0f;                                                                                                              /*!< Offset offset for 2 following images. */
    
    /// <summary>
    /// The order of this list is the slide order: item i sits at base x - i * 480.
    /// </summary>
    static string[] s_ItemsName = { "Inv_Card", "Inv_Newspaper", "Inv_Donut", "Inv_Box", "Inv_Bombe", "Inv_Leurre", "Inv_Coffee",                  /*!< Static names to do not compare strings everytime but store its value to display container. */
                                      "Inv_Projectile", "Inv_Laxative", "Inv_Book", "Inv_Weight", "Inv_RadioactiveDonut", "Inv_LaxativeDonut",
                                      "Inv_Blade", "Inv_Drop_G", "Inv_Drop_R", "Inv_Drop_Y" };
    public float m_Speed = 1000;                                                                                                                    /*!< Variable used to customize sliding speed. */

    Transform m_ContItems;                                  /*!< Reference to images container. */
    /// <summary>
    /// Each name must exist as a child of Cont_Items; a missing one leaves null here, and
    /// DisplayItems then fails on it.
    /// </summary>
    Transform[] m_Items = new Transform[s_ItemsName.Length];/*!< Array of child items from container (each containing locked & unlocked child). */
    GameObject m_ItemName, m_Infos;                         /*!< Reference to text containers. */

    Vector3 m_BasePosition, m_TargetPosition;               /*!< Base position and target position of m_Container. */
    int m_Offset;                                           /*!< Offset value. */

    /*! \brief Retrieves references to container and its items, text, and calculate initial parameters.
	 */
	public override void Awake() {
		m_ContItems = transform.FindChild("Cont_Items");
        for (int i = 0; i < s_ItemsName.Length; ++i) {
            m_Items[i] = m_ContItems.FindChild(s_ItemsName[i]);
        }
        m_ItemName = transform.FindChild("Cont_Name").gameObject;
        m_Infos = transform.FindChild("Cont_Infos").gameObject;
        m_BasePosition = m_ContItems.localPosition;

        base.Awake();
	}

    /*! \brief Add this class to subscribed events.
     */
    public override void Reset() {
        base.Reset();

        NotificationCenter.DefaultCenter.AddObserver(this, "OnFadeOutStart");
    }

    /*! \brief Called by parent to start GUI animations and reset its state.
     */
    public override void Show() {
        base.Show();

        // Unlock states are reread on every Show, so items used since the last visit appear.
        DisplayItems();
        m_ContItems.localPosition = m_BasePosition;
        m_TargetPosition = Vector3.zero;
        m_Offset = 0;

        // This runs after m_Offset is reset, so the first item's texts are shown.
        SetCurrentItemName();
    }

    /*! \brief Called each frame to manage animations (only for slides).
     */
    public override void Update() {
        // A zero target means no slide is in progress, as in IntroGUI.
        if (m_TargetPosition != Vector3.zero) {
            float position = m_ContItems.localPosition.x;
            float sign = Mathf.Sign(m_TargetPosition.x - position);

            position += sign * Time.deltaTime * m_Speed;

            if ((sign < 0 && position < m_TargetPosition.x) || (sign > 0 && position > m_TargetPosition.x)) {
                position = m_TargetPosition.x;
                m_TargetPosition = Vector3.zero;
                // The name and infos are set only when the slide ends; ChangeItem clears them when
                // it starts.
                SetCurrentItemName();
            }

            Vector3 newPos = m_ContItems.localPosition;
            newPos.x = position;
            m_ContItems.localPosition = newPos;
        } 
    }

    /*! \brief Called to check which button the user has clicked and calls ChangeItem/GoBack accordingly.
     */
    public override void OnButton(string item) {
        if (!m_IsActive)
            return;

        switch (item) {
            case "Cont_Back":
                SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_CLOSE);
                GoBack();
                break;
            case "Cont_ArrowL":
                ChangeItem(-1);
                break;
            case "Cont_ArrowR":
                ChangeItem(1);
                break;
        }
    }

    /*! \brief Called to check if a valid key was pushed calling corresponding callbacks.
     *  \return True if key is non-null, false otherwize.
     */
    public override bool OnInputKey() {
        if (!m_IsActive)
            return false;

        if (Input.GetKeyDown(KeyCode.Escape)) {
            OnButton("Cont_Back");
            // Escape returns false, unlike the arrows.
            return false;
        } else if (Input.GetKeyDown(KeyCode.LeftArrow)) {
            OnButton("Cont_ArrowL");
            return true;
        } else if (Input.GetKeyDown(KeyCode.RightArrow)) {
            OnButton("Cont_ArrowR");
            return true;
        }

        return false;
    }

    /*! \brief Called when an animation is over to dispatch to corresponding deal.
     *  \details Here it does nothing.
     */
    public override void OnAnimationEvent(string eventName) {}

    /*! \brief Display items which have been unlocked by player.
     */
    void DisplayItems() {
        foreach (Transform item in m_Items) {
            GameObject locked = item.FindChild("locked").gameObject;
            GameObject unlocked = item.FindChild("unlocked").gameObject;

            bool used = StaticSave.GetCurrentProfile().IsItemUsed(item.name);
            unlocked.SetActive(used);
            locked.SetActive(!used);
        }
    }

    /*! \brief Set items name by putting the right text in the corresponding text mesh, according to its unlocked state.
     */
    void SetCurrentItemName() {
        // ChangeItem keeps m_Offset between 0 and the number of names minus 1, so this index is in
        // range.
        if (StaticSave.GetCurrentProfile().IsItemUsed(m_Items[m_Offset].name)) {
            SetText(m_ItemName, m_TextManager.GetObjectObtentionDesc(m_Items[m_Offset].name));
            SetText(m_Infos, m_TextManager.GetMenusText(m_Items[m_Offset].name));
        } else {
            // Items not yet used show only a placeholder name and no description.
            SetText(m_ItemName, "???");
            SetText(m_Infos, string.Empty);
        }
    }

    /*! \brief Set the value of text for the corresponding container.
     *  \details If container has several text components, they're all set with the same value.
     *  \params[in] cont The container.
     *  \params[in] text The text to set.
     */
    void SetText(GameObject cont, string text) {
        tk2dTextMesh[] texts = cont.GetComponentsInChildren<tk2dTextMesh>();
        foreach (tk2dTextMesh textMesh in texts) {
            textMesh.text = text;
            textMesh.Commit();
        }
    }

    /*! \brief Start animations to change currently displayed item (unless the user reach the last item in which case a beep is emitted).
     *  \params[in] offset The index offset. Either -1 to go back to previous item or +1 to go to the following.
     */
    void ChangeItem(int offset) {
        int newOffset = m_Offset + offset;
        // There is no wrap at either end; only the error sound plays.
        if (newOffset < 0 || newOffset >= s_ItemsName.Length) {
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ERROR);
            return;
        }
        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ARROW);

        m_Offset = newOffset;
        m_TargetPosition = m_ContItems.position;
        // With offset 3 the target x is base x - 1440.
        m_TargetPosition.x = m_BasePosition.x - m_Offset * ITEM_OFFSET;

        // Texts are hid by slide animation behind client area
        SetText(m_ItemName, string.Empty);
        SetText(m_Infos, string.Empty);
    }
    
    /*! \brief Display Main menu's background and return to Main menu.
     */
    void GoBack() {
        m_IsActive = false;
        m_Fading = true;
        Hashtable data = new Hashtable();
        data.Add("screenID", GUIManager.GUIType.FadeGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", data);
    }

    /*! \brief Catch screen change event and bypass for popup display.
     */
    void OnFadeOutStart() {
        // OnFadeOutStart can come from fades this screen did not start; only the one started by
        // GoBack is handled.
        if (!m_Fading)
            return;

        m_Fading = false;

        // OnItemsHided is posted before this screen hides itself.
        NotificationCenter.DefaultCenter.PostNotification(this, "OnItemsHided");
        Hide();
    }
}
