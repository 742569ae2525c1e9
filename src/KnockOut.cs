using UnityEngine;

/// <summary>
/// A character knocked out by a book: dizzy for a while, then it recovers; a retry wakes it, a game over leaves it down.
/// </summary>
[AddComponentMenu("Scripts/Characters/KnockOut")]
public class KnockOut : MonoBehaviour
{
	public TimeManager m_TimeManager;
	public IconLoader m_IconLoader;
	public DynamicSave m_DynamicSave;

	private float m_DizzyTimer = -1.0f;

	void Start()
	{
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameResetToInitialState");
	}

	void Update()
	{
		if (m_DizzyTimer < 0.0f)
			return;
		m_DizzyTimer += m_TimeManager.GetDeltaTime();
		if (m_DizzyTimer >= GameParameters.Params.m_KODizzyTime)
		{
			m_DizzyTimer = -1.0f;
			SendMessage("RecoverFromHitByBook", SendMessageOptions.RequireReceiver);
		}
	}

	public bool IsDizzy()
	{
		return m_DizzyTimer >= 0.0f;
	}

	/// <summary>Sent by MovingObject once the hit animation is over</summary>
	private void OnPNJKO()
	{
		m_DizzyTimer = 0.0f;
	}

	private void OnGameResetToInitialState()
	{
		m_DizzyTimer = -1.0f;
	}
}
