/*
 * Lets the player character "Perso" use the "Inv_Coffee" inventory item on this panel to break it.
 * Breaking plays an explosion and a broken animation, turns the player toward the panel and posts
 * darkness and panel-broken notifications. The m_IsBroken flag blocks any further offer or use of
 * the item until OnDeActivateDarkness or a reset clears it. The panel registers with DynamicSave,
 * which saves and restores that flag through SaveState and the two reset methods.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/ElectricalPanelInteraction")]
public class ElectricalPanelInteraction : InteractionBase, IStateObject
{
    public GameObject m_BrokenAnimation;
    public GameObject m_ExplosionAnimation;
    public DynamicSave m_DynamicSave;
    /// <summary>
    /// Set when the panel breaks. While it is true, OnEnter, OnStay and item clicks do nothing.
    /// </summary>
    private bool m_IsBroken = false;
    /// <summary>
    /// Set by OnEnter or OnStay. A non-blade Activate reads it to turn the player, so one of those
    /// must have run first.
    /// </summary>
    private MovingObject m_Player = null;

    public override void Start()
    {
        base.Start();
        if (m_ExplosionAnimation != null)
        {
            // Both animations stay hidden until the panel breaks.
            m_ExplosionAnimation.SetActive(false);
        }
        if (m_BrokenAnimation != null)
        {
            m_BrokenAnimation.SetActive(false);   
        }
        // The notification center calls the private handlers below, which have these names.
        NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnDeActivateDarkness");
        NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToPreviousState");
        if (m_DynamicSave == null)
        {
            m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
        }
        SaveInitialState();
        // Update is not needed, because triggers and notifications drive everything here.
        enabled = false;
    }

    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
        if (playerActivation)
        {			
			// A second activation while broken does nothing, so the explosion and the
			// notifications fire once per break.
			if (m_IsBroken)
			{
				return;
			}
            m_IsBroken = true;
            if (m_ExplosionAnimation != null)
            {
                m_ExplosionAnimation.SetActive(true);
                tk2dAnimatedSprite animSprite = m_ExplosionAnimation.GetComponent<tk2dAnimatedSprite>();
                // The delegate is set before Play so that OnExplosionComplete hides the explosion
                // when the clip ends.
                animSprite.animationCompleteDelegate = OnExplosionComplete;
                animSprite.Play();
            }
            if (m_BrokenAnimation != null)
            {
                m_BrokenAnimation.SetActive(true);
            }
            
            // Blade activations skip turning the player, and m_Player may be unset in that case.
            if (!bladeActivation)
            {            
                Vector3 boundsCenter = renderer.bounds.center;
                Vector3 posToTest = boundsCenter - m_Player.transform.position;
        	
        	    // Vector3.Angle gives an unsigned 0 to 180 degree angle from straight down. A
        	    // panel to the right is mirrored to 360 minus the angle, giving a full-circle
        	    // heading. For example, offset (1,0,0) gives 90, which becomes 270; offset
        	    // (-1,0,0) stays 90; a panel straight below gives 0.
        	    float angle = Vector3.Angle(posToTest, Vector3.down);
                if (posToTest.x > 0.0f)
        	    {
        		    angle = 360.0f - angle;
        	    }
                m_Player.PlayGenericAction(angle, null);
            }
            NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateDarkness");
            NotificationCenter.DefaultCenter.PostNotification(this, "OnBreakElectricalPanel");            
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_SHORT_CIRCUIT, false);
            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_POWER_OFF, false);
        }
    }

    public override Vector2 GetActualInteractivePoint()
    {
        InteractiveObject interactiveObject = this.GetComponent<InteractiveObject>();
        if (interactiveObject != null)
        {
            return interactiveObject.GetInteractivePoint();
        }
        return transform.position;
    }
    
    public override void OnEnter(MovingObject obj)
    {
        // Only "Perso" can arm the panel, and only while it is enabled, not already armed and not
        // broken.
        if (!m_IsEnabled || m_IsActive || m_IsBroken || obj.name != "Perso")
        {
            return;
        }
        m_IsActive = true;
        m_Player = obj;
        Hashtable inventoryItemParams = new Hashtable();
        inventoryItemParams.Add("itemName", "Inv_Coffee");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", inventoryItemParams);
    }
    
    public override void OnExit(MovingObject obj)
    {
        // There is no broken check, so walking away after the break still clears m_IsActive and
        // withdraws the coffee offer.
        if (!m_IsEnabled || !m_IsActive || obj.name != "Perso")
        {
            return;
        }
        m_IsActive = false;
        Hashtable inventoryItemParams = new Hashtable();
        inventoryItemParams.Add("itemName", "Inv_Coffee");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeactivateInventoryItem", inventoryItemParams);
    }
    
    public override void OnStay(MovingObject obj)
    {
        // Repeats OnEnter for a player who is already inside when interactions are re-enabled or
        // the panel is restored.
        if (!m_IsEnabled || m_IsActive || m_IsBroken || obj.name != "Perso")
        {
            return;
        }
        m_IsActive = true;
        m_Player = obj;
        Hashtable inventoryItemParams = new Hashtable();
        inventoryItemParams.Add("itemName", "Inv_Coffee");
        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", inventoryItemParams);
    }
    
    private void OnInventoryItemClicked(NotificationCenter.Notification notif)
    {
        if (!m_IsEnabled || !m_IsActive || m_IsBroken)
        {
            return;
        }
        // The notification data must hold a string under "itemName".
        string itemName = (string)notif.data["itemName"];
        if (itemName == "Inv_Coffee")
        {
            // bladeActivation defaults to false, so this turns the player by using the m_Player
            // that OnEnter or OnStay stored.
            Activate(true);
            Hashtable inventoryItemParams = new Hashtable();
            inventoryItemParams.Add("itemName", "Inv_Coffee");
            // Using the item removes it from the inventory.
            NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", inventoryItemParams);
        }            
    }

    private void OnDeActivateDarkness()
    {
		// Ending the darkness repairs the panel, so it can be broken again.
		m_IsBroken = false;
        if (m_ExplosionAnimation != null)
        {
            m_ExplosionAnimation.SetActive(false);
        }
        if (m_BrokenAnimation != null)
        {
            m_BrokenAnimation.SetActive(false);   
        }
	}

    private void OnExplosionComplete(tk2dAnimatedSprite sprite, int clipId)
    {
        tk2dAnimatedSprite animSprite = m_ExplosionAnimation.GetComponent<tk2dAnimatedSprite>();
        // Clears the callback so the handler does not stay attached to the sprite.
        animSprite.animationCompleteDelegate = null;
        m_ExplosionAnimation.SetActive(false);
    }

    class State
    {
	    public bool m_IsBroken;
    }	
    private State m_PreviousState = null;

    /// <summary>
    /// If the panel is still broken after a rollback, the break is announced again so that
    /// listeners can re-apply its effects.
    /// </summary>
    private void OnGameResetToPreviousState()
    {
        if (m_IsBroken)
        {
            NotificationCenter.DefaultCenter.PostNotification(this, "OnBreakElectricalPanel");
        }
    }

    public void SaveInitialState()
    {
        m_DynamicSave.AddStateObject(this);
    }

    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
        // Only the broken flag is kept; the player and camera positions are ignored.
        m_PreviousState = new State();
        m_PreviousState.m_IsBroken = m_IsBroken;
    }

    public void ResetToInitialState()
    {
        m_IsBroken = false;
        if (m_ExplosionAnimation != null)
        {
            m_ExplosionAnimation.SetActive(false);
        }
        if (m_BrokenAnimation != null)
        {
            m_BrokenAnimation.SetActive(false);
        }
        m_IsActive = false;
        // Re-enables only if no distributor is set or it has been pushed at least twice (see
        // InteractionBase).
        OnEnableInteractions();
    }

    public void ResetToPreviousState()
    {
        // Throws if SaveState has never run, because m_PreviousState is still null.
        m_IsBroken = m_PreviousState.m_IsBroken;
        // The explosion is always hidden after a rollback, and the broken sprite matches the
        // restored flag.
        if (m_ExplosionAnimation != null)
        {
            m_ExplosionAnimation.SetActive(false);
        }

        if (m_IsBroken && m_BrokenAnimation != null)
        {
            m_BrokenAnimation.SetActive(true);
        }
        else if (!m_IsBroken && m_BrokenAnimation != null)
        {
            m_BrokenAnimation.SetActive(false);
        }

        m_IsActive = false;
        OnEnableInteractions();
    }
    
}
