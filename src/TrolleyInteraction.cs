/*
 * A trolley can be loaded with up to three weights and then struck so it rolls left into a
 * breakable window. Each weight clicked while the player is in range raises m_WeightCount and
 * switches which of four objects is shown: the bare trolley or one of three weighted versions.
 * Activate makes the player hit the trolley. After OnHitTrolleyFinished, Update moves the shown
 * object left at m_Speed until it reaches the window's collision point, calls Hit with the weight
 * count, then eases it back to its start and returns control. The weight count is snapshotted for
 * DynamicSave, and broadcast reset notifications redraw the versions.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Scripts/Interaction/TrolleyInteraction")]
public class TrolleyInteraction : InteractionBase, IStateObject
{
	public float m_Speed = 100.0f;
	/// <summary>
	/// Weighted objects for one, two and three weights; the version shown is at index count minus
	/// one.
	/// </summary>
	public GameObject[] m_WeightedVersions = new GameObject[3];
	public BreakableWindow m_Window;
	public DynamicSave m_DynamicSave;
	public IconLoader m_IconLoader;
	public TimeManager m_TimeManager;
	
	private int m_WeightCount;
	/// <summary>
	/// Indexed by weight count: 0 is this object and 1 to 3 the weighted versions, so
	/// m_MovingTrolleys[m_WeightCount] is the one shown and moved.
	/// </summary>
	private GameObject[] m_MovingTrolleys = new GameObject[4];
	/// <summary>
	/// Start x used for the return trip and the resets, whichever object is moving.
	/// </summary>
	private Vector3 m_OriginalPosition;
	private MovingObject m_Player;
	private bool m_IsMoving;
	private bool m_GoingLeft;
	
	private IconAction m_ActivateInteractionIcon;
	
	private State m_PreviousState;
	
	public override void Start()
	{
		base.Start();
		
		DisplayCorrectWeightedVersion();
		
		m_MovingTrolleys[0] = gameObject;
		m_MovingTrolleys[1] = m_WeightedVersions[0];
		m_MovingTrolleys[2] = m_WeightedVersions[1];
		m_MovingTrolleys[3] = m_WeightedVersions[2];
	
		m_OriginalPosition = transform.position;
		
		NotificationCenter.DefaultCenter.AddObserver(this, "OnInventoryItemClicked");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnHitTrolleyFinished");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToInitialState");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToPreviousState");
		
		if (m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave) FindObjectOfType(typeof(DynamicSave));
		}
		
		if (m_IconLoader == null)
		{
			m_IconLoader = (IconLoader) FindObjectOfType(typeof(IconLoader));
		}
		
		if (m_TimeManager == null)
		{
			m_TimeManager = (TimeManager) FindObjectOfType(typeof(TimeManager));
		}
		
		m_ActivateInteractionIcon = m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
		m_ActivateInteractionIcon.Initialize(gameObject, m_IconPosition);
		
		SaveInitialState();
	}
	
	public override void Update()
	{
		if (m_IsMoving)
		{
			float moveIncrement = 0.0f;
			
			if (m_GoingLeft)
			{	
				moveIncrement = m_Speed * m_TimeManager.GetSmoothDeltaTime();				
				// The trolley moves left, so this gap shrinks towards zero as it nears the window.
				float distanceBeforeImpact = m_MovingTrolleys[m_WeightCount].transform.position.x - m_Window.GetCollisionPoint().x;
				
				// Clamped so the trolley lands exactly on the collision point, hits the window
				// once and turns back.
				if (moveIncrement >= distanceBeforeImpact)
				{
					moveIncrement = distanceBeforeImpact;
					m_GoingLeft = false;
					m_Window.Hit(m_WeightCount);
				}
				
				// Negated because moving left decreases x.
				moveIncrement = -moveIncrement;
			}
			else
			{
				float originalDistance = m_OriginalPosition.x - m_Window.GetCollisionPoint().x;
				float currentDistance = m_MovingTrolleys[m_WeightCount].transform.position.x - m_Window.GetCollisionPoint().x;
				// Speed grows with distance from the window: with m_Speed 100 it is about 66.7 at
				// the window, 50 halfway back and about 33.3 at the start, so the trolley slows as
				// it returns.
				float actualSpeed = ((2.0f - (currentDistance / originalDistance)) * m_Speed) / 3.0f;
				
				moveIncrement = actualSpeed * m_TimeManager.GetSmoothDeltaTime();
				float distaneToBase = m_OriginalPosition.x - m_MovingTrolleys[m_WeightCount].transform.position.x;
				
				// Clamped to stop exactly at the start x, then the player and interactions are
				// released.
				if (moveIncrement >= distaneToBase)
				{
					moveIncrement = distaneToBase;
					m_IsMoving = false;
					m_IsActive = false;
					m_Player.EndHitTrolley();
					NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInteractions");
					NotificationCenter.DefaultCenter.PostNotification(this, "OnEnableInventory");
				}
			}
			
			Vector3 newPosition = m_MovingTrolleys[m_WeightCount].transform.position;
			newPosition.x += moveIncrement;
			m_MovingTrolleys[m_WeightCount].transform.position = newPosition;
		}
		
		// Runs every frame, even when still, to keep height at zero and recompute the Z
		// correction.
		m_MovingTrolleys[m_WeightCount].GetComponent<Item>().ChangeHeight(0.0f);
		m_MovingTrolleys[m_WeightCount].GetComponent<MovingObject>().ComputeZCorrection();
	}
	
	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		m_ActivateInteractionIcon.Click();
		m_Player.HitTrolley();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInteractions");
		
		Hashtable data = new Hashtable();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnDisableInventory", data);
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
		if (!m_IsEnabled || m_IsActive || (obj.name != "Perso") || m_Window.IsBroken())
		{
			return;
		}

		m_IsActive = true;
		m_Player = obj;
		
		m_ActivateInteractionIcon.Activate();
		
		// The weight is offered only while fewer than three are loaded, matching the three
		// weighted versions.
		if (m_WeightCount < 3)
		{
			Hashtable data = new Hashtable();
			data.Add("itemName", "Inv_Weight");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", data);
		}
	}
	
	public override void OnExit(MovingObject obj)
	{
		if (!m_IsEnabled || !m_IsActive || (obj.name != "Perso") || m_Window.IsBroken())
		{
			return;
		}

		m_IsActive = false;
		
		m_ActivateInteractionIcon.DeActivate();
		
		if (m_WeightCount < 3)
		{
			Hashtable data = new Hashtable();
			data.Add("itemName", "Inv_Weight");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnDeactivateInventoryItem", data);
		}
	}
		
	public override void OnStay(MovingObject obj)
	{
		if (!m_IsEnabled || m_IsActive || (obj.name != "Perso") || m_Window.IsBroken())
		{
			return;
		}

		m_IsActive = true;
		m_Player = obj;
		
		m_ActivateInteractionIcon.Activate();
		
		if (m_WeightCount < 3)
		{
			Hashtable data = new Hashtable();
			data.Add("itemName", "Inv_Weight");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnActivateInventoryItem", data);
		}
	}
	
	public override bool IsActivable() 
	{
		return m_IsEnabled && !m_Window.IsBroken();
	}
	
	private void OnInventoryItemClicked(NotificationCenter.Notification notif)
	{
		// Weights are accepted only while the player is in range; loading is not blocked during a
		// roll.
		if (!m_IsEnabled || !m_IsActive)
		{
			return;
		}
		
		string itemName = (string) notif.data["itemName"];
		
		if (itemName == "Inv_Weight")
		{
			++m_WeightCount;
			DisplayCorrectWeightedVersion();
			Hashtable data = new Hashtable();
			data.Add("itemName", "Inv_Weight");
			NotificationCenter.DefaultCenter.PostNotification(this, "OnRemoveItemFromInventory", data);
			
			// Angle between the player-to-trolley direction and down, used to aim the player's
			// generic action.
			Vector3 pos = renderer.bounds.center;
			Vector3 direction = pos - m_Player.transform.position;
			float angle = Vector3.Angle(direction, Vector3.down);
			m_Player.PlayGenericAction(angle, null);
			
			SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_PUT_DONUT);
		}
	}
	
	private void OnHitTrolleyFinished()
	{
		// Starts the leftward run that Update carries out.
		m_IsMoving = true;
		m_GoingLeft = true;
		
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_HIT_TROLLEY);
	}
	
	/// <summary>
	/// E.g. a count of 2 hides this renderer and shows only m_WeightedVersions[1]; a count of 0
	/// shows only this one.
	/// </summary>
	private void DisplayCorrectWeightedVersion()
	{
		if (m_WeightCount == 0)
		{
			renderer.enabled = true;
		}
		else
		{
			renderer.enabled = false;
		}
		
		for (int i = 0; i < 3; ++i)
		{
			if (i == m_WeightCount - 1)
			{
				m_WeightedVersions[i].renderer.enabled = true;
			}
			else
			{
				m_WeightedVersions[i].renderer.enabled = false;
			}
		}
	}
			
	private void OnGameResetToInitialState()
	{	
		// The resets change m_WeightCount without redrawing, so the visuals refresh when this
		// notification arrives.
		DisplayCorrectWeightedVersion();
	}
	
	private void OnGameResetToPreviousState()
	{
		DisplayCorrectWeightedVersion();
	}
	
	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}
	
	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		// A new snapshot is taken each save; only the weight count is kept.
		m_PreviousState = new State();
		m_PreviousState.m_WeightCount = m_WeightCount;
	}
	
	public void ResetToInitialState()
	{
		// Snapped back on the object for the current count before the count changes, or the moved
		// object would stay away from its start.
		Vector3 position = m_MovingTrolleys[m_WeightCount].transform.position;
		position.x = m_OriginalPosition.x;
		m_MovingTrolleys[m_WeightCount].transform.position = position;
		
		m_WeightCount = 0;
		m_IsMoving = false;
		
		m_ActivateInteractionIcon.DeActivate();
		m_IsActive = false;
		
		OnEnableInteractions();
	}
	
	public void ResetToPreviousState()
	{
		Vector3 position = m_MovingTrolleys[m_WeightCount].transform.position;
		position.x = m_OriginalPosition.x;
		m_MovingTrolleys[m_WeightCount].transform.position = position;
		
		// Needs a SaveState first, since m_PreviousState is only created there.
		m_WeightCount = m_PreviousState.m_WeightCount;
		m_IsMoving = false;
		
		m_ActivateInteractionIcon.DeActivate();
		m_IsActive = false;
		
		OnEnableInteractions();
	}
	
	private class State {
		public int m_WeightCount;
	}
}
