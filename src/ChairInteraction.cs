using UnityEngine;

/// <summary>
/// Chair interaction component
/// </summary>
[AddComponentMenu ("Scripts/Interaction/ChairInteraction")]
public class ChairInteraction : InteractionBase, IStateObject {

	/// <summary> Form with which we interact</summary>
	public GameObject m_InteractiveForm;

	/// <summary>Reference to the DynamicSave instance</summary>
	public DynamicSave m_DynamicSave;

	// Use this for initialization
	public override void Awake () 
	{
		// The form stays hidden until the chair is activated.
		if (m_InteractiveForm != null)
		{
			m_InteractiveForm.renderer.enabled = false;
		}
	}

	public override void Start()
	{
		// Falls back to a scene search when DynamicSave is not assigned.
		if (m_DynamicSave == null)
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		
		// Registers with DynamicSave so its resets reach this chair.
		SaveInitialState();

		// Update does nothing, so the component is disabled to stop Unity calling it.
		this.enabled = false;
	}
	
	// Update is called once per frame
	public override void Update () 
	{
		// Do Nothing
	}

	/// <summary>
	/// Activate the interaction
	/// </summary>
	public override void Activate(bool playerActivation, bool bladeActivation = false)
	{
		// Swaps visibility between the chair and its interactive form.
		m_InteractiveForm.renderer.enabled = true;
		gameObject.renderer.enabled = false;

	}

	/// <summary>
	/// Deactivate the interaction
	/// </summary>
	public override void DeActivate(bool playerActivation)
	{
		m_InteractiveForm.renderer.enabled = false;
		gameObject.renderer.enabled = true;
	}
	
	/// <summary>Get the current interaction point</summary>
	public override Vector2 GetActualInteractivePoint()
	{
		// Prefers the form's interactive point, then the chair's own, then its position. The
		// Vector2 conversion drops z.
		InteractiveObject controlled = (InteractiveObject)m_InteractiveForm.GetComponent(typeof(InteractiveObject));
		
		if (controlled != null)
			return controlled.GetInteractivePoint();
		
		controlled = (InteractiveObject)GetComponent(typeof(InteractiveObject));
		
		if (controlled != null)
			return controlled.GetInteractivePoint();
		
		return transform.position;
	}
	
	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}
	
	
	/// <summary>
	/// No state is kept per save, so both resets restore the same default.
	/// </summary>
	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{}
	
	public void ResetToInitialState()
	{
		gameObject.renderer.enabled = true;
		
		if (m_InteractiveForm != null)
		{
			m_InteractiveForm.renderer.enabled = false;
		}
		
		m_IsActive = false;
		OnEnableInteractions();
	}
	
	public void ResetToPreviousState()
	{
		gameObject.renderer.enabled = true;
		
		if (m_InteractiveForm != null)
		{
			m_InteractiveForm.renderer.enabled = false;
		}
		
		m_IsActive = false;
		OnEnableInteractions();
	}
}
