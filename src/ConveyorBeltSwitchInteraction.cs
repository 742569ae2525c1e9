/*
 * Three-way switch that sets a conveyor belt to normal, off or reversed running each time it is
 * activated. Activate advances m_State through the cycle, then ManageConveyorBelt pushes the
 * matching state to the belt and DisplayCorrectLight shows the matching light. Entering or staying
 * in the trigger shows the action icon, and leaving hides it. The switch registers with
 * DynamicSave and keeps State snapshots of m_State and m_GoingToNormal so it can return to its
 * start or to the last saved point.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Interaction/ConveyorBeltSwitchInteraction")]
public class ConveyorBeltSwitchInteraction : InteractionBase, IStateObject
{
	/// <summary>
	/// Snapshot of the two fields needed to rebuild both the switch position and the direction it
	/// will take next.
	/// </summary>
	private class State
	{
		public SwitchState m_State;
		public bool m_GoingToNormal = false;
	};
	
	/// <summary>
	/// Count has no case in any switch below, so a switch set to it changes neither the belt nor
	/// the lights.
	/// </summary>
	public enum SwitchState { Normal = 0, Off, Reversed, Count }
	public SwitchState m_State = SwitchState.Normal;
	public GameObject m_LightNormal;
	public GameObject m_LightReversed;
	public ConveyorBelt m_ConveyorBelt;
	public IconLoader m_IconLoader;
	public DynamicSave m_DynamicSave;

	private IconAction m_ActivateInteractionIcon;
	/// <summary>
	/// Direction to take out of Off: true after arriving from Reversed, false after arriving from
	/// Normal.
	/// </summary>
	private bool m_GoingToNormal = false;
	
	private State m_InitialState;
	private State m_PreviousState;
	
	public override void Start()
	{
		base.Start();
		
		if(m_IconLoader == null)
		{
			m_IconLoader = (IconLoader)FindObjectOfType(typeof(IconLoader));
		}
		if(m_DynamicSave == null)
		{
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		}
		
		m_ActivateInteractionIcon = m_IconLoader.InstantiateIcon("Pop_Action").GetComponent<IconAction>();
		m_ActivateInteractionIcon.Initialize(gameObject, m_IconPosition);
		// The belt and lights are synced to the inspector value of m_State before it is saved, so
		// the initial snapshot matches what is shown.
		ManageConveyorBelt();
		DisplayCorrectLight();
		
		SaveInitialState();
		
		enabled = false;
	}
	
	public override void Update()
	{
	}

	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		// Example: starting at Normal, four presses give Off, Reversed, Off, Normal, because
		// m_GoingToNormal becomes true only on leaving Reversed and false only on leaving Normal.
		switch(m_State)
		{
			// To Off
			case SwitchState.Normal :
				m_State = SwitchState.Off; 
				m_GoingToNormal = false;
				break;
			// To Off or Normal or reverse
			case SwitchState.Off :
				if(m_GoingToNormal)
				{
					m_State = SwitchState.Normal;
				}
				else
				{
					m_State = SwitchState.Reversed;
				}
				break;
			// To Off
			case SwitchState.Reversed : 
				m_State = SwitchState.Off; 
				m_GoingToNormal = true;
				break;
		}
		ManageConveyorBelt();
		DisplayCorrectLight();
		
		// Any sound this object is playing is stopped before the switch sound starts.
		SoundHelper.StopFXSound(this);
		SoundHelper.PlayFXSound(this, SoundType.FXSoundType.FX_IG_CONVEYORBELT_SWITCH, false);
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
		// The m_IsActive check keeps the icon from being activated twice while the player stays
		// inside.
		if(!m_IsEnabled || obj.name != "Perso" || m_IsActive)
		{
			return;
		}
		else
		{
			m_IsActive = true;
			m_ActivateInteractionIcon.Activate();
		}
	}
	
	public override void OnExit(MovingObject obj)
	{
		if(!m_IsEnabled || obj.name != "Perso" || !m_IsActive)
		{
			return;
		}
		else
		{
			m_IsActive = false;
			m_ActivateInteractionIcon.DeActivate();
		}
	}
	
	public override void OnStay(MovingObject obj)
	{
		if(!m_IsEnabled || obj.name != "Perso" || m_IsActive)
		{
			return;
		}
		else
		{
			m_IsActive = true;
			m_ActivateInteractionIcon.Activate();
		}
	}
	
	void ManageConveyorBelt()
	{
		switch(m_State)
		{
			case SwitchState.Normal :
				m_ConveyorBelt.SetState(ConveyorBelt.ConveyorBeltState.Normal);
				break;
			case SwitchState.Off :
				m_ConveyorBelt.SetState(ConveyorBelt.ConveyorBeltState.Off);
				break;
			case SwitchState.Reversed :
				m_ConveyorBelt.SetState(ConveyorBelt.ConveyorBeltState.Reversed);
				break;
		}
	}
	
	void DisplayCorrectLight()
	{
		switch(m_State)
		{
			case SwitchState.Normal :
				// At most one light is visible at a time, and none while Off.
				m_LightNormal.renderer.enabled = true;
				m_LightReversed.renderer.enabled = false;
				break;
			case SwitchState.Off :
				m_LightNormal.renderer.enabled = false;
				m_LightReversed.renderer.enabled = false;
				break;
			case SwitchState.Reversed :
				m_LightNormal.renderer.enabled = false;
				m_LightReversed.renderer.enabled = true;
				break;
		}		
	}

    public void SaveInitialState()
    {
        m_DynamicSave.AddStateObject(this);

        m_InitialState = new State();
        m_InitialState.m_State = m_State;
        m_InitialState.m_GoingToNormal = m_GoingToNormal;
    }

    /// <summary>
    /// The player and camera positions are not used; only the switch fields are recorded.
    /// </summary>
    public void SaveState(Vector3 playerPos, Vector3 cameraPos)
    {
        m_PreviousState = new State();
        m_PreviousState.m_State = m_State;
        m_PreviousState.m_GoingToNormal = m_GoingToNormal;

    }

    public void ResetToInitialState()
    {
        // Resets restore the fields and lights and hide the icon; the icon shows again only once
        // the player enters or stays in the trigger.
        m_ActivateInteractionIcon.DeActivate();
        m_State = m_InitialState.m_State;
        m_GoingToNormal = m_InitialState.m_GoingToNormal;
        DisplayCorrectLight();
        m_IsActive = false;
        OnEnableInteractions();
    }

    /// <summary>
    /// Expects SaveState to have run first, since m_PreviousState is only created there.
    /// </summary>
    public void ResetToPreviousState()
    {
        m_ActivateInteractionIcon.DeActivate();
        m_State = m_PreviousState.m_State;
        m_GoingToNormal = m_PreviousState.m_GoingToNormal;
        DisplayCorrectLight();
        m_IsActive = false;
        OnEnableInteractions();
    }
}
