using UnityEngine;

/// <summary>
/// A clickable icon of an interaction: its collider is handed to the InteractionManager, its layer says whether it activates or deactivates.
/// </summary>
[AddComponentMenu("Scripts/Interaction/IconAction")]
public class IconAction : BaseIcon
{
	private bool m_IsClicked = false;

	void Awake()
	{
		InteractionManager interactionManager = (InteractionManager)FindObjectOfType(typeof(InteractionManager));
		if (interactionManager != null)
			interactionManager.AddIconCollider(collider);
	}

	public override void Activate()
	{
		m_IsClicked = false;
		base.Activate();
	}

	public void Click()
	{
		m_IsClicked = true;
		DeActivate();
	}

	public void Reset()
	{
		m_IsClicked = false;
		DeActivate();
	}

	public bool IsClicked()
	{
		return m_IsClicked;
	}

	public GameObject GetParent()
	{
		return transform.parent.gameObject;
	}
}
