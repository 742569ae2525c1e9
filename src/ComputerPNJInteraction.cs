/*
 * Lets the player break this computer with the "Inv_Coffee" item. While the player named "Perso"
 * is in range and the computer is intact, the item is offered. Clicking it calls Activate, removes
 * the item from the inventory, and starts a one-shot explosion plus a lasting broken animation.
 * Once broken, ActivateScreen no longer switches wallpapers and instead posts OnBrokenComputerUsed
 * with this computer. The broken flag is snapshotted by SaveState and restored, with its visuals,
 * by the reset methods registered with DynamicSave.
 */
using UnityEngine;
using System.Collections;

public class ComputerPNJInteraction : InteractionBase, IStateObject
{
    public GameObject m_BrokenAnimation = null;
    public GameObject m_ExplosionAnimation = null;

    public GameObject m_WallpaperOn = null;
    public GameObject m_WallpaperOff = null;

    public DynamicSave m_DynamicSave = null;

    /// <summary>
    /// Set by a player activation and cleared only by ResetToInitialState or by a previous state
    /// where it was false.
    /// </summary>
    private bool m_IsBroken = false;

    private MovingObject m_Player = null;

    private class State
    {
        public bool m_IsBroken;
    }

    private State m_PreviousState = null;

    public override void Start()
    {
        if (m_BrokenAnimation != null)
        {
            m_BrokenAnimation.SetActive(false);
        }
        if (m_ExplosionAnimation != null)
        {
            m_ExplosionAnimation.SetActive(false);
        }

        NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");

        if (m_DynamicSave == null)
        {
            m_DynamicSave = (DynamicSave)GameObject.FindObjectOfType(typeof(DynamicSave));
        }
        
        SaveInitialState();
        enabled = false;
    }

    public override void Update()
    {

    }

    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
        // Non-player activations do nothing, and a computer that is already broken ignores further
        // ones.
        if (playerActivation)
        {
            if (m_IsBroken)
            {
                return;
            }

            m_IsBroken = true;

            if (m_ExplosionAnimation != null)
            {
                m_ExplosionAnimation.SetActive(true);
                tk2dAnimatedSprite animExplo = m_ExplosionAnimation.GetComponent<tk2dAnimatedSprite>();
                // Replays the sprite's current clip from time 0; the delegate hides the explosion
                // when it ends.
                animExplo.Play(animExplo.CurrentClip, 0.0f);
                animExplo.animationCompleteDelegate = this.OnExplosionComplete;
            }

            if (m_BrokenAnimation != null)
            {
                m_BrokenAnimation.SetActive(true);
            }

            // A blade activation still breaks the computer but skips the player's gesture, so
            // m_Player is not needed on that path.
            if (bladeActivation == false)
            {
                // Vector3.Angle is unsigned, so a target to the right becomes 360 minus it: below
                // 0, left 90, above 180, right 270.
                Vector3 actionTargetPoint = renderer.bounds.center;
                Vector3 directionPersoToMachine = actionTargetPoint - m_Player.transform.position;
                float angleAgainstDown = Vector3.Angle(directionPersoToMachine, Vector3.down);
                if (directionPersoToMachine.x > 0)
                {
                    angleAgainstDown = 360 - angleAgainstDown;
                }
                m_Player.PlayGenericAction(angleAgainstDown);
            }

            SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_SHORT_CIRCUIT, false);
        }
	}
	
	public override void DeActivate(bool playerActivation)
	{
		
	}

    public override Vector2 GetActualInteractivePoint()
    {
        return transform.position;
    }

    public override void OnEnter(MovingObject obj)
    {
        if (m_IsEnabled == false || m_IsActive == true || m_IsBroken || 
            obj.name != "Perso")
        {
            return;
        }

        m_IsActive = true;
        m_Player = obj;

        Hashtable datas = new Hashtable();
        datas.Add("itemName", "Inv_Coffee");

        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", datas);
    }

    public override void OnExit(MovingObject obj)
    {
        // There is no broken check here, so an item offered before the break can still be
        // withdrawn when the player leaves.
        if (m_IsEnabled == false || m_IsActive == false || 
            obj.name != "Perso")
        {
            return;
        }

        m_IsActive = false;

        Hashtable datas = new Hashtable();
        datas.Add("itemName", "Inv_Coffee");

        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeactivateInventoryItem", datas);
    }

    public override void OnStay(MovingObject obj)
    {
        if (m_IsEnabled == false || m_IsActive == true || m_IsBroken ||
            obj.name != "Perso")
        {
            return;
        }

        m_IsActive = true;
        m_Player = obj;

        Hashtable datas = new Hashtable();
        datas.Add("itemName", "Inv_Coffee");

        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", datas);
    }

    public void ActivateScreen(bool active)
    {
        // A broken screen cannot be toggled; listeners are told which computer was used instead.
        if (m_IsBroken)
        {
            Hashtable datas = new Hashtable();
            datas.Add("computer", this);

            NotificationCenter.DefaultCenter.PostNotification(this, "OnBrokenComputerUsed", datas);
        }
        else
        {
            if (m_WallpaperOn != null)
            {
                m_WallpaperOn.SetActive(active);
            }
            if (m_WallpaperOff != null)
            {
                m_WallpaperOff.SetActive(!active);
            }
        }
    }

    private void OnInventoryItemClicked(NotificationCenter.Notification notif)
    {
        if (m_IsEnabled == false || m_IsActive == false)
        {
            return;
        }

        string itemName = (string)notif.data["itemName"];

        if (itemName == "Inv_Coffee")
        {
            Activate(true, false);

            Hashtable datas = new Hashtable();
            datas.Add("itemName", "Inv_Coffee");
            // The used item is removed from the inventory after the computer breaks.
            NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", datas);
        }
    }

    private void OnExplosionComplete(tk2dAnimatedSprite sprite, int clipId)
    {
        tk2dAnimatedSprite anim = m_ExplosionAnimation.GetComponent<tk2dAnimatedSprite>();
        // Detaches itself before hiding the explosion; Activate attaches it again on the next
        // break.
        anim.animationCompleteDelegate = null;
        m_ExplosionAnimation.SetActive(false);
    }

    /// IStateObject
    public void SaveInitialState()
    {
		m_DynamicSave.AddStateObject(this);
    }

    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
        m_PreviousState = new State();
        m_PreviousState.m_IsBroken = m_IsBroken;
    }

    public void ResetToInitialState()
    {
        // Going back to the start repairs the computer and hides both animations.
        m_IsBroken = false;

        if (m_BrokenAnimation != null)
        {
            m_BrokenAnimation.SetActive(false);
        }
        if (m_ExplosionAnimation != null)
        {
            m_ExplosionAnimation.SetActive(false);
        }

        m_IsActive = false;
        OnEnableInteractions();
    }

    public void ResetToPreviousState()
    {
        // Reads the snapshot taken by SaveState, which must have run because m_PreviousState
        // starts out null; the explosion is always hidden and the broken animation follows the
        // restored flag.
        m_IsBroken = m_PreviousState.m_IsBroken;

        if (m_ExplosionAnimation != null)
        {
            m_ExplosionAnimation.SetActive(false);
        }

        if (m_IsBroken && m_BrokenAnimation != null)
        {
            m_BrokenAnimation.SetActive(true);
        }
        else if (m_IsBroken == false && m_BrokenAnimation != null)
        {
            m_BrokenAnimation.SetActive(false);
        }

        m_IsActive = false;
        OnEnableInteractions();
    }
}
