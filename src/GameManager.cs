/*
 * Tracks whether the game is paused or in a cutscene, reads the world and level numbers from the
 * loaded scene's name, and reacts to game notifications. Awake parses the name, finds a
 * DynamicSave if none is assigned, and subscribes to seven notifications. The handlers set the two
 * flags, pass retry and game over to the DynamicSave, and at level end record progress in the
 * current profile and save it.
 */
using UnityEngine;

/// <summary>
/// The level's state: pause, cutscene, current world and level (from the scene name "ExWorldW_LvlL"), retry, game over and level end.
/// </summary>
[AddComponentMenu("Scripts/Game/GameManager")]
public class GameManager : MonoBehaviour
{
	public int m_World = 1;
	public int m_Level = 1;
	public DynamicSave m_DynamicSave;

	private bool m_IsPaused = false;
	private bool m_IsInCutscene = false;

	void Awake()
	{
		// The pattern must match the whole name. "ExWorld2_Lvl3" gives world 2 and level 3. Any
		// other name leaves the inspector values of m_World and m_Level unchanged.
		System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(Application.loadedLevelName, @"^ExWorld(\d+)_Lvl(\d+)$");
		if (match.Success)
		{
			m_World = int.Parse(match.Groups[1].Value);
			m_Level = int.Parse(match.Groups[2].Value);
		}
		if (m_DynamicSave == null)
			m_DynamicSave = (DynamicSave)FindObjectOfType(typeof(DynamicSave));

		NotificationCenter.DefaultCenter.AddObserver(this, "OnPauseGame");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnUnPauseGame");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnStartCutscene");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGamePreReset");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnRetryLevel");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnGameOver");
		NotificationCenter.DefaultCenter.AddObserver(this, "OnLevelFinished");
	}

	public bool IsPaused()
	{
		return m_IsPaused;
	}

	public bool IsInCutscene()
	{
		return m_IsInCutscene;
	}

	public int GetCurrentWorld()
	{
		return m_World;
	}

	public int GetCurrentLevel()
	{
		return m_Level;
	}

	private void OnPauseGame()
	{
		m_IsPaused = true;
	}

	private void OnUnPauseGame()
	{
		m_IsPaused = false;
	}

	private void OnStartCutscene()
	{
		m_IsInCutscene = true;
	}

	private void OnGamePreReset()
	{
		m_IsInCutscene = false;
	}

	private void OnRetryLevel()
	{
		m_DynamicSave.ResetToInitialState();
	}

	private void OnGameOver()
	{
		m_DynamicSave.ResetToPreviousState();
	}

	private void OnLevelFinished()
	{
		Profile profile = StaticSave.GetCurrentProfile();
		// Scene numbers start at 1 but Profile level keys start at 0, so ExWorld2_Lvl5 becomes
		// world 1, level 4.
		int world = m_World - 1;
		int level = m_Level - 1;
		profile.SetLevelFinished(world, level);
		// Unlocks the next level of the same world, or the first level of the next world after a
		// world's last level. World 3, level 4 (the last level of the last world) unlocks nothing.
		if (level + 1 < Profile.LEVELS_PER_WORLD)
			profile.UnlockLevel(world, level + 1);
		else if (world + 1 < Profile.WORLD_COUNT)
			profile.UnlockLevel(world + 1, 0);
		StaticSave.Save();
	}
}
