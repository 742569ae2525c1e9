using UnityEngine;

/// <summary>
/// A button that can be deactivated: then it takes no click.
/// </summary>
[AddComponentMenu("Scripts/GUI/GUISpecialButton")]
public class GUISpecialButton : MonoBehaviour
{
	private bool m_IsActive = true;

	public void Activate()
	{
		m_IsActive = true;
	}

	public void DeActivate()
	{
		m_IsActive = false;
	}

	public bool IsActive()
	{
		return m_IsActive;
	}
}
