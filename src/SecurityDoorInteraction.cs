/*
 * A security door opens when the player uses a card from the inventory on it, or when a cutscene
 * asks it to open. While the object named "Perso" is in range of a door that has a linked right
 * door, the door asks the inventory to highlight the card. A matching OnInventoryItemClicked then
 * calls Activate, which plays the opening clip, opens the linked door and removes the card. When
 * the clip ends, DoorOpened clears occluders and collider and posts the area and cutscene
 * notifications. The door registers with DynamicSave so its opened flag can be snapshotted and
 * rolled back.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/SecurityDoorInteraction")]
public class SecurityDoorInteraction : InteractionBase, IStateObject
{
	/// <summary>
	/// Paired door opened together with this one; a door without it ignores the player, so only the
	/// door that holds the link handles the card.
	/// </summary>
	public SecurityDoorInteraction m_RightDoor;
	public tk2dAnimatedSprite m_LightAnim;
	public tk2dAnimatedSprite m_CloseDoorAnim;
	/// <summary>
	/// Item name posted to highlight the card and compared against clicked items.
	/// </summary>
	public string m_CardName = "Inv_Card";
	/// <summary>
	/// Forwarded in OnAddOpenedValue only when negative, e.g. -2 posts value -2; zero or positive
	/// values post nothing.
	/// </summary>
	public int m_AreaValue;
	public DynamicSave m_DynamicSave;
	public Item m_Item;
	
	private bool m_Opened;
	private bool m_Cutscene;
	private string m_CutsceneEvent;
	/// <summary>
	/// Written by SaveState and cleared by ResetToInitialState, so ResetToPreviousState needs a
	/// SaveState after the last initial reset.
	/// </summary>
	private State m_PreviousState;
	
	public override void Start()
	{
		base.Start();
		
		if (m_Item == null)
		{
			m_Item = gameObject.GetComponent<Item>();
		}
	
		NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");
		
		if (m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave) FindObjectOfType(typeof(DynamicSave));
		}
		
		SaveInitialState();
		
		// Update is empty, so disabling the component costs nothing; the door reacts only to calls
		// and notifications.
		enabled = false;
	}
	
	public override void Update()
	{
	}
	
	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		renderer.enabled = false;
		m_LightAnim.gameObject.SetActive(false);
		m_CloseDoorAnim.gameObject.SetActive(true);
		m_CloseDoorAnim.Play();
		// Assigned after Play; DoorOpened runs when the opening clip ends.
		m_CloseDoorAnim.animationCompleteDelegate = DoorOpened;
		
		if (m_RightDoor)
		{
			// The linked door runs the same opening sequence and is marked opened too.
			m_RightDoor.Activate(true);
		}
		
		m_Opened = true;
		
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_SECURITYDOOR_OPEN);
	}
	
	public override void DeActivate(bool playerActivation)
	{
	}
	
	public override Vector2 GetActualInteractivePoint ()
	{
		return transform.position;
	}
	
	public override void OnEnter(MovingObject obj)
	{
		// m_IsActive stops the highlight from being posted again until OnExit clears it; OnStay
		// repeats this check so a player already inside still triggers it.
		if (!m_IsEnabled || m_Opened || !m_RightDoor 
		    || m_IsActive || (obj.name != "Perso"))
		{
			return;
		}
		
		m_IsActive = true;
		
		Hashtable data = new Hashtable();
		data.Add("itemName", m_CardName);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", data);
	}
	
	public override void OnExit(MovingObject obj)
	{
		if (!m_IsEnabled || m_Opened || !m_RightDoor 
		    || !m_IsActive || (obj.name != "Perso"))
		{
			return;
		}
		
		m_IsActive = false;
		
		Hashtable data = new Hashtable();
		data.Add("itemName", m_CardName);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDeactivateInventoryItem", data);
	}

	public override bool IsActivable()
	{
		return m_IsEnabled && !m_Opened;
	}
	
	public override void OnStay(MovingObject obj)
	{
		if (!m_IsEnabled || m_Opened || !m_RightDoor 
		    || m_IsActive || (obj.name != "Perso"))
		{
			return;
		}
		
		m_IsActive = true;
		
		Hashtable data = new Hashtable();
		data.Add("itemName", m_CardName);
		NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", data);
	}
	
	private void DoorOpened(tk2dAnimatedSprite sprite, int clipId)
	{
		if (m_Item)
		{
			m_Item.ActivateOccluders(false);
			m_Item.ActivateCollider(false);
		}
				
		m_CloseDoorAnim.gameObject.SetActive(false);
		
		if (m_AreaValue < 0)
		{
			Hashtable data = new Hashtable();
			data.Add("value", m_AreaValue);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnAddOpenedValue", data);
		}
		
		// Cleared before posting so the cutscene event is sent once per cutscene opening.
		if (m_Cutscene)
		{
			m_Cutscene = false;
			Hashtable data = new Hashtable();
			data.Add("event", m_CutsceneEvent);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnCutsceneEvent", data);
		}
	}
	
	private void OnInventoryItemClicked(NotificationCenter.Notification notif)
	{
		// Every door hears the click, so only the closed door the player is currently standing at
		// goes on.
		if (!m_IsEnabled || m_Opened || !m_IsActive)
		{
			return;
		}
		
		string itemName = (string) notif.data["itemName"];
		
		if (itemName == m_CardName)
		{
			Activate(true);
			
			Hashtable data = new Hashtable();
			data.Add("itemName", m_CardName);
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", data);
		}
	}
	
	public void CutsceneOpenSecurityDoor(string onFinished)
	{
		// An already open door posts nothing for onFinished.
		if (m_Opened)
		{
			return;
		}
		
		m_Cutscene = true;
		m_CutsceneEvent = onFinished;
		
		Activate(true);
	}
	
	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}
	
	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		if (m_PreviousState == null)
		{
			m_PreviousState = new State();
		}
		
		// Only the opened flag is kept; player and camera positions are not used.
		m_PreviousState.m_Opened = m_Opened; 
	}
	
	public void ResetToInitialState()
	{
		if (m_Opened)
		{
			m_Item.ActivateOccluders(true);
			m_Item.ActivateCollider(true);
			
			renderer.enabled = true;
			m_LightAnim.gameObject.SetActive(true);
			m_CloseDoorAnim.gameObject.SetActive(false);
			m_Opened = false;
		}
		
		m_IsActive = false;
		
		OnEnableInteractions();
		
		m_PreviousState = null;
	}
	
	public void ResetToPreviousState()
	{
		// The branch restores the closed look, so it matters when the door was saved closed and is
		// open now.
		if (m_Opened != m_PreviousState.m_Opened)
		{
			m_Item.ActivateOccluders(true);
			m_Item.ActivateCollider(true);
			
			renderer.enabled = true;
			m_LightAnim.gameObject.SetActive(true);
			m_CloseDoorAnim.gameObject.SetActive(false);
			m_Opened = m_PreviousState.m_Opened;
		}
		
		m_IsActive = false;
		
		OnEnableInteractions();
	}
	
	private class State {
		public bool m_Opened;
	}
}
