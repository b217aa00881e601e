/*
 * Runs one vehicle (a car, tank, jet or boat, chosen by the type string) as a Unity MonoBehaviour.
 * Awake and Start find scene objects and build wheel colliders, gear tables and skidmark emitters.
 * Each Update either reads player keys or steers an AI toward a path point five ahead, and it also
 * manages health, turbo, water and lap state. FixedUpdate turns throttle and steer into rigidbody
 * forces through CalculateEnginePower, ApplyThrottle and ApplySteering. Damage goes through
 * addHealth, which calls explode at zero; explode starts a countdown that Update runs down before
 * revive and gotoCheckpoint respawn the vehicle. Lap progress comes from updatePathPos walking
 * Game.paths.points and from finish-box triggers, and nonzero counters such as cFreezeMode,
 * cJumpLock and cShowHealth act as flags.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Car : MonoBehaviour {
	/// <summary>
	/// Scene Game object found in Awake; Update and FixedUpdate return at once while it is null,
	/// and most decisions read its mode, multiplayerMode, water and unlockLevel.
	/// </summary>
	private Game g;

	public bool isPlayer;

	public bool isPickUp;

	// type---------------
	public string type = "car";

	/// <summary>
	/// Above 0 means the object has a Rigidbody and wheels to drive. At 0, FixedUpdate stops after
	/// the camera checks, and death and revival go out as SendMessage calls. Values 2 and 5 get
	/// small, raised wheel colliders with long suspension, and 4 lowers maxAngVel for cars. The
	/// number is also part of the team material name in assignTeam.
	/// </summary>
	public int carTypeNum = 1;

	/// <summary>
	/// Multiplies the turn rate in ApplySteering, for wheeled vehicles and tanks alike.
	/// </summary>
	public float handlingCoef = 1f;

	public MeshRenderer[] colorRenderers;

	private bool dbMode;

	/// <summary>
	/// Base AI throttle factor; setID raises it by rank and unlock level and caps it at 2, and
	/// Update starts each AI frame's throttleCoef from it.
	/// </summary>
	private float enemySpeedCoef = 0.35f;

	/// <summary>
	/// Scales the AI goal angle (range -1..1) into steer, so a goal 45 degrees off (angle 0.25)
	/// gives steer 1.
	/// </summary>
	private float enemySteerCoef = 4f;

	/// <summary>
	/// How strongly sharp turns cut AI speed: a goal angle of 0.25 removes 0.3 from throttleCoef.
	/// </summary>
	private float enemySlowTurnsCoef = 1.2f;
	[HideInInspector]
	public bool enemyIsFinished;

	/// <summary>
	/// Scales the self-righting torque ApplySteering adds from the vehicle's pitch and roll.
	/// </summary>
	private float pUprightSpringCoef = 8f;

	public int surfaceIndex;

	/// <summary>
	/// Current lap, starting at 1; newLap increments it and finishes once it passes g.totalLaps.
	/// </summary>
	public int pCurLap = 1;

	/// <summary>
	/// Index of the nearest path point, moved forward one step at a time by getPathNum.
	/// </summary>
	public int pCurPathNum;

	/// <summary>
	/// Counts forward steps along the path this lap; the finish box only counts a lap after more
	/// than half the points, and stuck detection waits until it passes 3.
	/// </summary>
	public int pcPathsMetCurLap;

	/// <summary>
	/// Path point the AI steers toward, kept five ahead of pCurPathNum by updatePathPos.
	/// </summary>
	private int pGoalPathNum = 5;

	private bool pFinished;
	// speed/miles
	public float topMph;
	// icons/displays
	public GameObject turboMeter;

	/// <summary>
	/// Travel of the turbo meter graphic: an empty tank sits at this z and a full one at 0.
	/// </summary>
	public int turboMeterZ = 7;

	/// <summary>
	/// Turbo juice burned per second while boosting; a full tank of 100 lasts about 3.3 seconds.
	/// </summary>
	public float turboJuiceBurnRate = 30f;

	/// <summary>
	/// Juice regained per second while not boosting, so refilling from empty takes 20 seconds.
	/// </summary>
	public float turboJuiceRechargeRate = 5f;

	/// <summary>
	/// Extra multiplier on drive force while turbo is active.
	/// </summary>
	public float turboThrottleCoef = 1.5f;

	public float armorCoef = 1f;

	/// <summary>
	/// Turbo fuel in the range 0 to 100; boosting can only start above 20.
	/// </summary>
	private float turboJuice = 100f;

	public bool muTurboActive;

	private GameObject healthBar;

	private Transform healthBarGreenTF;

	/// <summary>
	/// Hit points, 0 to 100; reaching 0 through addHealth makes the vehicle explode.
	/// </summary>
	public float health = 100f;

	/// <summary>
	/// Health regained per second in Update; Start sets 5 for cars and 1 for tanks.
	/// </summary>
	private int healthRegenRate = 5;

	/// <summary>
	/// Fixed steps the health bar stays visible after damage; FixedUpdate counts it down and hides
	/// the bar at 0.
	/// </summary>
	private int cShowHealth;

	/// <summary>
	/// Frames left before a dead vehicle revives and respawns; Update lowers it by one per frame
	/// because the int cast drops the fraction of deltaTime.
	/// </summary>
	private int cGotoCheckpoint;
	[HideInInspector]
	public int cHideMe;
	[HideInInspector]
	public bool isActive = true;

	/// <summary>
	/// Update frames spent more than 5 units below waterY; the splash plays only on frame 1.
	/// </summary>
	private int isUnderWater;

	/// <summary>
	/// Fixed steps spent below waterY; boat buoyancy and driving depend on it being nonzero.
	/// </summary>
	private int isOnWater;

	private int cResetToTrackLock;

	/// <summary>
	/// Distance from the current path point beyond which getPathNum resets the car onto the track.
	/// </summary>
	private int maxDistToTrack = 300;
	// sounds/effects
	public AudioClip snd_Splash;

	public AudioClip snd_Explode;

	public AudioClip snd_Jump;

	public AudioClip snd_Boost;

	public AudioClip snd_ThrustPowerdown;

	private AudioSource snd;

	private AudioSource sndBoost;

	public Rigidbody BlastTire;

	/// <summary>
	/// Four wheel GameObjects that Start fills in; explode spawns one flying tire at each. This is
	/// separate from the wheels array of physics wheels.
	/// </summary>
	private object[] Wheels = new object[0];

	public GameObject fx_splash;

	public GameObject fx_explode;

	public GameObject fx_spark;

	public GameObject WheelFL;

	public GameObject WheelFR;

	public GameObject WheelBL;

	public GameObject WheelBR;

	public Light TailLightL;

	public Light TailLightR;

	public Light[] TurboDustLights;

	/// <summary>
	/// Fixed steps that must pass before another jump; jump sets 50.
	/// </summary>
	private int cJumpLock;
	// CAR
	[HideInInspector]
	public Rigidbody rb;
	[HideInInspector]
	public Vector3 relativeVelocity = Vector3.zero;

	[HideInInspector]
	public Transform tf;
	// gun---------------
	[HideInInspector]
	public Gun gun;
	[HideInInspector]
	public Gun[] guns;
	// dust------------
	public GameObject TurboDust;

	public float wheelRadius = 0.4f;

	public float suspensionRange = 0.1f;

	public float suspensionDamper = 50;

	public float suspensionSpringFront = 18500;

	public float suspensionSpringRear = 9000;

	[HideInInspector]
	public float wheelGraphicPosLerpCoef = 1f;

	/// <summary>
	/// Sideways friction curve settings; SetupWheelFrictionCurve copies them into wfc for every
	/// wheel collider.
	/// </summary>
	public int extremumSlip = 1;

	public int extremumValue = 50;

	public int asymptoteSlip = 2;

	public int asymptoteValue = 25;

	public float stiffness = 0.5f;

	/// <summary>
	/// Angular speed limit: FixedUpdate halves any spin above it, and Start sets the Rigidbody's
	/// hard cap to four times this value.
	/// </summary>
	private float maxAngVel = 2f;

	/// <summary>
	/// Read by nothing shown here.
	/// </summary>
	public int maxAng = 45;

	private float handBrakeAngSlipCoef = 1.3f;

	public float handBrakeForwardThrottleCoef = 0.6f;

	/// <summary>
	/// Only x changes: CheckHandbrake lowers it, and StopHandbraking ramps it back to
	/// initialDragMultiplierX.
	/// </summary>
	public Vector3 dragMultiplier = new Vector3(2, 5, 1);

	/// <summary>
	/// Drive input in -1..1, read from the Vertical axis for players, set to 1 for AI and jets, and
	/// forced to 1 while turbo is active.
	/// </summary>
	public float throttle;

	/// <summary>
	/// Steer input in -1..1; ApplySteering reads the Horizontal axis for players, and AI steer
	/// comes from the goal angle.
	/// </summary>
	public float steer;

	public bool handbrake;

	public bool pressingTurbo;

	public bool turboActive;

	public Transform centerOfMass;

	public Transform[] frontWheels;

	public Transform[] rearWheels;

	/// <summary>
	/// Physics wheels, front wheels first, then rear. Main sizes the array, SetupWheelColliders
	/// fills it for cars and jets, and a boat gets an empty array.
	/// </summary>
	private Wheel[] wheels;

	[HideInInspector]
	public int wheelsOnGround;

	/// <summary>
	/// Shared sideways friction curve. Handbrake changes its stiffness and then reassigns it to
	/// every collider, because WheelFrictionCurve is a struct and the colliders hold copies.
	/// </summary>
	private WheelFrictionCurve wfc;

	/// <summary>
	/// Set in miles per hour; Start converts it once to metres per second, so 120 becomes about
	/// 53.6.
	/// </summary>
	public float topSpeed = 120;

	/// <summary>
	/// Drive force multiplier: AI code rewrites it every frame, and boats scale it by unlock level
	/// in Start.
	/// </summary>
	public float throttleCoef = 2f;

	public float waterDmg = 30f;

	private float pJumpForce = 30f;

	public int numberOfGears = 5;

	/// <summary>
	/// Fraction of velocity a jet keeps each fixed step.
	/// </summary>
	public float airFrict = 0.95f;

	/// <summary>
	/// Largest steer figure in degrees: the steer-column angle at full lock and the turn limit at
	/// low speed in EvaluateSpeedToTurn.
	/// </summary>
	public int maximumTurn = 15;

	/// <summary>
	/// Turn limit used above half of topSpeed.
	/// </summary>
	public int minimumTurn = 10;

	/// <summary>
	/// Seconds a vehicle may stay rolled past 80 degrees before FlipCar rights it.
	/// </summary>
	public float resetTime = 5f;

	private float resetTimer;

	/// <summary>
	/// Force cap for each gear, built from gearSpeeds in SetupGears.
	/// </summary>
	private float[] engineForceValues;

	/// <summary>
	/// Cumulative speed where each gear ends, in metres per second.
	/// </summary>
	private float[] gearSpeeds;

	/// <summary>
	/// Index into the gear tables; nothing in this class assigns it, so it stays 0.
	/// </summary>
	private int currentGear;

	private float currentEnginePower;

	public float handbrakeXDragFactor = 0.5f;

	public float initialDragMultiplierX = 10f;

	private float handbrakeTime;

	/// <summary>
	/// Progress of the handbrake release ramp, set to 1 when the ramp starts and 0 when it ends.
	/// </summary>
	private float handbrakeTimer = 1f;

	public Skidmarks skidmarks_Snow;

	public Skidmarks skidmarks_Dirt;

	public Skidmarks skidmarks_Street;

	private Skidmarks skidmarks;

	private ParticleEmitter skidSmoke;

	/// <summary>
	/// Seconds gathered per wheel since its last skid sample; UpdateWheelGraphics takes a sample
	/// every 0.02 s.
	/// </summary>
	public float[] skidmarkTime;

	/// <summary>
	/// Sideways wheel speed above which smoke starts; slip is measured from this value.
	/// </summary>
	public int skidThresh = 20;

	/// <summary>
	/// Slip beyond this, on top of skidThresh, also lays skidmarks and plays the skid sound.
	/// </summary>
	public int skidmarksThresh = 15;
	[HideInInspector]
	public SoundController sound;
	[HideInInspector]
	public bool canSteer;

	private bool canDrive;

	/// <summary>
	/// Nonzero while the vehicle is frozen, as after finishing or ejecting the player. It is only
	/// ever checked against 0, so 999999 works as a flag.
	/// </summary>
	private int cFreezeMode;

	private float wallFrictCoef = 0.98f;

	/// <summary>
	/// Consecutive frames spent pressing throttle at under 3 units per second.
	/// </summary>
	private int cStuckframes;
	[HideInInspector]
	public Transform startTrans;

	public WakeSeg wakeSeg;

	private GameObject wakeSprayL;

	private GameObject wakeSprayR;

	/// <summary>
	/// World height of the water surface, 0.4 higher for boats, used for splash and buoyancy tests.
	/// </summary>
	private float waterY;

	/// <summary>
	/// Where the last wake segment was dropped.
	/// </summary>
	private Vector3 prevWakeSegPos = Vector3.zero;
	// network
	public int rocketDmg;

	public string teamName = "blue";

	public string enemyTeamName = "red";
	/// <summary>
	/// Enemy flag this car is carrying, or null; explode drops it in arena mode.
	/// </summary>
	[HideInInspector]
	public Flag flagAttached;

	public string nameID = "Guest";

	public string nickname = "Unnamed";

	public bool isNetEnemy;

	public int enemyID;

	public int curXPLevel;
	[HideInInspector]
	public bool isInFront;
	[HideInInspector]
	public float distToCam;
	/// <summary>
	/// True while a non-player shows its low-detail proxy instead of its body; it also skips wheel
	/// graphics and skidmarks.
	/// </summary>
	[HideInInspector]
	public bool optimized;
	[HideInInspector]
	public Vector2 screenPos;

	/// <summary>
	/// Low-detail model shown by FixedUpdate when the vehicle is behind the camera or more than 80
	/// units away.
	/// </summary>
	private Transform proxyVis;

	private Transform carVis;
	[HideInInspector]
	public CarCam carCam;

	private GameObject prevRespawnObj;

	/// <summary>
	/// Time of the last multiplayer reset; a new one needs 10 seconds to have passed.
	/// </summary>
	private float prevSuicideTime;

	/// <summary>
	/// Seconds left in a multiplayer reset. While it runs, FixedUpdate drains health, then calls
	/// selfDestruct.
	/// </summary>
	private float cCommitingSuicide;
	// xp/leveling
	[HideInInspector]
	public float timeOfLastActivity;

	[HideInInspector]
	public int flagsWon;

	[HideInInspector]
	public int killsWon;

	[HideInInspector]
	public int curXP;

	[HideInInspector]
	public int curLevel;
	[HideInInspector]
	public bool isInCar;

	/// <summary>
	/// Index of the wheel being drawn, kept as a float because UpdateWheelGraphics compares it and
	/// casts it to index skidmarkTime.
	/// </summary>
	public float wheelCount;

	public virtual void Awake() {
		// Finds shared scene singletons by type, so Awake requires the Game and CarCam objects to
		// be in the scene already; otherwise later calls on carCam fail.
		g = (Game)FindObjectOfType(typeof(Game));
		tf = transform;
		carCam = (CarCam)FindObjectOfType(typeof(CarCam));
		// Only vehicles with carTypeNum above 0 get a Rigidbody reference; pick-up cars are not
		// counted as occupied.
		if (carTypeNum > 0) {
			rb = (Rigidbody)GetComponent(typeof(Rigidbody));
			if (!isPickUp) {
				isInCar = true;
			}
		} else {
			if (isPlayer) {
				Screen.lockCursor = true;
			}
		}
		sound = (SoundController)transform.GetComponent(typeof(SoundController));
		if (!sound) {
			print("Car WARNING: No SoundController attached!");
		}
		// The sound controller is started only for occupied vehicles; insertPlayer starts it later
		// for a pick-up.
		if (sound && isInCar) {
			sound.init();
			print("Sound inited!");
		} else {
			print("Sound ignored!");
		}
		print("-------------------------------");
		if (tf.FindChild("gun")) {
			gun = (Gun)tf.FindChild("gun").GetComponent(typeof(Gun));
		}
		// Starts on the full-detail body, with the proxy hidden; FixedUpdate swaps the two by
		// distance.
		proxyVis = tf.FindChild("proxyVis");
		showChildren(proxyVis, false);
		carVis = tf.FindChild("Body");
		showChildren(carVis, true);
		if (!carVis) {
			print("WARNING:  Car lacks a 'Body' - (no LOD swapping)");
		}
		// Chooses which skidmark prefab Start will clone, by ground type; any other ground type
		// leaves skidmarks null, and no marks are drawn.
		if (g) {
			string groundType = g.groundType;
			if (groundType == "street") {
				skidmarks = skidmarks_Street;
			} else if (groundType == "dirt") {
				skidmarks = skidmarks_Dirt;
			} else if (groundType == "snow") {
				skidmarks = skidmarks_Snow;
			}
		}
		if (isPickUp) {
			gameObject.tag = "PickUpCar";
		} else {
			if (isPlayer) {
				gameObject.tag = "Player";
			} else {
				gameObject.tag = "enemy";
			}
		}
		// The turbo meter is found under the camera's speedometer only if none was assigned;
		// Update moves it for players.
		if (isPlayer || isPickUp) {
			if (!turboMeter && carCam.transform.FindChild("speedometer")) {
				turboMeter = carCam.transform.FindChild("speedometer").transform.FindChild("Turbometer").transform.FindChild("TurbometerBubbles").gameObject;
			}
			// A boat driven by a player or pick-up sets world gravity to -45 on y, which affects
			// every rigidbody in the scene.
			if (type == "boat") {
				Vector3 gravity = Physics.gravity;
				gravity.y = -45;
				Physics.gravity = gravity;
			}
		}
		if (tf.FindChild("wakeSprayL")) {
			wakeSprayL = tf.FindChild("wakeSprayL").gameObject;
			wakeSprayR = tf.FindChild("wakeSprayR").gameObject;
		}
		if (tf.FindChild("HealthBar") != null) {
			healthBar = tf.FindChild("HealthBar").gameObject;
			healthBarGreenTF = healthBar.transform.FindChild("HealthGreen");
		}
	}

	/// <summary>
	/// Needs Awake and Main to have run, since it uses rb, g and the wheels array. It converts
	/// topSpeed in place, so running it twice would convert twice.
	/// </summary>
	public virtual void Start() {
		// Two sources, so boost sounds on sndBoost can be stopped without cutting explosions and
		// splashes on snd.
		snd = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
		sndBoost = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
		if (g && g.water) {
			waterY = g.water.transform.position.y;
			if (type == "boat") {
				waterY += 0.4f;
			}
		}
		// Stored as a GameObject[] inside the object[] field, which lets explode cast it back.
		Wheels = new GameObject[4] {
			WheelFL,
			WheelFR,
			WheelBL,
			WheelBR
		};
		if (TurboDust != null) {
			showChildren(TurboDust, false);
		}
		if (Application.loadedLevelName == "Halloween") {
			tf.FindChild("HeadlightL").light.enabled = true;
			tf.FindChild("HeadlightR").light.enabled = true;
		} else if (tf.FindChild("HeadlightL")) {
			tf.FindChild("HeadlightL").light.enabled = false;
			tf.FindChild("HeadlightR").light.enabled = false;
		}
		// Per-type setup: cars and jets build wheel colliders, tanks wire four named roller
		// colliders by hand, and boats get no wheels or skidmarks and ignore collisions between
		// their proxy and every object tagged water.
		switch (type) {
		case "car":
			if (carTypeNum == 4) {
				maxAngVel = 1.6f;
			}
			healthRegenRate = 5;
			SetupWheelColliders();
			SetUpSkidmarks();
			break;
		case "tank":
			maxAngVel = 1.2f;
			healthRegenRate = 1;
			wheels[0] = new Wheel();
			wheels[0].collider = (WheelCollider)tf.FindChild("Collider_rolwheel_left_01").GetComponent(typeof(WheelCollider));
			wheels[0].wheelGraphic = tf.FindChild("rolwheel_left_01");
			wheels[0].tireGraphic = wheels[0].wheelGraphic;
			wheels[1] = new Wheel();
			wheels[1].collider = (WheelCollider)tf.FindChild("Collider_rolwheel_right_01").GetComponent(typeof(WheelCollider));
			wheels[1].wheelGraphic = tf.FindChild("rolwheel_right_01");
			wheels[1].tireGraphic = wheels[0].wheelGraphic;
			wheels[2] = new Wheel();
			wheels[2].collider = (WheelCollider)tf.FindChild("Collider_rolwheel_left_07").GetComponent(typeof(WheelCollider));
			wheels[2].wheelGraphic = tf.FindChild("rolwheel_left_07");
			wheels[2].tireGraphic = wheels[0].wheelGraphic;
			wheels[3] = new Wheel();
			wheels[3].collider = (WheelCollider)tf.FindChild("Collider_rolwheel_right_07").GetComponent(typeof(WheelCollider));
			wheels[3].wheelGraphic = tf.FindChild("rolwheel_right_07");
			wheels[3].tireGraphic = wheels[0].wheelGraphic;
			SetUpSkidmarks();
			break;
		case "jet":
			SetupWheelColliders();
			SetUpSkidmarks();
			break;
		case "boat":
			wheels = new Wheel[0];
			skidmarks = null;
			// At unlock level 2 this multiplies throttleCoef by 1.0; at 0 it slows boats to 90%.
			throttleCoef *= 0.9f + g.unlockLevel * 0.05f;
			GameObject[] waterObjects = GameObject.FindGameObjectsWithTag("water");
			for (int i = 0; i < waterObjects.Length; i++) {
				Physics.IgnoreCollision(transform.FindChild("proxy").collider, waterObjects[i].collider);
			}
			break;
		default:
			skidmarks = null;
			break;
		}
		// Order matters: SetupGears needs topSpeed already in metres per second, and
		// initialDragMultiplierX must be captured before any handbrake edits dragMultiplier.x.
		SetupCenterOfMass();
		topSpeed = Convert_Miles_Per_Hour_To_Meters_Per_Second(topSpeed);
		SetupGears();
		initialDragMultiplierX = dragMultiplier.x;
		startTrans = dupTrans(tf);
		// Hard spin cap of four times maxAngVel, with FixedUpdate's softer halving applied below
		// it.
		rb.SetMaxAngularVelocity(maxAngVel * 4);
		if (healthBar != null) {
			showChildren(healthBar, false);
		}
		if (TailLightL != null) {
			TailLightL.enabled = false;
			TailLightR.enabled = false;
		}
		if (isPlayer && g.isPlayLevel) {
			moveCamToCar();
		}
	}

	/// <summary>
	/// Gives each AI its rank-based speed: with id 2 at unlock level 1 the coefficient is 0.35 +
	/// 0.3 + 0.1 = 0.75, and it never goes above 2.
	/// </summary>
	public virtual void setID(int num) {
		enemyID = num;
		enemySpeedCoef += enemyID * 0.15f;
		enemySpeedCoef += g.unlockLevel * 0.1f;
		if (enemySpeedCoef >= 2f) {
			enemySpeedCoef = 2f;
		}
	}

	/// <summary>
	/// Creates a new empty GameObject holding a snapshot of the pose, so later moves of origTF
	/// don't change it.
	/// </summary>
	public virtual Transform dupTrans(Transform origTF) {
		Transform copy = new GameObject().transform;
		copy.position = origTF.position;
		copy.rotation = origTF.rotation;
		return copy;
	}

	/// <summary>
	/// Gives control to the player: disables the LOD proxy state, starts sound and lifts freeze
	/// mode so input is read again.
	/// </summary>
	public virtual void insertPlayer() {
		isPlayer = true;
		optimized = false;
		sound.init();
		print("TODO: play ignition sound!");
		stopFreezeMode();
	}

	/// <summary>
	/// Removes player control and freezes the vehicle, which also zeroes input and turbo.
	/// </summary>
	public virtual void ejectPlayer() {
		isPlayer = false;
		print("ejectPlayer:  TODO: play engine power-down sound!");
		startFreezeMode();
	}

	/// <summary>
	/// Sets renderers on direct children and grandchildren only, two levels deep; the object's own
	/// renderer and deeper descendants are left alone.
	/// </summary>
	public virtual void showChildren(GameObject obj, bool show) {
		for (int i = 0; i < obj.transform.GetChildCount(); i++) {
			Transform child = obj.transform.GetChild(i);
			if (child.renderer) {
				child.renderer.enabled = show;
			}
			for (int j = 0; j < child.transform.GetChildCount(); j++) {
				Transform child2 = child.transform.GetChild(j);
				if (child2.renderer) {
					child2.renderer.enabled = show;
				}
			}
		}
	}

	/// <summary>
	/// Same as the GameObject overload, but it also sets obj's own renderer and does nothing for a
	/// null transform, which lets callers pass a missing proxyVis or Body.
	/// </summary>
	public virtual void showChildren(Transform obj, bool show) {
		if (obj == null) {
			return;
		}
		if (obj.renderer) {
			obj.renderer.enabled = show;
		}
		for (int i = 0; i < obj.transform.GetChildCount(); i++) {
			Transform child = obj.transform.GetChild(i);
			if (child.renderer) {
				child.renderer.enabled = show;
			}
			for (int j = 0; j < child.transform.GetChildCount(); j++) {
				Transform child2 = child.transform.GetChild(j);
				if (child2.renderer) {
					child2.renderer.enabled = show;
				}
			}
		}
	}

	/// <summary>
	/// Fills wheels in order, front wheels first, so wheels must already have room for
	/// frontWheels.Length + rearWheels.Length entries, which Main allocates.
	/// </summary>
	public virtual void SetupWheelColliders() {
		SetupWheelFrictionCurve();
		int wheelIndex = 0;
		for (int i = 0; i < frontWheels.Length; i++) {
			wheels[wheelIndex] = SetupWheel(frontWheels[i], true);
			wheelIndex++;
		}
		for (int j = 0; j < rearWheels.Length; j++) {
			wheels[wheelIndex] = SetupWheel(rearWheels[j], false);
			wheelIndex++;
		}
	}

	/// <summary>
	/// Any team name other than blue makes blue the enemy. The material is loaded by a composed
	/// name: car 3 on team red asks Resources for car3red. The car is then placed at its spawn.
	/// </summary>
	public virtual void assignTeam(string newTeamName) {
		teamName = newTeamName;
		if (teamName == "blue") {
			enemyTeamName = "red";
		} else {
			enemyTeamName = "blue";
		}
		for (int i = 0; i < colorRenderers.Length; i++) {
			colorRenderers[i].material = (Material)Resources.Load("car" + carTypeNum + newTeamName);
		}
		((Nametag)tf.Find("Nametag").GetComponent(typeof(Nametag))).assignTeam(teamName);
		initPos();
	}

	/// <summary>
	/// Picks a start pose from a debug marker (which turns on dbMode), a team spawn in arena mode,
	/// or the first path point. Non-players are then moved 999 units up, after startTrans has
	/// recorded the real pose.
	/// </summary>
	public virtual void initPos() {
		print("initPos");
		Transform transform = new GameObject().transform;
		if (GameObject.Find("dbcarpos")) {
			dbMode = true;
			transform.transform.position = GameObject.Find("dbcarpos").transform.position;
			transform.transform.rotation = GameObject.Find("dbcarpos").transform.rotation;
		} else if (object.Equals(g.multiplayerMode, "arena")) {
			if (!GameObject.Find("spawnPos_" + teamName)) {
				print("initPos:WARNING:  no spawnPos_" + teamName + " found!  (ABORT)");
				return;
			}
			transform = GameObject.Find("spawnPos_" + teamName).transform;
		} else {
			Point point = Game.paths.points[0] as Point;
			transform.position = point.position;
			transform.rotation = point.rotation;
		}
		if (!transform) {
			return;
		}
		tf.position = transform.position;
		tf.rotation = transform.rotation;
		startTrans = dupTrans(tf);
		if (!isPlayer) {
			Vector3 position = tf.position;
			position.y = tf.position.y + 999f;
			tf.position = position;
		} else {
			resetToTrack();
		}
	}

	/// <summary>
	/// Builds the sideways friction curve from the public settings; SetupWheel gives each collider
	/// a copy.
	/// </summary>
	public virtual void SetupWheelFrictionCurve() {
		wfc = default(WheelFrictionCurve);
		wfc.extremumSlip = extremumSlip;
		wfc.extremumValue = extremumValue;
		wfc.asymptoteSlip = asymptoteSlip;
		wfc.asymptoteValue = asymptoteValue;
		wfc.stiffness = stiffness;
	}

	/// <summary>
	/// Creates a collider object at the wheel's pose, parented to the rigidbody. Front wheels get
	/// an extra steer column parent, which UpdateWheelGraphics turns through wheelGraphic.parent
	/// while the tire spins inside it.
	/// </summary>
	public virtual Wheel SetupWheel(Transform wheelTransform, bool isFrontWheel) {
		Wheel wheel = null;
		GameObject gameObject = new GameObject("" + wheelTransform.name + " Collider");
		gameObject.transform.position = wheelTransform.position;
		gameObject.transform.parent = rb.transform;
		gameObject.transform.rotation = wheelTransform.rotation;
		WheelCollider wheelCollider = gameObject.AddComponent(typeof(WheelCollider)) as WheelCollider;
		wheelCollider.suspensionDistance = suspensionRange;
		wheelCollider.attachedRigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
		JointSpring suspensionSpring = wheelCollider.suspensionSpring;
		if (isFrontWheel) {
			suspensionSpring.spring = suspensionSpringFront;
		} else {
			suspensionSpring.spring = suspensionSpringRear;
		}
		suspensionSpring.damper = suspensionDamper;
		wheelCollider.suspensionSpring = suspensionSpring;
		wheel = new Wheel();
		wheel.collider = wheelCollider;
		wheelCollider.sidewaysFriction = wfc;
		wheel.wheelGraphic = wheelTransform;
		// Index 0 of GetComponentsInChildren is the wheel transform itself, so index 1 is its
		// first descendant, which is used as the spinning tire.
		if (wheelTransform.GetComponentsInChildren(typeof(Transform)).Length > 1) {
			wheel.tireGraphic = wheelTransform.GetComponentsInChildren(typeof(Transform))[1].transform;
		}
		// Only cars show tires on these wheels; jets hide them.
		if (type != "car" && wheel.tireGraphic) {
			wheel.tireGraphic.renderer.enabled = false;
		}
		if (carTypeNum == 2 || carTypeNum == 5) {
			wheel.collider.radius = 0.1f;
			wheel.collider.mass = 100f;
			Vector3 center = wheel.collider.center;
			center.y = 0.7f;
			wheel.collider.center = center;
			wheel.collider.suspensionDistance = 2f;
			if (carTypeNum == 2) {
				wheel.collider.suspensionDistance = 1.5f;
			}
		}
		if (isFrontWheel) {
			wheel.steerWheel = true;
			gameObject = new GameObject("" + wheelTransform.name + " Steer Column");
			gameObject.transform.position = wheelTransform.position;
			gameObject.transform.rotation = wheelTransform.rotation;
			// This is the car's own transform, because the local variable is named gameObject and
			// does not shadow transform.
			gameObject.transform.parent = transform;
			wheelTransform.parent = gameObject.transform;
		} else {
			wheel.driveWheel = true;
		}
		return wheel;
	}

	public virtual void SetupCenterOfMass() {
		if (centerOfMass != null) {
			rb.centerOfMass = centerOfMass.localPosition;
		}
	}

	/// <summary>
	/// Each gear covers a quarter of the speed still left. For 53.64 m/s the gear ends are about
	/// 13.4, 23.5, 31.0, 36.7 and 40.9, so the top gear reaches 1 - 0.75^5, about 76% of topSpeed.
	/// Forces are speed squared times topSpeed over the last gear end (about 1.31), giving roughly
	/// 236 for first gear and 2195 for the top gear.
	/// </summary>
	public virtual void SetupGears() {
		engineForceValues = new float[numberOfGears];
		gearSpeeds = new float[numberOfGears];
		int gear = 0;
		float remainingSpeed = topSpeed;
		for (gear = 0; gear < numberOfGears; gear++) {
			if (gear > 0) {
				gearSpeeds[gear] = remainingSpeed / 4f + gearSpeeds[gear - 1];
			} else {
				gearSpeeds[gear] = remainingSpeed / 4f;
			}
			remainingSpeed -= remainingSpeed / 4f;
		}
		float forceScale = topSpeed / gearSpeeds[gearSpeeds.Length - 1];
		for (gear = 0; gear < numberOfGears; gear++) {
			float speedSquared = gearSpeeds[gear] * gearSpeeds[gear];
			engineForceValues[gear] = speedSquared * forceScale;
		}
	}

	/// <summary>
	/// Clones the prefab Awake chose, so each vehicle owns its own skidmark mesh and smoke emitter,
	/// and sets up one timer per wheel slot.
	/// </summary>
	public virtual void SetUpSkidmarks() {
		if (skidmarks) {
			skidmarks = (Skidmarks)Instantiate(skidmarks, new Vector3(0f, 0f, 0f), Quaternion.identity);
			skidSmoke = (ParticleEmitter)skidmarks.GetComponentInChildren(typeof(ParticleEmitter));
			skidmarkTime = new float[4];
			for (int i = 0; i < skidmarkTime.Length; i++) {
				skidmarkTime[i] = 0f;
			}
		}
	}

	/// <summary>
	/// Ignored while dead, finished or frozen. Gains stop at 100. A loss shows the health bar for
	/// 40 fixed steps for the player or 100 for others, and health at or below 0 hides the bar and
	/// explodes.
	/// </summary>
	public virtual void addHealth(float amount) {
		if (!isActive || health <= 0f || enemyIsFinished || cFreezeMode != 0) {
			return;
		}
		health += amount;
		if (health > 100f) {
			health = 100f;
		} else {
			if (healthBar != null && !(amount >= 0f)) {
				cShowHealth = ((!isPlayer) ? 100 : 40);
				showChildren(healthBar, true);
				Vector3 scale = healthBarGreenTF.localScale;
				scale.y = health * 0.01f;
				healthBarGreenTF.localScale = scale;
			}
			if (!(health > 0f)) {
				cShowHealth = 0;
				if (healthBar != null) {
					showChildren(healthBar, false);
				}
				explode();
			}
		}
	}

	/// <summary>
	/// Applies the difference through addHealth, so externally set health still obeys its gates and
	/// can trigger an explosion.
	/// </summary>
	public virtual void updateHealth(float newHealth) {
		if (newHealth != health) {
			addHealth(newHealth - health);
		}
	}

	/// <summary>
	/// Does nothing once inactive, so a second kill in the same frame has no effect.
	/// </summary>
	public virtual void explode() {
		if (!isActive) {
			return;
		}
		if (carTypeNum == 0) {
			SendMessage("totalDamage", 100);
		}
		if (isPlayer && gun != null) {
			gun.reset();
		}
		if (type == "car") {
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
		}
		if (snd) {
			snd.PlayOneShot(snd_Explode);
		} else {
			print("WARNING: no snd!");
		}
		isActive = false;
		// The respawn countdown is in frames: a respawnDelay of 2 gives 120. Multiplayer
		// non-players revive on the next frame, and boats always wait 110.
		cGotoCheckpoint = (int)(60f * g.respawnDelay);
		if (RuntimeServices.ToBool(g.multiplayerMode) && !isPlayer) {
			cGotoCheckpoint = 1;
			cHideMe = 120;
		}
		if (type == "boat") {
			cGotoCheckpoint = 110;
		}
		Instantiate(fx_explode, tf.position, Quaternion.identity);
		// Throws one tire per wheel object unless underwater: each starts 1 unit up, is pushed
		// away from the car and in a random direction, and inherits the car's velocity.
		if (Wheels != null && Wheels.Length != 0 && carTypeNum > 0 && isUnderWater == 0) {
			GameObject[] wheelObjects = (GameObject[])Wheels;
			for (int i = 0; i < wheelObjects.Length; i++) {
				Rigidbody tire = (Rigidbody)Instantiate(BlastTire, wheelObjects[i].transform.position + new Vector3(0f, 1f, 0f), Quaternion.identity);
				tire.AddForce((tire.transform.position - transform.position) * 900f);
				tire.AddForce(UnityEngine.Random.onUnitSphere * 1000f);
				tire.velocity += rb.velocity;
			}
		}
		setVisible(false);
		if (object.Equals(g.multiplayerMode, "arena") && flagAttached) {
			flagAttached.drop();
			flagAttached = null;
		}
	}

	/// <summary>
	/// Toggles the health bar, gun and tire graphics together. Turbo dust is only ever hidden here,
	/// and Update shows it again while boosting.
	/// </summary>
	public virtual void setVisible(bool visible) {
		if (healthBar != null) {
			showChildren(healthBar, visible);
		}
		if (carTypeNum > 0) {
			if (gun != null) {
				gun.gameObject.active = visible;
			}
			if (TurboDust != null && !visible) {
				showChildren(TurboDust, false);
			}
			if (wheels != null && wheels.Length != 0) {
				for (int i = 0; i < wheels.Length; i++) {
					wheels[i].tireGraphic.gameObject.active = visible;
				}
			}
		}
	}

	/// <summary>
	/// Restores full health and turbo; the caller still has to place the vehicle, as Update does
	/// with gotoCheckpoint.
	/// </summary>
	public virtual void revive() {
		setVisible(true);
		isActive = true;
		health = 100f;
		turboJuice = 100f;
		if (healthBar != null) {
			showChildren(healthBar, false);
		}
		if (carTypeNum == 0) {
			SendMessage("revivePlayer");
		}
	}

	/// <summary>
	/// Looks at respawn1, respawn2 and so on until a name is missing, and takes the first one that
	/// is not the last one used and is between 100 and 900 units away. If none fits, it falls back
	/// to resetToTrack.
	/// </summary>
	public virtual void gotoCheckpoint() {
		print("gotoCheckpoint");
		cGotoCheckpoint = 0;
		if (carTypeNum == 0) {
			return;
		}
		rb.velocity = Vector3.zero;
		rb.angularVelocity = Vector3.zero;
		if (GameObject.Find("respawn1")) {
			for (int i = 1; i < 999; i++) {
				GameObject respawn = GameObject.Find("respawn" + i);
				if (!respawn) {
					break;
				}
				if (respawn != prevRespawnObj) {
					float dist = Vector3.Distance(tf.position, respawn.transform.position);
					if (dist > 100f && dist < 900f) {
						cStuckframes = 0;
						tf.position = respawn.transform.position;
						prevRespawnObj = respawn;
						if (isPlayer) {
							moveCamToCar();
						}
						return;
					}
				}
			}
		}
		resetToTrack();
	}

	public virtual void moveCamToCar() {
		Camera.main.transform.position = tf.position - tf.forward * 10f + new Vector3(0f, 5f, 0f);
		Camera.main.transform.LookAt(tf.position + Vector3.up * 2f);
	}

	/// <summary>
	/// Outside arena and debug mode, backs up five path points. For cars it then walks back one
	/// point at a time until it has passed 11 dry points in a row, where the ground hit from 10
	/// units above lies more than 1 unit over the water. From point 40 with dry ground all the way,
	/// that lands at 24. A wet point resets the count, points where the ray misses leave it
	/// unchanged, and the walk never goes below point 1.
	/// </summary>
	public virtual void resetToTrack() {
		if (rb) {
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
		}
		cStuckframes = 0;
		if (!object.Equals(g.multiplayerMode, "arena") && !dbMode && Game.paths != null && Game.paths.points.length != 0) {
			pCurPathNum -= 5;
			if (pCurPathNum < 0) {
				pCurPathNum = 0;
			}
			if (type == "car") {
				int dryCount = 0;
				for (int attempt = 1; attempt < 1000; attempt++) {
					pCurPathNum--;
					if (pCurPathNum < 1) {
						pCurPathNum = 1;
						break;
					}
					RaycastHit hitInfo = default(RaycastHit);
					if (Physics.Raycast((Game.paths.points[pCurPathNum] as Point).position + new Vector3(0f, 10f, 0f), -Vector3.up, out hitInfo, float.PositiveInfinity)) {
						// With no water object every point is dry.
						if (!g.water || hitInfo.point.y > g.water.transform.position.y + 1f) {
							dryCount++;
							if (dryCount > 10) {
								break;
							}
						} else {
							dryCount = 0;
						}
					}
				}
			}
			tf.position = (Game.paths.points[pCurPathNum] as Point).position + new Vector3(0f, 2f, 0f);
			tf.rotation = (Game.paths.points[pCurPathNum] as Point).rotation;
		} else {
			tf.position = startTrans.position;
			tf.rotation = startTrans.rotation;
		}
		if (isPlayer) {
			Camera.main.transform.position = tf.position - tf.forward * 10f + new Vector3(0f, 5f, 0f);
		}
	}

	/// <summary>
	/// Nothing runs during countdown, pan, init or pause. Dead vehicles only count down to respawn,
	/// and live ones run health regen, path tracking, input or AI, turbo, stuck and flip checks,
	/// graphics and water damage.
	/// </summary>
	public virtual void Update() {
		if (g == null) {
			return;
		}
		if (g.mode == "countdown" || g.mode == "pan" || g.mode == "init" || g.paused) {
			return;
		}
		if (cHideMe != 0) {
			// The int cast drops the fraction, so this counts down by one per frame whenever
			// deltaTime is below 1.
			cHideMe = (int)(cHideMe - Time.deltaTime);
			if (cHideMe <= 0) {
				cHideMe = 0;
			}
		}
		if (!isActive) {
			if (cGotoCheckpoint != 0) {
				cGotoCheckpoint = (int)(cGotoCheckpoint - Time.deltaTime);
				if (cGotoCheckpoint <= 0) {
					cGotoCheckpoint = 0;
					revive();
					gotoCheckpoint();
				}
			}
		} else {
			addHealth(healthRegenRate * Time.deltaTime);
			if (!object.Equals(g.multiplayerMode, "arena") && !dbMode) {
				updatePathPos();
			}
			float goalAngle = 0f;
			if (isPlayer) {
				if (Input.anyKey) {
					timeOfLastActivity = Time.time;
				}
				if (cFreezeMode != 0) {
					pressingTurbo = false;
					turboActive = false;
					throttle = 0f;
					steer = 0f;
				} else {
					if (type == "jet") {
						throttle = 1f;
					} else {
						throttle = Input.GetAxis("Vertical");
					}
					CheckHandbrake();
					if (Input.GetKeyDown("r")) {
						// In multiplayer, R starts a 3-second self-destruct instead of a teleport,
						// at most once per 10 seconds. Pressing again after 4 seconds reports 6
						// seconds left.
						if (RuntimeServices.ToBool(g.multiplayerMode)) {
							float sinceLastReset = Time.time - prevSuicideTime;
							if (sinceLastReset > 10f) {
								cCommitingSuicide = 3f;
								g.inform("..RESETING..");
								prevSuicideTime = Time.time;
							} else {
								g.inform("[You cannot Reset for " + Mathf.CeilToInt(10f - sinceLastReset) + " seconds]");
							}
						} else {
							resetToTrack();
						}
					}
					if (type == "car" || type == "boat") {
						// Needs two wheels on the ground and the 50-step jump lock cleared.
						if (cJumpLock == 0 && wheelsOnGround >= 2 && Input.GetKey(KeyCode.Space)) {
							jump();
						}
					}
				}
			} else if (!RuntimeServices.ToBool(g.multiplayerMode) && Game.paths.points.length != 0) {
				Point point = Game.paths.points[pGoalPathNum] as Point;
				Vector3 localGoal = tf.InverseTransformPoint(point.position);
				goalAngle = Mathf.Atan2(localGoal.x, localGoal.z) / Mathf.PI;
				steer = goalAngle * enemySteerCoef;
				throttleCoef = enemySpeedCoef - Mathf.Abs(goalAngle * enemySlowTurnsCoef);
				int pathsAhead;
				// Rubber-banding against the player on the same lap: each path point ahead costs
				// 1% of throttle. An AI more than 10 - unlockLevel points behind is pulled forward
				// onto its goal point.
				if (pCurLap == g.car.pCurLap) {
					pathsAhead = pCurPathNum + 1 - g.car.pCurPathNum;
					if (g.car.cFreezeMode == 0) {
						throttleCoef *= 1f - pathsAhead * 0.01f;
						if (pathsAhead < -(10 - g.unlockLevel) && pCurPathNum + 1 < pGoalPathNum) {
							pCurPathNum++;
							tf.position = (Game.paths.points[pGoalPathNum] as Point).position;
							updatePathPos();
						}
					}
				}
				// At unlock level 1 a coefficient of 0.75 becomes 0.7875; the result is clamped to
				// 0.8..1.2 before the doubling for boats.
				float unlockBoost = g.unlockLevel * 0.05f;
				if (unlockBoost > 0.25f) {
					unlockBoost = 0.25f;
				}
				throttleCoef *= 1f + unlockBoost;
				if (throttleCoef < 0.8f) {
					throttleCoef = 0.8f;
				}
				if (throttleCoef > 1.2f) {
					throttleCoef = 1.2f;
				}
				if (type == "boat") {
					throttleCoef *= 2f + g.unlockLevel * 0.04f;
				}
				throttle = 1f;
			}
			if (enemyIsFinished) {
				throttle = 0f;
				steer = 0f;
				handbrake = true;
				turboActive = false;
			} else {
				// Turbo request: shift for players (W for jets), roughly straight-ahead grounded
				// driving for single-player AI, and the network flag for remote cars.
				bool wantsTurbo = false;
				if (isPlayer) {
					if (type == "jet") {
						if (Input.GetKey(KeyCode.W)) {
							wantsTurbo = true;
						}
					} else if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) {
						wantsTurbo = true;
					}
				} else if (!RuntimeServices.ToBool(g.multiplayerMode)) {
					if (wheelsOnGround >= 2 && !(Mathf.Abs(goalAngle) >= 0.02f)) {
						wantsTurbo = true;
					}
				} else {
					wantsTurbo = muTurboActive;
				}
				if (cFreezeMode != 0) {
					wantsTurbo = false;
				}
				if (wantsTurbo) {
					if (!(turboJuice <= 0f)) {
						if (turboActive) {
							turboJuice -= Time.deltaTime * turboJuiceBurnRate;
						}
						if (!(turboJuice >= 0f)) {
							turboJuice = 0f;
							if (turboActive) {
								sndBoost.Stop();
								sndBoost.PlayOneShot(snd_ThrustPowerdown);
							}
						}
					}
					// Boost starts only with more than 20 juice. Once running it continues down to
					// empty, and juice dropping below zero is clamped to 0 with a powerdown sound.
					if (!turboActive && !(turboJuice <= 20f)) {
						sndBoost.Stop();
						sndBoost.PlayOneShot(snd_Boost);
						pressingTurbo = true;
						turboActive = true;
					}
					pressingTurbo = true;
				} else {
					if (pressingTurbo && turboActive) {
						turboActive = false;
						sndBoost.Stop();
						sndBoost.PlayOneShot(snd_ThrustPowerdown);
					}
					turboActive = false;
				}
				if (!turboActive && !(turboJuice >= 100f)) {
					turboJuice += Time.deltaTime * turboJuiceRechargeRate;
				}
				if (!(turboJuice > 0f)) {
					turboActive = false;
				}
				if (isPlayer) {
					if (Game.speedometerVers == 2) {
						turboMeterZ = 5;
						// Maps juice to meter depth: at 50 juice and turboMeterZ 5 the z is 2.5,
						// then moved 2.25 further for this speedometer version.
						Vector3 meterPos = turboMeter.transform.localPosition;
						meterPos.z = turboMeterZ - turboJuice / 100f * turboMeterZ;
						turboMeter.transform.localPosition = meterPos;
						meterPos = turboMeter.transform.localPosition;
						meterPos.z = turboMeter.transform.localPosition.z - 2.25f;
						turboMeter.transform.localPosition = meterPos;
					} else {
						Vector3 meterPos = turboMeter.transform.localPosition;
						meterPos.z = turboMeterZ - turboJuice / 100f * turboMeterZ;
						turboMeter.transform.localPosition = meterPos;
					}
				}
				if (turboActive) {
					throttle = 1f;
				}
				if (TurboDust != null) {
					if (turboActive) {
						showChildren(TurboDust, true);
					} else {
						showChildren(TurboDust, false);
					}
				}
				// Single player only, and only after three path points this lap: more than 30
				// straight frames of throttle below 3 units per second resets the car to the
				// track.
				if (!RuntimeServices.ToBool(g.multiplayerMode) && pcPathsMetCurLap > 3) {
					if (throttle != 0f && !(rb.velocity.magnitude >= 3f)) {
						cStuckframes++;
						if (cStuckframes > 30) {
							print("STUCK");
							cStuckframes = 0;
							resetToTrack();
						}
					} else {
						cStuckframes = 0;
					}
				}
				// localEulerAngles.z between 80 and 280 means rolled more than 80 degrees either
				// way; resetTime seconds in that state triggers FlipCar.
				if (!(tf.localEulerAngles.z > 80f) || !(tf.localEulerAngles.z < 280f)) {
					resetTimer = 0f;
				} else {
					resetTimer += Time.deltaTime;
				}
				if (!(resetTimer <= resetTime)) {
					FlipCar();
				}
				if (!optimized) {
					if (type != "boat") {
						if (carTypeNum > 0) {
							UpdateWheelGraphics(relativeVelocity);
						}
					} else {
						UpdateBoatGraphics(relativeVelocity);
					}
				}
				if (!(g.water != null) || !(tf.position.y < waterY - 5f)) {
					isUnderWater = 0;
				} else {
					isUnderWater++;
					if (isUnderWater == 1) {
						snd.PlayOneShot(snd_Splash);
						Instantiate(fx_splash, tf.position, Quaternion.identity);
					}
					// Regen runs earlier in the same frame, so at 30 damage and 5 regen a car
					// loses 25 per second and drowns in about 4 seconds from full.
					if ((type == "car" || type == "jet") && !isNetEnemy) {
						addHealth(-waterDmg * Time.deltaTime);
						if (!(health > 0f)) {
							selfDestruct("Drowned!");
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Kills through addHealth. For a networked player car carrying a NetCar component it also
	/// sends netSelfDestruct with the reason, even though addHealth ignores an already dead car.
	/// </summary>
	public virtual void selfDestruct(object msg) {
		addHealth(-100f);
		if (isPlayer && RuntimeServices.ToBool(g.multiplayerMode) && carTypeNum > 0 && GetComponent("NetCar")) {
			gameObject.SendMessage("netSelfDestruct", msg);
		}
	}

	/// <summary>
	/// Work every fixed step: camera facing and distance checks, LOD swap, water drag, buoyancy for
	/// boats, then engine, throttle and steering forces and the timed counters. Vehicles with
	/// carTypeNum 0 stop after the camera checks.
	/// </summary>
	public virtual void FixedUpdate() {
		if (g == null || g.paused) {
			return;
		}
		if (Camera.main.transform.InverseTransformPoint(tf.position).z > 0f) {
			isInFront = true;
		} else {
			isInFront = false;
		}
		distToCam = Vector3.Distance(tf.position, Camera.main.transform.position);
		if (carTypeNum == 0) {
			return;
		}
		if (!isPlayer) {
			// Non-players show full detail only when in front of the camera and within 80 units.
			if (isInFront && distToCam <= 80f) {
				if (optimized) {
					showChildren(proxyVis, false);
					showChildren(carVis, true);
					optimized = false;
				}
			} else {
				if (!optimized) {
					optimized = true;
					showChildren(proxyVis, true);
					showChildren(carVis, false);
				}
			}
		}
		float waterDepth = 0f;
		float damping = 0f;
		relativeVelocity = tf.InverseTransformDirection(rb.velocity);
		if (isUnderWater != 0) {
			if (type == "car") {
				rb.velocity = rb.velocity * 0.93f;
				rb.angularVelocity = rb.angularVelocity * 0.93f;
			} else if (type == "tank") {
				rb.velocity = rb.velocity * 0.98f;
				rb.angularVelocity = rb.angularVelocity * 0.98f;
			}
		}
		if (tf.position.y < waterY) {
			isOnWater++;
		} else {
			isOnWater = 0;
		}
		if (g.inAuthoring && Input.GetKey("k")) {
			addHealth(-1f);
		}
		// Dead vehicles only lose speed, 3% a step and about 7% vertically, and skip all driving.
		if (!isActive) {
			rb.velocity = rb.velocity * 0.97f;
			Vector3 velocity = rb.velocity;
			velocity.y = rb.velocity.y * 0.96f;
			rb.velocity = velocity;
			return;
		}
		// Boat handling: yaw is set directly from steer. In water, buoyancy grows with depth and
		// torques level pitch and roll; in the air, extra gravity and stronger pitch righting
		// bring the nose down.
		if (type == "boat") {
			if (isOnWater == 1 && !(rb.velocity.y >= -16f)) {
				snd.PlayOneShot(snd_Splash);
				Instantiate(fx_splash, tf.position, Quaternion.identity);
			}
			Vector3 angularVelocity = rb.angularVelocity;
			angularVelocity.y = steer * 2.5f;
			rb.angularVelocity = angularVelocity;
			damping = 0.8f;
			if (isOnWater != 0) {
				rb.velocity = rb.velocity * 0.97f;
				waterDepth = waterY - tf.position.y;
				if (!(waterDepth <= 0f)) {
					rb.AddForce(new Vector3(0f, waterDepth * rb.mass * 100f, 0f));
					Vector3 velocity = rb.velocity;
					velocity.y = rb.velocity.y * 0.97f;
					rb.velocity = velocity;
					rb.AddRelativeTorque(new Vector3(tf.forward.y * rb.mass * 80f * (waterDepth + 1f), 0f, 0f));
					rb.AddRelativeTorque(new Vector3(0f, 0f, -tf.right.y * rb.mass * 80f * (waterDepth + 1f)));
					if (!(relativeVelocity.z <= 0f) && !(rb.angularVelocity.x <= -0.2f)) {
						rb.AddRelativeTorque(new Vector3(-relativeVelocity.z * rb.mass * 0.1f, 0f, 0f));
					}
					rb.AddRelativeTorque(new Vector3(0f, 0f, -relativeVelocity.z * rb.angularVelocity.y * rb.mass * 0.1f));
					rb.angularVelocity = rb.angularVelocity * damping;
				}
			} else {
				damping = 0.4f;
				rb.velocity = rb.velocity * 0.996f;
				rb.AddForce(Vector3.down * rb.mass * 2f);
				rb.AddRelativeTorque(new Vector3(tf.forward.y * rb.mass * 120f, 0f, 0f));
				rb.AddRelativeTorque(new Vector3(0f, 0f, -tf.right.y * rb.mass * 40f));
				rb.angularVelocity = rb.angularVelocity * damping;
			}
		}
		// During countdown or pan, horizontal velocity is cleared but vertical is kept so vehicles
		// can settle onto the ground.
		if (g.mode == "countdown" || g.mode == "pan") {
			Vector3 stopped = rb.velocity;
			stopped.x = 0f;
			rb.velocity = stopped;
			stopped = rb.velocity;
			stopped.z = 0f;
			rb.velocity = stopped;
			return;
		}
		if (cResetToTrackLock != 0) {
			cResetToTrackLock--;
		}
		switch (type) {
		case "car":
		case "tank":
			// Without input, with more than two wheels down and under 10 units per second, the car
			// is slowed by 0.8 + speed*0.02 per step (0.9 at speed 5) and stopped below 2.
			if (throttle == 0f && steer == 0f && wheelsOnGround > 2 && !(rb.velocity.magnitude >= 10f)) {
				float creepDamping = 0.8f + rb.velocity.magnitude * 0.02f;
				rb.velocity = rb.velocity * creepDamping;
				if (!(rb.velocity.magnitude >= 2f)) {
					rb.velocity = rb.velocity * 0f;
					rb.angularVelocity = rb.angularVelocity * 0.5f;
				}
			}
			canDrive = false;
			canSteer = true;
			wheelsOnGround = 0;
			for (int i = 0; i < wheels.Length; i++) {
				if (wheels[i].collider.isGrounded) {
					canDrive = true;
					wheelsOnGround++;
				}
			}
			break;
		case "boat":
			// A boat counts as fully grounded while in water, and turbo lets it drive even in the
			// air.
			wheelsOnGround = isOnWater != 0 ? 4 : 0;
			canDrive = !(isOnWater <= 0);
			canSteer = true;
			if (turboActive) {
				canDrive = true;
			}
			break;
		case "jet":
			{
				canDrive = true;
				canSteer = true;
				damping = 0.9f;
				rb.angularVelocity = rb.angularVelocity * damping;
				rb.velocity = rb.velocity * airFrict;
				rb.AddForce(Vector3.down * rb.mass * 2f);
				Vector3 mousePosition = Input.mousePosition;
				// The mouse is clamped to a 728 by 500 area. The jet turns toward a point 1000
				// units along the mouse ray plus 80 up, rolling 0.2 degrees per pixel from the
				// screen centre.
				mousePosition.x = Mathf.Clamp(mousePosition.x, 0f, 728f);
				mousePosition.y = Mathf.Clamp(mousePosition.y, 0f, 500f);
				float turnSpeed = 2f;
				Vector3 target = Camera.main.ScreenPointToRay(mousePosition).GetPoint(1000f) + new Vector3(0f, 80f, 0f);
				Quaternion q = Quaternion.LookRotation(target - tf.position);
				Vector3 euler = q.eulerAngles;
				euler.z = -(mousePosition.x - Screen.width / 2) * 0.2f;
				q.eulerAngles = euler;
				tf.rotation = Quaternion.Slerp(tf.rotation, q, turnSpeed * Time.deltaTime);
				break;
			}
		}
		CalculateEnginePower(relativeVelocity);
		ApplyThrottle(canDrive, relativeVelocity);
		if (type == "car" || type == "tank") {
			ApplySteering(canSteer, relativeVelocity);
			if (wheelsOnGround > 1) {
				// Grounded cars keep 98% of their speed each step, or 98.5% with the handbrake on.
				if (handbrake) {
					rb.velocity = rb.velocity * 0.985f;
				} else {
					rb.velocity = rb.velocity * 0.98f;
				}
			}
		}
		// Drains one point per step while health is above 2, so the final blow comes from
		// selfDestruct after 3 seconds.
		if (isPlayer && !(cCommitingSuicide <= 0f)) {
			cCommitingSuicide -= Time.deltaTime;
			if (!(health <= 2f)) {
				addHealth(-1f);
			}
			if (!(cCommitingSuicide >= 0f)) {
				selfDestruct("Commited Suicide!");
				cCommitingSuicide = 0f;
			}
		}
		if (cShowHealth != 0) {
			Vector3 scale = healthBarGreenTF.localScale;
			scale.y = health * 0.01f;
			healthBarGreenTF.localScale = scale;
			if ((cShowHealth -= 1) == 0 && healthBar != null) {
				showChildren(healthBar, false);
			}
		}
		if (cJumpLock != 0) {
			cJumpLock--;
		}
		if (!(rb.angularVelocity.magnitude <= maxAngVel)) {
			rb.angularVelocity = rb.angularVelocity * 0.5f;
		}
	}

	/// <summary>
	/// Adds 30 to upward velocity. Cars lose 80% of their spin so the jump stays level, and boats
	/// are held to exactly 30 upward.
	/// </summary>
	public virtual void jump() {
		cJumpLock = 50;
		snd.PlayOneShot(snd_Jump, 0.4f);
		Vector3 velocity = rb.velocity;
		velocity.y = rb.velocity.y + pJumpForce;
		rb.velocity = velocity;
		if (type == "car") {
			rb.angularVelocity = rb.angularVelocity * 0.2f;
		}
		if (type == "boat" && !(rb.velocity.y <= pJumpForce)) {
			velocity = rb.velocity;
			velocity.y = pJumpForce;
			rb.velocity = velocity;
		}
	}

	/// <summary>
	/// The X or S key, or freeze mode, holds the handbrake. Engaging it records the time, lowers x
	/// drag and softens sideways grip; S also takes 2% off speed once. Releasing it restores grip
	/// and ramps drag back over as long as it was held, at most 5 seconds.
	/// </summary>
	public virtual void CheckHandbrake() {
		if (Input.GetKey("x") || Input.GetKey("s") || cFreezeMode != 0) {
			if (!handbrake) {
				handbrake = true;
				handbrakeTime = Time.time;
				dragMultiplier.x = initialDragMultiplierX * handbrakeXDragFactor;
				if (TailLightL != null) {
					TailLightL.enabled = true;
					TailLightR.enabled = true;
				}
				wfc.stiffness = 0.5f;
				if (!Input.GetKey("x")) {
					if (rb) {
						rb.velocity = rb.velocity * 0.98f;
					}
				}
				for (int i = 0; i < wheels.Length; i++) {
					wheels[i].collider.sidewaysFriction = wfc;
				}
			}
		} else if (handbrake) {
			handbrake = false;
			if (TailLightL != null) {
				TailLightL.enabled = false;
				TailLightR.enabled = false;
			}
			StartCoroutine(StopHandbraking(Mathf.Min(5f, Time.time - handbrakeTime)));
			wfc.stiffness = stiffness;
			for (int i = 0; i < wheels.Length; i++) {
				wheels[i].collider.sidewaysFriction = wfc;
			}
		}
	}

	/// <summary>
	/// Linear ramp: from 5 back to 10 over 2 seconds adds 2.5 per second. It stops early if the
	/// handbrake is pressed again, then sets the initial value.
	/// </summary>
	public virtual IEnumerator StopHandbraking(float seconds) {
		float diff = initialDragMultiplierX - dragMultiplier.x;
		handbrakeTimer = 1f;
		while (!(dragMultiplier.x >= initialDragMultiplierX) && !handbrake) {
			dragMultiplier.x = dragMultiplier.x + diff * (Time.deltaTime / seconds);
			handbrakeTimer -= Time.deltaTime / seconds;
			yield return null;
		}
		dragMultiplier.x = initialDragMultiplierX;
		handbrakeTimer = 0f;
	}

	/// <summary>
	/// LookRotation keeps heading and pitch but clears roll; the lift (2.5 units for tanks) keeps
	/// the vehicle clear of the ground it was lying on.
	/// </summary>
	public virtual void FlipCar() {
		tf.rotation = Quaternion.LookRotation(tf.forward);
		tf.position = tf.position + Vector3.up * 0.5f;
		if (type == "tank") {
			tf.position = tf.position + Vector3.up * 2f;
		}
		rb.angularVelocity = rb.angularVelocity * 0.8f;
		resetTimer = 0f;
		currentEnginePower = 0f;
	}

	/// <summary>
	/// Places each wheel graphic at its ground contact or at full suspension drop, spins tires by
	/// ground speed, and turns steer columns by steer times maximumTurn. Tanks only process their
	/// first two wheels.
	/// </summary>
	public virtual void UpdateWheelGraphics(Vector3 relativeVelocity) {
		wheelCount = -1f;
		for (int i = 0; i < wheels.Length; i++) {
			Wheel wheel = wheels[i];
			wheelCount += 1f;
			if (type == "tank" && !(wheelCount <= 1f)) {
				break;
			}
			WheelCollider collider = wheel.collider;
			WheelHit hit = new WheelHit();
			Vector3 localPosition;
			if (collider.GetGroundHit(out hit)) {
				if (type != "tank") {
					localPosition = collider.transform.up * (wheelRadius + collider.transform.InverseTransformPoint(hit.point).y);
					wheel.wheelGraphic.localPosition = localPosition;
				}
				wheel.wheelVelo = rb.GetPointVelocity(hit.point);
				wheel.groundSpeed = wheel.wheelGraphic.InverseTransformDirection(wheel.wheelVelo);
				if (skidmarks && !(distToCam >= 300f)) {
					// Each wheel is sampled every 0.02 s, and time is gathered between samples so
					// the skidmark lands where the car will be.
					if (!(skidmarkTime[(int)wheelCount] >= 0.02f) && wheel.lastSkidmark != -1) {
						skidmarkTime[(int)wheelCount] = skidmarkTime[(int)wheelCount] + Time.deltaTime;
					} else {
						float skidTimeStep = ((!(skidmarkTime[(int)wheelCount] > 0f)) ? Time.deltaTime : skidmarkTime[(int)wheelCount]);
						skidmarkTime[(int)wheelCount] = 0f;
						float handbrakeSkid = ((handbrake && wheel.driveWheel) ? (wheel.wheelVelo.magnitude * 0.3f) : 0f);
						// Slip is sideways speed above skidThresh, so 25 gives 5. Handbrake skid
						// on drive wheels is 0.3 of wheel speed and must beat skidThresh/3, 6 by
						// integer division.
						float slip = Mathf.Abs(wheel.groundSpeed.x) - skidThresh;
						Vector3 worldVelocity = tf.TransformDirection(skidSmoke.localVelocity) + skidSmoke.worldVelocity;
						// Throttle smoke thins with speed: a wheel at 25 units per second emits on
						// every third frame.
						if (throttle != 0f && g.cframe % (1 + Mathf.FloorToInt(wheel.wheelVelo.magnitude * 0.1f)) == 0) {
							skidSmoke.Emit(hit.point + new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f)), worldVelocity + wheel.wheelVelo * 0.05f, UnityEngine.Random.Range(skidSmoke.minSize, skidSmoke.maxSize) * Mathf.Clamp(slip * 0.1f, 0.5f, 1f), UnityEngine.Random.Range(skidSmoke.minEnergy, skidSmoke.maxEnergy), Color.white);
						}
						if (slip > 0f || handbrakeSkid > skidThresh / 3) {
							if (wheel.lastSkidmark != -1) {
								float emission = UnityEngine.Random.Range(skidSmoke.minEmission, skidSmoke.maxEmission);
								float lastEmitCount = wheel.lastEmitTime * emission;
								float nowEmitCount = Time.time * emission;
								// Fills the gap since the last emission with particles spread
								// along the path, so fast skids leave a continuous trail.
								int emitSteps = Mathf.CeilToInt(nowEmitCount) - Mathf.CeilToInt(lastEmitCount);
								int firstEmit = Mathf.CeilToInt(lastEmitCount);
								for (int step = 0; step <= emitSteps; step++) {
									float t = Mathf.InverseLerp(lastEmitCount, nowEmitCount, firstEmit + step);
									skidSmoke.Emit(Vector3.Lerp(wheel.lastEmitPosition, hit.point, t) + new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f)), worldVelocity + wheel.wheelVelo * 0.05f, UnityEngine.Random.Range(skidSmoke.minSize, skidSmoke.maxSize) * Mathf.Clamp(slip * 0.1f, 0.5f, 1f), UnityEngine.Random.Range(skidSmoke.minEnergy, skidSmoke.maxEnergy), Color.white);
								}
							} else {
								skidSmoke.Emit(hit.point + new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f)), worldVelocity + wheel.wheelVelo * 0.05f, UnityEngine.Random.Range(skidSmoke.minSize, skidSmoke.maxSize) * Mathf.Clamp(slip * 0.1f, 0.5f, 1f), UnityEngine.Random.Range(skidSmoke.minEnergy, skidSmoke.maxEnergy), Color.white);
							}
							// Marks and skid sound need slip over skidmarksThresh, for example
							// sideways speed above 35. Marks are only added after moving more than
							// the skidmark minimum distance, with strength scaled by load over
							// spring.
							if (!(slip <= skidmarksThresh)) {
								if (isPlayer) {
									sound.Skid(Mathf.Clamp01(slip * 0.05f));
								}
								if (!optimized && !(Vector3.Distance(hit.point, wheel.lastEmitPosition) <= skidmarks.minDistance)) {
									wheel.lastEmitPosition = hit.point;
									wheel.lastEmitTime = Time.time;
									wheel.lastSkidmark = skidmarks.AddSkidMark(hit.point + rb.velocity * skidTimeStep, hit.normal, (slip * 0.1f + handbrakeSkid) * Mathf.Clamp01(hit.force / collider.suspensionSpring.spring), wheel.lastSkidmark);
								}
							}
						} else {
							wheel.lastSkidmark = -1;
						}
					}
				}
			} else {
				if (type != "tank") {
					localPosition = collider.transform.position + -collider.transform.up * suspensionRange;
					wheel.wheelGraphic.position = localPosition;
				}
				if (wheel.steerWheel) {
					// Airborne wheels coast down 10% a frame. Driven wheels at full throttle stop
					// at once, which freezes their spin.
					wheel.wheelVelo = wheel.wheelVelo * 0.9f;
				} else {
					wheel.wheelVelo = wheel.wheelVelo * (0.9f * (1f - throttle));
				}
				if (skidmarks) {
					wheel.lastSkidmark = -1;
				}
			}
			if (wheel.steerWheel) {
				Vector3 localEulerAngles = wheel.wheelGraphic.parent.localEulerAngles;
				localEulerAngles.y = steer * maximumTurn;
				wheel.wheelGraphic.parent.localEulerAngles = localEulerAngles;
				wheel.tireGraphic.Rotate(Vector3.right * (wheel.groundSpeed.z / wheelRadius) * Time.deltaTime * Mathf.Rad2Deg);
			} else if (!handbrake && wheel.driveWheel) {
				wheel.tireGraphic.Rotate(Vector3.right * (wheel.groundSpeed.z / wheelRadius) * Time.deltaTime * Mathf.Rad2Deg);
			}
		}
	}

	/// <summary>
	/// Drops a wake segment every 3 to 5 units of travel, 0.2 above the water. It also aims the two
	/// side sprays by speed: at 20 forward and no drift they throw at 2 and -2 sideways, and their
	/// size grows with speed while in water but shrinks 2% a frame in the air.
	/// </summary>
	public virtual void UpdateBoatGraphics(Vector3 relativeVelocity) {
		if (Vector3.Distance(prevWakeSegPos, tf.position) > 2f + UnityEngine.Random.Range(1f, 3f)) {
			WakeSeg wakeSeg = (WakeSeg)Instantiate(this.wakeSeg, tf.position, tf.rotation);
			wakeSeg.setParent(this);
			Vector3 segPos = wakeSeg.transform.position;
			segPos.y = g.water.transform.position.y + 0.2f;
			wakeSeg.transform.position = segPos;
			Quaternion segRot = wakeSeg.transform.localRotation;
			// This changes the raw quaternion x and z components, not Euler angles.
			segRot.x = 0f;
			wakeSeg.transform.localRotation = segRot;
			segRot = wakeSeg.transform.localRotation;
			segRot.z = 0f;
			wakeSeg.transform.localRotation = segRot;
			prevWakeSegPos = tf.position;
		}
		Vector3 localVel = tf.InverseTransformDirection(rb.velocity);
		float sprayX = Mathf.Abs(localVel.z) * 0.1f + localVel.x * 1.2f;
		Vector3 emitVel = wakeSprayR.particleEmitter.localVelocity;
		emitVel.x = Mathf.Clamp(sprayX, 0f, 100f);
		wakeSprayR.particleEmitter.localVelocity = emitVel;
		Vector3 emitWorldVel = wakeSprayR.particleEmitter.worldVelocity;
		emitWorldVel.y = -Mathf.Abs(localVel.x) * 0.2f;
		wakeSprayR.particleEmitter.worldVelocity = emitWorldVel;
		emitVel = wakeSprayR.particleEmitter.localVelocity;
		emitVel.z = localVel.z * 0.5f;
		wakeSprayR.particleEmitter.localVelocity = emitVel;
		if (isOnWater == 0) {
			wakeSprayR.particleEmitter.minSize = wakeSprayR.particleEmitter.minSize * 0.98f;
			wakeSprayR.particleEmitter.maxSize = wakeSprayR.particleEmitter.maxSize * 0.98f;
		} else {
			wakeSprayR.particleEmitter.minSize = rb.velocity.magnitude * 0.04f;
			wakeSprayR.particleEmitter.maxSize = wakeSprayR.particleEmitter.minSize * 2f;
		}
		Vector3 sprayPos = wakeSprayR.transform.localPosition;
		sprayPos.x = wakeSprayR.particleEmitter.maxSize * 0.3f;
		wakeSprayR.transform.localPosition = sprayPos;
		sprayX = -Mathf.Abs(localVel.z) * 0.1f + localVel.x * 1.2f;
		emitVel = wakeSprayL.particleEmitter.localVelocity;
		emitVel.x = Mathf.Clamp(sprayX, -100f, 0f);
		wakeSprayL.particleEmitter.localVelocity = emitVel;
		emitWorldVel = wakeSprayL.particleEmitter.worldVelocity;
		emitWorldVel.y = -Mathf.Abs(localVel.x) * 0.2f;
		wakeSprayL.particleEmitter.worldVelocity = emitWorldVel;
		emitVel = wakeSprayL.particleEmitter.localVelocity;
		emitVel.z = localVel.z * 0.5f;
		wakeSprayL.particleEmitter.localVelocity = emitVel;
		if (isOnWater == 0) {
			wakeSprayL.particleEmitter.minSize = wakeSprayL.particleEmitter.minSize * 0.98f;
			wakeSprayL.particleEmitter.maxSize = wakeSprayL.particleEmitter.maxSize * 0.98f;
		} else {
			wakeSprayL.particleEmitter.minSize = rb.velocity.magnitude * 0.04f;
			wakeSprayL.particleEmitter.maxSize = wakeSprayL.particleEmitter.minSize * 2f;
		}
		sprayPos = wakeSprayL.transform.localPosition;
		sprayPos.x = -wakeSprayL.particleEmitter.maxSize * 0.3f;
		wakeSprayL.transform.localPosition = sprayPos;
		// The skid sound uses the left spray value just computed; it needs a magnitude over 35.
		if (isOnWater != 0) {
			float slip = Mathf.Abs(sprayX) - skidThresh;
			if (!(slip <= skidmarksThresh)) {
				sound.Skid(Mathf.Clamp01(Mathf.Abs(sprayX) * 0.02f));
			}
		} else {
			sound.Skid(0f);
		}
	}

	/// <summary>
	/// Power falls 200 per second with no throttle and 300 per second when throttle opposes motion.
	/// Otherwise it rises by 200 times EvaluateNormPower, then it is clamped to the current gear's
	/// band, 0 to engineForceValues[0] in gear 0.
	/// </summary>
	public virtual void CalculateEnginePower(Vector3 relativeVelocity) {
		if (throttle == 0f) {
			currentEnginePower -= Time.deltaTime * 200f;
		} else if (HaveTheSameSign(relativeVelocity.z, throttle)) {
			float normPower = currentEnginePower / engineForceValues[engineForceValues.Length - 1] * 2f;
			currentEnginePower += Time.deltaTime * 200f * EvaluateNormPower(normPower);
		} else {
			currentEnginePower -= Time.deltaTime * 300f;
		}
		if (currentGear == 0) {
			currentEnginePower = Mathf.Clamp(currentEnginePower, 0f, engineForceValues[0]);
		} else {
			currentEnginePower = Mathf.Clamp(currentEnginePower, engineForceValues[currentGear - 1], engineForceValues[currentGear]);
		}
	}

	/// <summary>
	/// Drive force is the engine power times mass in the throttle's direction, reduced by the
	/// handbrake and raised by turbo. Throttle against the motion applies first-gear force as a
	/// brake. Mathf.Sign treats 0 as positive, so reversing from rest takes the brake branch.
	/// </summary>
	public virtual void ApplyThrottle(bool canDrive, Vector3 relativeVelocity) {
		float driveForce = 0f;
		float brakeForce = 0f;
		if (canDrive) {
			if (HaveTheSameSign(relativeVelocity.z, throttle)) {
				driveForce = Mathf.Sign(throttle) * currentEnginePower * rb.mass;
				if (handbrake) {
					driveForce *= handBrakeForwardThrottleCoef;
				}
			} else {
				brakeForce = Mathf.Sign(throttle) * engineForceValues[0] * rb.mass;
			}
			if (turboActive) {
				driveForce *= turboThrottleCoef;
				if (type == "boat" && isOnWater == 0) {
					driveForce *= 0.35f;
				}
			}
			if (throttle != 0f) {
				Vector3 force = tf.forward * Time.deltaTime * (driveForce * throttleCoef + brakeForce);
				rb.AddForce(force);
			}
		}
	}

	/// <summary>
	/// Adds righting torque (weaker with no wheels down or with four or more), then turns the
	/// transform directly. Steer is flipped when reversing so it follows the direction of travel.
	/// </summary>
	public virtual void ApplySteering(bool canSteer, Vector3 relativeVelocity) {
		if (isPlayer) {
			steer = Input.GetAxis("Horizontal");
		}
		if (type == "tank" && !(throttle >= 0f)) {
			steer = -steer;
		}
		float forwardTilt = tf.forward.y;
		float sideTilt = -tf.right.y;
		float uprightCoef = 1.2f;
		if (wheelsOnGround <= 0 || wheelsOnGround >= 4) {
			uprightCoef *= 0.2f;
		}
		rb.AddRelativeTorque(new Vector3(forwardTilt * rb.mass * pUprightSpringCoef * uprightCoef, 0f, sideTilt * rb.mass * pUprightSpringCoef * uprightCoef));
		if (type != "tank" && ((!(relativeVelocity.z >= 0f) && throttle > 0f) || (!(relativeVelocity.z <= 0f) && !(throttle >= 0f)))) {
			steer = -steer;
		}
		// The radius grows with steer: 3 when straight, about 3.46 at full lock. At 10 units per
		// second at full lock, (10+2)/3.46 is clamped to about 1.31 rad/s, about 75 degrees per
		// second.
		float turnRadius = 3f / Mathf.Sin((90f - steer * 30f) * Mathf.Deg2Rad);
		float speedTurn = EvaluateSpeedToTurn(rb.velocity.magnitude);
		float turnRate = Mathf.Clamp((relativeVelocity.z + 2f) / turnRadius, -speedTurn / 10f, speedTurn / 10f);
		turnRate *= handlingCoef;
		if (wheelsOnGround == 0) {
			turnRate = Mathf.Abs(turnRate);
		}
		if (type == "tank") {
			turnRate = 100f * handlingCoef;
			// With four wheels grounded the tank turns at 85% of 100*handlingCoef degrees per
			// second.
			turnRate *= 1f - (7f - wheelsOnGround) * 0.05f;
			tf.RotateAround(tf.position + tf.right * steer, tf.up, turnRate * Time.deltaTime * steer);
		} else {
			if (wheelsOnGround == 0) {
				turnRate *= 0.4f;
			}
			tf.RotateAround(tf.position + tf.right * turnRadius * steer, tf.up, turnRate * Mathf.Rad2Deg * Time.deltaTime * steer);
		}
	}

	public virtual float Convert_Miles_Per_Hour_To_Meters_Per_Second(float value) {
		return value * 0.44704f;
	}

	public virtual float Convert_Meters_Per_Second_To_Miles_Per_Hour(float value) {
		return value * 2.2369363f;
	}

	/// <summary>
	/// Mathf.Sign returns 1 for zero, so a zero value counts as positive here.
	/// </summary>
	public virtual bool HaveTheSameSign(float first, float second) {
		return Mathf.Sign(first) == Mathf.Sign(second);
	}

	/// <summary>
	/// Full maximumTurn at rest, falling linearly to minimumTurn at half of topSpeed: 15 at 0, 12.5
	/// at a quarter of topSpeed.
	/// </summary>
	public virtual float EvaluateSpeedToTurn(float speed) {
		float turn;
		if (speed > topSpeed / 2f) {
			turn = minimumTurn;
		} else {
			float t = 1f - speed / (topSpeed / 2f);
			turn = minimumTurn + t * (maximumTurn - minimumTurn);
		}
		return turn;
	}

	/// <summary>
	/// Power grows fast at low power and slows near the top: normPower 0 gives 10, 0.5 gives 5.5, 1
	/// gives 1 from either side, and 2 gives 0.1.
	/// </summary>
	public virtual float EvaluateNormPower(float normPower) {
		if (normPower >= 1f) {
			return 1.9f - normPower * 0.9f;
		}
		return 10f - normPower * 9f;
	}

	/// <summary>
	/// Combines speed within the current gear band with a 0.1 step per gear.
	/// </summary>
	public virtual float GetGearState() {
		Vector3 localVel = tf.InverseTransformDirection(rb.velocity);
		float prevGearSpeed = ((currentGear != 0) ? gearSpeeds[currentGear - 1] : 0f);
		return (localVel.z - prevGearSpeed) / gearSpeeds[(int)(currentGear - prevGearSpeed)] * (1f - currentGear * 0.1f) + currentGear * 0.1f;
	}

	/// <summary>
	/// Freeze stops turbo with its powerdown sound, clears input and turns the tail lights on.
	/// Update and addHealth check the nonzero counter.
	/// </summary>
	public virtual void startFreezeMode() {
		if (TailLightL != null) {
			TailLightL.enabled = true;
			TailLightR.enabled = true;
		}
		if (turboActive) {
			sndBoost.Stop();
			sndBoost.PlayOneShot(snd_ThrustPowerdown);
		}
		pressingTurbo = false;
		turboActive = false;
		throttle = 0f;
		steer = 0f;
		cFreezeMode = 999999;
	}

	public virtual void stopFreezeMode() {
		cFreezeMode = 0;
		if (TailLightL != null) {
			TailLightL.enabled = false;
			TailLightR.enabled = false;
		}
	}

	/// <summary>
	/// With debug finish on, any finish box counts as a full lap. Multi-lap races count a lap only
	/// after more than half the path points, 31 of 60. A single-lap race ends for the player only
	/// in race mode.
	/// </summary>
	public virtual void OnTriggerEnter(Collider col) {
		if (g.dbFinish) {
			pcPathsMetCurLap = 999;
		}
		if (col.name == "FinishBox") {
			if (g.totalLaps > 1) {
				if (pcPathsMetCurLap > Game.paths.points.length / 2) {
					newLap();
				}
				if (isPlayer) {
					g.setLap(pCurLap);
				}
			} else if (isPlayer) {
				if (g.mode == "race") {
					finishLine();
				}
			} else {
				enemyIsFinished = true;
			}
		}
		// Flag triggers count only for the live local player in multiplayer: touching the enemy
		// flag grabs it, and touching your own base scores it.
		if (!RuntimeServices.ToBool(g.multiplayerMode) || !isPlayer || !isActive) {
			return;
		}
		if (col.name == "flag-" + enemyTeamName) {
			StartCoroutine(grabFlag((Flag)col.gameObject.GetComponent(typeof(Flag))));
		} else if (col.name == "baseTrig-" + teamName) {
			StartCoroutine(captureFlag(col.gameObject.transform.parent.gameObject));
		}
	}

	/// <summary>
	/// Polls every 0.2 s until battle mode. It takes the flag only if it is off its base and
	/// nothing is already carried, and attaches it to g.car.
	/// </summary>
	public virtual IEnumerator grabFlag(Flag flag) {
		while (g.mode != "battle") {
			print("IGNORING grabFlag() until mode==battle");
			yield return new WaitForSeconds(0.2f);
		}
		if (!flag.attachedToBase) {
			if (!flagAttached) {
				print("i have no flag attached, therefore i am grabbing " + enemyTeamName);
				flag.attachTo(g.car);
				flagAttached = flag;
				SendMessage("flagGrab");
			}
			yield break;
		}
	}

	/// <summary>
	/// Waits for battle mode, then scores only if a flag is carried, attaching it to the base.
	/// </summary>
	public virtual IEnumerator captureFlag(GameObject @base) {
		while (g.mode != "battle") {
			yield return new WaitForSeconds(0.2f);
		}
		if (flagAttached) {
			print(teamName + " i do have a flag attached, therefore i am claiming " + enemyTeamName);
			flagAttached.attachTo(@base);
			flagAttached = null;
			SendMessage("flagWon");
		}
	}

	/// <summary>
	/// Resets path counters for the new lap; passing totalLaps finishes the player or marks an AI
	/// finished.
	/// </summary>
	public virtual void newLap() {
		pCurLap++;
		pcPathsMetCurLap = 0;
		pCurPathNum = 0;
		print(gameObject + ": newLap: " + pCurLap);
		if (isPlayer) {
			if (pCurLap > g.totalLaps) {
				finishLine();
			}
		} else if (pCurLap > g.totalLaps) {
			enemyIsFinished = true;
		}
	}

	/// <summary>
	/// Freezes the car and starts the game's finish mode coroutine.
	/// </summary>
	public virtual void finishLine() {
		print("finishLine()");
		cFreezeMode = 999999;
		StartCoroutine(g.setMode("finish"));
	}

	/// <summary>
	/// When the nearest point changes, the goal becomes the old index plus 5. With 60 points and
	/// index 57 that is 62, which wraps to 2 in multi-lap races or stays at 59 in a single lap.
	/// Only forward changes count toward pcPathsMetCurLap.
	/// </summary>
	public virtual void updatePathPos() {
		if (Game.paths == null) {
			return;
		}
		UnityScript.Lang.Array points = Game.paths.points;
		int pathNum = getPathNum();
		if (pCurPathNum != pathNum) {
			pGoalPathNum = pCurPathNum + 5;
			if (pGoalPathNum >= points.length) {
				if (g.totalLaps > 1) {
					pGoalPathNum -= points.length;
				} else {
					pGoalPathNum = points.length - 1;
				}
			}
			if (pathNum > pCurPathNum) {
				pcPathsMetCurLap++;
			}
		}
		pCurPathNum = pathNum;
	}

	/// <summary>
	/// Moves forward at most one point per call, when the next point is closer. More than
	/// maxDistToTrack from the current point resets the car. Past the last point it wraps to 0 in
	/// multi-lap races, and debug mode always returns 0.
	/// </summary>
	public virtual int getPathNum() {
		int result;
		if (!dbMode) {
			int pathNum = pCurPathNum;
			if (pathNum + 1 < Game.paths.points.length) {
				float distCur = Vector3.Distance(tf.position, (Game.paths.points[pathNum] as Point).position);
				float distNext = Vector3.Distance(tf.position, (Game.paths.points[pathNum + 1] as Point).position);
				if (!(distCur <= maxDistToTrack)) {
					resetToTrack();
					return pathNum;
				}
				if (!(distCur <= distNext)) {
					pathNum++;
				}
			} else if (g.totalLaps > 1) {
				pathNum = 0;
			} else {
				pathNum = Game.paths.points.length - 1;
			}
			result = pathNum;
		} else {
			result = 0;
		}
		return result;
	}

	public virtual void assignLevel(int xp) {
		curXP = xp;
		curLevel = Game.calcLevel(xp);
	}

	/// <summary>
	/// Allocates wheels with one slot per front and rear wheel transform; SetupWheelColliders and
	/// the tank setup write into it.
	/// </summary>
	public virtual void Main() {
		wheels = new Wheel[frontWheels.Length + rearWheels.Length];
	}
}
