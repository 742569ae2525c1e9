/*
 * Runs a pickup object, such as a donut or coffee, that the player takes through an
 * object-obtention screen. The screen can be followed by a dialog before the item is added to the
 * inventory. Activate pauses the game and shows the screen. When that screen hides, OnHideScreen
 * either starts the dialog once, with OnDialogFinished then finishing the pickup, or adds the item
 * at once. For the donut, standing nearby enables the laxative inventory item. Using it plays a
 * player action toward the box, and OnEndGenericAction changes the granted item to the laxative
 * donut. Initial and checkpoint states keep the item name and the laxative flag.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/DonutBoxInteraction")]
public class DonutBoxInteraction : InteractionBase, IStateObject
{
    /// <summary>
    /// Item name shown on the obtention screen and added to the inventory. It changes to
    /// "Inv_LaxativeDonut" after the laxative is applied.
    /// </summary>
    public string m_ObjectName = "Inv_Donut";
    /// <summary>
    /// Dialog played after the first pickup screen. Values of 0 or less skip the dialog.
    /// </summary>
    public int m_DialogID = -1;
    public GameObject m_AnimatedObject;
    public IconLoader m_IconLoader;
    /// <summary>
    /// Sent with "OnNavPathReceiveEvent" only when the item is coffee.
    /// </summary>
    public string m_CoffeMachineEvent = "OnCoffeeTaken";
    /// <summary>
    /// Set once the dialog has been started. It is never cleared here, so later pickups add the
    /// item directly.
    /// </summary>
    private bool m_WasActivated;
    /// <summary>
    /// True between Activate and the end of the pickup. It makes OnHideScreen react only to the
    /// screen this box opened.
    /// </summary>
    private bool m_IsClicked;
    private bool m_LaxativeInfected;
    /// <summary>
    /// Set when the laxative action starts. OnEndGenericAction applies the change only if this flag
    /// is set, so other players' actions are ignored.
    /// </summary>
    private bool m_ActionLaunched;
    private MovingObject m_Player;
    private IconAction m_ActivateInteractionIcon;
    private State m_InitialState;
    private State m_PreviousState;

    public override void Start()
    {
        base.Start();
        if (m_IconLoader == null)
        {
            this.m_IconLoader = (IconLoader) UnityEngine.Object.FindObjectOfType(typeof (IconLoader));
        }
        this.m_ActivateInteractionIcon = this.m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
        this.m_ActivateInteractionIcon.Initialize(base.gameObject, this.m_IconPosition);
        if (this.m_AnimatedObject != null)
        {
            // With a separate animated object present, this object's own renderer is hidden.
            base.renderer.enabled = false;
        }
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDialogFinished");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnHideScreen");
        // The laxative handlers are registered only when the name at Start is the donut, so other
        // items never react to inventory clicks.
        if (this.m_ObjectName == "Inv_Donut")
        {
            NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");
            NotificationCenter.DefaultCenter.AddObserver(this, "OnEndGenericAction");
        }
        this.SaveInitialState();
        base.enabled = false;
    }

    public override void Update()
    {
    }

    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
        this.m_IsClicked = true;
        this.m_ActivateInteractionIcon.Click();
        NotificationCenter.DefaultCenter.PostNotification(this, "OnPauseGame");
        Hashtable notif = new Hashtable();
        notif.Add("screenID", GUIManager.GUIType.ObjectObtentionGUI);
        notif.Add("objectName", this.m_ObjectName);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisplayScreen", notif);
        if (this.m_ObjectName == "Inv_Coffee")
        {
            // Reuses the same table, so this notification also carries screenID and objectName.
            notif.Add("event", this.m_CoffeMachineEvent);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnNavPathReceiveEvent", notif);
        }
    }

    public override void DeActivate(bool playerActivation)
    {
    }

    public override Vector2 GetActualInteractivePoint()
    {
        return base.transform.position;
    }

    public override void OnEnter(MovingObject obj)
    {
        if ((this.m_IsEnabled && (obj.name == "Perso")) && !this.m_IsActive)
        {
            this.m_IsActive = true;
            this.m_Player = obj;
            this.m_ActivateInteractionIcon.Activate();
            // This checks the GameObject name rather than m_ObjectName. The laxative item is
            // enabled only while the player is in range of an object with that name.
            if (base.name == "Inv_Donut")
            {
                Hashtable notif = new Hashtable();
                notif.Add("itemName", "Inv_Laxative");
                NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", notif);
            }
        }
    }

    public override void OnExit(MovingObject obj)
    {
        if ((this.m_IsEnabled && (obj.name == "Perso")) && this.m_IsActive)
        {
            this.m_IsActive = false;
            this.m_ActivateInteractionIcon.DeActivate();
            if (base.name == "Inv_Donut")
            {
                Hashtable notif = new Hashtable();
                notif.Add("itemName", "Inv_Laxative");
                NotificationCenter.DefaultCenter.PostNotification(this, "OnDeactivateInventoryItem", notif);
            }
        }
    }

    public override void OnStay(MovingObject obj)
    {
        if ((this.m_IsEnabled && (obj.name == "Perso")) && !this.m_IsActive)
        {
            this.m_IsActive = true;
            this.m_Player = obj;
            this.m_ActivateInteractionIcon.Activate();
            if (base.name == "Inv_Donut")
            {
                Hashtable notif = new Hashtable();
                notif.Add("itemName", "Inv_Laxative");
                NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", notif);
            }
        }
    }

    private void OnDialogFinished(NotificationCenter.Notification notif)
    {
        // Every finished dialog is delivered here, and only the matching ID completes the pickup.
        int dialogID = (int) notif.data["dialogID"];
        if (this.m_DialogID == dialogID)
        {
            NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");
            Hashtable data = new Hashtable();
            data.Add("itemName", this.m_ObjectName);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnAddItemToInventory", data);
            this.m_IsClicked = false;
        }
    }

    private void OnHideScreen(NotificationCenter.Notification notif)
    {
        if (this.m_IsClicked)
        {
            GUIManager.GUIType type = (GUIManager.GUIType) notif.data["screenID"];
            if (type == GUIManager.GUIType.ObjectObtentionGUI)
            {
                // The first pickup with a positive dialog ID defers the inventory add to
                // OnDialogFinished. Otherwise the game unpauses and the item is added at once.
                if ((this.m_DialogID > 0) && !this.m_WasActivated)
                {
                    Hashtable data = new Hashtable();
                    data.Add("dialogID", this.m_DialogID);
                    NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateDialog", data);
                    this.m_WasActivated = true;
                }
                else
                {
                    NotificationCenter.DefaultCenter.PostNotification(this, "OnUnPauseGame");
                    Hashtable data = new Hashtable();
                    data.Add("itemName", this.m_ObjectName);
                    NotificationCenter.DefaultCenter.PostNotification(this, "OnAddItemToInventory", data);
                    this.m_IsActive = false;
                    this.m_IsClicked = false;
                }
            }
        }
    }

    private void OnInventoryItemClicked(NotificationCenter.Notification notif)
    {
        if (this.m_IsEnabled && this.m_IsActive)
        {
            string itemName = (string) notif.data["itemName"];
            if (itemName == "Inv_Laxative")
            {
                this.m_ActionLaunched = true;
                // Builds the facing angle for the player's action. Vector3.Angle against down
                // gives 0 to 180, and targets on the right are mirrored to 360 minus that. For
                // example, a box straight below gives 0, one to the left gives 90, and one to the
                // right gives 270.
                Vector3 center = base.renderer.bounds.center;
                Vector3 to = center - this.m_Player.transform.position;
                float angle = Vector3.Angle(to, Vector3.down);
                if (to.x > 0f)
                {
                    angle = 360f - angle;
                }
                this.m_Player.PlayGenericAction(angle, null);
                SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_LAXATIVE, false);
            }
        }
    }

    private void OnEndGenericAction()
    {
        if (this.m_ActionLaunched)
        {
            this.m_ActionLaunched = false;
            // Later pickups grant the laxative donut. SaveState and the resets track this name.
            this.m_ObjectName = "Inv_LaxativeDonut";
            this.m_LaxativeInfected = true;
        }
    }

    public void SaveInitialState()
    {
        // The DynamicSave is looked up here on every call rather than kept in a field.
        DynamicSave save = (DynamicSave) UnityEngine.Object.FindObjectOfType(typeof(DynamicSave));
        save.AddStateObject(this);
        this.m_InitialState = new State();
        this.m_InitialState.m_ObjectName = this.m_ObjectName;
    }

    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
        if (this.m_PreviousState == null)
        {
            this.m_PreviousState = new State();
        }
        this.m_PreviousState.m_LaxativeInfected = this.m_LaxativeInfected;
        this.m_PreviousState.m_ObjectName = this.m_ObjectName;
    }

    public void ResetToInitialState()
    {
        this.m_ObjectName = this.m_InitialState.m_ObjectName;
        // The laxative flag is always cleared, while the item name returns to the one read at
        // Start.
        this.m_LaxativeInfected = false;
        this.m_ActionLaunched = false;
        this.m_ActivateInteractionIcon.DeActivate();
        this.m_IsActive = false;
        this.OnEnableInteractions();
    }

    public void ResetToPreviousState()
    {
        this.m_ObjectName = this.m_PreviousState.m_ObjectName;
        this.m_LaxativeInfected = this.m_PreviousState.m_LaxativeInfected;
        this.m_ActionLaunched = false;
        this.m_ActivateInteractionIcon.DeActivate();
        this.m_IsActive = false;
        this.OnEnableInteractions();
    }

    private class State
    {
        public bool m_LaxativeInfected;
        public string m_ObjectName;

        public State()
        {
        }
    }
}
