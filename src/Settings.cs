/*
 * Settings panel that saves gyro, quality and volume choices to PlayerPrefs and applies them at
 * once. Quality changes also set the screen resolution, from the size Splash stores in defaultResX
 * and defaultResY. Reset clears all saved data and reloads the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : GenericPanel 
{
	//---------------------------------------------------------------------------

	public static int defaultResX;
	public static int defaultResY;

	//---------------------------------------------------------------------------

	public Toggle GyroToggle;
	public Slider QualitySlider;
	public Slider MusicSlider;
	public Slider SoundSlider;

	public GenericPanel WarningPanel;

	//---------------------------------------------------------------------------

	bool wasWarning;

	//---------------------------------------------------------------------------

	public override void Open()
	{
		base.Open();

		// Controls take saved values, with quality 0 and full volume as defaults.
		GyroToggle.isOn = isGyro();

		QualitySlider.value = PlayerPrefs.GetFloat("QualityLevel", 0);
		MusicSlider.value = PlayerPrefs.GetFloat("MusicVolume", 1);
		SoundSlider.value = PlayerPrefs.GetFloat("SoundVolume", 1);

		// Reopening the panel lets the warning show again.
		wasWarning = false;
	}

	//---------------------------------------------------------------------------
	#region Reset

	public void Reset()
	{
		PlayerPrefs.DeleteAll();

		// Mode is reset because the static survives the scene reload.
		ModeSelect.currentMode = ModeSelect.QuickRaceMode;

		Loading.LoadMenu();
	}

	#endregion
	//---------------------------------------------------------------------------
	#region Gyroscope

	public void ToggleGyro(bool val)
	{
		PlayerPrefs.SetInt("Gyro", val ? 1 : 0);
	}

	#endregion
	//---------------------------------------------------------------------------
	#region Quality

	public void SetQuality ()
	{
		// Returns when nothing changed, which also skips the warning.
		if (PlayerPrefs.GetFloat("QualityLevel", 0) == (int)QualitySlider.value)
		{
			return;
		}

		if (!wasWarning)
		{
			wasWarning = true;
			// The warning shows only on the first actual change per opening.
			SwitchTo(WarningPanel);
		}

		PlayerPrefs.SetFloat("QualityLevel", QualitySlider.value);

		// A negative slider value selects quality level 0 at half resolution, so 1920x1080 becomes
		// 960x540; other values are used as the quality level at full resolution.
		if (QualitySlider.value < 0)
		{
            QualitySettings.SetQualityLevel(0);
			Screen.SetResolution((int)(defaultResX * 0.5f), (int)(defaultResY * 0.5f), true);
		}
		else
		{
			QualitySettings.SetQualityLevel((int)QualitySlider.value);
			Screen.SetResolution(defaultResX, defaultResY, true);
		}
    }

	#endregion
	//---------------------------------------------------------------------------
	#region Volume

	public void SetMusic(float val)
	{
		PlayerPrefs.SetFloat("MusicVolume", val);
		// The value is both saved and applied at once; SetSound does the same with the listener
		// volume.
		Music.SetMusicVolume(val);
	}

	public void SetSound(float val)
	{
		PlayerPrefs.SetFloat("SoundVolume", val);
		Music.SetSoundVolume(val);
	}

	#endregion

    //---------------------------------------------------------------------------

    public static bool isGyro()
	{
		// Gyro is stored as 1 or 0, and is off by default.
		return PlayerPrefs.GetInt("Gyro", 0) == 1;
	}
}
