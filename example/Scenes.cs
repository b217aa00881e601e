// The example host's scenes: what the Unity player would load from the build. Scenes are not
// written as files; each one holds only the objects the scripts look up, with blank art.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example {
	/// <summary>
	/// Builds each scene from code by its index, using the scene list that Names derives from
	/// Game's settings; Host.Start hands Build to the engine as its scene builder and calls Assets
	/// first.
	/// </summary>
	public static class Scenes {
		/// <summary>
		/// The two race titles get the level select, tracks and race menus; every other title gets
		/// the garage, arenas and Photon objects.
		/// </summary>
		static bool IsRaceTitle { get { return Game.title == "offroadrage" || Game.title == "RoadSquad"; } }

		/// <summary>Scene names in build order: 0 the loader, 1 Splash, 2 Garage or the level select, the maps, then the additive city.</summary>
		public static List<string> Names() {
			// With offsetLevelNum 2, a race title and levelNames A and B, the list is Loader,
			// Splash, LevelSelect, A, B, aCity, so A has index 3. With offsetLevelNum below 2 no
			// menu scene is added, and with no levelNames the city follows directly.
			List<string> names = new List<string> { "Loader", "Splash" };
			if (Game.offsetLevelNum >= 2) names.Add(IsRaceTitle ? "LevelSelect" : "Garage");
			if (Game.levelNames != null) foreach (string map in Game.levelNames) names.Add(map);
			names.Add("aCity");
			return names;
		}

		public static void Build(int index) {
			// The list is rebuilt on every build because Game.levelNames can change after a title
			// has loaded; an index past its end throws.
			Application.levelNames = Names();
			string name = Application.levelNames[index];
			// The loader scene holds nothing.
			if (name == "Loader") return;
			// The city streamed into a map (StreamAdditiveScene).
			if (name == "aCity") { Obj("aCity", null, typeof(MeshRenderer)); return; }
			// Every scene from here on has the main camera, built first so menus and HUD can hang
			// under it.
			GameObject cam = Camera(name);
			if (name == "Splash" && IsRaceTitle) RaceSplash(cam);
			else if (name == "LevelSelect") LevelSelect(cam);
			else if (name == "Garage") Garage();
			else if (name != "Splash") Map(name, cam);
			// Arena titles get the Photon object in every scene, with a GameManager in every scene
			// except the Garage.
			if (!IsRaceTitle) Photon(name != "Garage");
			// Last, so the cars of a track have tagged themselves when Game.Awake looks for them.
			Game g = new GameObject("Game").AddComponent<Game>();
			// The camera's script runs after Game's: its pan follows the mode Game.Start sets.
			cam.AddComponent<CarCam>().speed = 5;
			// Only race tracks get Game's title and instruction screens and its sounds;
			// screen_title comes from Track, screen_inst from Camera.
			if (IsRaceTitle && name != "Splash" && name != "LevelSelect") {
				g.screen_title = GameObject.Find("screen_title");
				g.screen_inst = GameObject.Find("screen_inst");
				g.snd_music = Clip("music"); g.snd_ambient = Clip("ambient");
			}
		}

		/// <summary>
		/// Components are added in the order given, which matters where one component's Awake looks
		/// for another; with no parent the local position is the world position.
		/// </summary>
		static GameObject Obj(string name, Transform parent, Vector3 localPosition, params Type[] components) {
			GameObject go = new GameObject(name);
			if (parent != null) go.transform.parent = parent;
			go.transform.localPosition = localPosition;
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}
		static GameObject Obj(string name, Transform parent, params Type[] components) { return Obj(name, parent, Vector3.zero, components); }
		/// <summary>
		/// The MeshRenderer is added before the TextMesh.
		/// </summary>
		static TextMesh Text(string name, Transform parent) { return Obj(name, parent, typeof(MeshRenderer), typeof(TextMesh)).GetComponent<TextMesh>(); }
		/// <summary>
		/// Textures and clips are blank and carry only a name.
		/// </summary>
		static Texture Tex(string name) { return new Texture2D { name = name }; }
		static AudioClip Clip(string name) { return new AudioClip { name = name }; }
		/// <summary>
		/// Registers the object through Engine.Prefab and returns it, so a call can wrap an Obj
		/// call.
		/// </summary>
		public static GameObject Prefab(GameObject go) { Engine.Prefab(go); return go; }

		static GameObject Camera(string scene) {
			// The camera sits 5 up and 10 back from the origin and carries Preload, which shows
			// the streaming progress in progText.
			GameObject cam = Obj("Main Camera", null, new Vector3(0, 5, -10), typeof(Camera), typeof(Preload));
			cam.tag = "MainCamera";
			Obj("LoadingImg", cam.transform, new Vector3(-2, 0, 0.8f), typeof(MeshRenderer)).GetComponent<Renderer>().enabled = false;
			GameObject prog = Obj("progText", cam.transform, typeof(GUIText));
			// The arena menu switches the text on, the race menus the object.
			if (IsRaceTitle) prog.active = false; else prog.GetComponent<GUIText>().enabled = false;
			// Preload gets its text here, so its Awake skips the child lookup.
			cam.GetComponent<Preload>().progText = prog.GetComponent<GUIText>();
			// screen_inst stays active with only its renderer off, so GameObject.Find in Build
			// still finds it.
			Obj("screen_inst", cam.transform, typeof(MeshRenderer)).GetComponent<Renderer>().enabled = false;
			return cam;
		}

		static void Photon(bool withManager) {
			GameObject photon = Obj("Photon", null, typeof(PhotonView), typeof(MainMenu), typeof(phpLogin), typeof(ChatVik));
			photon.GetComponent<PhotonView>().viewID = 1;
			if (!withManager) return;
			GameManager manager = photon.AddComponent<GameManager>();
			manager.bgResults = Tex("bgResults");
			manager.playerPrefabs = new Transform[5];
			// car1 to car5 fill slots 0 to 4 from Resources, which Assets fills before any scene
			// is built.
			for (int n = 1; n <= 5; n++) manager.playerPrefabs[n - 1] = ((GameObject)Resources.Load("car" + n)).transform;
			manager.playerPrefab = (GameObject)Resources.Load("car1");
		}

		// ---------------- arena title: garage ----------------
		static void Garage() {
			// Five car places 10 apart along x, each with a ground collider 1 below it: carpos3 is
			// at (30, 0, 0), ground3 at (30, -1, 0).
			for (int n = 1; n <= 5; n++) {
				Obj("carpos" + n, null, new Vector3(n * 10, 0, 0));
				Obj("ground" + n, null, new Vector3(n * 10, -1, 0), typeof(BoxCollider));
			}
			Obj("garage_bg", null, typeof(MeshRenderer));
			Obj("screen_title", null, typeof(MeshRenderer)).GetComponent<Renderer>().enabled = false;
			GameObject[] models = new GameObject[5];
			Texture[] stats = new Texture[5];
			for (int n = 1; n <= 5; n++) {
				// Each garage car is a prefab with its stats texture at the same index, so models
				// and stats line up for the arrows.
				models[n - 1] = Prefab(Obj("garageCar" + n, null, typeof(MeshRenderer)));
				stats[n - 1] = Tex("stats" + n);
			}
			Renderer statsRenderer = Obj("stats", null, typeof(MeshRenderer)).GetComponent<Renderer>();
			// dir 1 makes the right arrow and -1 the left; both share the same car, texture and
			// renderer arrays.
			foreach (int dir in new[] { 1, -1 }) {
				btn_garage_Arrow arrow = Obj(dir > 0 ? "btn_garage_ArrowRight" : "btn_garage_ArrowLeft", null, typeof(MeshRenderer), typeof(BoxCollider), typeof(btn_garage_Arrow)).GetComponent<btn_garage_Arrow>();
				arrow.arrowDir = dir;
				arrow.cars = models;
				arrow.statsTextures = stats;
				arrow.statsRenderer = statsRenderer;
				arrow.btnTexture = Tex("arrow"); arrow.btnTextureOV = Tex("arrowOV");
			}
			// The Go button gets normal, hover and locked textures.
			btn_garage_Go go = Obj("btn_garage_Go", null, typeof(MeshRenderer), typeof(BoxCollider), typeof(btn_garage_Go)).GetComponent<btn_garage_Go>();
			go.btnTexture = Tex("go"); go.btnTextureOV = Tex("goOV"); go.btnTextureLocked = Tex("goLocked");
		}

		// ---------------- race titles: splash menu and level select ----------------
		static void RaceSplash(GameObject cam) {
			// The menu hangs 2 in front of the camera; each button is a renderer with a collider
			// and its script.
			Transform menu = Obj("menu", cam.transform, new Vector3(0, 0, 2)).transform;
			Obj("splash_btn_NewGame", menu, typeof(MeshRenderer), typeof(BoxCollider), typeof(splash_btn_NewGame));
			// Continue opens the level select, with the tracks unlocked so far.
			Obj("splash_btn_Continue", menu, typeof(MeshRenderer), typeof(BoxCollider), typeof(splash_btn_Continue)).GetComponent<splash_btn_Continue>().gotoSceneNum = Names().IndexOf("LevelSelect");
			Obj("splash_btn_FullVersion", menu, typeof(MeshRenderer), typeof(BoxCollider), typeof(splash_btn_FullVersion));
			Obj("splash_btn_mute", menu, typeof(MeshRenderer), typeof(BoxCollider), typeof(splash_btn_mute));
			Obj("btn_fullscreen", menu, typeof(MeshRenderer), typeof(BoxCollider), typeof(btn_fullscreen));
		}

		static void LevelSelect(GameObject cam) {
			Transform menu = Obj("menu", cam.transform, new Vector3(0, 0, 2)).transform;
			// One button per track, numbered from 1, each with a lock child; with totalTracks 0
			// only the back button is made.
			for (int n = 1; n <= Game.totalTracks; n++) {
				GameObject btn = Obj("level_btn" + n, menu, typeof(MeshRenderer), typeof(BoxCollider), typeof(level_btn));
				btn.GetComponent<level_btn>().btnLevelNum = n;
				Obj("lock", btn.transform, typeof(MeshRenderer));
			}
			Obj("splash_btn_back", menu, typeof(MeshRenderer), typeof(BoxCollider), typeof(splash_btn_back));
		}

		// ---------------- the maps and tracks ----------------
		static void Map(string name, GameObject cam) {
			// Every map gets the options menu and a HUD parented to the camera: speedometer with
			// turbometer, team stats with kill and flag counters, and text lines.
			cam.AddComponent<OptionsMenu>();
			Transform t = cam.transform;
			GameObject speedometer = Obj("speedometer", t, new Vector3(0, -2, 5), typeof(MeshRenderer));
			GameObject turbometer = Obj("Turbometer", speedometer.transform, typeof(MeshRenderer));
			Obj("TurbometerBubbles", turbometer.transform, typeof(MeshRenderer));
			foreach (string team in new[] { "StatsRedTeam", "StatsBlueTeam" }) {
				GameObject stats = Obj(team, t, typeof(MeshRenderer));
				Text("Kills", stats.transform); Text("Flags", stats.transform);
			}
			Text("txt_staticInfo", t);
			// The pause text is set here, and its object is inactive from the start.
			TextMesh paused = Text("txt_paused", t);
			paused.text = "PAUSED";
			paused.gameObject.active = false;
			Obj("MGlogo", t, typeof(MeshRenderer));
			Text("infoTxt", t).transform.localPosition = new Vector3(0, 1, 5);
			Text("clockTxt", t);
			// Race titles build a track on top of the shared HUD, other titles an arena.
			if (IsRaceTitle) Track(name, cam); else Arena(name);
		}

		static void Track(string name, GameObject cam) {
			Transform t = cam.transform;
			// Title and background screens sit 3 and 4 in front of the camera, the continue button
			// and finish screen lower at depth 3.
			Obj("screen_title", t, new Vector3(0, 0, 3), typeof(MeshRenderer));
			Obj("screen_bg", t, new Vector3(0, 0, 4), typeof(MeshRenderer));
			menu_btn_Continue next = Obj("Menu_Btn2_Continue", t, new Vector3(0, -1, 3), typeof(MeshRenderer), typeof(BoxCollider), typeof(menu_btn_Continue)).GetComponent<menu_btn_Continue>();
			next.snd_Hover = Clip("hover"); next.snd_MouseUp = Clip("click");
			GameObject finish = Obj("screen_finish", t, new Vector3(0, -1, 3), typeof(MeshRenderer));
			Text("txt_finish_rank", finish.transform); Text("txt_finish_time", finish.transform);
			Text("txt_rank", t);
			// Three camera pan points: CamPan1 at (20, 15, -20), CamPan2 at x 40, CamPan3 at x 60.
			for (int n = 1; n <= 3; n++) Obj("CamPan" + n, null, new Vector3(n * 20, 15, -20));
			Stoplight stoplight = Obj("Stoplight", null, new Vector3(6, 3, 10), typeof(Stoplight)).GetComponent<Stoplight>();
			stoplight.redLight = Obj("red", stoplight.transform, typeof(Light)).GetComponent<Light>();
			stoplight.yellowLight = Obj("yellow", stoplight.transform, typeof(Light)).GetComponent<Light>();
			stoplight.greenLight = Obj("green", stoplight.transform, typeof(Light)).GetComponent<Light>();
			// All three lights start switched off.
			foreach (Light light in new[] { stoplight.redLight, stoplight.yellowLight, stoplight.greenLight }) light.gameObject.active = false;
			stoplight.snd_ignition = Clip("ignition"); stoplight.snd_Count = Clip("count"); stoplight.snd_Go = Clip("go"); stoplight.snd_Gunshot = Clip("gunshot");
			// The finish trigger lies at z 172, past the last path point at z 165 in Paths, and is
			// 30 wide, 6 high and 2 deep.
			GameObject finishBox = Obj("FinishBox", null, new Vector3(0, 1, 172), typeof(BoxCollider), typeof(AudioSource), typeof(FinishBox));
			finishBox.collider.isTrigger = true;
			finishBox.collider.size = new Vector3(30, 6, 2);
			FinishBox box = finishBox.GetComponent<FinishBox>();
			box.ps1 = Obj("ps1", finishBox.transform); box.ps2 = Obj("ps2", finishBox.transform);
			box.ps3 = Obj("ps3", finishBox.transform); box.ps4 = Obj("ps4", finishBox.transform);
			// The ground box is 1 thick and centred at y -0.5, so its top is at y 0, just below
			// cars placed at y 0.7.
			GameObject ground = Obj("Terrain", null, new Vector3(0, -0.5f, 0), typeof(BoxCollider));
			ground.collider.size = new Vector3(2000, 1, 2000);
			// The water lies 5 below the ground, with the water tag, layer 19 and a thin collider
			// of the same extent.
			GameObject water = Obj("water", null, new Vector3(0, -5, 0), typeof(MeshRenderer), typeof(BoxCollider));
			water.tag = "water";
			water.layer = 19;
			water.collider.size = new Vector3(2000, 0.1f, 2000);
			// The player's car is a type-1 car without networking, tagged Player and placed 0.7
			// above the origin.
			GameObject player = CarPrefab("playerCar", 1, "car", false);
			player.GetComponent<Car>().isPlayer = true;
			player.tag = "Player";
			player.transform.position = new Vector3(0, 0.7f, 0);
			// Enemies alternate sides and fall back 6 per car: enemy1 at (-4, 0.7, -6), enemy2 at
			// (4, 0.7, -12), enemy3 at (-4, 0.7, -18).
			for (int n = 1; n <= 3; n++) {
				GameObject enemy = CarPrefab("enemy" + n, 1, "car", false);
				enemy.tag = "enemy";
				enemy.transform.position = new Vector3(n % 2 == 0 ? 4 : -4, 0.7f, -6 * n);
			}
		}

		static void Arena(string name) {
			// The level's own geometry, which its streamed bundle replaces.
			Obj(name, null, typeof(MeshRenderer));
			Obj("StreamBundle", null, typeof(StreamBundle));
			// Blue spawns at z -40 facing +z; red spawns at z 40, turned 180 degrees to face the
			// middle.
			Obj("spawnPos_blue", null, new Vector3(0, 1, -40));
			Obj("spawnPos_red", null, new Vector3(0, 1, 40)).transform.rotation = Quaternion.Euler(0, 180, 0);
			Obj("respawn1", null, new Vector3(200, 1, 0));
			Obj("respawn2", null, new Vector3(-200, 1, 0));
			foreach (string team in new[] { "red", "blue" }) {
				// For red z is 60: the flag stands at z 60, its base at 72 and its win pole at z
				// -72 by the blue base; blue mirrors this.
				float z = team == "red" ? 60 : -60;
				GameObject flag = Obj("flag-" + team, null, new Vector3(0, 1, z), typeof(MeshRenderer), typeof(InteractiveCloth), typeof(BoxCollider), typeof(Flag));
				flag.collider.isTrigger = true;
				flag.collider.size = new Vector3(4, 4, 4);
				flag.GetComponent<Flag>().defaultMaterial = (Material)Resources.Load("flag" + team);
				flag.GetComponent<Flag>().carriedMaterial = (Material)Resources.Load("flag" + team + "Carried");
				// A won flag flies on the pole of the other team's base.
				flag.GetComponent<Flag>().winTransObj = Obj("flagPole-" + team, null, new Vector3(0, 8, -z * 1.2f));
				GameObject teamBase = Obj("BaseTeam-" + team, null, new Vector3(0, 0, z * 1.2f), typeof(MeshRenderer));
				GameObject trigger = Obj("baseTrig-" + team, teamBase.transform, typeof(BoxCollider));
				trigger.collider.isTrigger = true;
				trigger.collider.size = new Vector3(8, 4, 8);
				// Each base's fireworks reuse FinishBox, with four particle points and their own
				// sound.
				FinishBox fireworks = Obj("Fireworks", teamBase.transform, typeof(AudioSource), typeof(FinishBox)).GetComponent<FinishBox>();
				fireworks.finishSnd = Clip("fireworks");
				fireworks.ps1 = Obj("ps1", fireworks.transform); fireworks.ps2 = Obj("ps2", fireworks.transform);
				fireworks.ps3 = Obj("ps3", fireworks.transform); fireworks.ps4 = Obj("ps4", fireworks.transform);
			}
		}

		// ---------------- Resources: the prefabs and materials the scripts load ----------------
		public static void Assets() {
			// Materials: one per flag colour, a white carried flag, and car1red to car5blue in
			// their team colours.
			Engine.Build(() => {
				foreach (string team in new[] { "red", "blue" }) {
					Resources.Add("flag" + team, new Material { color = team == "red" ? Color.red : Color.blue });
					Resources.Add("flag" + team + "Carried", new Material { color = Color.white });
					for (int n = 1; n <= 5; n++) Resources.Add("car" + n + team, new Material { color = team == "red" ? Color.red : Color.blue });
				}
				// The fire prefabs are bare objects.
				Resources.Add("Fire_Rocket", Obj("Fire_Rocket", null));
				Resources.Add("Fire_Cannon", Obj("Fire_Cannon", null));
				Resources.Add("Rocket_motorwars", RocketPrefab("Rocket_motorwars"));
				Resources.Add("Rocket_cannon", RocketPrefab("Rocket_cannon"));
				// car1 to car5 are networked cars of type "car" whose type number is their index,
				// so car3 to car5 get turrets.
				for (int n = 1; n <= 5; n++) Resources.Add("car" + n, CarPrefab("car" + n, n, "car", true));
				// What the levels' streamed bundles hold: the level's model and its music.
				foreach (string map in new[] { "Forest", "City", "Suburbs", "Halloween", "Mars", "Medieval" }) {
					// Each map model holds three blocks at x 0, 100 and 200, z 50, and has a music
					// clip named music_ plus the map.
					GameObject model = Obj(map, null);
					for (int n = 0; n < 3; n++) Obj("block" + n, model.transform, new Vector3(n * 100, 0, 50), typeof(MeshRenderer));
					Resources.Add(map, model);
					Resources.Add("music_" + map, Clip("music_" + map));
				}
			});
		}

		/// <summary>
		/// Each call makes a new effect prefab with a renderer, particle emitter and audio source.
		/// </summary>
		static GameObject Effect(string name) { return Prefab(Obj(name, null, typeof(MeshRenderer), typeof(ParticleEmitter), typeof(AudioSource))); }

		static GameObject RocketPrefab(string name) {
			GameObject rocket = Obj(name, null, typeof(MeshRenderer), typeof(Rigidbody), typeof(SphereCollider), typeof(Light), typeof(Rocket));
			Obj("flame", rocket.transform, typeof(MeshRenderer));
			Rocket r = rocket.GetComponent<Rocket>();
			// The red and blue variants share the one detonator and hot trail made here.
			r.detonator = r.detonator_red = r.detonator_blue = Effect("detonator");
			r.smoketrail = Effect("smoketrail");
			r.smoketrailHot = r.smoketrailHot_red = r.smoketrailHot_blue = Effect("smoketrailHot");
			r.fx_splash = r.fx_splash2 = Effect("splash");
			r.snd_Launch = Clip("launch"); r.snd_Splash = Clip("splash");
			return rocket;
		}

		/// <summary>A car: NetCar first when networked, so the car knows it is the player before Car.Awake looks for the turbo meter.</summary>
		public static GameObject CarPrefab(string name, int carTypeNum, string type, bool networked) {
			// Networked cars get PhotonView and NetCar before Car is added.
			GameObject root = networked ? Obj(name, null, typeof(PhotonView), typeof(NetCar)) : Obj(name, null);
			Car car = root.AddComponent<Car>();
			root.AddComponent<SoundController>();
			root.AddComponent<CrashController>();
			Rigidbody rb = root.AddComponent<Rigidbody>();
			rb.mass = 1500;
			car.tf = root.transform;
			car.carTypeNum = carTypeNum;
			car.type = type;
			// The collider is on the body: Gun tags the car's colliders, and the root keeps its own tag.
			Renderer body = Obj("Body", root.transform, typeof(MeshRenderer), typeof(BoxCollider)).GetComponent<Renderer>();
			// The body collider is 2 wide, 1 high and 4 long, and the body is the only renderer
			// that takes the car colour.
			body.collider.size = new Vector3(2, 1, 4);
			car.colorRenderers = new MeshRenderer[] { (MeshRenderer)body };
			Obj("proxyVis", root.transform, typeof(MeshRenderer));
			Obj("gun", root.transform, new Vector3(0, 1, 0), typeof(Gun));
			Obj("Nametag", root.transform, new Vector3(0, 2, 0), typeof(MeshRenderer), typeof(TextMesh), typeof(Nametag));
			GameObject health = Obj("HealthBar", root.transform, new Vector3(0, 3, 0), typeof(MeshRenderer));
			Obj("HealthGreen", health.transform, typeof(MeshRenderer));
			car.TailLightL = Obj("TailLightL", root.transform, new Vector3(-0.8f, 0, -2), typeof(Light)).GetComponent<Light>();
			car.TailLightR = Obj("TailLightR", root.transform, new Vector3(0.8f, 0, -2), typeof(Light)).GetComponent<Light>();
			Obj("HeadlightL", root.transform, new Vector3(-0.8f, 0, 2), typeof(Light));
			Obj("HeadlightR", root.transform, new Vector3(0.8f, 0, 2), typeof(Light));
			GameObject dust = Obj("TurboDust", root.transform, new Vector3(0, 0, -2));
			Obj("dust", dust.transform, typeof(MeshRenderer));
			car.TurboDust = dust;
			GameObject[] wheels = new GameObject[4];
			string[] wheelNames = { "WheelFL", "WheelFR", "WheelBL", "WheelBR" };
			for (int i = 0; i < 4; i++) {
				// Wheels alternate left and right, and the first two are at the front: WheelFL is
				// at (-1, -0.2, 1.5), WheelBR at (1, -0.2, -1.5).
				wheels[i] = Obj(wheelNames[i], root.transform, new Vector3(i % 2 == 0 ? -1 : 1, -0.2f, i < 2 ? 1.5f : -1.5f));
				Obj("tire", wheels[i].transform, typeof(MeshRenderer));
			}
			car.WheelFL = wheels[0]; car.WheelFR = wheels[1]; car.WheelBL = wheels[2]; car.WheelBR = wheels[3];
			car.frontWheels = new[] { wheels[0].transform, wheels[1].transform };
			car.rearWheels = new[] { wheels[2].transform, wheels[3].transform };
			if (carTypeNum >= 3) {
				// Cars 3 to 5 carry a turret: the gun turns it and fires from its tip.
				GameObject turret = Obj("Turret", root.transform, new Vector3(0, 1.2f, 0), typeof(MeshRenderer));
				GameObject shaft = Obj("Shaft", turret.transform, typeof(MeshRenderer));
				GameObject tip = Obj("GunTip", shaft.transform, new Vector3(0, 0, 1.5f), typeof(MeshRenderer));
				// Along Turret, Shaft and GunTip, the fire point ends at (0, 1.2, 2) from the
				// car's root.
				Obj("FirePoint", tip.transform, new Vector3(0, 0, 0.5f));
			}
			// Tanks get four road wheels, 01 at the front and 07 at the back on each side, each a
			// visual and a WheelCollider at one place: rolwheel_left_07 is at (-1.2, -0.2, -1.5).
			if (type == "tank") {
				foreach (string side in new[] { "left", "right" })
					foreach (string n in new[] { "01", "07" }) {
						Vector3 at = new Vector3(side == "left" ? -1.2f : 1.2f, -0.2f, n == "01" ? 1.5f : -1.5f);
						Obj("rolwheel_" + side + "_" + n, root.transform, at, typeof(MeshRenderer));
						Obj("Collider_rolwheel_" + side + "_" + n, root.transform, at, typeof(WheelCollider));
					}
			}
			// Boats get a proxy collider, two wake sprays at the front and a WakeSeg prefab.
			if (type == "boat") {
				Obj("proxy", root.transform, typeof(BoxCollider));
				Obj("wakeSprayL", root.transform, new Vector3(-1, 0, 1), typeof(ParticleEmitter));
				Obj("wakeSprayR", root.transform, new Vector3(1, 0, 1), typeof(ParticleEmitter));
				car.wakeSeg = Prefab(Obj("wakeSeg", null, typeof(MeshRenderer), typeof(WakeSeg))).GetComponent<WakeSeg>();
			}
			// Each car prefab gets its own effect prefabs, since Effect makes new ones on every
			// call.
			car.fx_explode = Effect("explosion");
			car.fx_splash = Effect("carSplash");
			car.fx_spark = Effect("spark");
			car.BlastTire = Prefab(Obj("BlastTire", null, typeof(MeshRenderer), typeof(Rigidbody), typeof(BlastTire))).rigidbody;
			GameObject skid = Obj("Skidmarks", null, typeof(Skidmarks));
			Obj("skidSmoke", skid.transform, typeof(ParticleEmitter));
			// Dirt, street and snow marks all use the one Skidmarks prefab made for this car.
			car.skidmarks_Dirt = car.skidmarks_Street = car.skidmarks_Snow = Prefab(skid).GetComponent<Skidmarks>();
			car.snd_Explode = Clip("explode"); car.snd_Jump = Clip("jump"); car.snd_Splash = Clip("carSplash");
			car.snd_Boost = Clip("boost"); car.snd_ThrustPowerdown = Clip("powerdown");
			return root;
		}
	}
}
