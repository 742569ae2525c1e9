/*
 * Window that breaks on a hit carrying enough weights. Display hides its own renderer and shows
 * the broken version when broken. Start registers it with DynamicSave, which records the broken
 * flag at each save. A retry restores it unbroken, and a game over restores the flag from the last
 * save.
 */
using UnityEngine;

/// <summary>
/// A window that a trolley breaks when it hits it carrying three weights.
/// </summary>
[AddComponentMenu("Scripts/Level Structure/BreakableWindow")]
public class BreakableWindow : MonoBehaviour, IStateObject
{
	public int m_WeightsToBreak = 3;
	public GameObject m_BrokenVersion;
	public DynamicSave m_DynamicSave;

	private bool m_IsBroken = false;
	private bool m_PreviousIsBroken = false;

	void Start()
	{
		if (m_DynamicSave == null)
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));
		SaveInitialState();
		Display();
	}

	/// <summary>Where a trolley meets the window</summary>
	public Vector3 GetCollisionPoint()
	{
		return renderer.bounds.max;
	}

	public void Hit(int weights)
	{
		// With the default threshold of 3, Hit(2) does nothing and Hit(3) or Hit(4) breaks it. A
		// weaker hit never mends a broken window; only the resets do.
		if (weights >= m_WeightsToBreak)
		{
			m_IsBroken = true;
			Display();
		}
	}

	public bool IsBroken()
	{
		return m_IsBroken;
	}

	private void Display()
	{
		renderer.enabled = !m_IsBroken;
		if (m_BrokenVersion != null)
			m_BrokenVersion.SetActive(m_IsBroken);
	}

	public void SaveInitialState()
	{
		m_DynamicSave.AddStateObject(this);
	}

	public void SaveState(Vector3 playerPos, Vector3 cameraPos)
	{
		m_PreviousIsBroken = m_IsBroken;
	}

	public void ResetToInitialState()
	{
		m_IsBroken = false;
		Display();
	}

	public void ResetToPreviousState()
	{
		m_IsBroken = m_PreviousIsBroken;
		Display();
	}
}
