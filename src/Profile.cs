using UnityEngine;

/// <summary>
/// A player's progress: levels unlocked and finished, toys found, banks opened, items used, on PlayerPrefs.
/// <para> Worlds and levels are 0-based for the levels, 1-based for the toys and banks, as the screens ask. </para>
/// </summary>
public class Profile
{
	public const int WORLD_COUNT = 4;
	public const int LEVELS_PER_WORLD = 5;
	// Toys and banks are found in the first 4 levels of a world
	private const int SECRETS_PER_WORLD = 4;

	private string m_Key;

	public Profile(string key)
	{
		m_Key = key;
	}

	public bool IsLevelUnlocked(int world, int level)
	{
		return (world == 0 && level == 0) || Get("Unlocked_" + world + "_" + level);
	}

	public void UnlockLevel(int world, int level)
	{
		Set("Unlocked_" + world + "_" + level);
	}

	public bool IsLevelFinished(int world, int level)
	{
		return Get("Finished_" + world + "_" + level);
	}

	public void SetLevelFinished(int world, int level)
	{
		Set("Finished_" + world + "_" + level);
	}

	public bool IsToyFound(int world, int level)
	{
		return Get("Toy_" + world + "_" + level);
	}

	public void SetToyFound(int world, int level)
	{
		Set("Toy_" + world + "_" + level);
	}

	public bool IsBankOpened(int world, int level)
	{
		return Get("Bank_" + world + "_" + level);
	}

	public void SetBankOpened(int world, int level)
	{
		Set("Bank_" + world + "_" + level);
	}

	public bool IsItemUsed(string itemName)
	{
		return Get("Item_" + itemName);
	}

	public void SetItemUsed(string itemName)
	{
		Set("Item_" + itemName);
	}

	/// <summary>Share of a world's levels finished, toys found and banks opened</summary>
	public int GetWorldPercentage(int world)
	{
		int done = 0;
		for (int level = 0; level < LEVELS_PER_WORLD; ++level)
		{
			if (IsLevelFinished(world, level))
				++done;
		}
		for (int level = 1; level <= SECRETS_PER_WORLD; ++level)
		{
			if (IsToyFound(world + 1, level))
				++done;
			if (IsBankOpened(world + 1, level))
				++done;
		}
		return done * 100 / (LEVELS_PER_WORLD + 2 * SECRETS_PER_WORLD);
	}

	public int GetToysPercentage()
	{
		int found = 0;
		for (int world = 1; world <= WORLD_COUNT; ++world)
		{
			for (int level = 1; level <= SECRETS_PER_WORLD; ++level)
			{
				if (IsToyFound(world, level))
					++found;
			}
		}
		return found * 100 / (WORLD_COUNT * SECRETS_PER_WORLD);
	}

	private bool Get(string key)
	{
		return PlayerPrefs.GetInt(m_Key + "_" + key, 0) == 1;
	}

	private void Set(string key)
	{
		PlayerPrefs.SetInt(m_Key + "_" + key, 1);
	}
}
