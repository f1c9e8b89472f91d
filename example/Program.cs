// Example host: does the part of the Unity player for the game's scripts. It registers a builder for
// every scene the scripts load, loads "splash", then plays the game from commands typed one a line
// and prints what the screen shows after each. The scenes hold just the objects the scripts read.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Object = UnityEngine.Object;

public static class Program
{
	/// <summary>The objects of the loaded scene by name, inactive ones too, for arguments such as SwitchTo's panel.</summary>
	static Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();

	/// <summary>
	/// The track is a circle 40 units in radius with a road 16 wide, so the road runs from radius
	/// 32 to radius 48.
	/// </summary>
	const float trackRadius = 40, roadWidth = 16;
	/// <summary>
	/// Twelve gates, set 30 degrees apart.
	/// </summary>
	const int wayPoints = 12;

	static void Main(string[] args)
	{
		// The first argument names a SystemLanguage, and case is ignored. An unknown name throws
		// from Enum.Parse before any scene is built.
		if (args.Length > 0) Engine.language = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), args[0], true);
		AddScenes();
		Application.LoadLevel("splash");
		// This frame runs before the loop starts, so the splash scene is in place before the first
		// screen is printed.
		Engine.Frame();
		// Starting with an empty line makes the first pass skip the command and still run a frame
		// and print the screen before any input is read.
		string line = "";
		// The loop ends when input runs out, because ReadLine then gives null, or when the game
		// quits.
		while (line != null && !Application.isQuitting)
		{
			// Each command is followed by exactly one frame and then the printout, so effects that
			// wait for a frame show up at once. Such effects include a scene load, which
			// Engine.Frame carries out at the end of the frame, and a first Start.
			Command(line.Trim());
			Engine.Frame();
			Show();
			line = Console.ReadLine();
		}
	}

	/// <summary>Registers a builder for every scene the scripts load.</summary>
	public static void AddScenes()
	{
		// Scene names must match what the scripts ask Application.LoadLevel for.
		Engine.AddScene("splash", Splash);
		Engine.AddScene("menu", Menu);
		// The loading scene holds nothing but its Loading component.
		Engine.AddScene("loading", () => Add<Loading>("Loading", null));
		// Series 0 to 2 times events 0 to 3 gives twelve race scenes, named 0_0 to 2_3. All of
		// them build the same circular track.
		for (int s = 0; s < 3; s++)
		{
			for (int l = 0; l < 4; l++) Engine.AddScene(s + "_" + l, Race);
		}
	}

	//---------------------------------------------------------------------------

	static void Command(string line)
	{
		// The line is split into at most two parts: the command word, and everything after it as
		// one value, which may contain spaces.
		string[] words = line.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		// A blank line does nothing and is not echoed.
		if (words.Length == 0) return;
		Console.WriteLine("> " + line);
		string value = words.Length > 1 ? words[1] : null;
		try
		{
			// "wait 0.5" runs frames until half a second has passed, which is 30 frames at the
			// default 1/60 s frame. A key is pressed for the next frame only, and "tilt" sets only
			// the accelerometer's x. If wait, key or tilt has no value, it falls through to the
			// dotted check and is reported as unknown.
			if (words[0] == "wait" && value != null) Engine.Run(float.Parse(value, CultureInfo.InvariantCulture));
			else if (words[0] == "key" && value != null) Engine.PressKey(value);
			else if (words[0] == "tilt" && value != null) Engine.Tilt(float.Parse(value, CultureInfo.InvariantCulture));
			else if (words[0].Contains('.')) Call(words[0].Substring(0, words[0].IndexOf('.')), words[0].Substring(words[0].IndexOf('.') + 1), value);
			else Console.WriteLine("Unknown command: " + words[0]);
		}
		catch (Exception e)
		{
			// GetBaseException unwraps the TargetInvocationException thrown by reflection calls,
			// so the game's own message is printed. Parse and conversion errors also end up here
			// instead of stopping the loop.
			Console.WriteLine("Failed: " + e.GetBaseException().Message);
		}
	}

	/// <summary>
	/// A click, touch or slider change as Unity's UI makes it: a public method of a component of the
	/// object or of its parents, or a public field or property set; a button must be usable. A dotted
	/// member sets a field of a field, as the inspector does (gearbox.automatic).
	/// </summary>
	static void Call(string objectName, string member, string value)
	{
		// GameObject.Find sees active objects only, so a closed panel cannot be called. It can
		// still be passed as an argument through named.
		GameObject go = GameObject.Find(objectName);
		if (go == null)
		{
			Console.WriteLine("No active object " + objectName);
			return;
		}
		Button button = go.GetComponent<Button>();
		// Only the object itself is checked for a Button; the parents are not.
		if (button != null && !button.interactable)
		{
			Console.WriteLine(objectName + " is not usable");
			return;
		}
		// The object's own components are tried first, then each parent's in turn, and the first
		// component that has the member wins.
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			foreach (Component component in t.gameObject.GetComponents<Component>())
			{
				object target = component;
				string[] path = member.Split('.');
				// Every path segment but the last is read through public fields only. If a field
				// is missing, the value is null and the component is skipped. For
				// "gearbox.automatic" on a car, target becomes the VehicleController's gearbox
				// value.
				for (int i = 0; i + 1 < path.Length && target != null; i++) target = target.GetType().GetField(path[i])?.GetValue(target);
				if (target == null) continue;
				Type type = target.GetType();
				string last = path[path.Length - 1];
				// A method is matched by name and by argument count: none without a value, one
				// with a value. Among overloads, the first one GetMethods returns is chosen.
				MethodInfo method = type.GetMethods().FirstOrDefault(m => m.Name == last && m.GetParameters().Length == (value == null ? 0 : 1));
				if (method != null)
				{
					object result = method.Invoke(target, value == null ? null : new[] { Convert(value, method.GetParameters()[0].ParameterType) });
					// A non-void method's result is printed, so getters can be queried from the
					// console.
					if (method.ReturnType != typeof(void)) Console.WriteLine(result);
					return;
				}
				// If no method matches, a public field is set, or else a writable property. Both
				// need a value; without a member the next component is tried.
				FieldInfo field = type.GetField(last);
				PropertyInfo property = type.GetProperty(last);
				if (value != null && field != null) field.SetValue(target, Convert(value, field.FieldType));
				else if (value != null && property != null && property.CanWrite) property.SetValue(target, Convert(value, property.PropertyType));
				else continue;
				return;
			}
		}
		// This is reached only when no component on the object or on any of its parents had a
		// usable member.
		Console.WriteLine("No member " + member + " on " + objectName);
	}

	static object Convert(string value, Type type)
	{
		// Parameters that take a component or a GameObject expect an object name, looked up in
		// named so inactive objects work too. GetComponent gives null when that object lacks the
		// component.
		if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject))
		{
			GameObject go;
			if (!named.TryGetValue(value, out go)) throw new ArgumentException("No object " + value);
			return type == typeof(GameObject) ? go : go.GetComponent(type);
		}
		// Other types go through ChangeType with the invariant culture, so "0.5" parses with a dot
		// in any locale and "true" becomes a bool. A value that does not convert throws, and
		// Command prints that failure.
		return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
	}

	//---------------------------------------------------------------------------

	/// <summary>The scene, the music, every active object with a UI state, and in a race the cars and the standings.</summary>
	static void Show()
	{
		// Only the first Music object's AudioSource is reported; with none, the music shows as
		// "-".
		AudioSource music = Object.FindObjectsOfType<Music>().Select(m => m.GetComponent<AudioSource>()).FirstOrDefault();
		Console.WriteLine("[" + Application.loadedLevelName + "] music: " + (music != null && music.isPlaying ? music.clip.name + ", volume " + music.volume : "-") + (AudioListener.pause ? ", sound paused" : ""));

		// In a race, the nitro button's usability is reset from CanNitro before every printout.
		// From then on, Call refuses NitroButton commands while CanNitro is false.
		if (Nitro.instance) named["NitroButton"].GetComponent<Button>().interactable = Nitro.instance.CanNitro();

		// FindObjectsOfType returns active objects only, so closed panels and their children are
		// left out of the listing.
		foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
		{
			List<string> state = new List<string>();
			foreach (Component c in go.GetComponents<Component>())
			{
				if (c is Text) state.Add("\"" + ((Text)c).text + "\"");
				if (c is Button) state.Add(((Button)c).interactable ? "button" : "button (not usable)");
				if (c is Slider) state.Add("slider " + ((Slider)c).value);
				if (c is Toggle) state.Add(((Toggle)c).isOn ? "on" : "off");
				// Fill and alpha are printed to two decimals. The alpha is read from the Image's
				// canvasRenderer, not from its colour.
				if (c is Image) state.Add("image fill " + ((Image)c).fillAmount.ToString("0.00") + " alpha " + ((Image)c).canvasRenderer.GetAlpha().ToString("0.00"));
			}
			// Objects with none of these five components are not printed.
			if (state.Count > 0) Console.WriteLine("  " + go.name + ": " + string.Join(", ", state));
		}

		// GameManager exists only in race scenes, so the car lines and standings appear only
		// there.
		if (GameManager.instance)
		{
			// The player is listed first, then the bots in the order of botCars.
			foreach (VehicleController car in new[] { GameManager.player }.Concat(GameManager.bot))
			{
				Console.WriteLine("  " + car.name + " at " + car.transform.position + ", " + car.GetSpeed().ToString("0") + " km/h, gear " + car.gearbox.currentGear);
			}
			WayPointList list = WayPointList.instance;
			Console.WriteLine("  lap " + list.GetPlayerLap() + "/" + WayPointList.laps + ", place " + list.GetPlayerPos() + ", time " + list.GetPlayerTime().ToString("0.0") + ", nitro " + Nitro.instance.GetCharges());
		}
	}

	//---------------------------------------------------------------------------

	static GameObject Obj(string name, Transform parent, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		// Panels pass false here, so they are created closed.
		go.SetActive(active);
		named[name] = go;
		return go;
	}

	static T Add<T>(string name, Transform parent) where T : Component, new()
	{
		return Obj(name, parent).AddComponent<T>();
	}

	static Text Label(string name, Transform parent, string text)
	{
		Text label = Add<Text>(name, parent);
		label.text = text;
		return label;
	}

	static Camera CameraRig()
	{
		// The lookup is cleared when a new scene is built, so names from the scene before stop
		// resolving.
		named.Clear();
		Camera camera = Add<Camera>("MainCamera", Obj("CameraRig", null).transform);
		// The MainCamera tag is what Unity's Camera.main looks for.
		camera.tag = "MainCamera";
		return camera;
	}

	static void Splash()
	{
		CameraRig();
		GameObject music = Obj("Music", null);
		music.AddComponent<AudioSource>();
		// Clips 0 to 3 are the menu tune and one per series. They are clips that carry only a
		// name.
		music.AddComponent<Music>().clips = new[] { "menu", "series 1", "series 2", "series 3" }.Select(n => new AudioClip { name = n }).ToList();
		Add<Splash>("Splash", null).loadingLabel = Label("LoadingLabel", null, "");
	}

	//---------------------------------------------------------------------------

	/// <summary>A closed panel under the menu root; its own Text is its heading, translated when an id is given.</summary>
	static T Panel<T>(Transform root, string name, string heading, string id = null) where T : GenericPanel, new()
	{
		// Panels start inactive. Their heading Text is on the panel object itself, so Show prints
		// it once the panel opens.
		GameObject go = Obj(name, root, false);
		go.AddComponent<Text>().text = heading;
		if (id != null) go.AddComponent<SetLabelText>().stringID = id;
		return go.AddComponent<T>();
	}

	static Transform Anchor(string name, float x, float y, float z)
	{
		// An anchor is a root object at a fixed world position, such as MainAnchor at (0, 1, -5),
		// set as a panel's CameraPosition.
		Transform anchor = Obj(name, null).transform;
		anchor.position = new Vector3(x, y, z);
		return anchor;
	}

	static void Menu()
	{
		CameraRig();
		// The menu root starts inactive with every panel under it. The Logo's nextPanel refers to
		// this root.
		GameObject rootObject = Obj("Menu", null, false);
		Transform root = rootObject.transform;
		MenuRoot menu = rootObject.AddComponent<MenuRoot>();
		menu.BuySound = rootObject.AddComponent<AudioSource>();

		Logo logo = Add<Logo>("Logo", null);
		logo.logoSprite = logo.gameObject.AddComponent<Image>();
		logo.nextPanel = rootObject;

		Main main = Panel<Main>(root, "Main", "Main menu");
		main.CameraPosition = Anchor("MainAnchor", 0, 1, -5);
		ModeSelect mode = Panel<ModeSelect>(root, "ModeSelect", "Choose a mode");
		GenericPanel carSelect = Panel<GenericPanel>(root, "CarSelect", "Choose a car");
		TrackSelect trackSelect = Panel<TrackSelect>(root, "TrackSelect", "Choose a track");
		SeriesSelect series = Panel<SeriesSelect>(root, "SeriesSelect", "Career", "TID_CAREER");
		EventSelect events = Panel<EventSelect>(root, "EventSelect", "Events");
		EventInfo info = Panel<EventInfo>(root, "EventInfo", "Event");
		GenericPanel congratulations = Panel<GenericPanel>(root, "Congratulations", "Congratulations, the series is complete!");
		TopBar topBar = Panel<TopBar>(root, "TopBar", "");
		Settings settings = Panel<Settings>(root, "Settings", "Settings", "TID_SETTINGS");
		settings.CameraPosition = Anchor("SettingsAnchor", 5, 1, -5);
		HelpPopup help = Panel<HelpPopup>(root, "Help", "Help");
		Upgrade upgrade = Panel<Upgrade>(root, "Upgrade", "Upgrades", "TID_UPGRADES");
		// Congratulations and Help are marked as popups; the Warning panel gets the same flag
		// below.
		congratulations.isPopup = help.isPopup = true;

		// These links are how panels open one another.
		menu.MainPanel = main;
		menu.TopBar = mode.TopBar = topBar;
		menu.EventPanel = info;
		menu.CareerPanel = events;
		menu.SeriesPanel = mode.CareerPanel = series;
		menu.CongratulationsPanel = congratulations;
		mode.CarSelectPanel = carSelect;
		series.EventSelectPanel = events;
		events.EventPanel = info;
		// The back chain runs EventInfo, EventSelect, SeriesSelect, ModeSelect, Main. TrackSelect
		// goes back to CarSelect, as set at the end.
		info.BackPanel = events;
		events.BackPanel = series;
		series.BackPanel = mode;
		mode.BackPanel = main;

		// There is one stars label per series, in series order.
		series.StarsText = Enumerable.Range(1, 3).Select(i => Label("Series" + i + "Stars", series.transform, "")).ToArray();
		// Four event buttons, one per event of a series, each with three star images as children.
		events.events = Enumerable.Range(1, 4).Select(i =>
		{
			Button button = Add<Button>("Event" + i, events.transform);
			for (int j = 1; j <= 3; j++) Add<Image>("Star" + j, button.transform);
			return button;
		}).ToArray();
		info.headerText = Label("Header", info.transform, "");
		// Five place labels, matching the five entries of Career's coin table.
		info.coinsForPosText = Enumerable.Range(1, 5).Select(i => Label("Place" + i + "Coins", info.transform, "")).ToArray();
		info.scenarioImages = Enumerable.Range(1, 3).Select(i => Add<Image>("Series" + i + "Picture", info.transform).gameObject).ToArray();
		topBar.StarsText = Label("Stars", topBar.transform, "");
		topBar.CoinsText = Label("Coins", topBar.transform, "");
		settings.GyroToggle = Add<Toggle>("GyroToggle", settings.transform);
		settings.QualitySlider = Add<Slider>("QualitySlider", settings.transform);
		settings.MusicSlider = Add<Slider>("MusicSlider", settings.transform);
		settings.SoundSlider = Add<Slider>("SoundSlider", settings.transform);
		// The Warning panel sits under the menu root, not under Settings, but is held by Settings.
		settings.WarningPanel = Panel<GenericPanel>(root, "Warning", "Lower quality takes effect at once");
		settings.WarningPanel.isPopup = true;
		help.helpText = Label("HelpText", help.transform, "");
		// The three upgrades each get a bar, a button, a cost label and a coin image. Index i in
		// each list belongs to the same upgrade.
		upgrade.UpgradeBars = Enumerable.Range(1, 3).Select(i => Add<Image>("Upgrade" + i + "Bar", upgrade.transform)).ToList();
		upgrade.UpgradeButtons = Enumerable.Range(1, 3).Select(i => Add<Button>("Upgrade" + i, upgrade.transform)).ToList();
		upgrade.UpgradeCosts = Enumerable.Range(1, 3).Select(i => Label("Upgrade" + i + "Cost", upgrade.transform, "")).ToList();
		upgrade.CoinImages = Enumerable.Range(1, 3).Select(i => Add<Image>("Upgrade" + i + "Coin", upgrade.transform).gameObject).ToList();
		trackSelect.BackPanel = carSelect;
	}

	//---------------------------------------------------------------------------

	/// <summary>A point on the track's circle at the angle in degrees, moved out by offset.</summary>
	static Vector3 OnTrack(float angle, float offset)
	{
		float radians = angle * Mathf.Deg2Rad;
		// Angle 0 gives (40, 0, 0) and angle 90 gives (0, 0, 40). An offset of 8 at angle 0 gives
		// (48, 0, 0), the outer edge of the road.
		return new Vector3((float)Math.Cos(radians), 0, (float)Math.Sin(radians)) * (trackRadius + offset);
	}

	/// <summary>Facing along the track, which runs toward growing angles.</summary>
	static Quaternion Along(float angle)
	{
		// Turning forward (0, 0, 1) by -angle about up gives (-sin angle, 0, cos angle), the
		// direction of growing angle. At 0 that is (0, 0, 1), and at 90 it is (-1, 0, 0), which
		// are the tangents at (40, 0, 0) and (0, 0, 40).
		return Quaternion.Euler(0, -angle, 0);
	}

	static BoxCollider Box(string name, string tag, Transform parent, Vector3 position, Quaternion rotation, Vector3 size)
	{
		BoxCollider box = Add<BoxCollider>(name, parent);
		box.tag = tag;
		box.transform.position = position;
		box.transform.rotation = rotation;
		// The position and rotation are world values. The size goes into the transform's scale,
		// not into the collider's own size.
		box.transform.localScale = size;
		return box;
	}

	static void Race()
	{
		Camera camera = CameraRig();
		camera.gameObject.AddComponent<ScreenOverlay>();
		camera.gameObject.AddComponent<CameraFollow>();

		// A 200 by 200 slab one unit thick, centred at -0.5, so its top lies at y 0.
		Box("Ground", "ground", null, new Vector3(0, -0.5f, 0), Quaternion.identity, new Vector3(200, 1, 200));
		WayPointList list = Add<WayPointList>("WayPoints", null);
		for (int i = 0; i < wayPoints; i++)
		{
			// Gate i sits at 30 times i degrees. The walls are placed half a step (15 degrees)
			// further on, between the gates.
			float angle = 360f * i / wayPoints, half = 180f / wayPoints;
			// The gates are triggers 16 wide across the road, 4 high and 2 thick, centred on the
			// road's mid line. They are children of WayPoints in track order, 0 to 11.
			Box("WayPoint" + i, "Untagged", list.transform, OnTrack(angle, 0) + Vector3.up, Along(angle), new Vector3(roadWidth, 4, 2)).isTrigger = true;
			float inner = trackRadius - roadWidth / 2, outer = trackRadius + roadWidth / 2;
			// Each straight wall stands in for a 30-degree arc. Its chord is 2r sin 15°, about
			// 0.518 r, and the length of 0.53 r is slightly longer. For the inner wall, 32 × 0.53
			// = 16.96 against a chord of 16.56, so neighbouring segments overlap and leave no gap.
			Box("InnerWall" + i, "bound", null, OnTrack(angle + half, -roadWidth / 2) + Vector3.up, Along(angle + half), new Vector3(1, 2, inner * 0.53f));
			Box("OuterWall" + i, "bound", null, OnTrack(angle + half, roadWidth / 2) + Vector3.up, Along(angle + half), new Vector3(1, 2, outer * 0.53f));
		}

		Add<MeshFilter>("Skidmarks", null).gameObject.AddComponent<Skidmarks>();
		RotateObject flag = Add<RotateObject>("Flag", null);
		flag.axis = Vector3.up;
		// Equal minimum and maximum give the flag one fixed turning speed.
		flag.minSpeed = flag.maxSpeed = 90;
		Nitro nitro = Add<Nitro>("Nitro", null);
		// The nitro button is a child of Nitro and is registered as NitroButton, which Show uses.
		Add<Button>("NitroButton", nitro.transform);

		// Engine.Build wakes objects only after the builder returns, so playerCar and botCars are
		// filled by the time GameManager.Awake reads them. Because GameManager is created before
		// the cars, its Awake runs before theirs.
		GameManager manager = Add<GameManager>("GameManager", null);
		// The player starts at the back of the grid, 18 units behind the first gate and 3 out. The
		// bots form two rows of two at 6 and 12 units behind, at offsets of -3 and 3.
		manager.playerCar = Car("Player", -18, 3);
		manager.botCars = new[] { Car("Bot1", -6, -3), Car("Bot2", -6, 3), Car("Bot3", -12, -3), Car("Bot4", -12, 3) };
	}

	static AudioSource Sound(string name, Transform car)
	{
		return Obj(name, car).AddComponent<AudioSource>();
	}

	static ParticleSystem Particles(string name, Transform car)
	{
		return Obj(name, car).AddComponent<ParticleSystem>();
	}

	/// <summary>A car on the grid, behind the first waypoint by the given length of track and moved out by offset.</summary>
	static VehicleController Car(string name, float behind, float offset)
	{
		// behind is a length of arc, so dividing by the radius gives radians. For example, -6 / 40
		// = -0.15 rad, about -8.6 degrees, and -18 gives about -25.8 degrees.
		float angle = behind / trackRadius * Mathf.Rad2Deg;
		GameObject go = Obj(name, null);
		go.tag = "car";
		go.layer = LayerMask.NameToLayer("Car");
		// The car starts 0.6 above the ground's top.
		go.transform.position = OnTrack(angle, offset) + Vector3.up * 0.6f;
		go.transform.rotation = Along(angle);
		go.AddComponent<Rigidbody>().mass = 500;
		BoxCollider box = go.AddComponent<BoxCollider>();
		// The collider spans 1.6 across, 3 long, and from 0.1 to 0.7 above the car's origin.
		box.center = new Vector3(0, 0.4f, 0);
		box.size = new Vector3(1.6f, 0.6f, 3);

		VehicleController car = go.AddComponent<VehicleController>();
		car.body = new VehicleBody
		{
			centerOfMass = Obj(name + "CenterOfMass", go.transform).transform,
			steer = 10,
			steerSpeed = 20,
			motor = 100,
			maxSpeed = 120,
			flightStabilizer = 1,
			forwardFriction = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.05f, 1)),
			sidewaysFriction = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.02f, 1))
		};
		car.engine = new VehicleEngine { minRPM = 1000, maxRPM = 6000, rpm = 1000, rpmAdd = 8000, engineSound = Sound(name + "EngineSound", go.transform) };
		// Three forward gears and one reverse. The gearbox shifts up at 5000 rpm and down at 2000,
		// inside the engine's 1000 to 6000 range.
		car.gearbox = new VehicleGearbox { forwardGearRatios = new[] { 16f, 11f, 8f }, reverseGearRatios = new[] { 16f }, gearUpRPM = 5000, gearDownRPM = 2000, gearChangeDelay = 0.2f };
		car.dustParticle = Particles(name + "Dust", go.transform);
		car.nitroParticle = Particles(name + "NitroFlame", go.transform);
		car.sparksParticle = Particles(name + "Sparks", go.transform);
		car.driftSound = Sound(name + "DriftSound", go.transform);
		car.nitroSound = Sound(name + "NitroSound", go.transform);
		car.crashSound = Sound(name + "CrashSound", go.transform);

		// The drive forms a tree. The chassis differential's left and right hold the front and
		// rear axle differentials, and each of those holds its own two wheels.
		VehicleDifferential chassis = Add<VehicleDifferential>(name + "Chassis", go.transform);
		chassis.differentialLock = 1;
		chassis.left = Axle(car, name + "Front", 1.1f, false);
		chassis.right = Axle(car, name + "Rear", -1.1f, true);
		car.chassis = chassis;
		return car;
	}

	static VehicleDifferential Axle(VehicleController car, string name, float z, bool rear)
	{
		VehicleDifferential axle = Add<VehicleDifferential>(name, car.transform);
		axle.differentialLock = 0.5f;
		axle.stabilizer = 5;
		// The wheels sit 0.7 either side of the centre, a track of 1.4, at z 1.1 for the front
		// axle and -1.1 for the rear.
		axle.left = Wheel(car, axle, name + "Left", new Vector3(-0.7f, 0, z), rear);
		axle.right = Wheel(car, axle, name + "Right", new Vector3(0.7f, 0, z), rear);
		return axle;
	}

	static VehicleWheel Wheel(VehicleController car, VehicleDifferential axle, string name, Vector3 position, bool rear)
	{
		VehicleWheel wheel = Add<VehicleWheel>(name, axle.transform);
		wheel.transform.localPosition = position;
		wheel.vehicle = car;
		wheel.wheelRadius = 0.35f;
		wheel.suspensionDistance = 0.3f;
		wheel.spring = 20;
		wheel.damper = 100;
		// The front wheels steer up to 30 while the rear ones drive and take the handbrake; all
		// four brake.
		wheel.steer = rear ? 0 : 30;
		wheel.motor = rear;
		wheel.brake = true;
		wheel.handbrake = rear;
		wheel.vehicleFriction = new VehicleFriction { forwardFriction = 6, sidewaysFriction = 5, rollingFriction = 0.02f };
		// The visual is an empty child object of the wheel.
		wheel.visual = Obj(name + "Visual", wheel.transform).transform;
		wheel.skidmarkWidth = 0.3f;
		return wheel;
	}
}
