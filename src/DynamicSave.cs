using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the state objects of the level: saves them once the level has started (again after a retry, and each object that comes later as it registers),
/// resets them on retry (initial state) and game over (saved state).
/// </summary>
[AddComponentMenu("Scripts/Game/DynamicSave")]
public class DynamicSave : MonoBehaviour
{
	private List<IStateObject> m_StateObjects = new List<IStateObject>();
	private bool m_Saved = false;

	void Update()
	{
		if (!m_Saved)
		{
			m_Saved = true;
			SaveState();
		}
	}

	public void AddStateObject(IStateObject stateObject)
	{
		if (m_StateObjects.Contains(stateObject))
			return;
		m_StateObjects.Add(stateObject);
		if (m_Saved)
			Save(new IStateObject[] { stateObject });
	}

	public void RemoveStateObject(IStateObject stateObject)
	{
		m_StateObjects.Remove(stateObject);
	}

	/// <summary>Saves the state of every object, with the player's and the camera's positions</summary>
	public void SaveState()
	{
		Save(m_StateObjects.ToArray());
	}

	private void Save(IStateObject[] stateObjects)
	{
		GameObject player = GameObject.Find("Perso");
		Vector3 playerPos = player != null ? player.transform.position : Vector3.zero;
		Vector3 cameraPos = Camera.main != null ? Camera.main.transform.position : Vector3.zero;
		foreach (IStateObject stateObject in stateObjects)
			stateObject.SaveState(playerPos, cameraPos);
	}

	public void ResetToInitialState()
	{
		NotificationCenter.DefaultCenter.PostNotification(this, "OnGamePreReset");
		foreach (IStateObject stateObject in m_StateObjects.ToArray())
			stateObject.ResetToInitialState();
		m_Saved = false;
		NotificationCenter.DefaultCenter.PostNotification(this, "OnGameResetToInitialState");
	}

	public void ResetToPreviousState()
	{
		NotificationCenter.DefaultCenter.PostNotification(this, "OnGamePreReset");
		foreach (IStateObject stateObject in m_StateObjects.ToArray())
			stateObject.ResetToPreviousState();
		NotificationCenter.DefaultCenter.PostNotification(this, "OnGameResetToPreviousState");
	}
}
