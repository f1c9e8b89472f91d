/*
 * Tests the race scene: car physics parts, player input, bots, waypoints, finishing rewards and
 * the effects around them. Most tests start a race with Game.Race(seconds), which runs the scene
 * for that long, and then change positions, input or time through Engine before checking the
 * outcome. Parts whose behaviour can be tested alone (gearbox, differential, skidmarks, rotating
 * objects) are created directly or through Engine.Build, so no full race is needed. The Side class
 * stands in as both halves of an axle and records what the differential passes to it.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class RaceTests
{
	/// <summary>A chassis side that records what it is given and reports set values.</summary>
	public class Side : VehicleChassis
	{
		/// <summary>
		/// stabilizerDistance starts at -1 so the test can tell whether Stabilizer was called at
		/// all.
		/// </summary>
		public float rpm, forward, ground, distance, stabilizerDistance = -1;
		public int grounded = 1;

		public override void SetRPM(float value) { rpm = value; }
		public override void SetSteer(float value) { }
		public override void Brake(float value) { }
		public override void Handbrake(bool value) { }
		public override void Stabilizer(float power, float distance) { stabilizerDistance = distance; }
		public override float GetDifferenceVelocity() { return 0; }
		public override float GetForwardValue() { return forward; }
		public override float GetSidewaysValue() { return 0; }
		public override float GetEngineFeedback() { return 0; }
		public override float GetRollingFriction() { return 0; }
		public override float GetGroundRPM() { return ground; }
		public override float GetSuspensionDistance() { return distance; }
		public override int GroundCount() { return grounded; }
	}

	static Quaternion Facing(Vector3 direction)
	{
		// Atan2(x, z) turns a direction on the ground plane into a yaw around Y. For example (1,
		// 0, 0) gives 90 degrees, so the car's forward axis points along that direction.
		return Quaternion.Euler(0, (float)Math.Atan2(direction.x, direction.z) * Mathf.Rad2Deg, 0);
	}

	[Fact]
	public void RaceHoldsTheNamedCarsUntilGoGoGoAfterThreeSeconds()
	{
		Game.Fresh();
		// 2.8 s is before the three-second start, so every car must still be at rest and the flag
		// must not have started.
		VehicleController player = Game.Race(2.8f);
		RotateObject flag = Game.Get<RotateObject>("Flag");

		Assert.Equal("Player", player.name);
		Assert.False(player.isBot);
		Assert.True(GameManager.bot.All(b => b.isBot));
		// The player starts with three nitro charges.
		Assert.Equal(3, Nitro.instance.GetCharges());
		Assert.All(GameManager.bot.Concat(new[] { player }), c => Assert.InRange(c.GetRigidbody().velocity.magnitude, 0, 0.1f));
		Assert.False(flag.started);

		Engine.Run(1);
		Assert.True(flag.started);
		Assert.True(player.GetSpeed() > 1);
	}

	[Fact]
	public void PlayerDrivesOnThrottleSteersByTouchAndReversesByTheBackTouch()
	{
		Game.Fresh();
		VehicleController player = Game.Race(6);
		Assert.True(player.GetSpeed() > 15);
		Assert.Equal(4, player.chassis.GroundCount());
		Assert.InRange(player.transform.position.y, 0.5f, 0.7f);

		float yaw = Game.Yaw(player);
		player.TouchLeft();
		Engine.Run(1.5f);
		// Adding 540, taking modulo 360 and subtracting 180 folds the yaw change into -180..180.
		// For example a raw change of 350 gives 890 % 360 - 180 = -10. Steering left should turn
		// the car by 10 to 90 degrees in the negative direction.
		Assert.InRange((Game.Yaw(player) - yaw + 540) % 360 - 180, -90, -10);

		player.TouchUpLeft();
		// The left touch is released before the back touch, so braking alone decides the move into
		// reverse gear -1.
		player.TouchBack();
		Engine.Run(5);
		Assert.True(player.GetSpeed() < -1);
		Assert.Equal(-1, player.gearbox.currentGear);
	}

	[Fact]
	public void TiltSteersOnlyWithTheGyroSetting()
	{
		Game.Fresh();
		VehicleController player = Game.Race(3.2f);
		player.TouchRight();
		// Without the gyro setting, tilt is ignored and the right touch gives input 1.
		Engine.Tilt(-0.3f);
		Assert.Equal(1, player.GetInputX());

		PlayerPrefs.SetInt("Gyro", 1);
		// With the gyro on, a tilt of -0.3 gives -0.6, so tilt is doubled. At -0.8 the input stops
		// at -1 instead of -1.6.
		Assert.Equal(-0.6f, player.GetInputX(), 3);
		Engine.Tilt(-0.8f);
		Assert.Equal(-1, player.GetInputX());
		// Tilt goes back to 0 so later tests do not start with a tilted device.
		Engine.Tilt(0);
	}

	[Fact]
	public void AutomaticGearsGoUpAndDownAndReverseRunsBackward()
	{
		Game.Fresh();
		VehicleGearbox gearbox = new VehicleGearbox { forwardGearRatios = new[] { 3f, 2f }, reverseGearRatios = new[] { 4f }, gearChangeDelay = 0.1f };

		gearbox.SetForward();
		// At 7000 revs the gearbox climbs to top gear 2, and GetRPM divides by its ratio: 7000 / 2
		// = 3500.
		for (int i = 0; i < 60; i++) gearbox.Update(7000, 1);
		Assert.Equal(2, gearbox.currentGear);
		Assert.Equal(3500, gearbox.GetRPM());

		for (int i = 0; i < 120; i++) gearbox.Update(1000, 1);
		Assert.Equal(1, gearbox.currentGear);
		// With revs at 1000 and no throttle, the gearbox drops to neutral and reports 0 RPM.
		for (int i = 0; i < 60; i++) gearbox.Update(1000, 0);
		Assert.True(gearbox.IsNeutral());
		Assert.Equal(0, gearbox.GetRPM());

		gearbox.SetReverse();
		for (int i = 0; i < 60; i++) gearbox.Update(2000, -1);
		Assert.Equal(-1, gearbox.currentGear);
		// Reverse divides by the reverse ratio and flips the sign: 2000 / 4 gives -500.
		Assert.Equal(-500, gearbox.GetRPM());
	}

	[Fact]
	public void ManualGearsChangeOnlyByKey()
	{
		Game.Fresh();
		VehicleController player = Game.Race(1);
		// With automatic shifting off, a second of driving must leave the car in neutral gear 0.
		player.gearbox.automatic = false;
		Engine.Run(1);
		Assert.Equal(0, player.gearbox.currentGear);

		// q shifts up and z shifts down, each read on the next frame.
		Engine.PressKey("q");
		Engine.Frame();
		Assert.Equal(1, player.gearbox.currentGear);
		Engine.Run(0.6f);
		Engine.PressKey("z");
		Engine.Frame();
		Assert.Equal(0, player.gearbox.currentGear);

		// Revs between the shift points do not hold back a key.
		Engine.Run(0.3f);
		player.engine.rpm = 3000;
		Engine.PressKey("q");
		Engine.Frame();
		Assert.Equal(1, player.gearbox.currentGear);
	}

	[Fact]
	public void DifferentialSplitsTheDriveByLockAndGripAndHoldsTheRoll()
	{
		Game.Fresh();
		VehicleDifferential differential = null;
		Side left = null, right = null;
		Engine.Build(() =>
		{
			GameObject go = new GameObject("Axle");
			differential = go.AddComponent<VehicleDifferential>();
			differential.left = left = go.AddComponent<Side>();
			differential.right = right = go.AddComponent<Side>();
		});

		differential.differentialLock = 0.5f;
		left.forward = 2;
		left.ground = 140;
		differential.SetRPM(100);
		// With lock 0.5 and a faster left side, the input of 100 is split 120 to 80. The total
		// stays 200.
		Assert.Equal(new[] { 120f, 80f }, new[] { left.rpm, right.rpm });
		differential.SetRPM(0);
		Assert.Equal(new[] { 0f, 0f }, new[] { left.rpm, right.rpm });
		differential.differentialLock = 1;
		differential.gearRatio = 2;
		// With a full lock, both sides get the input times the gear ratio: 100 × 2 = 200.
		differential.SetRPM(100);
		Assert.Equal(new[] { 200f, 200f }, new[] { left.rpm, right.rpm });
		differential.right = null;
		differential.differentialLock = 0.5f;
		// Without a right side, the whole drive goes to the left: 50 × 2 = 100.
		differential.SetRPM(50);
		Assert.Equal(100, left.rpm);
		differential.right = right;

		differential.stabilizer = 5;
		left.distance = 0.2f;
		right.distance = 0.4f;
		Engine.Frame();
		// Each side's stabilizer receives the other side's suspension distance.
		Assert.Equal(new[] { 0.4f, 0.2f }, new[] { left.stabilizerDistance, right.stabilizerDistance });
		left.stabilizerDistance = -1;
		// With the right wheel off the ground, the left side must not get a stabilizer call, which
		// the reset to -1 shows.
		right.grounded = 0;
		Engine.Frame();
		Assert.Equal(-1, left.stabilizerDistance);
	}

	[Fact]
	public void WheelsCarryTheCarGripAndLoseTheGroundInTheAir()
	{
		Game.Fresh();
		VehicleController player = Game.Race(2);
		VehicleWheel wheel = Game.Get<VehicleWheel>("PlayerRearLeft");

		Assert.InRange(wheel.GetSuspensionDistance(), 0.1f, 0.15f);
		wheel.SetRPM(1000);
		// Spinning the wheel faster than the ground gives a negative forward value, and the engine
		// feedback reports the same value.
		Assert.True(wheel.GetForwardValue() < 0);
		Assert.Equal(wheel.GetForwardValue(), wheel.GetEngineFeedback());
		wheel.Brake(1);
		wheel.SetRPM(1000);
		Assert.InRange(wheel.GetDifferenceVelocity(), -0.1f, 0.1f);
		wheel.Handbrake(true);
		wheel.SetRPM(1000);
		Assert.InRange(wheel.GetDifferenceVelocity(), -0.1f, 0.1f);

		// Lifting the car 5 units takes the wheels off the ground, so there is no contact and no
		// rolling friction.
		player.transform.position += Vector3.up * 5;
		Engine.Frame();
		Assert.Equal(0, wheel.GroundCount());
		Assert.Equal(0, wheel.GetRollingFriction());
	}

	[Fact]
	public void FlightStabilizerLevelsTheCarInTheAir()
	{
		Game.Fresh();
		VehicleController player = Game.Race(1);
		player.transform.position += Vector3.up * 20;
		player.transform.rotation = player.transform.rotation * Quaternion.Euler(0, 0, 20);
		Engine.Run(0.2f);

		Assert.False(player.IsGround());
		// The car is rolled 20 degrees around its forward axis in the air. Angular velocity along
		// the forward axis that points against that roll means the stabilizer is levelling it.
		Assert.True(Vector3.Dot(player.GetRigidbody().angularVelocity, player.transform.forward) < 0);
	}

	[Fact]
	public void BotsDriveLapsAndEaseBehindACar()
	{
		Game.Fresh();
		Game.Race(20);
		WayPointList list = WayPointList.instance;
		// After 20 s every bot should be between waypoints 3 and 9, and 31 to 49 units from the
		// origin.
		Assert.All(GameManager.bot, b => Assert.InRange(Array.IndexOf(list.points, b.GetWayPoint()), 3, 9));
		Assert.All(GameManager.bot, b => Assert.InRange(b.transform.position.magnitude, 31, 49));

		VehicleController bot = GameManager.bot[0];
		// Bot throttle is expected to be 1.02 minus 0.01 times the player's place. A car 3 units
		// ahead of the bot cuts that to 0.5.
		Assert.Equal(1.02f - 0.01f * list.GetPlayerPos(), bot.GetInputY(), 4);
		GameManager.player.transform.position = bot.transform.TransformPoint(new Vector3(0, 0, 3));
		Assert.Equal(0.5f, bot.GetInputY());
	}

	[Fact]
	public void WayPointsCountLapsAndPlaceThePlayer()
	{
		Game.Fresh();
		Game.Race(0.1f);
		WayPointList list = WayPointList.instance;
		// The player starts fifth. The race time starts at -3, so 0.1 s in it reads about -2.9.
		Assert.Equal(5, list.GetPlayerPos());
		Assert.Equal(1, list.GetPlayerLap());
		Assert.InRange(list.GetPlayerTime(), -3, -2.8f);

		// Thirteen waypoints make one lap, so the player reaches lap 2 and takes the lead.
		for (int i = 0; i < 13; i++) list.NextWayPoint("Player");
		Assert.Equal(13, list.GetPlayerWayPoint());
		Assert.Equal(2, list.GetPlayerLap());
		Assert.Equal(1, list.GetPlayerPos());

		Engine.Frame();
		// Thirteen waypoints only bring Bot2 level with the player, who stays first. The
		// fourteenth puts Bot2 ahead.
		for (int i = 0; i < 13; i++) list.NextWayPoint("Bot2");
		Assert.Equal(1, list.GetPlayerPos());
		list.NextWayPoint("Bot2");
		Assert.Equal(2, list.GetPlayerPos());
	}

	[Fact]
	public void CareerFinishPaysTheCoinsAndStarsAndOpensTheNextEvent()
	{
		Game.Fresh();
		ModeSelect.currentMode = ModeSelect.CareerMode;
		Career.currentScenario = 1;
		Career.currentLevel = 0;
		Game.Race(0.1f);
		// Thirty-seven waypoints finish the race in first place, which pays GetCoinsForPos(1) =
		// 100 and three stars.
		for (int i = 0; i < 37; i++) WayPointList.instance.NextWayPoint("Player");

		Assert.Equal(100, Career.GetCoins());
		Assert.Equal(3, Career.GetStars(1, 0));
		// About six seconds after the finish the menu returns on the next event, EventInfo for
		// level 1.
		Engine.Run(6.5f);
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Equal(1, Career.currentLevel);
		Assert.True(Game.Active("EventInfo"));
	}

	[Fact]
	public void FinishKeepsTheBestStarsPaysNoneInQuickRaceAndNoStarBelowThird()
	{
		Game.Fresh();
		ModeSelect.currentMode = ModeSelect.CareerMode;
		Career.currentScenario = Career.currentLevel = 0;
		Career.SetStars(0, 0, 3);
		Game.Race(0.1f);
		// Finishing right away leaves the player fifth, which pays 10 coins. The earlier three
		// stars are kept, and no new star is awarded.
		GameManager.instance.Finish();
		Assert.Equal(10, Career.GetCoins());
		Assert.Equal(3, Career.GetStars(0, 0));

		Engine.Run(6.5f);
		// With no star earned, the next event does not open: the menu returns to EventSelect at
		// level 0.
		Assert.True(Game.Active("EventSelect"));
		Assert.Equal(0, Career.currentLevel);

		ModeSelect.currentMode = ModeSelect.QuickRaceMode;
		Game.Race(0.1f);
		GameManager.instance.Finish();
		// Quick race pays nothing, so coins stay at 10, and the menu loads after just over a
		// second.
		Assert.Equal(10, Career.GetCoins());
		Engine.Run(1.2f);
		Assert.Equal("menu", Application.loadedLevelName);
	}

	[Fact]
	public void NitroPushesWidensTheViewAndShowsTheOverlayForSixSeconds()
	{
		Game.Fresh();
		VehicleController player = Game.Race(3.5f);
		Nitro nitro = Nitro.instance;
		ScreenOverlay overlay = Camera.main.GetComponent<ScreenOverlay>();
		float speed = player.GetSpeed();

		Assert.True(nitro.CanNitro());
		nitro.StartNitro();
		Assert.False(nitro.CanNitro());
		Assert.Equal(2, nitro.GetCharges());
		// Nitro uses a charge and widens the view from 60 to 70.
		Assert.Equal(70, Camera.main.fieldOfView);
		Assert.True(player.nitroParticle.isPlaying);
		Engine.Run(1);
		Assert.Equal(1, overlay.intensity);
		Assert.True(player.GetSpeed() > speed + 15);

		// About 6 s after the start the view is back to 60, the particles stop and nitro is
		// available again.
		Engine.Run(5.1f);
		Assert.Equal(60, Camera.main.fieldOfView);
		Assert.False(player.nitroParticle.isPlaying);
		Assert.True(nitro.CanNitro());
	}

	[Fact]
	public void BotsBoostWhileThePlayerLeadsAndAreCutShortWhenNot()
	{
		Game.Fresh();
		Game.Race(0.1f);
		WayPointList list = WayPointList.instance;
		// The player is five waypoints ahead, and after ten seconds every bot should be boosting.
		for (int i = 0; i < 5; i++) list.NextWayPoint("Player");
		Engine.Run(10.1f);
		Assert.All(GameManager.bot, b => Assert.True(b.nitroParticle.isPlaying));

		// Once Bot1 is eight waypoints in, past the player's five, the boost is expected to be cut
		// within about four seconds.
		for (int i = 0; i < 8; i++) list.NextWayPoint("Bot1");
		Engine.Run(4.1f);
		Assert.All(GameManager.bot, b => Assert.False(b.nitroParticle.isPlaying));
	}

	[Fact]
	public void HittingAWallTurnsTheCarWithSparksAndACrash()
	{
		Game.Fresh();
		VehicleController player = Game.Race(3.1f);
		Transform wall = GameObject.Find("OuterWall0").transform;
		Vector3 outward = wall.position.normalized;
		// The car is put 3 units inside the wall at wheel height, aimed slightly along it, and
		// driven at 8 units per second.
		player.transform.position = new Vector3(wall.position.x, 0.6f, wall.position.z) - outward * 3;
		player.transform.rotation = Facing(outward + wall.forward * 0.3f);
		player.GetRigidbody().velocity = player.transform.forward * 8;
		float yaw = Game.Yaw(player);

		Engine.Run(0.5f);
		Assert.True(player.crashSound.isPlaying);
		Assert.True(player.sparksParticle.particleCount > 0);
		Assert.True(Math.Abs(Mathf.Abs(Game.Yaw(player) - yaw) % 360) > 10);
	}

	[Fact]
	public void CarsThatTouchArePushedApartAndThePlayerRevsDrop()
	{
		Game.Fresh();
		VehicleController player = Game.Race(8);
		VehicleController bot = GameManager.bot[3];
		// The bot is set 1.5 units ahead with the player's rotation and velocity, so the two cars
		// overlap at once.
		bot.transform.position = player.transform.TransformPoint(new Vector3(0, 0, 1.5f));
		bot.transform.rotation = player.transform.rotation;
		bot.GetRigidbody().velocity = player.GetRigidbody().velocity;
		float rpm = player.engine.rpm;

		Engine.Run(0.1f);
		Vector3 apart = bot.transform.position - player.transform.position;
		// A positive relative velocity along the separation means the cars are moving apart. The
		// player's revs must also drop from the contact.
		Assert.True(Vector3.Dot(bot.GetRigidbody().velocity - player.GetRigidbody().velocity, apart) > 1);
		Assert.True(player.engine.rpm < rpm);
	}

	[Fact]
	public void BrakingHardLeavesSkidmarks()
	{
		Game.Fresh();
		VehicleController player = Game.Race(6.5f);
		Mesh mesh = Game.Get<MeshFilter>("Skidmarks").mesh;
		Assert.Empty(mesh.vertices);

		player.TouchBack();
		Engine.Run(0.3f);
		Assert.NotEmpty(mesh.vertices);
		Assert.True(player.driftSound.volume > 0);
		// Each skid quad has four vertices and two triangles, which is six indices per four
		// vertices.
		Assert.Equal(mesh.vertices.Length / 4 * 6, mesh.triangles.Length);
	}

	[Fact]
	public void SkidmarkStripsChainAndTheRingKeepsTheLast2048()
	{
		Game.Fresh();
		Skidmarks marks = null;
		Engine.Build(() => marks = new GameObject("Marks").AddComponent<MeshFilter>().gameObject.AddComponent<Skidmarks>());
		Mesh mesh = marks.GetComponent<MeshFilter>().mesh;

		// A negative intensity adds no mark and returns -1.
		Assert.Equal(-1, marks.AddSkidMark(Vector3.zero, Vector3.up, -0.5f, -1, 1));
		int first = marks.AddSkidMark(Vector3.zero, Vector3.up, 2, -1, 1);
		int second = marks.AddSkidMark(Vector3.forward, Vector3.up, 0.5f, first, 1);
		Engine.Frame();
		Assert.Equal(new[] { 0, 1 }, new[] { first, second });
		Assert.Equal(4, mesh.vertices.Length);
		// An intensity of 2 is clamped to an alpha of 1. A width of 1 places the vertices 0.5
		// units to each side of the mark.
		Assert.Equal(new[] { 1f, 0.5f }, new[] { mesh.colors[0].a, mesh.colors[2].a });
		Assert.Equal(new[] { -0.5f, 0.5f }, new[] { mesh.vertices[2].x, mesh.vertices[3].x });

		int last = second;
		for (int i = 0; i < 2100; i++) last = marks.AddSkidMark(new Vector3(0, 0, i + 2), Vector3.up, 0.5f, last, 1);
		Engine.Frame();
		// Indices keep counting past the buffer (2101 after 2102 marks), but the mesh is expected
		// to hold 2046 quads of four vertices.
		Assert.Equal(2101, last);
		Assert.Equal(2046 * 4, mesh.vertices.Length);
	}

	[Fact]
	public void EngineSoundFollowsRevsAndFadesWithDistanceFromThePlayer()
	{
		Game.Fresh();
		VehicleController player = Game.Race(6);
		AudioSource engine = player.engine.engineSound;
		VehicleController bot = GameManager.bot[0];
		bot.transform.position = player.transform.position + Vector3.right * 30;
		Engine.Frame();

		Assert.True(engine.isPlaying);
		Assert.Equal(1, engine.volume);
		// The pitch is expected to be 0.5 plus the share of maximum RPM, checked to one decimal
		// place.
		Assert.Equal(0.5f + player.engine.rpm / player.engine.maxRPM, engine.pitch, 1);
		// A bot 30 units from the player must be silent. Only the player's nitro sound may be
		// heard.
		Assert.Equal(0, bot.engine.engineSound.volume);

		Nitro.instance.StartNitro();
		Engine.Run(0.5f);
		Assert.True(player.nitroSound.volume > 0.9f);
		Assert.Equal(0, bot.nitroSound.volume);
	}

	[Fact]
	public void RaceCameraFollowsBehindAndAboveThePlayer()
	{
		Game.Fresh();
		VehicleController player = Game.Race(5);
		CameraFollow follow = CameraFollow.instance;
		Transform target = player.transform;

		// The camera should sit distance behind the car and height above it, with the same
		// rotation as the car.
		Vector3 expected = target.position - target.forward * follow.distance + Vector3.up * follow.height;
		Assert.True(Vector3.Distance(expected, follow.transform.position) < 0.01f);
		Assert.Equal(target.rotation, follow.transform.rotation);
	}

	[Fact]
	public void RotateObjectSpinsAfterGoGoGoAndResetsOnDisable()
	{
		Game.Fresh();
		Game.Race(2.9f);
		Transform flag = GameObject.Find("Flag").transform;
		Assert.Equal(0, flag.localEulerAngles.y, 3);

		Engine.Run(1.1f);
		// The race starts at 3 s, so at 4 s the flag has spun for about a second and should be
		// between 85 and 105 degrees.
		Assert.InRange(flag.localEulerAngles.y, 85, 105);

		flag.GetComponent<RotateObject>().resetOnDisable = true;
		// With resetOnDisable set, disabling the object zeroes the angle and clears started.
		flag.gameObject.SetActive(false);
		Assert.Equal(0, flag.localEulerAngles.y, 3);
		Assert.False(flag.GetComponent<RotateObject>().started);
	}

	[Fact]
	public void RotateObjectWithAnIntervalTurnsInSteps()
	{
		Game.Fresh();
		RotateObject spinner = null;
		Engine.Build(() =>
		{
			spinner = new GameObject("Spinner").AddComponent<RotateObject>();
			spinner.axis = Vector3.up;
			spinner.minSpeed = spinner.maxSpeed = 90;
			spinner.interval = 0.5f;
		});
		Engine.Frame();
		// GoGoGo is sent by hand to start the spinner outside a race. RequireReceiver makes the
		// call fail if no component handles it.
		spinner.SendMessage("GoGoGo", SendMessageOptions.RequireReceiver);

		Engine.Run(0.45f);
		// With an interval of 0.5 s, the spinner does not move for the first 0.45 s. Just after
		// 0.5 s it jumps by one step of 90 × 0.5 = 45 degrees.
		Assert.Equal(0, spinner.transform.localEulerAngles.y, 3);
		Engine.Run(0.1f);
		Assert.Equal(45, spinner.transform.localEulerAngles.y, 1);
	}
}
