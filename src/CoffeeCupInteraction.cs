/*
 * Lets the player use the "Inv_Laxative" inventory item on this object. While the player named
 * "Perso" is in range, the item is offered through notifications, and clicking it calls Activate,
 * which marks the object infected and plays the player's action toward it. SetInUse withdraws or
 * re-offers the item while something else uses the object. The infected flag is the only state
 * saved and restored through DynamicSave.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/CoffeeCupInteraction")]
public class CoffeeCupInteraction : InteractionBase, IStateObject
{
    public DynamicSave m_DynamicSave = null;

    private bool m_IsInUse = false;
    private bool m_IsInfected = false;

    private MovingObject m_Player = null;

    /// <summary>
    /// Snapshot filled by SaveState and read back by ResetToPreviousState.
    /// </summary>
    private class State
    {
        public bool m_IsInfected;
    }

    private State m_PreviousState = null;

    public override void Start()
    {
        base.Start();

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

    /// <summary>
    /// Assumes m_Player was set by OnEnter or OnStay, which also set the m_IsActive flag that
    /// OnInventoryItemClicked requires.
    /// </summary>
    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
        m_IsInfected = true;

        Vector3 actionTargetPoint = renderer.bounds.center;
        Vector3 directionPersoToMachine = actionTargetPoint - m_Player.transform.position;
        // Vector3.Angle gives 0 to 180 without sign, so targets to the right are mirrored to 360
        // minus that: straight below is 0, left 90, above 180, right 270.
        float angleAgainstDown = Vector3.Angle(directionPersoToMachine, Vector3.down);
        if (directionPersoToMachine.x > 0)
        {
            angleAgainstDown = 360 - angleAgainstDown;
        }
            m_Player.PlayGenericAction(angleAgainstDown);

        SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_LAXATIVE, false);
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
        // An object in use is never offered, and m_IsActive stops the offer being posted again on
        // every stay.
        if (m_IsEnabled == false || m_IsActive == true || 
            obj.name != "Perso" || m_IsInUse == true)
        {
            return;
        }

        m_IsActive = true;
        m_Player = obj;

        Hashtable datas = new Hashtable();
        datas.Add("itemName", "Inv_Laxative");

        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", datas);
    }

    public override void OnExit(MovingObject obj)
    {
        if (m_IsEnabled == false || m_IsActive == false || 
            obj.name != "Perso" || m_IsInUse == true)
        {
            return;
        }

        m_IsActive = false;

        Hashtable datas = new Hashtable();
        datas.Add("itemName", "Inv_Laxative");

        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeactivateInventoryItem", datas);
    }

    public override void OnStay(MovingObject obj)
    {
        if (m_IsEnabled == false || m_IsActive == true || 
            obj.name != "Perso" || m_IsInUse == true)
        {
            return;
        }

        m_IsActive = true;
        m_Player = obj;

        Hashtable datas = new Hashtable();
        datas.Add("itemName", "Inv_Laxative");

        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", datas);
    }

    public override bool IsActivable()
    {
        return m_IsEnabled && m_IsInUse == false;
    }

    /// <summary>
    /// Only sends a notification when the item is currently offered; becoming in use withdraws it,
    /// and becoming free again re-offers it.
    /// </summary>
    public void SetInUse(bool inUse)
    {
        m_IsInUse = inUse;
        if (m_IsActive == true)
        {
            Hashtable datas = new Hashtable();
            datas.Add("itemName", "Inv_Laxative");

            if (m_IsInUse == true)
            {
                NotificationCenter.DefaultCenter.PostNotification(this, "OnDeactivateInventoryItem", datas);
            }
            else
            {
                NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", datas);
            }
        }
    }

    public bool IsInfected()
    {
        return m_IsInfected;
    }

    public void SetInfected(bool infected)
    {
        m_IsInfected = infected;
    }

    private void OnInventoryItemClicked(NotificationCenter.Notification notif)
    {
        // Clicks reach each observer of this notification, so only the instance currently offering
        // the item reacts.
        if (m_IsEnabled == false || m_IsActive == false)
        {
            return;
        }

        string itemName = (string) notif.data["itemName"];

        if (itemName == "Inv_Laxative")
        {
            Activate(true, false);
        }

    }

    /// IStateObject
    public void SaveInitialState()
    {
        m_DynamicSave.AddStateObject(this);

    }

    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
        m_PreviousState = new State();
        m_PreviousState.m_IsInfected = m_IsInfected;
    }

    public void ResetToInitialState()
    {
        m_IsInUse = false;
        // Going back to the start clears the infection; m_IsInUse is also cleared, without the
        // notifications SetInUse would send.
        m_IsInfected = false;
        m_IsActive = false;

        OnEnableInteractions();
    }

    public void ResetToPreviousState()
    {
        m_IsInUse = false;
        // Needs SaveState to have run first, since m_PreviousState starts out null.
        m_IsInfected = m_PreviousState.m_IsInfected;
        m_IsActive = false;

        OnEnableInteractions();
    }
}
