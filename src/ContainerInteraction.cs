/*
 * Lets the player place a bomb in this container with the "Inv_Bombe" item. While the player named
 * "Perso" is in range, the item is offered, and clicking it plays the player's action toward the
 * container, shows the m_Bomb object and removes the item from the inventory. The bomb starts
 * hidden, and HasBomb and RemoveBomb let other code query or clear it. No state is saved, so both
 * resets clear the bomb.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/ContainerInteraction")]
public class ContainerInteraction : InteractionBase, IStateObject
{
    public GameObject m_Bomb = null;
    public DynamicSave m_DynamicSave = null;

    private MovingObject m_Player = null;

    public override void Start()
    {
        base.Start();

        NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");

        if (m_DynamicSave == null)
        {
            m_DynamicSave = (DynamicSave)GameObject.FindObjectOfType(typeof(DynamicSave));
        }
        
        RemoveBomb();
        SaveInitialState();
        // Update is empty, so the component is switched off once set up; the bomb is hidden before
        // the object registers.
        enabled = false;
    }

    public override void Update()
    {

    }

    public bool HasBomb()
    {
        // Reads the object's active state in the hierarchy, so it is also false while a parent of
        // the bomb is inactive.
        return m_Bomb.activeInHierarchy;
    }
	
    public void RemoveBomb()
    {
        m_Bomb.SetActive(false);
    }

    public override void Activate(bool playerActivation, bool bladeActivation = false)
    {
        Vector3 actionTargetPoint = renderer.bounds.center;
        Vector3 directionPersoToMachine = actionTargetPoint - m_Player.transform.position;
        // Vector3.Angle is unsigned, so a target to the right becomes 360 minus it: below 0, left
        // 90, above 180, right 270.
        float angleAgainstDown = Vector3.Angle(directionPersoToMachine, Vector3.down);
        if (directionPersoToMachine.x > 0)
        {
            angleAgainstDown = 360 - angleAgainstDown;
        }
        m_Player.PlayGenericAction(angleAgainstDown);

        m_Bomb.SetActive(true);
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
        // m_IsActive stops OnStay from posting the offer again each time it is called while the
        // player remains inside.
        if (m_IsEnabled == false || m_IsActive == true || obj.name != "Perso")
        {
            return;
        }

        m_IsActive = true;
        m_Player = obj;

        Hashtable datas = new Hashtable();
        datas.Add("itemName", "Inv_Bombe");

        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", datas);
    }

    public override void OnExit(MovingObject obj)
    {
        if (m_IsEnabled == false || m_IsActive == false || obj.name != "Perso")
        {
            return;
        }

        m_IsActive = false;

        Hashtable datas = new Hashtable();
        datas.Add("itemName", "Inv_Bombe");

        NotificationCenter.DefaultCenter.PostNotification(this, "OnDeactivateInventoryItem", datas);
    }

    public override void OnStay(MovingObject obj)
    {
        if (m_IsEnabled == false || m_IsActive == true || obj.name != "Perso")
        {
            return;
        }

        m_IsActive = true;
        m_Player = obj;

        Hashtable datas = new Hashtable();
        datas.Add("itemName", "Inv_Bombe");

        NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", datas);
    }

    private void OnInventoryItemClicked(NotificationCenter.Notification notif)
    {
        // Only the container currently offering the item reacts to a click sent to all observers.
        if (m_IsEnabled == false || m_IsActive == false)
        {
            return;
        }

        string itemName = (string)notif.data["itemName"];

        if (itemName == "Inv_Bombe")
        {
            Activate(true, false);

            Hashtable datas = new Hashtable();
            datas.Add("itemName", "Inv_Bombe");
            NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", datas);
        }
    }

    /// IStateObject
    public void SaveInitialState()
    {
        m_DynamicSave.AddStateObject(this);
    }

    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
    }

    public void ResetToInitialState()
    {
        // Any placed bomb is removed, since SaveState keeps nothing to restore.
        RemoveBomb();
        m_IsActive = false;
        OnEnableInteractions();
    }

    public void ResetToPreviousState()
    {
        RemoveBomb();
        m_IsActive = false;
        OnEnableInteractions();
    }
}
