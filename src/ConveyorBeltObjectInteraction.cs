/*
 * Lets the player, while standing in its trigger, put one of a set of inventory items onto a
 * conveyor belt. Entering or staying in the trigger enables those items in the inventory through
 * NotificationCenter posts, and leaving disables them. A click on one of them while active stores
 * its name and starts the player's generic action. When the OnEndGenericAction notification
 * arrives, the stored item's prefab, preloaded from Resources in Start, is spawned, given this
 * object's Item placement data and added to the belt, and the inventory is told to remove the
 * item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/ConveyorBeltObjectInteraction")]
public class ConveyorBeltObjectInteraction : InteractionBase, IStateObject
{
	public ConveyorBelt m_ConveyorBelt;
	/// <summary>
	/// Each name is both a Resources path under m_PrefabsFolder and the itemName sent in inventory
	/// notifications; names must be unique, because Start adds each one as a dictionary key and
	/// Dictionary.Add throws on a duplicate key.
	/// </summary>
	public string[] m_ObjectNames = new string[] {"Inv_Bombe", "Inv_Leurre"};
	public GameObject m_UpperItemBatcher;
	public DynamicSave m_DynamicSave;
	
	private MovingObject m_Player;
	private Dictionary<string, GameObject> m_Prefabs = new Dictionary<string, GameObject>();
	private string m_PrefabsFolder = "Prefabs/";
	
	/// <summary>
	/// Name of the item waiting for the generic action to end; the literal "None" means nothing is
	/// pending.
	/// </summary>
	private string m_ItemToCreate = "None";
	
	public override void Start()
	{
		base.Start();
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");	
		
		if(m_ConveyorBelt == null)
		{
			Debug.LogWarning("No ConveyorBelt set for ConveyorBeltObjectInteraction : " + name);
		}
		if(m_UpperItemBatcher == null)
		{
			Debug.LogWarning("No UpperItemBatcher set for ConveyorBeltObjectInteraction : " + name);
		}
		if(m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		}
		// Example: with the default names, "Prefabs/Inv_Bombe" and "Prefabs/Inv_Leurre" are
		// loaded; a name whose prefab cannot be loaded is only logged and gets no dictionary
		// entry.
		foreach(string name in m_ObjectNames)
		{
			UnityEngine.Object loadedPrefab = Resources.Load(m_PrefabsFolder + name);
			if(loadedPrefab != null)
			{
				m_Prefabs.Add(name, (GameObject)loadedPrefab);
			}
			else
			{
				Debug.LogError("Unable to load " + m_PrefabsFolder + name);
			}
		}
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnEndGenericAction");
		
        SaveInitialState();		
		enabled = false;
	}
	
	public override void Update()
	{
	}
	
	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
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
		if(!m_IsEnabled || m_IsActive || obj.name != "Perso")
		{
			return;
		}
		else
		{
			m_IsActive = true;
			m_Player = obj;
			
			// Only the object named "Perso" gets here, once per activation; each listed item is
			// enabled in the inventory by its own notification.
			for(int i = 0; i < m_ObjectNames.Length; i++)
			{
				Hashtable data = new Hashtable();
				data.Add("itemName", m_ObjectNames[i]);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", data);
			}
		}
	}
	
	public override void OnExit(MovingObject obj)
	{
		if(!m_IsEnabled || !m_IsActive || obj.name != "Perso")
		{
			return;
		}
		else
		{
			m_IsActive = false;
			for(int i = 0; i < m_ObjectNames.Length; i++)
			{
				Hashtable data = new Hashtable();
				data.Add("itemName", m_ObjectNames[i]);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnDeactivateInventoryItem", data);
			}
		}
	}
	
	public override void OnStay(MovingObject obj)
	{
		// Does the same work as OnEnter, so a player who is inside the trigger while m_IsActive is
		// false becomes active on the next stay callback.
		if(!m_IsEnabled || m_IsActive || obj.name != "Perso")
		{
			return;
		}
		else
		{
			m_IsActive = true;
			m_Player = obj;
			for(int i = 0; i < m_ObjectNames.Length; i++)
			{
				Hashtable data = new Hashtable();
				data.Add("itemName", m_ObjectNames[i]);
				NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", data);
			}
		}
	}
	
	void OnInventoryItemClicked(NotificationCenter.Notification notif)
	{
		if(!m_IsEnabled || !m_IsActive)
		{
			return;
		}
		else
		{
			string objectName = (string)notif.data["itemName"];
			// Clicks on items that are not in m_ObjectNames are ignored.
			if(ExistsInObjects(objectName))
			{
				m_ItemToCreate = objectName;
				m_Player.PlayGenericAction(180f, null);
				SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PUT_OBJECT_ON_CONVEYORBELT, false);
			}
		}
	}
	
	bool ExistsInObjects(string itemName)
	{
		for(int i = 0; i < m_ObjectNames.Length; i++)
		{
			if(m_ObjectNames[i] == itemName)
			{
				return true;
			}
		}
		return false;
	}
	
	void OnEndGenericAction()
	{
		// This runs at the end of every generic action but only acts when a click has stored an
		// item, so other generic actions pass through untouched.
		if(m_ItemToCreate != "None")
		{
			GameObject instance = (GameObject)Instantiate(m_Prefabs[m_ItemToCreate]);
			instance.transform.parent = m_UpperItemBatcher.transform;
			Item item = instance.GetComponent<Item>();
			// The new item takes its floor, board, tilemap and grid from the Item component on
			// this interaction's own object.
			Item iconItem = GetComponent<Item>();
			item.m_Floor = iconItem.m_Floor;
			item.m_Board = iconItem.m_Board;
			item.m_Tilemap = iconItem.m_Tilemap;
			item.m_Grid = iconItem.m_Grid;
			m_ConveyorBelt.AddObject(instance);
			FallingObject falling = instance.GetComponent<FallingObject>();
			if(falling != null)
			{
				falling.m_ConveyorBeltID = m_ConveyorBelt.m_ID;
				falling.m_DynamicSave = m_DynamicSave;
			}
			Hashtable data = new Hashtable();
			data.Add("itemName", m_ItemToCreate);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", data);
			// The same table, now holding both itemName and object, is reused for the second
			// notification.
			data.Add("object", instance.GetComponent<MovingObject>());
			NotificationCenter.DefaultCenter.PostNotification(this, "OnMovingObjectCreated", data);
			// Cleared last so the next generic action does not spawn the item again.
			m_ItemToCreate = "None";
		}
	}

    public void SaveInitialState()
    {
        m_DynamicSave.AddStateObject(this);
    }

    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
    }

    /// <summary>
    /// Both resets only clear the active flag and re-enable interactions; SaveState records
    /// nothing, so there is no other state to restore.
    /// </summary>
    public void ResetToInitialState()
    {
        m_IsActive = false;
        OnEnableInteractions();
    }

    public void ResetToPreviousState()
    {
        m_IsActive = false;
        OnEnableInteractions();
    }
}
