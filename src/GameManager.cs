using UnityEngine;

/// <summary>
/// Race setup: names the player and the bots, hands out nitro charges, holds the cars until the start
/// and records the result at the finish.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager instance;

	public static VehicleController player;
	public static VehicleController[] bot;

	//---------------------------------------------------------------------------

	/// <summary>
	/// Matches the 3 s offset in WayPointList.GetPlayerTime.
	/// </summary>
	const float startDelay = 3f;

	public VehicleController playerCar;
	public VehicleController[] botCars;

	public int nitroCharges = 3;
	public int botNitroCharges = 1;

	//---------------------------------------------------------------------------

	void Awake()
	{
		// Set in Awake because Nitro.Start sizes its arrays from bot.
		instance = this;
		player = playerCar;
		bot = botCars;

		player.SetBot(false);
		for (int i = 0; i < bot.Length; i++)
		{
			bot[i].SetBot(true);
		}
	}

	//---------------------------------------------------------------------------

	void Start()
	{
		Nitro.instance.SetCharges(nitroCharges);
		Nitro.instance.SetBotCharges(botNitroCharges);

		Invoke("StartRace", startDelay);
	}

	//---------------------------------------------------------------------------

	/// <summary>
	/// Sends GoGoGo to every object, which releases the cars and starts RotateObject.
	/// </summary>
	void StartRace()
	{
		foreach (GameObject go in FindObjectsOfType<GameObject>())
		{
			go.SendMessage("GoGoGo", SendMessageOptions.DontRequireReceiver);
		}
	}

	//---------------------------------------------------------------------------

	/// <summary>
	/// Called by WayPointList after the last lap. In career mode the place earns coins and 3, 2 or 1
	/// stars for places 1 to 3, the best result is kept, and a starred race moves on to the next event.
	/// </summary>
	public void Finish()
	{
		int place = WayPointList.instance.GetPlayerPos();

		if (ModeSelect.currentMode == ModeSelect.CareerMode)
		{
			Career.AddCoins(Career.GetCoinsForPos(place));

			int stars = place <= 3 ? 4 - place : 0;
			if (stars > Career.GetStars(Career.currentScenario, Career.currentLevel))
			{
				Career.SetStars(Career.currentScenario, Career.currentLevel, stars);
			}

			if (stars > 0)
			{
				MenuRoot.NextEvent();
			}
		}

		Loading.LoadMenu();
	}
}
