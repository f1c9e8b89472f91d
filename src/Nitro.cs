/*
 * Nitro boosts for the player and the bots. The player spends a charge for a 6-second boost that
 * widens the camera view and brightens a screen overlay; each bot gets 15 seconds. FixedUpdate
 * counts all timers down and ends boosts at zero. Bots fire only while WayPointList reports the
 * player in position 1, after a random 1 to 10 second wait. SetBotCharges must run before the
 * first FixedUpdate, because CanBotNitro reads botCharges.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class Nitro : MonoBehaviour 
{
    //---------------------------------------------------------------------------

    const float nitro_duration = 6f;
	const float bot_nitro_duration = 15f;

	public static Nitro instance;

	float nitroTimer;
	float[] botNitroTimer;
	float[] botNitroWait;

	int charges;
	int[] botCharges;

	ScreenOverlay overlay;

	float rand;

	//---------------------------------------------------------------------------

	void Awake()
	{
		instance = this;
	}

	//---------------------------------------------------------------------------

	void Start () 
	{
		overlay = Camera.main.GetComponent<ScreenOverlay>();
		overlay.intensity = 0f;

		// Arrays are sized to GameManager.bot, so bot ids index all three per-bot arrays.
		botNitroTimer = new float[GameManager.bot.Length];
		botNitroWait = new float[GameManager.bot.Length];

		rand = Random.Range(1f, 10f);
		for (int i = 0; i < botNitroWait.Length; i++)
		{
			// Every bot starts with the same random wait.
			botNitroWait[i] = rand;
		}
	}

	//---------------------------------------------------------------------------

	public void SetCharges(int val)
	{
		charges = val;
	}

	//---------------------------------------------------------------------------

	public void SetBotCharges(int val)
	{
		botCharges = new int[GameManager.bot.Length];
		for (int i = 0; i < botCharges.Length; i++)
		{
			botCharges[i] = val;
		}
	}

	//---------------------------------------------------------------------------

	public bool CanNitro()
	{
		// The test for exact zero holds because MoveTowards lands on 0 rather than passing it.
		return charges > 0 && nitroTimer == 0;
	}

	//---------------------------------------------------------------------------

	public bool CanBotNitro(int id)
	{
		return botCharges[id] > 0 && botNitroTimer[id] == 0;
	}

	//---------------------------------------------------------------------------

	public void StartNitro()
	{
		charges -= 1;
		nitroTimer = nitro_duration;

		GameManager.player.StartNitro();

		// EndNitro takes back the same 10 degrees.
		CameraFollow.instance.AddFov(10f);
	}

	//---------------------------------------------------------------------------

	public void StartBotNitro(int id)
	{
		botCharges[id] -= 1;
		botNitroTimer[id] = bot_nitro_duration;

		GameManager.bot[id].StartNitro();
	}

	//---------------------------------------------------------------------------

	public void EndNitro()
	{
		GameManager.player.EndNitro();

		CameraFollow.instance.AddFov(-10f);
	}

	//---------------------------------------------------------------------------

	public void EndBotNitro(int id)
	{
		GameManager.bot[id].EndNitro();
	}

	//---------------------------------------------------------------------------

	public int GetCharges()
	{
		return charges;
	}

	//---------------------------------------------------------------------------

	void FixedUpdate()
	{
		if (nitroTimer > 0)
		{
			nitroTimer = Mathf.MoveTowards(nitroTimer, 0, Time.fixedDeltaTime);
			if (nitroTimer == 0)
			{
				EndNitro();
			}
		}

		// One value is drawn per step and used as the new wait for any bot firing in that step.
		rand = Random.Range(1f, 10f);
		for (int i = 0; i < GameManager.bot.Length; i++)
		{
			if (CanBotNitro(i) && WayPointList.instance.GetPlayerPos() == 1)
			{
				// A bot's wait advances only while it has charges, is not boosting and the player
				// is in position 1.
				botNitroWait[i] = Mathf.MoveTowards(botNitroWait[i], 0, Time.fixedDeltaTime);
				if (botNitroWait[i] == 0)
				{
					StartBotNitro(i);
					botNitroWait[i] = rand;
				}
			}

			if (botNitroTimer[i] > 0)
			{
				// When the player is not in position 1, a boost is cut to at most the bot count
				// minus the index in seconds: with 3 bots, bot 0 keeps at most 3 s and bot 2 at
				// most 1 s.
				if (WayPointList.instance.GetPlayerPos() > 1 && botNitroTimer[i] > botNitroTimer.Length - i)
				{
					botNitroTimer[i] = botNitroTimer.Length - i;
				}

				botNitroTimer[i] = Mathf.MoveTowards(botNitroTimer[i], 0, Time.fixedDeltaTime);
				if (botNitroTimer[i] == 0)
				{
					EndBotNitro(i);
				}
			}
		}
	}

	//---------------------------------------------------------------------------

	void Update() 
	{
		// The overlay fades in over 0.5 s while the player's nitro runs and fades out the same
		// way.
		overlay.intensity = Mathf.MoveTowards(overlay.intensity,  nitroTimer > 0 ? 1 : 0, 2 * Time.deltaTime);
	}
}
