/*
 * Loading scene script: the static flag set by LoadMenu or LoadGameplay survives the scene change,
 * and after a one-second pause this scene starts the matching music and loads the menu or the
 * level.
 */
using UnityEngine;

public class Loading : MonoBehaviour 
{
	static bool toMenu = true;

	//---------------------------------------------------------------------------

	void Start()
	{
		AudioListener.pause = true;
		// Audio stays paused for that second and resumes in Load.
		Invoke("Load", 1);
	}

	//---------------------------------------------------------------------------

	void Load()
	{
		AudioListener.pause = false;

		if (toMenu)
		{
			Music.Play(0);
			Application.LoadLevelAsync("menu");
		}
		else
		{
			Music.Play(Career.currentScenario + 1);
			// Level scenes are named scenario_level, so scenario 1, level 2 loads "1_2".
			Application.LoadLevelAsync(Career.currentScenario + "_" + Career.currentLevel);
		}
	}

	//---------------------------------------------------------------------------

	public static void LoadMenu()
	{
		toMenu = true;
		Application.LoadLevel("loading");

	}

	//---------------------------------------------------------------------------

	public static void LoadGameplay()
	{
		toMenu = false;
        Application.LoadLevel("loading");
	}
}
