using UnityEngine;

/// <summary>
/// A cyborg scientist: the blade kills it and it explodes.
/// </summary>
[AddComponentMenu("Scripts/Characters/CyborgScientist")]
public class CyborgScientist : MonoBehaviour
{
	private bool m_IsKilled = false;

	void Start()
	{
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGamePreReset");
	}

	public void Kill()
	{
		m_IsKilled = true;
		GetComponent<MovingObject>().PlayExplodeAnimation();
	}

	public bool IsKilled()
	{
		return m_IsKilled;
	}

	private void OnGamePreReset()
	{
		m_IsKilled = false;
	}
}
