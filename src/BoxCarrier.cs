using UnityEngine;

/// <summary>
/// A character carrying boxes: loaded after its load animation, empty after its unload animation.
/// </summary>
[AddComponentMenu("Scripts/Characters/BoxCarrier")]
public class BoxCarrier : MonoBehaviour
{
	private bool m_IsCarrying = false;

	void Start()
	{
		NotificationCenter.DefaultCenter.AddObserver(this, "OnBoxLoaded");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnBoxUnLoaded");
	}

	public bool IsCarryingSomething()
	{
		return m_IsCarrying;
	}

	private void OnBoxLoaded(NotificationCenter.Notification notif)
	{
		if (notif.sender.gameObject == gameObject)
			m_IsCarrying = true;
	}

	private void OnBoxUnLoaded(NotificationCenter.Notification notif)
	{
		if (notif.sender.gameObject == gameObject)
			m_IsCarrying = false;
	}
}
