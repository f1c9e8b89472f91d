using UnityEngine;

/// <summary>
/// Career progress: the chosen series and event, and the coins, stars and upgrade levels kept in
/// PlayerPrefs, so Settings.Reset wipes them with everything else.
/// </summary>
public static class Career
{
	//---------------------------------------------------------------------------

	const int numScenarios = 3;
	const int numLevels = 4;
	const int maxUpgradeLevel = 3;

	/// <summary>
	/// Coins for places 1 to 5.
	/// </summary>
	static readonly int[] coinsForPos = { 100, 70, 50, 30, 10 };

	//---------------------------------------------------------------------------

	/// <summary>
	/// Static so the chosen series (0-2) and event (0-3) survive scene loads.
	/// </summary>
	public static int currentScenario;
	public static int currentLevel;

	//---------------------------------------------------------------------------

	public static int GetCoins()
	{
		return PlayerPrefs.GetInt("Coins", 0);
	}

	/// <summary>
	/// A negative value spends coins.
	/// </summary>
	public static void AddCoins(int val)
	{
		PlayerPrefs.SetInt("Coins", GetCoins() + val);
	}

	//---------------------------------------------------------------------------

	public static int GetStars(int scenario, int level)
	{
		return PlayerPrefs.GetInt("Stars" + scenario + "_" + level, 0);
	}

	public static void SetStars(int scenario, int level, int stars)
	{
		PlayerPrefs.SetInt("Stars" + scenario + "_" + level, stars);
	}

	public static int GetTotalStars(int scenario)
	{
		int result = 0;
		for (int level = 0; level < numLevels; level++)
		{
			result += GetStars(scenario, level);
		}
		return result;
	}

	public static int GetTotalStars()
	{
		int result = 0;
		for (int scenario = 0; scenario < numScenarios; scenario++)
		{
			result += GetTotalStars(scenario);
		}
		return result;
	}

	//---------------------------------------------------------------------------

	public static int GetCoinsForPos(int pos)
	{
		return coinsForPos[pos - 1];
	}

	//---------------------------------------------------------------------------

	public static int GetUpgradeLevel(int id)
	{
		return PlayerPrefs.GetInt("Upgrade" + id, 0);
	}

	public static void SetUpgradeLevel(int id, int level)
	{
		PlayerPrefs.SetInt("Upgrade" + id, level);
	}

	public static bool IsMaxUpgrade(int id)
	{
		return GetUpgradeLevel(id) >= maxUpgradeLevel;
	}

	/// <summary>
	/// The price of the next level from the given one: 100, 200, 300.
	/// </summary>
	public static int GetUpgradeCost(int level)
	{
		return (level + 1) * 100;
	}

	//---------------------------------------------------------------------------

	/// <summary>
	/// Three stars on every event of every series and 10000 coins more.
	/// </summary>
	public static void GiveAll()
	{
		for (int scenario = 0; scenario < numScenarios; scenario++)
		{
			for (int level = 0; level < numLevels; level++)
			{
				SetStars(scenario, level, 3);
			}
		}
		AddCoins(10000);
	}
}
