using UnityEngine;

/// <summary>
/// The base of every screen shown by the GUIManager.
/// </summary>
[AddComponentMenu("Scripts/GUI/GUIScreen")]
public class GUIScreen : MonoBehaviour
{
	protected GUIManager m_GuiManager;
	protected TextManager m_TextManager;
	protected bool m_IsActive = false;
	protected bool m_Fading = false;

	/// <summary>Finds the managers and resets the screen</summary>
	public virtual void Awake()
	{
		m_GuiManager = (GUIManager)FindObjectOfType(typeof(GUIManager));
		if (m_TextManager == null)
			m_TextManager = (TextManager)FindObjectOfType(typeof(TextManager));
		Reset();
	}

	public virtual void Update()
	{
	}

	/// <summary>Subscribes the screen to its notifications</summary>
	public virtual void Reset()
	{
	}

	public virtual void Show()
	{
		gameObject.SetActive(true);
		m_IsActive = true;
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
		m_IsActive = false;
	}

	public virtual void Activate(bool active)
	{
		m_IsActive = active;
	}

	/// <summary>Is the screen placed apart from the others (centred on the screen)</summary>
	public virtual bool IsDetachable()
	{
		return false;
	}

	public virtual void OnInteractiveItem(string item)
	{
	}

	public virtual void OnInteractiveItemRollOver(string item)
	{
	}

	public virtual void OnButton(string item)
	{
	}

	/// <summary>Handles the keys; returns true when it consumed them</summary>
	public virtual bool OnInputKey()
	{
		return false;
	}

	public virtual void OnAnimationEvent(string eventName)
	{
	}
}
