using UnityEngine;

// The scripts keep static state, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Loads the example host's scenes, as the game loads them, and finds their objects.
/// </summary>
static class Game
{
	static Game()
	{
		Program.AddScenes();
	}

	/// <summary>Nothing left of earlier tests: no objects, no saved values, English, quick race, full size.</summary>
	public static void Fresh()
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		Engine.language = SystemLanguage.English;
		Screen.SetResolution(1920, 1080, true);
		ModeSelect.currentMode = ModeSelect.QuickRaceMode;
		Application.targetFrameRate = 40;
		Engine.Frame();
	}

	public static void Load(string scene)
	{
		Application.LoadLevel(scene);
		Engine.Frame();
	}

	/// <summary>The menu after the splash and the logo.</summary>
	public static Main Menu()
	{
		Load("splash");
		Engine.Run(5.3f);
		return Panel<Main>("Main");
	}

	/// <summary>A race, run for the given seconds; the cars start at 3 s.</summary>
	public static VehicleController Race(float seconds)
	{
		Load("0_0");
		Engine.Run(seconds);
		return GameManager.player;
	}

	public static T Get<T>(string name) where T : class
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	/// <summary>A menu panel, open or closed.</summary>
	public static T Panel<T>(string name) where T : GenericPanel
	{
		return GameObject.Find("Menu").transform.FindChild(name).GetComponent<T>();
	}

	public static bool Active(string name)
	{
		return GameObject.Find(name) != null;
	}

	public static float Yaw(Component c)
	{
		return c.transform.rotation.eulerAngles.y;
	}
}
