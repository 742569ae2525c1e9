using UnityEngine;

/// <summary>
/// The game's time: the frame's delta time, none while the game is paused.
/// </summary>
[AddComponentMenu("Scripts/Game/TimeManager")]
public class TimeManager : MonoBehaviour
{
	public GameManager m_GameManager;

	void Awake()
	{
		if (m_GameManager == null)
			m_GameManager = (GameManager)FindObjectOfType(typeof(GameManager));
	}

	public float GetDeltaTime()
	{
		if (m_GameManager != null && m_GameManager.IsPaused())
			return 0.0f;
		return Time.deltaTime;
	}

	public float GetSmoothDeltaTime()
	{
		return GetDeltaTime();
	}
}
