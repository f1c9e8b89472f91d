/*
 * Drives the menu side of the game through its scenes and asserts what the player would see. Each
 * test starts from Game.Fresh(), optionally seeds PlayerPrefs, Career, ModeSelect or
 * Engine.language, and then enters through Game.Load, Game.Menu or Game.Panel. Time moves only
 * through Engine.Frame and Engine.Run, so every delayed effect is checked after an explicit amount
 * of simulated seconds. Panels are opened with SwitchTo and closed with Back or the escape key,
 * and GenericPanel.CurrentPanel is used to see which one holds focus. Career and Settings values
 * are read back to confirm they were both applied and saved.
 */
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	[Fact]
	public void SplashSetsUpTheGameAndLoadsTheMenu()
	{
		Game.Fresh();
		// These prefs are set before the splash loads, so they show whether saved settings are
		// applied at start-up. A saved quality of -1 must halve the 1920-wide default to 960.
		PlayerPrefs.SetFloat("SoundVolume", 0.5f);
		PlayerPrefs.SetFloat("QualityLevel", -1);
		Engine.language = SystemLanguage.German;
		Game.Load("splash");
		// One frame is enough for the splash to apply frame rate, sleep mode, volume and
		// resolution, and to translate its label.
		Engine.Frame();

		Assert.Equal(40, Application.targetFrameRate);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Assert.Equal(0.5f, AudioListener.volume);
		Assert.Equal(1920, Settings.defaultResX);
		Assert.Equal(960, Screen.width);
		Assert.Equal("Wird geladen...", Game.Get<Text>("LoadingLabel").text);

		// The menu scene and its music are expected only after just over a second of the splash.
		Engine.Run(1.1f);
		Assert.Equal("menu", Application.loadedLevelName);
		AudioSource music = Game.Get<AudioSource>("Music");
		Assert.True(music.isPlaying);
		Assert.Equal("menu", music.clip.name);
	}

	/// <summary>
	/// Portuguese has its own column in the texts, while Russian has none and must fall back to the
	/// English string.
	/// </summary>
	[Theory]
	[InlineData(SystemLanguage.Portuguese, "Carregando...")]
	[InlineData(SystemLanguage.Russian, "Loading...")]
	public void SplashPicksTheLanguageColumnAndFallsBackToEnglish(SystemLanguage language, string text)
	{
		Game.Fresh();
		Engine.language = language;
		Game.Load("splash");
		Engine.Frame();

		Assert.Equal(text, Game.Get<Text>("LoadingLabel").text);
	}

	[Fact]
	public void LogoFadesInHoldsFadesOutAndShowsTheMenu()
	{
		Game.Fresh();
		Game.Load("menu");
		CanvasRenderer logo = Game.Get<Image>("Logo").canvasRenderer;

		// Expected alpha curve: partly faded in at 0.7 s, fully opaque by 2.0 s, fading out again
		// at 3.5 s, and at 4.1 s the logo is gone and Main is shown.
		Engine.Run(0.7f);
		Assert.InRange(logo.GetAlpha(), 0.3f, 0.6f);
		Engine.Run(1.3f);
		Assert.Equal(1, logo.GetAlpha());
		Engine.Run(1.5f);
		Assert.InRange(logo.GetAlpha(), 0.1f, 0.5f);
		Assert.False(Game.Active("Main"));

		Engine.Run(0.6f);
		Assert.False(Game.Active("Logo"));
		Assert.True(Game.Active("Main"));
	}

	[Fact]
	public void MenuRootOpensThePanelOfTheModeOrTheNextEvent()
	{
		Game.Fresh();
		Game.Menu();
		Assert.True(Game.Active("Main"));
		Assert.False(Game.Active("TopBar"));

		// In career mode the menu root opens EventSelect together with the top bar instead of
		// Main.
		ModeSelect.currentMode = ModeSelect.CareerMode;
		Game.Menu();
		Assert.True(Game.Active("EventSelect"));
		Assert.True(Game.Active("TopBar"));

		// NextEvent moves from event 1 to event 2 and the reopened menu lands on EventInfo.
		Career.currentLevel = 1;
		MenuRoot.NextEvent();
		Game.Menu();
		Assert.Equal(2, Career.currentLevel);
		Assert.True(Game.Active("EventInfo"));

		// Event 3 is the last of the four events in a series, so the level stays at 3. The menu
		// then shows SeriesSelect with a Congratulations panel on top that backs out to it.
		Career.currentLevel = 3;
		MenuRoot.NextEvent();
		Game.Menu();
		Assert.Equal(3, Career.currentLevel);
		Assert.True(Game.Active("SeriesSelect"));
		Assert.Equal("Congratulations", GenericPanel.CurrentPanel.name);
		Assert.Equal("SeriesSelect", GenericPanel.CurrentPanel.BackPanel.name);
	}

	[Fact]
	public void PanelsSwitchGoBackOnEscapeFadeInAndMoveTheCamera()
	{
		Game.Fresh();
		Main main = Game.Menu();
		HelpPopup help = Game.Panel<HelpPopup>("Help");
		Transform rig = Camera.main.transform.parent;

		// Help is a popup, so Main stays active underneath it. Its CanvasGroup starts at alpha 0
		// and should be partway through its fade after 0.05 s.
		main.SwitchTo(help);
		Assert.True(Game.Active("Main"));
		Assert.Same(help, GenericPanel.CurrentPanel);
		Assert.Equal(0, help.GetComponent<CanvasGroup>().alpha);
		Engine.Run(0.05f);
		Assert.InRange(help.GetComponent<CanvasGroup>().alpha, 0.3f, 0.7f);

		// Escape is read on the next frame, which is why a frame runs before the checks.
		Engine.PressKey("escape");
		Engine.Frame();
		Assert.False(Game.Active("Help"));
		Assert.True(Game.Active("Main"));
		Assert.Same(main, GenericPanel.CurrentPanel);

		Settings settings = Game.Panel<Settings>("Settings");
		// Settings is a full panel: it hides Main and snaps the camera rig to its CameraPosition
		// right away, while its alpha is still fading.
		main.SwitchTo(settings);
		Assert.False(Game.Active("Main"));
		Assert.Equal(settings.CameraPosition.position, rig.position);
		Engine.Run(0.1f);
		Assert.InRange(settings.GetComponent<CanvasGroup>().alpha, 0.3f, 0.5f);

		Engine.PressKey("escape");
		Engine.Frame();
		Assert.True(Game.Active("Main"));
		Assert.False(Game.Active("Settings"));
		Assert.Equal(main.CameraPosition.position, rig.position);
	}

	[Fact]
	public void BackFromAPopupKeepsItsPanelAndFillsAMissingBackLink()
	{
		Game.Fresh();
		Main main = Game.Menu();
		Settings settings = Game.Panel<Settings>("Settings");
		// WarningPanel is opened from Settings as a popup, so Settings stays active while it is
		// up.
		main.SwitchTo(settings);
		settings.SwitchTo(settings.WarningPanel);
		Assert.True(Game.Active("Settings"));

		settings.WarningPanel.Back();
		Assert.False(Game.Active("Warning"));
		Assert.True(Game.Active("Settings"));
		Assert.Same(settings, GenericPanel.CurrentPanel);

		// Leaving Settings is expected to set Main's BackPanel to Settings.
		settings.Back();
		Assert.Same(main, GenericPanel.CurrentPanel);
		Assert.Same(settings, main.BackPanel);
	}

	[Fact]
	public void MainMenuExitQuitsAndTheTenthDevPressGivesAll()
	{
		Game.Fresh();
		Main main = Game.Menu();

		// The first nine dev presses must do nothing. The tenth grants everything, and an eleventh
		// must not grant coins a second time.
		for (int i = 0; i < 9; i++) main.DevButton();
		Assert.Equal(0, Career.GetCoins());
		main.DevButton();
		Assert.Equal(10000, Career.GetCoins());
		// 36 is three series of four events with up to three stars each.
		Assert.Equal(36, Career.GetTotalStars());
		main.DevButton();
		Assert.Equal(10000, Career.GetCoins());

		main.Exit();
		Assert.True(Application.isQuitting);
	}

	[Fact]
	public void ModeSelectOpensCarSelectOrTheSeriesAndBackClosesTheTopBar()
	{
		Game.Fresh();
		Main main = Game.Menu();
		ModeSelect mode = Game.Panel<ModeSelect>("ModeSelect");
		main.SwitchTo(mode);

		mode.QuickRace();
		Assert.Equal(ModeSelect.QuickRaceMode, ModeSelect.currentMode);
		Assert.True(Game.Active("CarSelect"));
		mode.CarSelectPanel.Back();

		mode.Career();
		Assert.Equal(ModeSelect.CareerMode, ModeSelect.currentMode);
		Assert.True(Game.Active("SeriesSelect"));
		mode.CareerPanel.Back();

		// The top bar is opened by hand so the test can show that leaving ModeSelect closes it.
		mode.TopBar.Open();
		mode.Back();
		Assert.False(Game.Active("TopBar"));
		Assert.True(Game.Active("Main"));
	}

	[Fact]
	public void SeriesSelectShowsStarsAndOpensTheEvents()
	{
		Game.Fresh();
		// Series 1 gets 3 + 2 = 5 stars, so the expected labels are 0/12, 5/12 and 0/12.
		Career.SetStars(1, 0, 3);
		Career.SetStars(1, 3, 2);
		Main main = Game.Menu();
		SeriesSelect series = Game.Panel<SeriesSelect>("SeriesSelect");
		main.SwitchTo(series);

		Assert.Equal(new[] { "0/12", "5/12", "0/12" }, series.StarsText.Select(t => t.text));
		series.Select(1);
		Assert.Equal(1, Career.currentScenario);
		Assert.True(Game.Active("EventSelect"));
	}

	[Fact]
	public void EventSelectShowsStarsAndUnlocksAnEventAfterAStarredOne()
	{
		Game.Fresh();
		Career.currentScenario = 2;
		Career.SetStars(2, 0, 2);
		Main main = Game.Menu();
		EventSelect events = Game.Panel<EventSelect>("EventSelect");
		main.SwitchTo(events);

		// Two stars on event 0 light Star2 but not Star3, and event 1 has no stars yet.
		Assert.True(events.events[0].transform.FindChild("Star2").gameObject.activeSelf);
		Assert.False(events.events[0].transform.FindChild("Star3").gameObject.activeSelf);
		Assert.False(events.events[1].transform.FindChild("Star1").gameObject.activeSelf);
		// Event 0 is always open and event 1 opens because event 0 has stars. Events 2 and 3 stay
		// locked.
		Assert.Equal(new[] { true, true, false, false }, events.events.Select(b => b.interactable));

		events.Select(1);
		Assert.Equal(1, Career.currentLevel);
		Assert.True(Game.Active("EventInfo"));
	}

	[Fact]
	public void EventInfoShowsRewardsPictureAndHeaderAndPlaysTheEvent()
	{
		Game.Fresh();
		Career.currentScenario = 1;
		Career.currentLevel = 2;
		Main main = Game.Menu();
		EventInfo info = Game.Panel<EventInfo>("EventInfo");
		main.SwitchTo(info);

		// The header counts series and event from one (scenario 1, level 2 gives "Series 2 3"),
		// while the scene name further down counts from zero ("1_2").
		Assert.Equal("Series 2 3", info.headerText.text);
		Assert.Equal(new[] { "100", "70", "50", "30", "10" }, info.coinsForPosText.Select(t => t.text));
		// Only the picture at the scenario's own index is active.
		Assert.Equal(new[] { false, true, false }, info.scenarioImages.Select(g => g.activeSelf));

		info.Play();
		Engine.Run(1.2f);
		Assert.Equal("1_2", Application.loadedLevelName);
	}

	[Fact]
	public void TrackSelectRacesTheFirstEventOfTheSeries()
	{
		Game.Fresh();
		Career.currentLevel = 3;
		Main main = Game.Menu();
		TrackSelect track = Game.Panel<TrackSelect>("TrackSelect");
		main.SwitchTo(track);

		// Picking a track starts event 0 of that series, so level 3 is reset and scene "2_0"
		// loads.
		track.Select(2);
		Engine.Run(1.2f);
		Assert.Equal(0, Career.currentLevel);
		Assert.Equal("2_0", Application.loadedLevelName);
	}

	[Fact]
	public void LoadingPausesSoundForASecondThenLoadsMenuOrRace()
	{
		Game.Fresh();
		Game.Load("splash");
		Engine.Run(1.1f);
		AudioSource music = Game.Get<AudioSource>("Music");

		// The loading scene is expected after two frames, with all sound paused. Just over a
		// second later the menu loads, sound resumes, and the music kept from the splash plays the
		// menu clip.
		Loading.LoadMenu();
		Engine.Frame();
		Engine.Frame();
		Assert.True(AudioListener.pause);
		Assert.Equal("loading", Application.loadedLevelName);
		Engine.Run(1.1f);
		Assert.False(AudioListener.pause);
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Equal("menu", music.clip.name);

		Career.currentScenario = 1;
		Career.currentLevel = 3;
		Loading.LoadGameplay();
		Engine.Run(1.2f);
		Assert.Equal("1_3", Application.loadedLevelName);
		// Scenario 1 maps to the clip "series 2", so music clips are named counting from one.
		Assert.Equal("series 2", music.clip.name);
	}

	[Fact]
	public void OneMusicPlayerIsKeptAndItsVolumeIsApartFromSound()
	{
		Game.Fresh();
		Game.Load("splash");
		Engine.Run(1.1f);
		Loading.LoadGameplay();
		Engine.Run(1.2f);

		// Single() fails if the race scene brought in a second Music object next to the one kept
		// from the splash.
		AudioSource music = Object.FindObjectsOfType<Music>().Single().GetComponent<AudioSource>();
		Assert.Equal("series 1", music.clip.name);
		Assert.True(music.ignoreListenerVolume);
		// Music volume goes to the AudioSource, which ignores the listener volume, and sound
		// volume goes to AudioListener, so the two settings stay independent.
		Music.SetMusicVolume(0.3f);
		Music.SetSoundVolume(0.6f);
		Assert.Equal(0.3f, music.volume);
		Assert.Equal(0.6f, AudioListener.volume);
	}

	[Fact]
	public void SettingsApplyAndSaveGyroQualityAndVolumes()
	{
		Game.Fresh();
		Main main = Game.Menu();
		Settings settings = Game.Panel<Settings>("Settings");
		main.SwitchTo(settings);

		settings.ToggleGyro(true);
		Assert.True(Settings.isGyro());
		settings.QualitySlider.value = 2;
		settings.SetQuality();
		// Moving quality to 2 here opens the warning and applies the level at once.
		Assert.True(Game.Active("Warning"));
		Assert.Equal(2, QualitySettings.GetQualityLevel());
		settings.SetMusic(0.25f);
		settings.SetSound(0.75f);
		Assert.Equal(0.25f, Game.Get<AudioSource>("Music").volume);
		Assert.Equal(0.75f, AudioListener.volume);

		settings.WarningPanel.Back();
		settings.Back();
		// Reopening Settings must restore every control from the saved values: the gyro toggle and
		// the quality, music and sound sliders.
		main.SwitchTo(settings);
		Assert.True(settings.GyroToggle.isOn);
		Assert.Equal(new[] { 2, 0.25f, 0.75f }, new[] { settings.QualitySlider, settings.MusicSlider, settings.SoundSlider }.Select(s => s.value));
	}

	[Fact]
	public void QualityWarnsOncePerOpeningAndHalvesTheResolutionBelowZero()
	{
		Game.Fresh();
		Main main = Game.Menu();
		Settings settings = Game.Panel<Settings>("Settings");
		main.SwitchTo(settings);

		// A slider value of 0.5 is not expected to open the warning.
		settings.QualitySlider.value = 0.5f;
		settings.SetQuality();
		Assert.False(Game.Active("Warning"));

		// A quality of -1 must open the warning, set quality level 0 and halve the screen to 960
		// by 540.
		settings.QualitySlider.value = -1;
		settings.SetQuality();
		Assert.True(Game.Active("Warning"));
		Assert.Equal(0, QualitySettings.GetQualityLevel());
		Assert.Equal(new[] { 960, 540 }, new[] { Screen.width, Screen.height });
		settings.WarningPanel.Back();

		// After the warning has been closed once, moving to quality 1 must not reopen it. It
		// restores level 1 and the full 1920 width.
		settings.QualitySlider.value = 1;
		settings.SetQuality();
		Assert.False(Game.Active("Warning"));
		Assert.Equal(1, QualitySettings.GetQualityLevel());
		Assert.Equal(1920, Screen.width);
	}

	[Fact]
	public void ResetWipesProgressAndReloadsTheMenuInQuickRaceMode()
	{
		Game.Fresh();
		Main main = Game.Menu();
		Career.AddCoins(50);
		ModeSelect.currentMode = ModeSelect.CareerMode;

		Game.Panel<Settings>("Settings").Reset();
		// Reset reloads the menu, so the test runs 6.5 s before checking that coins are 0 and the
		// mode is back to quick race.
		Engine.Run(6.5f);
		Assert.Equal(0, Career.GetCoins());
		Assert.Equal(ModeSelect.QuickRaceMode, ModeSelect.currentMode);
		Assert.True(Game.Active("Main"));
	}

	[Fact]
	public void HelpPagesWrapBothWays()
	{
		Game.Fresh();
		Main main = Game.Menu();
		HelpPopup help = Game.Panel<HelpPopup>("Help");
		main.SwitchTo(help);
		Assert.Equal("Touch left or right to steer.", help.helpText.text);

		// Previous on the first page wraps to the last one. One Next returns to the first page,
		// and three more come back to it again, so there are three pages.
		help.Previous();
		Assert.Equal("Finish in the top three to earn stars.", help.helpText.text);
		help.Next();
		Assert.Equal("Touch left or right to steer.", help.helpText.text);
		help.Next();
		help.Next();
		help.Next();
		Assert.Equal("Touch left or right to steer.", help.helpText.text);
	}

	[Fact]
	public void UpgradesShowLevelsCostsAndBuyWhenAffordable()
	{
		Game.Fresh();
		Career.AddCoins(250);
		Career.SetUpgradeLevel(1, 2);
		Career.SetUpgradeLevel(2, 3);
		Main main = Game.Menu();
		Upgrade upgrade = Game.Panel<Upgrade>("Upgrade");
		main.SwitchTo(upgrade);

		// Upgrade levels 0, 2 and 3 fill the bars to 0, 2/3 and 1, so the maximum level is 3.
		Assert.Equal(new[] { 0, 2 / 3f, 1 }, upgrade.UpgradeBars.Select(b => b.fillAmount));
		Assert.Equal(new[] { true, false, false }, upgrade.UpgradeButtons.Select(b => b.interactable));
		// Each cost is 100 times the next level: 100 for level 0 and 300 for level 2. The maxed
		// upgrade shows "MAX" with no coin image. With 250 coins only the 100 upgrade can be
		// bought.
		Assert.Equal(new[] { "100", "300", "MAX" }, upgrade.UpgradeCosts.Select(t => t.text));
		Assert.Equal(new[] { true, true, false }, upgrade.CoinImages.Select(g => g.activeSelf));

		// Buying takes 100 of the 250 coins and leaves 150, which is below the new cost of 200, so
		// the button turns off.
		upgrade.BuyUpgrade(0);
		Assert.True(MenuRoot.instance.BuySound.isPlaying);
		Assert.Equal(150, Career.GetCoins());
		Assert.Equal(1, Career.GetUpgradeLevel(0));
		Assert.Equal("200", upgrade.UpgradeCosts[0].text);
		Assert.False(upgrade.UpgradeButtons[0].interactable);
	}

	[Fact]
	public void TopBarShowsStarsAndCurrentCoinsAndGoesBackOnTheCurrentPanel()
	{
		Game.Fresh();
		Career.SetStars(0, 0, 3);
		Career.SetStars(2, 3, 1);
		Career.AddCoins(40);
		ModeSelect.currentMode = ModeSelect.CareerMode;
		Game.Menu();
		TopBar bar = Game.Panel<TopBar>("TopBar");

		Assert.Equal("4/36", bar.StarsText.text);
		Assert.Equal("40", bar.CoinsText.text);
		// The coin label only changes after a frame, so the top bar is expected to refresh itself
		// while running.
		Career.AddCoins(60);
		Engine.Frame();
		Assert.Equal("100", bar.CoinsText.text);

		// The top bar's back acts on the current panel, EventSelect, which returns to
		// SeriesSelect.
		bar.BackButton();
		Assert.True(Game.Active("SeriesSelect"));
		Assert.False(Game.Active("EventSelect"));
	}

	[Fact]
	public void LabelsAreTranslatedFromGameTexts()
	{
		Game.Fresh();
		Engine.language = SystemLanguage.Italian;
		Main main = Game.Menu();
		main.SwitchTo(Game.Panel<Settings>("Settings"));
		Engine.Frame();

		Assert.Equal("Impostazioni", Game.Get<Text>("Settings").text);
	}

	[Fact]
	public void LanguagePackKeepsOneColumnAndReturnsMissingIds()
	{
		// The pack is built from tab-separated lines holding an id and then translations. Column 1
		// selects the second translation. Line B has no such column and unknown id D does not
		// exist, so both return the id itself.
		LanguagePack.Create(new MemoryStream(Encoding.UTF8.GetBytes("A\tone\tEins\nB\ttwo\nC\tthree\tDrei")), 1);

		Assert.Equal("Eins", LanguagePack.GetTranslatedString("A"));
		Assert.Equal("B", LanguagePack.GetTranslatedString("B"));
		Assert.Equal("Drei", LanguagePack.GetTranslatedString("C"));
		Assert.Equal("D", LanguagePack.GetTranslatedString("D"));
	}

	[Fact]
	public void CareerKeepsProgressInPlayerPrefsAndRewardsPlaces()
	{
		Game.Fresh();
		Career.AddCoins(300);
		Career.AddCoins(-120);
		Career.SetStars(0, 3, 2);
		Career.SetStars(1, 0, 3);
		Career.SetUpgradeLevel(0, 3);

		// Progress is stored in PlayerPrefs: "Coins" holds 300 - 120 = 180, and stars use keys of
		// the form Stars{series}_{event}.
		Assert.Equal(180, PlayerPrefs.GetInt("Coins", 0));
		Assert.Equal(2, PlayerPrefs.GetInt("Stars0_3", 0));
		Assert.Equal(new[] { 2, 3, 0 }, new[] { 0, 1, 2 }.Select(s => Career.GetTotalStars(s)));
		Assert.Equal(5, Career.GetTotalStars());
		// The payout by finishing place, from first to fifth.
		Assert.Equal(new[] { 100, 70, 50, 30, 10 }, new[] { 1, 2, 3, 4, 5 }.Select(Career.GetCoinsForPos));
		Assert.Equal(new[] { 100, 200, 300 }, new[] { 0, 1, 2 }.Select(Career.GetUpgradeCost));
		Assert.True(Career.IsMaxUpgrade(0));
		Assert.False(Career.IsMaxUpgrade(1));

		// GiveAll adds 10000 to the current 180 coins and sets every event to three stars.
		Career.GiveAll();
		Assert.Equal(10180, Career.GetCoins());
		Assert.Equal(3, Career.GetStars(2, 3));
	}
}
