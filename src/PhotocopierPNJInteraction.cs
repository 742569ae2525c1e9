using UnityEngine;
using System.Collections;

/// <summary>
/// Before breaking, activation shows a looping animation. A player activation breaks it for good,
/// and later activations only report the broken photocopier.
/// </summary>
public class PhotocopierPNJInteraction : InteractionBase, IStateObject
{
    /// Animated Sprite
    public GameObject m_AnimatedSprite;
    public GameObject m_BrokenAnimation;
    public GameObject m_ExplosionAnimation;

    // Dynamic save
    public DynamicSave m_DynamicSave;
	
    /// <summary>
    /// The only field saved and restored by SaveState and ResetToPreviousState; m_IsActive is
    /// always reset to false.
    /// </summary>
    private bool m_IsBroken;

    private MovingObject m_Player;

    // Save
    class State
    {
        public bool m_IsBroken;
    }
    private State m_PreviousState;

	// Use this for initialization
	public override void Start () 
    {
        if (m_AnimatedSprite != null)
            m_AnimatedSprite.renderer.enabled = false;
        if (m_ExplosionAnimation != null)
        {
            m_ExplosionAnimation.SetActive(false);
        }
        if(m_BrokenAnimation != null)
        {
            m_BrokenAnimation.SetActive(false);
        }

        NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnGameOver");

        if(m_DynamicSave == null)
            m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));

        // Runs after the DynamicSave lookup because SaveInitialState dereferences it.
        SaveInitialState();

        // Disabled so the empty Update never runs; behaviour comes from callbacks and
        // notifications.
        enabled = false;
	}

    
    // Update is called once per frame
    public override void Update () {
	
	}


    //! On Activate
    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
        if (playerActivation)
        {
            // Si l'activation ne se fait plus par le joueur car il est déja activé, on ne propage pas l'information
            if (m_IsBroken)
                return;

            // Set first, so a second player activation returns at the check above.
            m_IsBroken = true;

            if (m_ExplosionAnimation != null)
            {
                m_ExplosionAnimation.SetActive(true);

                tk2dAnimatedSprite anim = m_ExplosionAnimation.GetComponent<tk2dAnimatedSprite>();
                anim.Play(anim.CurrentClip, 0);
                // OnExplosionComplete hides the explosion and clears this delegate, so it fires
                // once per break.
                anim.animationCompleteDelegate = OnExplosionComplete;
            }

            if(m_BrokenAnimation != null)
            {
                m_BrokenAnimation.SetActive(true);
            }

            if (!bladeActivation)
            {
                // Vector3.Angle is unsigned (0 to 180), so the x test extends it to 0 to 360.
                // Example: dist (1, -1, 0) gives 45 against down, mirrored to 315.
                Vector3 pos = renderer.bounds.center;

                // m_Player is set only by OnEnter or OnStay. Blade activations skip this block and
                // so do not need it.
                Vector3 dist = pos - m_Player.transform.position;
                float angle = Vector3.Angle(dist, Vector3.down);
                if (dist.x > 0)
                    angle = 360 - angle;

                m_Player.PlayGenericAction(angle);
            }

            // Sound
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_SHORT_CIRCUIT, false);
        }
        else if (m_IsBroken)
        {
            // The user tries to get the information
            // Message so that the clue receiver knows that the photocopier was used
            Hashtable table = new Hashtable();
            table.Add("photocopier", this);
            NotificationCenter.DefaultCenter.PostNotification(this, "OnBrokenPhotocopierUsed", table);
        }
        else if(m_AnimatedSprite != null)
        {
            m_AnimatedSprite.renderer.enabled = true;

            // No need to stop the sound in this case since the sound  is a loop. The objects we don't want loops only get one FX sound by design.
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_PNJ_PHOTOCOPIER, true);
        }
    }

    //! On Deactivate
    public override void DeActivate(bool playerActivation)
    {
        // Player deactivation leaves the animation visible, but the sound is stopped in every
        // case.
        if (!playerActivation && m_AnimatedSprite != null)
        {
            m_AnimatedSprite.renderer.enabled = false;
        }

        // A deactivate almost always means an activate. Only one FX sound per object by design for all objects that are not a loop.
        SoundHelper.StopFXSound(this);
    }

    //! Get the interactive point in screen coordinates
    public override Vector2 GetActualInteractivePoint()
    {
        InteractiveObject interactive = gameObject.GetComponent<InteractiveObject>();
        if (interactive != null)
            return interactive.GetInteractivePoint();
        else
            return transform.position;
    }

    //! Offer the inventory item when the player enters
    public override void OnEnter(MovingObject obj)
    {
        // N'Ainclue pas l'intéraction si elle est désactivé
        if (!m_IsEnabled)
            return;

        // Ne la déclanche que pour le joueur
        if (m_IsActive || m_IsBroken || obj.name != "Perso")
            return;

        // OnStay repeats this so the item is still offered to a player already in the zone when
        // the interaction gets enabled or becomes inactive.
        m_IsActive = true;
        m_Player = (MovingObject)obj;

        Hashtable table = new Hashtable();
        table.Add("itemName", "Inv_Coffee");

        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", table);
    }

    //! Withdraw the inventory item when the player exits
    public override void OnExit(MovingObject obj)
    {
        // Does not check m_IsBroken, so after breaking, the item is withdrawn when the player
        // finally leaves.
        if (!m_IsEnabled || !m_IsActive)
            return;

        if (obj.name != "Perso")
            return;

        m_IsActive = false;

        Hashtable table = new Hashtable();
        table.Add("itemName", "Inv_Coffee");

        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeactivateInventoryItem", table);

    }

    // Si on reste dans l'aire
    public override void OnStay(MovingObject obj)
    {
        // N'Ainclue pas l'intéraction si elle est désactivé
        if (!m_IsEnabled)
            return;

        // Ne se déclanche que pour le joueur, si l'interaction n'est pas déja active
        if (m_IsActive || m_IsBroken || obj.name != "Perso") 
            return;

        m_IsActive = true;
        m_Player = (MovingObject)obj;

        Hashtable table = new Hashtable();
        table.Add("itemName", "Inv_Coffee");

        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", table);
    }

    // Manage the clicking of inventory item
    void OnInventoryItemClicked(NotificationCenter.Notification notif)
    {
        // If the item clicked is the item corresponding to this interaction and the interaction is active, activate
        if (!m_IsEnabled || !m_IsActive)
            return;

        // The notification data must hold a string under "itemName".
        string itemName = (string)notif.data["itemName"];
        if (itemName == "Inv_Coffee")
        {
            // Activates before the item is removed. Activate relies on m_Player set when the
            // player entered.
            Activate(true);

            Hashtable table = new Hashtable();
            table.Add("itemName", "Inv_Coffee");

            NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", table);
        }
    }

    void OnExplosionComplete(tk2dAnimatedSprite sprite, int clipId)
    {
        tk2dAnimatedSprite anim = m_ExplosionAnimation.GetComponent<tk2dAnimatedSprite>();
        anim.animationCompleteDelegate = null;

        m_ExplosionAnimation.SetActive(false);
    }


    void OnGameOver()
    {
        SoundHelper.StopFXSound(this);
    }


    // Save the initial state of the object
    public void SaveInitialState()
    {
        m_DynamicSave.AddStateObject(this);
    }
    // Save the state of the interaction
    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
        m_PreviousState = new State();
        m_PreviousState.m_IsBroken = m_IsBroken;
    }

    // Reset the state of the object to the initial state
    public void ResetToInitialState()
    {
        if(m_AnimatedSprite != null)
            m_AnimatedSprite.renderer.enabled = false;
        m_IsBroken = false;
        if(m_ExplosionAnimation != null)
            m_ExplosionAnimation.SetActive(false);
        if (m_BrokenAnimation != null)
            m_BrokenAnimation.SetActive(false);
        
        m_IsActive = false;
        OnEnableInteractions();
    }

    // Resets the state of the object to the previous saved state
    public void ResetToPreviousState()
    {
        if (m_AnimatedSprite != null)
            m_AnimatedSprite.renderer.enabled = false;
        // SaveState must have run at least once, or m_PreviousState is null here.
        m_IsBroken = m_PreviousState.m_IsBroken;
        
        if(m_ExplosionAnimation != null)
            m_ExplosionAnimation.SetActive(false);

        // The broken animation follows the restored flag, while the explosion is always hidden.
        if(m_IsBroken && m_BrokenAnimation != null)
            m_BrokenAnimation.SetActive(true);
        else if( !m_IsBroken && m_BrokenAnimation != null)
            m_BrokenAnimation.SetActive(false);
        m_IsActive = false;
        OnEnableInteractions();
    }
};
