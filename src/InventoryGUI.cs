using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
 * \brief Class to manage the inventory which is always present when the player is in a level.
 * 
 * \details It's simply composed of two buttons and relative status.
 */
[AddComponentMenu("Scripts/GUI/InventoryGUI")]
public class InventoryGUI : GUIScreen {
    public Inventory m_Inventory;                   /*!< Global reference to Inventory that may need by other scripts (like PlayerItemsManagerScript). */

    /// <summary>
    /// The inventory has exactly three slots, and index i matches container Cont_Bt_Obj_(i + 1).
    /// </summary>
    GameObject[] m_Items = new GameObject[3];       /*!< References to containers of items. */

    /*! \brief Reset it.
     */
    public override void Awake() {
        base.Awake();

        Reset();
    }

    /*! \brief Find tag component if never set and subscribe for notifications.
     */
    public override void Reset() {
        base.Reset();

        // The children are taken to be exactly the three slots Cont_Bt_Obj_1 to 3; any further
        // child would index past m_Items.
        for (int i = 0; i < transform.childCount; ++i) {
            m_Items[i] = transform.Find("Cont_Bt_Obj_" + (i + 1)).gameObject;
            m_Items[i].SetActive(false);
        }

        // The scene is searched only when no Inventory was assigned, so an assigned one is kept.
        if (m_Inventory == null) {
            m_Inventory = GameObject.FindObjectOfType(typeof(Inventory)) as Inventory;
        }

        NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryChanged");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnActivateInventoryItem");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDeactivateInventoryItem");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnEnableInventory");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDisableInventory");
    }

    /*! \brief Catch the click and post notification for corresponding inventory item if possible.
     */
    public override void OnInteractiveItem(string itemName) {
        // Unknown names keep index 4, which is outside slots 0 to 2; only a non-null, named,
        // unlocked item is acted on.
        int index = 4;

        switch (itemName) {
            case "Cont_Bt_Obj_1":
                index = 0;
                break;

            case "Cont_Bt_Obj_2":
                index = 1;
                break;

            case "Cont_Bt_Obj_3":
                index = 2;
                break;
        }

        Inventory.InventoryItem item = m_Inventory.GetItem(index);
        if (item != null && item.m_Name != "None" && !item.m_Locked) {
            bool canBeUsed = false;
            // Always-active items can be used whatever their icon; others only while they show
            // their activation icon.
            if (item.m_AlwaysActive) {
                canBeUsed = true;
            } else {
                canBeUsed = item.m_CurrentIcon == item.m_ActivationIcon;
            }
            
            if (canBeUsed) {
                Hashtable data = new Hashtable();
                data.Add("itemName", item.m_Name);

                NotificationCenter.DefaultCenter.PostNotification(this, "OnInventoryItemClicked", data);
            } else {
                SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_GUI_ERROR);
            }
        }
    }

    /*! \brief Called when an animation is over to dispatch to correspond deal (here we change current item during animation).
     */
    public override void OnAnimationEvent(string eventName) {
        // The "Out" event comes from the Bt_Out animation, so the item stays in the inventory data
        // until it has animated away.
        switch (eventName) {
            case "Out":
                m_Inventory.CommitItemRemoval();
                break;
        }
    }

    /*! \brief Called to check if a valid key was pushed corresponding callbacks.
     *  \return True if key is non-null, false otherwize.
     */
    public override bool OnInputKey() {
        if (!m_IsActive)
            return false;

        // If several inventory keys are pressed in the same frame, the last one checked wins.
        int slotPlayed = -1;

        if (InputWrapper.Wrapper.GetInventory1KeyDown()) {
            slotPlayed = GetIndexOfObject(1);
        }

        if (InputWrapper.Wrapper.GetInventory2KeyDown()) {
            slotPlayed = GetIndexOfObject(2);
        }

        if (InputWrapper.Wrapper.GetInventory3KeyDown()) {
            slotPlayed = GetIndexOfObject(3);
        }

        if (slotPlayed != -1) {
            // GetIndexOfObject returns a 1-based slot, which matches the Cont_Bt_Obj_ suffix.
            OnInteractiveItem("Cont_Bt_Obj_" + slotPlayed);
        }

        // Always false, so inventory keys are never reported as consumed.
        return false;
    }

    /*! \brief Get notification that new item has been removed or added, recheck every items to display relative ones.
     */
    void OnInventoryChanged() {
        for (int i = 0; i < 3; ++i) {
            Inventory.InventoryItem item = m_Inventory.GetItem(i);

            // A removed item that is marked changed plays its out animation, and removal is
            // committed on "Out"; otherwise its slot is simply hidden.
            if (item.m_Name == "None") {  // Item has been removed.
                if (item.m_Changed) {
                    item.m_Changed = false;
                    m_Items[i].animation.Play("Bt_Out");
                } else {
                    m_Items[i].SetActive(false);
                }
            } else {
                AddItem(m_Items[i], item);
                // The flag is cleared only after AddItem, which reads it to decide whether to play
                // Bt_In.
                item.m_Changed = false;

                // Item is not unlocked. Colors to desactive.
                if (item.m_Locked) {
                    ActivateItemRenderers(m_Items[i], false);
                }
            }
        }
    }

    /*! \brief Add an item (or its new icon) to the inventory.
     * \params[in] cont Item's container in inventory.
     * \params[in] item Item to add/modify.
     */
    void AddItem(GameObject cont, Inventory.InventoryItem item) {
        cont.SetActive(true);
        cont.animation.Stop();
        // Stop leaves the last animated values in place, so the scale is restored by hand.
        cont.transform.localScale = Vector3.one;

        for (int i = 0; i < cont.transform.childCount; ++i) {
            Transform child = cont.transform.GetChild(i);
            if (child.name == item.m_CurrentIcon) {
                child.gameObject.SetActive(true);
                ActivateItemRenderers(cont, true);

                if (item.m_Count <= 1) {
                    Transform counter = cont.transform.Find("Cont_Number");
                    counter.gameObject.SetActive(false);
                }

                if (item.m_Changed) {
                    cont.animation.Play("Bt_In");
                }
            } else if (child.name == "BG_On") {
                child.gameObject.SetActive(true);
            } else if (child.name == "Cont_Number") {
                if (item.m_Count > 1) {
                    child.gameObject.SetActive(true);
                } else {
                    child.gameObject.SetActive(false);
                }
            } else {
                child.gameObject.SetActive(false);
            }
        }

        tk2dTextMesh[] texts = cont.GetComponentsInChildren<tk2dTextMesh>();
        foreach (tk2dTextMesh text in texts) {
            // The counter text is only shown for counts above 1.
            if (item.m_Count > 1) {
                text.text = item.m_Count.ToString();
                text.Commit();
                text.renderer.enabled = true;
            } else {
                text.renderer.enabled = false;
            }
        }
    }

    /*! \brief Catch the notification and activate item by changing its icon.
     */
    void OnActivateInventoryItem(NotificationCenter.Notification notif) {
        string itemName = (string)notif.data["itemName"];

        Inventory.InventoryItem item = null;
        int position = 0;
        for (int i = 0; i < 3; ++i) {
            if (m_Inventory.GetItem(i).m_Name == itemName) {
                position = i;
                item = m_Inventory.GetItem(i);
                item.m_CurrentIcon = item.m_ActivationIcon;
                break;
            }
        }

        // No slot holds that name; position keeps its default 0 but is not used.
        if (item == null) return;

        for (int i = 0; i < m_Items[position].transform.childCount; ++i) {
            Transform child = m_Items[position].transform.GetChild(i);
            if (child.name == item.m_ActivationIcon) {
                child.gameObject.SetActive(true);

                m_Items[position].animation.Play("Bt_Pop");
            } else if (child.name != "Cont_Number" && child.name != "BG_On") {
                child.gameObject.SetActive(false);
            } else if (child.name == "Cont_Number") {
                if (item.m_Count > 1) {
                    child.gameObject.SetActive(true);
                } else {
                    child.gameObject.SetActive(false);
                }
            }
        }
    }

    /*! \brief Catch the notification and deactivate item by changing its icon.
     */
    void OnDeactivateInventoryItem(NotificationCenter.Notification notif) {
        string itemName = (string)notif.data["itemName"];

        Inventory.InventoryItem item = null;
        int position = 0;
        for (int i = 0; i < 3; ++i) {
            if (m_Inventory.GetItem(i).m_Name == itemName) {
                position = i;
                item = m_Inventory.GetItem(i);
                item.m_CurrentIcon = item.m_DeActivationIcon;
                break;
            }
        }

        if (item == null) return;

        // Rewind, Sample and Stop snap the slot to its first animation frame and halt it, which
        // undoes a running Bt_Pop.
        m_Items[position].animation.Rewind();
        m_Items[position].animation.Sample();
        m_Items[position].animation.Stop();

        for (int i = 0; i < m_Items[position].transform.childCount; ++i) {
            Transform child = m_Items[position].transform.GetChild(i);
            if (child.name == item.m_DeActivationIcon) {
                child.gameObject.SetActive(true);
            } else if (child.name != "Cont_Number" && child.name != "BG_On") {
                child.gameObject.SetActive(false);
            }
        }
    }

    /*! \brief Display number of items if necessary.
     *  \params[in] cont The object containing all informations about current items in inventory.
     */
    void DisplayCount(GameObject cont) {
        tk2dTextMesh[] texts = cont.GetComponentsInChildren<tk2dTextMesh>();

        foreach (tk2dTextMesh text in texts) {
            text.renderer.enabled = true;
        }
    }

    /*! \brief Override to call base and hide its containers (to prevent its display when front Item is displayed.
     */
    public override void Activate(bool active) {
        base.Activate(active);

        // Slots are hidden while inactive; activating rebuilds them from the inventory data.
        if (!active) {
            for (int i = 0; i < 3; ++i) {
                m_Items[i].SetActive(false);
            }
        } else {
            OnInventoryChanged();
        }
    }

    /*! \brief Called when all items have to be unlocked (in shops).
     */
    public void OnEnableInventory() {
        for (int i = 0; i < 3; ++i) {
            Inventory.InventoryItem item = m_Inventory.GetItem(i);
            if (item.m_Name != "None") {
                item.m_Locked = false;
                ActivateItemRenderers(m_Items[i], true);

                if (item.m_Count <= 1) {
                    Transform counter = m_Items[i].transform.Find("Cont_Number");
                    counter.gameObject.SetActive(false);
                }
            }
        }
    }

    /*! \brief Called when no item has to be displayed in Inventory (in shops).
     *  \params[in] notif Notification which could contain items to save and not to lock.
     */
    public void OnDisableInventory(NotificationCenter.Notification notif) {
        List<string> itemsToSave = new List<string>();
        // "itemsToSave" is optional; without it every named item is locked.
        if (notif.data.ContainsKey("itemsToSave")) {
            itemsToSave = (List<string>)notif.data["itemsToSave"];
        }

        for (int i = 0; i < 3; ++i) {
            Inventory.InventoryItem item = m_Inventory.GetItem(i);
            if (item.m_Name != "None" && !itemsToSave.Contains(item.m_Name)) {
                item.m_Locked = true;
                ActivateItemRenderers(m_Items[i], false);
            } else if (item.m_Name != "None") {
                item.m_Locked = false;
                ActivateItemRenderers(m_Items[i], true);

                if (item.m_Count <= 1) {
                    Transform counter = m_Items[i].transform.Find("Cont_Number");
                    counter.gameObject.SetActive(false);
                }
            }
        }
    }

    /*! \brief Get the index of object fromits position in the global list of items (active or not).
     *  \return The position in array. -1 if nothing is case item is masked by other one.
     *  \params[in] position The position to check
     */
    int GetIndexOfObject(int position) {
        // Keys count from the last filled slot: with 3 items key 1 gives slot 3 and key 3 gives
        // slot 1; with 2 items key 1 gives slot 2 and key 2 gives slot 1; a key above the count
        // gives -1.
        int count = GetItemCount();

        switch (position) {
            case 1:
                if (count == 3) return 3;
                else if (count == 2) return 2;
                else if (count == 1) return 1;
                break;
            case 2:
                if (count == 3) return 2;
                else if (count == 2) return 1;
                break;
            case 3:
                if (count == 3) return 1;
                break;
        }

        return -1;
    }

    /*! \brief Get the actual number of items in the inventory.
     *  \return Either 1, 2 or 3.
     */
    int GetItemCount() {
        int count = 0;
        for (int i = 0; i < 3; ++i) {
            // Locked items whose slot is hidden still count, so key numbering does not shift while
            // items are locked.
            if (m_Items[i].activeInHierarchy || (!m_Items[i].activeInHierarchy && m_Inventory.GetItem(i).m_Locked && m_Inventory.GetItem(i).m_Name != "None")) {
                ++count;
            }
        }

        return count;
    }

    /*! \brief Un/lock item by de/activating its renderers.
     *  \params[in] cont The item's container.
     *  \params[in] activate True to activate, false to ignore it.
     */
    void ActivateItemRenderers(GameObject cont, bool activate) {
        Renderer[] renderers = cont.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers) {
            renderer.enabled = activate;
        }
    }
}
