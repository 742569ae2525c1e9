/*
 * Runs a hide-in-cupboard interaction. The player walks into the trigger and gets an action icon.
 * Activate teleports and hides the player and plays an "_In" clip, whose completion callback
 * PlayerIn shows a get-out icon, fog and a camera lock. DeActivate plays the matching "_Out" clip,
 * and PlayerOut then puts everything back. The object's own renderer and the animated sprite take
 * turns being visible. Start must run before the other members, because it creates both icons and
 * fills m_AnimType.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/CupboardInteraction")]
public class CupboardInteraction : InteractionBase, IStateObject
{
    /// <summary>
    /// Overlay sprite that is shown instead of this object's renderer while the player goes in or
    /// out. Start reads its current clip to get the clip prefix and then hides it.
    /// </summary>
    public tk2dAnimatedSprite m_AnimatedSprite;
    public IconLoader m_IconLoader;
    public DynamicSave m_DynamicSave;
    /// <summary>
    /// Icon offered while the player stands outside. It is clicked on entry.
    /// </summary>
    private IconAction m_ActivateInteractionIcon;
    /// <summary>
    /// Get-out icon. PlayerIn activates it only after the entry clip has finished.
    /// </summary>
    private IconAction m_DeActivateInteractionIcon;
    /// <summary>
    /// PlayerOut restores the player to this position, because Activate moves the player onto the
    /// interactive point.
    /// </summary>
    private Vector3 m_OldPlayerPosition;
    /// <summary>
    /// True from Activate until DeActivate. It keeps OnExit from clearing the active state while
    /// the hidden, teleported player is inside.
    /// </summary>
    private bool m_PlayerIn;
    private string m_AnimType;

    public override void Start()
    {
        base.Start();
        if (m_IconLoader == null)
        {
            this.m_IconLoader = (IconLoader) UnityEngine.Object.FindObjectOfType(typeof (IconLoader));
        }
        if (m_DynamicSave == null)
        {
            this.m_DynamicSave = (DynamicSave) UnityEngine.Object.FindObjectOfType(typeof (DynamicSave));
        }
        this.m_ActivateInteractionIcon = this.m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
        this.m_ActivateInteractionIcon.Initialize(base.gameObject, this.m_IconPosition);
        this.m_DeActivateInteractionIcon = this.m_IconLoader.InstantiateIcon("Pop_Getout").GetComponent<IconAction>();
        this.m_DeActivateInteractionIcon.Initialize(base.gameObject, this.m_IconPosition);
        // The prefix before the first underscore names the clip family. For example, a current
        // clip "Red_Idle" gives "Red", so the clips played later are "Red_In" and "Red_Out".
        string clipName = this.m_AnimatedSprite.anim.clips[this.m_AnimatedSprite.clipId].name;
        string[] nameParts = clipName.Split(new char[] { '_' });
        if (nameParts.Length == 0)
        {
            UnityEngine.Debug.LogError("Bad Cupboard anim name!!!");
        }
        else
        {
            this.m_AnimType = nameParts[0];
        }
        // Hidden until Activate, so only the static renderer shows at rest.
        this.m_AnimatedSprite.gameObject.SetActive(false);
        this.SaveInitialState();
        // Trigger callbacks drive this component, so Update is not needed.
        base.enabled = false;
    }

    public override void Update()
    {
    }

    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
        GameObject player = GameObject.Find("Perso");
        this.m_OldPlayerPosition = player.transform.position;
        InteractiveObject interactiveObject = base.GetComponent<InteractiveObject>();
        // The player is moved onto the cupboard's interactive point. The previous position was
        // stored just above so it can be restored.
        player.transform.position = interactiveObject.GetInteractivePoint();
        MovingObject movingObject = player.GetComponent(typeof(MovingObject)) as MovingObject;
        movingObject.DisableMovingAbility();
        movingObject.Hide(MovingObject.HiddenMode.Cupboard);
        this.m_PlayerIn = true;
        // Clicking the entry icon consumes it for this visit.
        this.m_ActivateInteractionIcon.Click();
        player.renderer.enabled = false;
        Hashtable data = new Hashtable();
        data.Add("screenID", GUIManager.GUIType.InventoryGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeActivateScreen", data);
        if (this.m_AnimatedSprite != null)
        {
            // The static renderer is swapped for the animated sprite for the length of the stay.
            base.renderer.enabled = false;
            this.m_AnimatedSprite.gameObject.SetActive(true);
            this.m_AnimatedSprite.Play(this.m_AnimType + "_In");
            // PlayerIn runs when the "_In" clip completes. If there is no animated sprite, this
            // callback is never set, so PlayerIn does not run.
            this.m_AnimatedSprite.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(this.PlayerIn);
        }
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);
        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_CUPBOARD_IN, false);
    }

    public void PlayerIn(tk2dAnimatedSprite sprite, int clipId)
    {
        GameObject player = GameObject.Find("Perso");
        this.m_DeActivateInteractionIcon.Activate();
        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateFog");
        Hashtable notif = new Hashtable();
        notif.Add("playerTransform", player.transform);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnCameraLock", notif);
    }

    public void PlayerOut(tk2dAnimatedSprite sprite, int clipId)
    {
        if (this.m_AnimatedSprite != null)
        {
            base.renderer.enabled = true;
            this.m_AnimatedSprite.gameObject.SetActive(false);
        }
        GameObject player = GameObject.Find("Perso");
        player.transform.position = this.m_OldPlayerPosition;
        MovingObject movingObject = player.GetComponent(typeof(MovingObject)) as MovingObject;
        movingObject.EnableMovingAbility();
        movingObject.Hide(MovingObject.HiddenMode.None);
        player.renderer.enabled = true;
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeActivateFog");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnCameraUnlock");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
        // Clearing m_IsActive lets the next OnEnter or OnStay show the entry icon again.
        this.m_IsActive = false;
    }

    public override void DeActivate(bool playerActivation)
    {
        this.m_DeActivateInteractionIcon.Click();
        this.m_PlayerIn = false;
        Hashtable notif = new Hashtable();
        notif.Add("screenID", GUIManager.GUIType.InventoryGUI);
        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateScreen", notif);
        // There is no null check here, unlike Activate, so a cupboard reaching DeActivate needs an
        // animated sprite. PlayerOut runs only through this clip's completion callback.
        this.m_AnimatedSprite.Play(this.m_AnimType + "_Out");
        this.m_AnimatedSprite.animationCompleteDelegate = new tk2dAnimatedSprite.AnimationCompleteDelegate(this.PlayerOut);
        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_CUPBOARD_OUT, false);
    }

    public override Vector2 GetActualInteractivePoint()
    {
        InteractiveObject interactiveObject = base.GetComponent<InteractiveObject>();
        if (interactiveObject != null)
        {
            return interactiveObject.GetInteractivePoint();
        }
        return base.transform.position;
    }

    public override void OnEnter(MovingObject obj)
    {
        // m_IsActive stays true during the whole stay, so the entry icon is not re-shown while the
        // player is inside.
        if ((this.m_IsEnabled && (obj.name == "Perso")) && !this.m_IsActive)
        {
            this.m_IsActive = true;
            this.m_ActivateInteractionIcon.Activate();
        }
    }

    public override void OnExit(MovingObject obj)
    {
        // While m_PlayerIn is set, leaving the trigger does nothing, because the teleported player
        // may be reported as outside.
        if (this.m_IsEnabled && ((obj.name == "Perso") && (this.m_IsActive && !this.m_PlayerIn)))
        {
            this.m_IsActive = false;
            this.m_ActivateInteractionIcon.DeActivate();
        }
    }

    public override void OnStay(MovingObject obj)
    {
        if ((this.m_IsEnabled && (obj.name == "Perso")) && !this.m_IsActive)
        {
            this.m_IsActive = true;
            this.m_ActivateInteractionIcon.Activate();
        }
    }

    public void SaveInitialState()
    {
        this.m_DynamicSave.AddStateObject(this);
    }

    /// <summary>
    /// Nothing is stored per checkpoint. ResetToPreviousState therefore just returns to the idle
    /// look, the same as ResetToInitialState.
    /// </summary>
    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
    }

    /// <summary>
    /// Puts back the idle visuals and clears both flags. It does not move or un-hide the player.
    /// </summary>
    public void ResetToInitialState()
    {
        base.renderer.enabled = true;
        this.m_AnimatedSprite.gameObject.SetActive(false);
        this.m_DeActivateInteractionIcon.Reset();
        this.m_ActivateInteractionIcon.Reset();
        this.m_IsActive = false;
        this.OnEnableInteractions();
        this.m_PlayerIn = false;
    }

    public void ResetToPreviousState()
    {
        base.renderer.enabled = true;
        this.m_AnimatedSprite.gameObject.SetActive(false);
        this.m_DeActivateInteractionIcon.Reset();
        this.m_ActivateInteractionIcon.Reset();
        this.m_IsActive = false;
        this.OnEnableInteractions();
        this.m_PlayerIn = false;
    }
}
