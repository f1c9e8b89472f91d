/*
 * Startup scene: it sets frame rate and screen sleep, applies saved sound volume and low quality
 * resolution, picks a language index from the system language, loads the game texts, then after
 * one second starts menu music and loads the menu.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;

public class Splash : MonoBehaviour 
{
	public Text loadingLabel;

    //---------------------------------------------------------------------------

    void Start() 
	{
        Application.targetFrameRate = 40;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
				
        AudioListener.volume = PlayerPrefs.GetFloat("SoundVolume", 1);
		
        // The native size is recorded before any halving, so Settings can restore full resolution
        // later.
        Settings.defaultResX = Screen.width;
        Settings.defaultResY = Screen.height;

        if (PlayerPrefs.GetFloat("QualityLevel", 0) < 0)
        {
            Screen.SetResolution((int)(Screen.width * 0.5f), (int)(Screen.height * 0.5f), true);
        }
		
		// Index 0 is the fallback for every language not listed below.
		int currentLanguage = 0;
		switch (Application.systemLanguage.ToString())
		{
			case "German":
				currentLanguage = 1;
				break;
			case "French":
				currentLanguage = 2;
				break;
			case "Italian":
				currentLanguage = 3;
				break;
			case "Spanish":
				currentLanguage = 4;
				break;
			case "Portuguese":
				currentLanguage = 5;
				break;
		}

		LoadLanguage(currentLanguage);
		loadingLabel.text = LanguagePack.GetTranslatedString("TID_LOADING");
        Invoke("Load", 1);
	}

	void LoadLanguage(int index)
	{
		TextAsset asset = Resources.Load("gameTexts") as TextAsset;
		// Texts come from the gameTexts resource and are parsed into LanguagePack for the chosen
		// index.
		LanguagePack.Create(new MemoryStream(asset.bytes), index);
	}

	void LoadLanguageFromUrl(int index)
	{
		WWW www = new WWW("http://203.0.113.10/GoKart4/gameTexts.txt");

		while (!www.isDone);

		// The pack is built only on success; on error it is just logged.
		if (string.IsNullOrEmpty(www.error))
		{
			LanguagePack.Create(new MemoryStream(www.bytes), index);
		}
		else
		{
			Debug.Log(www.error);
		}
	}

    //---------------------------------------------------------------------------

    void Load()
    {
		Music.Play(0);
        Application.LoadLevelAsync("menu");
    }
}
