/*
 * Runs the match flow of a Unity scene for several game titles. Awake picks settings and a level
 * list by title, caches the HUD and camera objects and prepares enemies. Start then calls
 * StartGame on play levels, which builds the track Paths and picks the opening mode. From there,
 * control passes through setMode, a coroutine that acts as a string state machine: it switches
 * screens and music and chains battle results into the next round. Other methods switch the player
 * between foot and vehicle, rank racers, show fading messages and handle pause, mute and XP
 * levels.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class Game : MonoBehaviour {

	public GameObject lookObject;

	/// <summary>
	/// Set in Awake from the number of names the chosen title branch added to levelNames.
	/// </summary>
	[NonSerialized] public static int numAvailableMaps;

	[NonSerialized] public static String outgoingLinksVers =  "externalJavascript";

	/// <summary>
	/// Awake turns this on when the scene contains an object named "dbcarpos". StartGame then
	/// spawns dbCar there as the player, clears multiplayerMode and starts a battle.
	/// </summary>
	[NonSerialized] public static bool dbNetOff;
	[NonSerialized] public static bool showMenu;
	[NonSerialized] public static int chosenCarNum;
	[NonSerialized] public static int curPlayerLevel;
	[NonSerialized] public static object sponsor;
	[HideInInspector] public float respawnDelay = 2.0f;
	[NonSerialized] public static String title = "MotorWars";
	[NonSerialized] public static int speedometerVers;
	[NonSerialized] public static String gameVersion = "2.5.1";
	/// <summary>
	/// Starts with four entries, but two of the title branches in Awake replace it with a
	/// five-entry array.
	/// </summary>
	[NonSerialized] public static int[] reqLevelCars= new int[4];
	[NonSerialized] public static String lang = String.Empty;

	[NonSerialized] public static int mainMenuNum = 1;
	[HideInInspector] public object multiplayerMode;
	[HideInInspector] public object singleplayerMode;

	/// <summary>
	/// The number of scene indices that come before the playable levels. A loaded index above it
	/// marks a play level, and the index minus it gives trackNum. With the default 2, scene 3 gives
	/// trackNum 1.
	/// </summary>
	[NonSerialized] public static int offsetLevelNum = 2;
	[HideInInspector] public bool isPlayLevel;
	[NonSerialized] public static bool optionsMenuVisible;
 	public bool dbResetUnlockLevel = false;
	public bool dbFinish;
	public Car dbCar;
	public bool inAuthoring;
	public bool enemiesEnabled = true;
	public bool mouseAimEnabled = true;
	public bool generateMarkers = false;

	public String groundType="dirt";

	public int totalLaps;
	[NonSerialized] public static double totalTime = 480;
	[NonSerialized] public static double totalTimeRaceCountdown = 20;
	[NonSerialized] public static float waitBetweenBattles = 10.0f;
	[NonSerialized] public static int flagWinBonusCoef = 5;


	
	[NonSerialized] public static int totalTracks = 4;
	[HideInInspector] public int trackNum;
	[HideInInspector] public int unlockLevel;

	[HideInInspector] public Car car;
	[HideInInspector] public Car drivingCar;

	public FinishBox finishBox;
	[HideInInspector] public GameObject water;
	[HideInInspector] public bool paused;
	[HideInInspector] public int muteLevel;

	public GameObject screen_title;
	[HideInInspector] public GameObject screen_bg;
	[HideInInspector] public GameObject screen_Continue;
	
	GameObject screen_finish;
	GameObject screen_finish_completed;	 
	
	public GameObject screen_inst;

	GameObject speedometer;

	[HideInInspector] public TextMesh infoTxt;
	[HideInInspector] public TextMesh clockTxt;
	[HideInInspector] public TextMesh txt_staticInfo;
	[HideInInspector] public TextMesh txt_rank;
	
	TextMesh txt_finish_rank;
	TextMesh txt_finish_time;

	public TextMesh txt_finish_topSpeed;	
	
	[HideInInspector] public object lapTime;

	[HideInInspector] public double startTime;
	
	[HideInInspector] public double startTimeRaceCountdown;

	[HideInInspector] public double elapsedTime;

	[HideInInspector] public double curTimeLeft;
	[HideInInspector] public int cframe;
	[NonSerialized] public static Paths paths;
	/// <summary>
	/// The match state as a string. setMode assigns it, and StartBattle, resetBattle, resetRound
	/// and startRace compare against it so they do not re-enter a state that is already current.
	/// </summary>
	[HideInInspector] public String mode="init";
	
	[HideInInspector] public CarCam cam;
	/// <summary>
	/// StartBattle applies this to the Camera component of cam.
	/// </summary>
	int camFarClipPlane = 20000;
	public GameObject photon;
	public GameObject trkMarker;
	public GameObject trkObstacle;
	public GameObject banner;

	[HideInInspector] public String winningTeam;

	AudioSource src_music;
	float musicVol = 0.35f;
	public AudioClip snd_music;
	public AudioClip snd_ambient;

	/// <summary>
	/// Cleared at the start of every setMode call and set again only by the "battle" and "race"
	/// cases.
	/// </summary>
	[HideInInspector] public bool gameActive;

	[HideInInspector] public int teamRedKills;
	[HideInInspector] public int teamRedFlags;
	[HideInInspector] public int teamBlueKills;
	[HideInInspector] public int teamBlueFlags;
	[HideInInspector] public Flag flagRed;
	[HideInInspector] public Flag flagBlue;
	[HideInInspector] public String resultsMsg=string.Empty;
	/// <summary>
	/// Counts down once per second during the resetBattle pause. It starts from waitBetweenBattles
	/// truncated to an int.
	/// </summary>
	[HideInInspector] public int countdownToNextRound;
	
	[HideInInspector] public Camera weaponCam;
	[HideInInspector] public Transform infantryCam;
	[HideInInspector] public Transform ragCam;
	
	/// <summary>
	/// Rebuilt on every Awake, so it holds only the list for the title branch taken on the latest
	/// scene load.
	/// </summary>
	[NonSerialized] public static ArrayList levelNames;
	
 	
	public Game () {}
	
	/// <summary>
	/// Later methods use cam, car and the HUD references cached here without checking them again,
	/// so those lookups must succeed in play scenes.
	/// </summary>
	public virtual void  Awake (){
		
		src_music = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
		
		if( GameObject.Find("dbcarpos") ){
			dbNetOff=true;
		}
		
		// Resets saved progress to 1 only when both authoring flags are set in the inspector.
		if(inAuthoring && dbResetUnlockLevel) PlayerPrefs.SetInt("unlockLevel", 1);

		levelNames = new ArrayList();
		
		
		// Each title branch sets the mode fields, the speedometer style and the level list. Code
		// elsewhere treats an unset singleplayerMode or multiplayerMode as "not in that mode".
		if ( title ==  "offroadrage") {
			singleplayerMode="race";
			speedometerVers=1;
			
			levelNames.Add("Lakeside");
			levelNames.Add("Glacier");
			levelNames.Add("Forest");	
			levelNames.Add("Beach");
		}else if ( title ==  "RoadSquad") {
			singleplayerMode="race";
			speedometerVers=1;
			levelNames.Add("Lakeside");
			levelNames.Add("Glacier");
			levelNames.Add("Forest");	
			levelNames.Add("Beach");
		}else if ( title ==  "MotorWars") {
			respawnDelay = 1.0f;
			reqLevelCars = new int[]{0, 5, 10, 12, 20};
			multiplayerMode="arena";
 			speedometerVers=2;
 			if(gameVersion == "test"){
				levelNames.Add("Forest");	
			}else{
				levelNames.Add("Forest");
				levelNames.Add("City");
				levelNames.Add("Suburbs");
				levelNames.Add("Halloween");
			}
		}else if ( title ==  "MartianWars") {
			// This runs before the isPlayLevel test below. For this title, scene 2 and above count
			// as play levels and map to trackNum 1 and up.
			offsetLevelNum = 1;
			respawnDelay = 3;
			reqLevelCars= new int[]{ 0, 5, 10, 12, 20};
			multiplayerMode="arena";
 			speedometerVers=2;
			if(gameVersion == "test"){
				levelNames.Add("Mars");
			}else{
				levelNames.Add("Mars");
			}
		}else if ( title ==  "OffroadRage2") {
			multiplayerMode="race";
 			speedometerVers=2;
 			levelNames = new ArrayList();
			levelNames.Add("Medieval");

		}
		
		if ( Application.loadedLevel > offsetLevelNum) {
			isPlayLevel = true;
		}
		
		
		if (isPlayLevel) {
			speedometer = GameObject.Find("speedometer");
			print("speedometer="+speedometer);
			showChildren(speedometer, false);
		}
		
		
		numAvailableMaps=levelNames.Count;
		if (GameObject.Find("FinishBox")) {
			finishBox = (FinishBox)GameObject.Find("FinishBox").GetComponent(typeof(FinishBox));
		}
		
		// Only the blue flag is tested. The red lookup assumes any scene with a blue flag also has
		// a red one.
		if (GameObject.Find("flag-blue")) {
			flagBlue = (Flag)GameObject.Find("flag-blue").GetComponent(typeof(Flag));
			flagRed = (Flag)GameObject.Find("flag-red").GetComponent(typeof(Flag));
		}
		
		//ignore animals:
		Physics.IgnoreLayerCollision(2, 20, true);	
		
		// Time.timeScale persists across scene loads, so this clears the near-zero scale setPause
		// may have left behind.
		Time.timeScale = 1;
		unlockLevel = PlayerPrefs.GetInt("unlockLevel");

		// Scene index 4 with offset 2 gives trackNum 2. StartGame passes this to Paths and uses it
		// to decide whether to generate markers.
		trackNum = Application.loadedLevel-offsetLevelNum;
		
		cam = (CarCam)Camera.main.GetComponent(typeof(CarCam));
		
		if ( GameObject.Find("infoTxt"))
			infoTxt = (TextMesh)GameObject.Find("infoTxt").GetComponent(typeof(TextMesh));
		if ( GameObject.Find("clockTxt"))
			clockTxt = (TextMesh)GameObject.Find("clockTxt").GetComponent(typeof(TextMesh));
		
		// Hides the logo child of the camera when no sponsor is set.
		if(sponsor == null){
			if (cam.transform.FindChild("AgameLogo_plain")){
			cam.transform.FindChild("AgameLogo_plain").gameObject.active = false;			
			}
		}
		
		
		if (cam.transform.FindChild("Menu_Btn2_Continue")){
			screen_Continue = cam.transform.FindChild("Menu_Btn2_Continue").gameObject;
			
		}
		if (cam.transform.FindChild("screen_bg")){
			screen_bg = cam.transform.FindChild("screen_bg").gameObject;
			
		}
		
		if (GameObject.FindGameObjectWithTag("Player")) {
			//for online game, car gameobject is created after load level for multiplayer.  see photonInit.js
			car = (Car)GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(Car));
			car.isInCar = true;
			print("1 car.isInCar="+car.isInCar);
		}
		
		if (Camera.main.transform.FindChild("screen_finish")){
			screen_finish = Camera.main.transform.FindChild("screen_finish").gameObject;
		}
		
		if (Camera.main.transform.FindChild("screen_finish_completed")){
			screen_finish_completed = Camera.main.transform.FindChild("screen_finish_completed").gameObject;
		}
		
		if(screen_finish){
			if (screen_finish.transform.FindChild("txt_finish_rank"))
				txt_finish_rank = (TextMesh)screen_finish.transform.FindChild("txt_finish_rank").gameObject.GetComponent(typeof(TextMesh));
			if (screen_finish.transform.FindChild("txt_finish_time"))
				txt_finish_time = (TextMesh)screen_finish.transform.FindChild("txt_finish_time").gameObject.GetComponent(typeof(TextMesh));
		}
		
		if (Camera.main.transform.FindChild("txt_staticInfo"))
			txt_staticInfo = (TextMesh)Camera.main.transform.FindChild("txt_staticInfo").gameObject.GetComponent(typeof(TextMesh));
		
		if (Camera.main.transform.FindChild("txt_rank"))
			txt_rank = (TextMesh)Camera.main.transform.FindChild("txt_rank").gameObject.GetComponent(typeof(TextMesh));
		
		// Overwrites the three instruction texts. It expects instTxt2 and instTxt3 to be children
		// of instTxt1.
		if (lang ==  "portugeuse" && Camera.main.transform.FindChild("instTxt1")) {
			var instTxt1 = (TextMesh)Camera.main.transform.FindChild("instTxt1").gameObject.GetComponent(typeof(TextMesh));
			instTxt1.text = "M - Mute";
			var instTxt2 = (TextMesh)instTxt1.transform.FindChild("instTxt2").gameObject.GetComponent(typeof(TextMesh));
			instTxt2.text = "P - Pausa";
			var instTxt3 = (TextMesh)instTxt1.transform.FindChild("instTxt3").gameObject.GetComponent(typeof(TextMesh));
			instTxt3.text = "ESC - Sair";
		}
		// In multiplayer, both team stat panels start hidden. The "battle" case shows them again.
		if (Boo.Lang.Runtime.RuntimeServices.ToBool(multiplayerMode) && Camera.main.transform.FindChild("StatsRedTeam")) {
			
			showChildren(Camera.main.transform.FindChild("StatsRedTeam").gameObject, false);
			showChildren(Camera.main.transform.FindChild("StatsBlueTeam").gameObject, false);
		}
		
		water = GameObject.Find("water");
		
		
		//CLEAN UP THE ENEMIES!
		int n = 0;
		// When enemies are enabled, single-player numbers them 1, 2, 3 and so on in the order
		// getEnemies returns them, while multiplayer leaves their IDs alone. When enemies are
		// disabled, each enemy-tagged car is destroyed.
		Car enemy;
		foreach (object enemyObj in getEnemies())
		{
			enemy = (Car)enemyObj;
			if (enemiesEnabled) {
				if (!Boo.Lang.Runtime.RuntimeServices.ToBool(multiplayerMode)) {
					enemy.setID(++n);
				}
				
			}else{
				Destroy(enemy.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Puts the on-foot player object into a vehicle. The camera follows the vehicle's rigidbody,
	/// the player is parented to the vehicle and borrows its gun and rb, and the walking and look
	/// components are switched off. exitCar undoes each of these steps, so a change here needs the
	/// matching change there.
	/// </summary>
	public virtual void enterCar(Car newDrivingCar) {
		cam.enabled = true;
		drivingCar = newDrivingCar;
		drivingCar.insertPlayer();
		car.isInCar = true;
		WeaponPickUp.isInCar = true;
		cam.target = drivingCar.rigidbody;
		car.gun = drivingCar.gun;
		car.transform.parent = drivingCar.transform;
		car.rb = drivingCar.rb;
		
		((MouseLook)car.GetComponent(typeof(MouseLook))).enabled = false;
		((CharacterController)car.GetComponent(typeof(CharacterController))).enabled = false;
		((FPScontroller)car.GetComponent(typeof(FPScontroller))).enabled = false;
		((FPSinput)car.GetComponent(typeof(FPSinput))).enabled = false;
		((LadderPlayer)car.GetComponent(typeof(LadderPlayer))).enabled = false;
		
		// Looked up again on each entry. exitCar reactivates this cached reference, so it relies
		// on enterCar having run first.
		lookObject = GameObject.Find("LookObject");
		lookObject.SetActive(false);
		showChildren(speedometer, true);
		Screen.lockCursor = false;
	}
	
	/// <summary>
	/// With no vehicle being driven it only prints a warning and returns, so a second call after
	/// leaving the car changes nothing.
	/// </summary>
	public virtual void exitCar() {
		if (!drivingCar) {
			print("WARNING: trying to exit a null drivingCar!");
			return;
		}
		
		showChildren(speedometer, false);
		drivingCar.ejectPlayer();
		car.isInCar = false;
		WeaponPickUp.isInCar = false;
		cam.target = null;
		car.gun = null;
		car.transform.parent = null;
		car.rb = null;
		
		//put the player beside the car, upright:
		car.transform.position = drivingCar.transform.position - drivingCar.transform.right*4 + Vector3.up;
		// Zeroes the x and z components of the rotation quaternion in two separate steps.
		// transform.rotation is a struct value, so each change has to be assigned back.
		var rot = car.transform.rotation;
		rot.x = 0;
		car.transform.rotation = rot;
		rot = car.transform.rotation;
		rot.z = 0;
		car.transform.rotation = rot;
		
		((MouseLook)car.GetComponent(typeof(MouseLook))).enabled = true;
		((CharacterController)car.GetComponent(typeof(CharacterController))).enabled = true;
		((FPScontroller)car.GetComponent(typeof(FPScontroller))).enabled = true;
		((FPSinput)car.GetComponent(typeof(FPSinput))).enabled = true;
		((LadderPlayer)car.GetComponent(typeof(LadderPlayer))).enabled = true;
		
		lookObject.SetActive(true);
		Screen.lockCursor = true;
	}
	
	//called by car and gun to find cars from names, which are stored on the gun	
	public virtual Car getCarNamed(String nameID)
	{
		// Checks the player's car first, then every enemy-tagged object in turn. It returns null
		// with a printed warning when car is unset or no name matches, so callers must handle
		// null.
		if (car == null) {
			print("getCarNamed"+nameID+"  WARNING: g.car is VOID!");
			return null;
		}
		if (nameID == car.nameID) {
			return car;
		}else{
			Car enemy;
			foreach (GameObject eneObj in GameObject.FindGameObjectsWithTag("enemy")) {
				enemy = (Car)eneObj.GetComponent(typeof(Car));
				if (enemy.nameID == nameID) {
					return enemy;
				}
			}
		}
		
		print("WARNING:  could not find car named:"+nameID);
		return null;
	}
	/// <summary>
	/// Builds the name by appending "001" to the ID's string form and then delegates to
	/// getCarNamed. For example, ID 7 looks up "7001".
	/// </summary>
	public virtual Car getCarByID(object playerID)
	{
		return getCarNamed(playerID+"001");
	}


	/// <summary>
	/// Collects the Car component of each enemy-tagged object at the time of the call. Nothing is
	/// cached, so every call scans the scene again.
	/// </summary>
	public virtual UnityScript.Lang.Array getEnemies()
	{		
		UnityScript.Lang.Array enemyCars=new UnityScript.Lang.Array();

		foreach (GameObject eneObj in GameObject.FindGameObjectsWithTag("enemy")) {
			Car enemy = (Car)eneObj.GetComponent(typeof(Car));
			enemyCars.push(enemy);

		}

		return enemyCars;
	}	
	
	/// <summary>
	/// Only play levels run the match setup. In menu scenes nothing happens after Awake.
	/// </summary>
	public virtual void Start () {
		if (isPlayLevel) {
			StartGame();
		}
	}
	
	/// <summary>
	/// Builds the track's Paths, optionally decorates the track and resets which screens are shown.
	/// It then picks the opening: a debug battle, a three-car squad race, or the "pan" intro for
	/// race titles.
	/// </summary>
	public virtual void  StartGame (){
		print("Game:Start()");
		
		paths = new Paths( trackNum );
		
		print("Game.Start trackNum="+trackNum+" unlockLevel="+unlockLevel+"  paths:"+paths);
		
		if (cam.transform.FindChild("LensFlare"))
			((LensFlare)cam.transform.FindChild("LensFlare").GetComponent("LensFlare")).active = false;
		
		
		// Decoration runs only when generateMarkers is on, the path is not empty and trackNum is 2
		// or more.
		if(generateMarkers && paths.points.length != 0 && trackNum >= 2){
			
			var n=0;
			Point point=null;
			
			// Every third path point gets a pair of markers, 40 units to each side, stopping three
			// points short of the end. A 10-point path gets markers at points 0, 3 and 6.
			for( n = 0; n < paths.points.length-3; n+=3){
				point = paths.points[n] as Point;
				
				GameObject marker1 = (GameObject)Instantiate(trkMarker, point.position, point.rotation);
				marker1.transform.position += marker1.transform.right*40;
				
				GameObject marker2 = (GameObject)Instantiate(trkMarker, point.position, point.rotation);
				marker2.transform.position -= marker2.transform.right*40;

			}
			
			if(trkObstacle){
			
				// Places one obstacle every 20 points. Each is shifted along its right axis by
				// Random.value*2-2, which falls between -2 and 0, and then raised one unit.
				for( n = 0; n < paths.points.length-20; n+=20){
					point = paths.points[n] as Point;


					GameObject xtraObj = (GameObject)Instantiate(trkObstacle, point.position, Quaternion.identity);
					xtraObj.transform.position += xtraObj.transform.right*(UnityEngine.Random.value*2-2);

					var xtraPos = xtraObj.transform.position;
					xtraPos.y += 1;
					xtraObj.transform.position = xtraPos;
					
					var xtraRot = xtraObj.transform.rotation;
					// The yaw is randomized first, then z is set to 90 in a second pass, so each
					// obstacle ends up rolled 90 degrees at a random heading.
					var xtraEuler = xtraRot.eulerAngles; xtraEuler.y = UnityEngine.Random.Range(0,360); xtraRot.eulerAngles = xtraEuler;
					xtraObj.transform.rotation = xtraRot;
					xtraRot = xtraObj.transform.rotation;
					xtraEuler = xtraRot.eulerAngles; xtraEuler.z = 90; xtraRot.eulerAngles = xtraEuler;
					xtraObj.transform.rotation = xtraRot;
				}
			}
			
			//remove the flag from the center, and put it at the finish line:
			var fh = finishBox.transform.position.y;
			// Moves the finish box to the position and heading of the last path point. The saved
			// height fh is restored just below.
			point = paths.points[paths.points.length-1] as Point;
			finishBox.transform.position = point.position;
			finishBox.transform.rotation = point.rotation;
			
			//put finishbox back at it's original height:
			var finishPos = finishBox.transform.position;
			finishPos.y = fh;
			finishBox.transform.position = finishPos;

			//add extra props and decorations on finish line:
			GameObject banner = (GameObject)Instantiate(this.banner, finishBox.transform.position, finishBox.transform.rotation);
			var bannerPos = banner.transform.position;
			bannerPos.y -= 15;
			banner.transform.position = bannerPos;

		}
		
		showChildren(screen_finish, false);
		
		showChildren(screen_title, true);
		showChildren(screen_bg, true);
		showChildren(screen_Continue, true);
		

		//debug
		if(dbFinish){
			// Debug shortcut that moves the player's lap progress to five points before the end of
			// the path. For a 100-point path that is point 95.
			int i =  paths.points.length-5;
			car.pcPathsMetCurLap=i;
			car.pCurPathNum=i;
		}
		
		
		if(dbNetOff && GameObject.Find("dbcarpos")) {
			multiplayerMode=null;
			car = (Car)Instantiate(dbCar, GameObject.Find("dbcarpos").transform.position, GameObject.Find("dbcarpos").transform.rotation);
			car.isPlayer=true;
			car.initPos();
			cam.target = car.rigidbody;
			StartBattle();
		}
		
		// object.Equals compares the string by value, so a null mode simply matches neither
		// branch.
		if( object.Equals(singleplayerMode, "squad") ) {
			car = (Car)Instantiate(dbCar, new Vector3(0f, 0f, 0f), Quaternion.identity);
			car.isPlayer=true;
			car.initPos();
			cam.target = car.rigidbody;

			// The two side cars are moved 8 units along this object's right axis after initPos has
			// placed them. All three cars are marked as players.
			var carRight = (Car)Instantiate(dbCar, new Vector3(0f, 0f, 0f), Quaternion.identity);
			carRight.isPlayer=true;
			carRight.initPos();
			carRight.transform.position += this.transform.right*8;

			var carLeft = (Car)Instantiate(dbCar, new Vector3(0f, 0f, 0f), Quaternion.identity);
			carLeft.isPlayer=true;
			carLeft.initPos();
			carLeft.transform.position += -this.transform.right*8;
			StartCoroutine(startRace());
		}else if ( object.Equals(singleplayerMode, "race") ) {
			StartCoroutine(setMode("pan"));
		}
		
	}
	
	/// <summary>
	/// Expects StatsRedTeam and StatsBlueTeam, each with Kills and Flags children. It then passes
	/// the update on to the player car through SendMessage.
	/// </summary>
	public virtual void updateTeamStats(){
		
		((TextMesh) Camera.main.transform.FindChild("StatsRedTeam").transform.FindChild("Kills").gameObject.GetComponent(typeof(TextMesh))).text = "Kills: "+(teamRedKills);
		((TextMesh) Camera.main.transform.FindChild("StatsRedTeam").transform.FindChild("Flags").gameObject.GetComponent(typeof(TextMesh))).text = "Flags: "+(teamRedFlags);
		((TextMesh) Camera.main.transform.FindChild("StatsBlueTeam").transform.FindChild("Kills").gameObject.GetComponent(typeof(TextMesh))).text = "Kills: "+(teamBlueKills);
		((TextMesh) Camera.main.transform.FindChild("StatsBlueTeam").transform.FindChild("Flags").gameObject.GetComponent(typeof(TextMesh))).text = "Flags: "+(teamBlueFlags);
		
		car.gameObject.SendMessage("updateTeamStats");
		
	}
	
	/// <summary>
	/// The far clip plane and the speedometer visibility are set before the mode check, so they
	/// take effect even when the call is rejected.
	/// </summary>
	public virtual void  StartBattle (){
		print("StartBattle()  car.isInCar:"+car.isInCar);
		
		((Camera)cam.GetComponent(typeof(Camera))).farClipPlane = camFarClipPlane;
		
		if(!car.isInCar ) {
			showChildren(speedometer, false);
		} else {
			showChildren(speedometer, true);
		}
		
		if( mode == "battle"){
			print("WARNING: startBattle() called while battle is current mode!  ABORTing");
			return;
		}
		
			print("Game: StartBattle()");
			
			if (cam.transform.FindChild("logo_quadaria"))
				cam.transform.FindChild("logo_quadaria").gameObject.active =false;
			
			if (cam.transform.FindChild("LensFlare"))
				((LensFlare)cam.transform.FindChild("LensFlare").GetComponent("LensFlare")).active = true;
			
			StartCoroutine(setMode("battle"));
		
	}
	
	/// <summary>
	/// Refuses to restart the result sequence while it is already running, and otherwise hands off
	/// to setMode.
	/// </summary>
	public virtual void  resetBattle (){
		
		if(mode == "resetBattle"){
			print("WARNING:resetRound() called while round is already current mode!  ABORTing");
			return;
		}
		
		StartCoroutine(setMode("resetBattle"));
		
	}
	
	/// <summary>
	/// Runs at the end of the resetBattle sequence. It clears the winner, unfreezes the player,
	/// hides the static info text and re-enters battle through resetRound, then tells the player
	/// car to reset its battle stats and clock.
	/// </summary>
	public virtual void beginNextBattle() {
		winningTeam=null;
		car.stopFreezeMode();
		showChildren(txt_staticInfo.gameObject, false);
		
		print("NEXT ROUND!!! beginNextBattle() ");
		resetRound();
		car.gameObject.SendMessage("resetBattleStats");	
		car.gameObject.SendMessage("resetClock");
	}
	
	/// <summary>
	/// resetBattle calls this while mode is still "resetBattle", so the check passes. A call made
	/// during a running battle is rejected.
	/// </summary>
	public virtual void  resetRound (){
		print("resetRound");

		if(mode == "battle"){
			print("WARNING:resetRound() called while round is already current mode!  ABORTing");
			return;
		}
		
		((Flag) GameObject.Find("flag-blue").GetComponent(typeof(Flag))).reset();
		((Flag) GameObject.Find("flag-red").GetComponent(typeof(Flag))).reset();
		

		StartCoroutine(setMode("battle"));

	}	
	
	/// <summary>
	/// Starts the race mode, then refreshes the clock and rank about every 0.05 seconds of game
	/// time until mode becomes "finish".
	/// </summary>
	public virtual IEnumerator  startRace (){

		if(mode ==  "race"){
			print("WARNING:StartRace() called while race is already current mode!  ABORTing");
			yield break;
		}
		StartCoroutine(setMode("race"));
		startTime = Time.time;


		
		while(mode != "finish"){
			
				if(clockTxt){
				
					// For example, 75.456 seconds gives msec = 7545 % 100 = 45, mins = 75 / 60 =
					// 1.25 (taken before the modulo), and secs = 75 % 60 = 15. The clock then
					// shows "01:15:45".
					elapsedTime = (Time.time-startTime);
				
					double sect = elapsedTime;
					float msec = Mathf.Floor((float)(sect*100))%100;
					float secs = Mathf.Floor((float)sect);
					float mins = secs/60;
					secs %= 60;
					var mss = Mathf.FloorToInt(msec).ToString();
					var minss = Mathf.FloorToInt(mins).ToString();
					var secss = Mathf.FloorToInt(secs).ToString();
					
					if ( mss.Length < 2){
						mss = "0"+mss; 
					}
					if ( minss.Length < 2){
						minss = "0"+minss; 
					} 
					
					if ( secss.Length < 2){
						secss = "0"+secss; 
					} 
					
					var clockVal = minss+":"+secss+":"+mss;   

					clockTxt.text=clockVal;
				}
				
				if ( txt_rank )
					updateRankTxt();

				yield return new WaitForSeconds(0.05f);
			}
		
		
		yield break;
	}
	
	
	/// <summary>
	/// The rank is one plus the number of enemies judged to be ahead. An enemy is ahead if it is on
	/// a higher lap, on the same lap at a later path point, or at the same point in front of the
	/// player along its forward axis. With the player on lap 2 at point 10, enemies at lap 3 and at
	/// lap 2 point 12 give "3rd".
	/// </summary>
	public virtual void updateRankTxt() {
		var rank=1;
		
		Car enemy;
		foreach (object enemyObj in getEnemies())
		{
			enemy = (Car)enemyObj;
			if (enemy == null) {
				print("WARNING!!:  enemy is NULL!");
				continue;
			}
			if (enemy.pCurLap > car.pCurLap) {
				rank++;
			}else if (enemy.pCurLap == car.pCurLap) {
				if (enemy.pCurPathNum > car.pCurPathNum) {
					rank++;
					continue;
				}else if (enemy.pCurPathNum == car.pCurPathNum) {
					// on the same path point, a positive z means the enemy is ahead of me
					var relativePos = car.transform.InverseTransformPoint(enemy.transform.position);
					if (relativePos.z > 0){
						rank++;
						continue;
					}
					
				}
			}
		}

		// Only ranks 1 to 3 get their own suffix. Rank 4 and above end in "th".
		if(rank == 1)txt_rank.text="1st";
		else if(rank == 2)txt_rank.text="2nd";
		else if(rank == 3)txt_rank.text="3rd";
		else txt_rank.text=""+rank+"th";

	}


	/// <summary>
	/// On the object itself it toggles both renderer and collider, but on children and
	/// grandchildren only renderers. Deeper levels are not touched. A null object returns at once,
	/// which covers screens missing from a scene.
	/// </summary>
	public virtual void showChildren(GameObject obj, bool show) {
		if (obj == null) return;
       
		if (obj.renderer) obj.renderer.enabled = show;
       
		if (obj.collider) obj.collider.enabled = show;
       
		for ( int i = 0; i < obj.transform.GetChildCount(); i++) {
			Transform t = obj.transform.GetChild (i);
			t.renderer.enabled = show;
          
			for ( int r = 0; r < t.transform.GetChildCount(); r++) {
               Transform tt = t.transform.GetChild (r);
               tt.renderer.enabled = show;
			}
          
        }
        
	}

	/// <summary>
	/// setMode runs right away up to its first yield, so mode is already "flagCaptured" and the
	/// logo freeze has started by the time the flags are dropped.
	/// </summary>
	public virtual void flagCaptured(){
		StartCoroutine(setMode("flagCaptured"));
		dropAllFlags();
	}
	
	/// <summary>
	/// flagAttached is cleared after each drop, so no car keeps a reference to a flag it no longer
	/// carries.
	/// </summary>
	public virtual void dropAllFlags(){
		if (car.flagAttached) {
			car.flagAttached.drop();
			car.flagAttached = null;
		}
			
		Car enemy;
		foreach (object enemyObj in getEnemies())
		{
			enemy = (Car)enemyObj;
			if (enemy.flagAttached) {
				enemy.flagAttached.drop();
				enemy.flagAttached = null;
			}
			
		}
		
	}
	
	/// <summary>
	/// Every call sets mode, clears paused and gameActive, and resets the player's gun before doing
	/// the per-mode work. A null car aborts only after mode has already been set. Several of these
	/// coroutines can run at once, so the long-running cases check mode again after they wait.
	/// </summary>
	public virtual IEnumerator  setMode ( String newMode ){

		mode = newMode;
		paused = false;

		gameActive=false;

		print("Game.newmode="+mode);

		if(car == null) {
			print("g.setMode() WARNING: g.car is NULL! (ABORT)");
			yield break;
		}
		// In multiplayer, each new mode is forwarded to the player car through SendMessage.
		if(Boo.Lang.Runtime.RuntimeServices.ToBool(multiplayerMode)) {
			car.gameObject.SendMessage("updateMode",mode);
		}
		
		if ( car.gun ) {
			car.gun.reset();
		}

		switch(mode) {
				
			// Intro state: loops the ambient clip, hides the speedometer and shows the continue
			// button.
			case "pan":{
					if(Camera.main.transform.Find("MGlogo")){    	  
						// The logo stays visible only when sponsor equals one fixed string.
						if( !object.Equals(sponsor, "agame.com") )
							cam.transform.Find("MGlogo").gameObject.active = false;
					}
					
					src_music.audio.clip = snd_ambient;
					src_music.audio.Play();

					src_music.loop=true;
					showChildren(speedometer, false);
					showChildren(screen_Continue, true);
					
					break;
				}
			// Leaves mode as "countdown" with gameActive false and does nothing else.
			case "countdown": 
				{
					//do nothing...
					
					yield break;
				}

			case "battle":
				{
					gameActive=true;
					
					if(cam.transform.Find("MGlogo"))
						cam.transform.Find("MGlogo").gameObject.active=false;
					
					showChildren(screen_title, false);
					showChildren(screen_bg, false);
					
					if(Camera.main.transform.FindChild("StatsRedTeam")){
						showChildren(Camera.main.transform.FindChild("StatsRedTeam").gameObject, true);
						showChildren(Camera.main.transform.FindChild("StatsBlueTeam").gameObject, true);
					}
					
					if(src_music)
						src_music.audio.Play();

					car.timeOfLastActivity = Time.time;
					break;
				}
				
			case "race":
				{
					Debug.Log("Game->Mode->RACE!!!");
					gameActive=true;
					showChildren(speedometer, true);	
					showChildren(clockTxt.gameObject, true);
					showChildren(txt_rank.gameObject, true);

					if(cam.transform.Find("MGlogo"))
						cam.transform.Find("MGlogo").gameObject.active=false;
							
					showChildren(screen_title, false);
					showChildren(screen_bg, false);
					
					if(Camera.main.transform.FindChild("StatsRedTeam")){
						showChildren(Camera.main.transform.FindChild("StatsRedTeam").gameObject, false);
						showChildren(Camera.main.transform.FindChild("StatsBlueTeam").gameObject, false);
					}
					
					// The music changes only when a clip is assigned. Otherwise whatever was
					// already playing continues.
					if (snd_music){
						src_music.audio.clip = snd_music;
						src_music.audio.volume = musicVol;
						src_music.loop = true;
						src_music.audio.Play();
						
					}
					
					car.timeOfLastActivity = Time.time;
					
					break;
				}
				
			// Shows the logo, waits 1.5 seconds of game time and hides it again. It asks the
			// player car for the next round only if no other setMode call has changed the mode in
			// the meantime.
			case "flagCaptured": 
				{
 					if(Camera.main.transform.FindChild("MGlogo"))
						Camera.main.transform.FindChild("MGlogo").gameObject.active=true;
					
					
					print("flagCaptured thread:start FREEZE");
					yield return new WaitForSeconds(1.5f);
					print("flagCaptured thread:stop FREEZE");
					
					
					if(Camera.main.transform.FindChild("MGlogo"))
						Camera.main.transform.FindChild("MGlogo").gameObject.active=false;

					if(mode != "flagCaptured"){
						print("After the flagCaptured freezeMode, we are now in:"+mode+" mode, so we abort calling nextRound()");
						break;
					}else{
						if( car ) car.gameObject.SendMessage("nextRound");
					}
					
					
					break;
				}
			case "resetBattle": {
				
				print("--BEGIN mode resetBattle!");
				
					dropAllFlags();
				
				if (Camera.main.transform.FindChild("MGlogo"))
					Camera.main.transform.FindChild("MGlogo").gameObject.active=true;
				
				showChildren(screen_bg, true);
				
				showChildren(Camera.main.transform.FindChild("StatsRedTeam").gameObject, true);
				showChildren(Camera.main.transform.FindChild("StatsBlueTeam").gameObject, true);
				
				
				var teamText = "";
				// More flags wins. With equal flags, more kills wins, and otherwise it is a tie
				// with no winner. For example, flags 1 to 1 with blue kills 5 and red kills 3
				// gives blue.
				if (teamRedFlags > teamBlueFlags) {
					
					winningTeam="red";
						teamText = "Team RED Wins! (x2 XP)";
				} else if (teamBlueFlags > teamRedFlags) {
					winningTeam="blue";
						teamText = "Team BLUE Wins! (x2 XP)";
				} else if (teamBlueKills > teamRedKills) {
					winningTeam="blue";
					
						teamText = "BLUE Won most Kills! (x2 XP)";
					
				} else if (teamRedKills > teamBlueKills) {
					winningTeam="red";
					
						teamText = "RED Won most Kills! (x2 XP)";
					
				} else {
					
					winningTeam=null;
					
					teamText = "It's a TIE!";
				}
				
				resultsMsg = teamText;
				
				car.gameObject.SendMessage("addMyHonorPoints");
				print("-- ADDED HONOR POINTS --");
				
				car.startFreezeMode();
				
				if(Camera.main.transform.FindChild("MGlogo"))
					Camera.main.transform.FindChild("MGlogo").gameObject.active=true;

				// The fireworks are looked up under "BaseTeam-red" or "BaseTeam-blue", and a tie
				// skips them.
				if(!string.IsNullOrEmpty(winningTeam) )
					((FinishBox) GameObject.Find("BaseTeam-"+winningTeam).transform.FindChild("Fireworks").GetComponent(typeof(FinishBox))).activate();
				
				// With the default 10 this is ten one-second waits in scaled time, so pausing
				// makes the wait longer.
				countdownToNextRound=(int)Game.waitBetweenBattles;
				while( countdownToNextRound > 0 ) {
					yield return new WaitForSeconds(1);
					countdownToNextRound--;
				}
				if(!string.IsNullOrEmpty(winningTeam) )
					((FinishBox) GameObject.Find("BaseTeam-"+winningTeam).transform.FindChild("Fireworks").GetComponent(typeof(FinishBox))).reset();
				
				
				if(Camera.main.transform.FindChild("MGlogo"))
					Camera.main.transform.FindChild("MGlogo").gameObject.active=false;

				// Finishes with beginNextBattle, which chains into resetRound and a new "battle"
				// setMode.
				car.stopFreezeMode();
				beginNextBattle();
				break;
				}

			case "finish":
				{
					// Multiplayer hands the result to the finish box. Single-player shows the
					// finish screen and copies the current rank and clock text onto it.
					if(Boo.Lang.Runtime.RuntimeServices.ToBool(multiplayerMode)) {					
							print("TODO:  show results!");
							if(finishBox) finishBox.finish();
					} else {
						showChildren(screen_finish, true);
						if(txt_finish_rank && txt_rank) txt_finish_rank.text = txt_rank.text;
						if(txt_finish_time && clockTxt) txt_finish_time.text = clockTxt.text;
						// Unlocks the next track only when the player finishes the furthest
						// unlocked track and trackNum is below totalTracks. For example, trackNum
						// 1 with unlockLevel 1 saves 2, while unlockLevel 3 stays 3. The value is
						// saved either way.
						if(trackNum < totalTracks && unlockLevel <= trackNum) unlockLevel = trackNum+1;
						PlayerPrefs.SetInt("unlockLevel", unlockLevel);
					}
				}
				break;
			
		}
	}

	/// <summary>
	/// Uses a near-zero timeScale, which stalls WaitForSeconds and timers based on Time.time until
	/// unpause. It expects a "txt_paused" child under the main camera.
	/// </summary>
	public virtual void setPause(bool pause) {
		paused = pause;
		TextMesh txt_pause = (TextMesh)Camera.main.transform.FindChild("txt_paused").GetComponent(typeof(TextMesh));
		txt_pause.gameObject.active = pause;

		if (paused) {
			Time.timeScale = 0.00001f;
		}else{
			Time.timeScale = 1;
		}
	}
	
	public virtual void Update() {
		
		
		// Single-player only. Escape outside fullscreen unpauses and loads Splash unless Splash is
		// already loaded. P pauses only during race or battle, but unpauses in any mode.
		if(!Boo.Lang.Runtime.RuntimeServices.ToBool(multiplayerMode)){
			if (Input.GetKeyUp(KeyCode.Escape) && !Screen.fullScreen){
				setPause(false);
				
				if(Application.loadedLevelName != "Splash") {  
					print("Load Splash!");
					Application.LoadLevel("Splash");
					
				}
				
			}	
			
			
			
			if(Input.GetKeyDown(KeyCode.P)){
				TextMesh txt_pause = (TextMesh)Camera.main.transform.FindChild("txt_paused").GetComponent(typeof(TextMesh));
				if( !paused ) {
					if(mode == "race" || mode == "battle") setPause(true);
				}else
					setPause(false);
				
			}
		
		}

		if(Input.GetKeyDown(KeyCode.M)) {
			// muteLevel 1 means sound on and 0 means muted; between presses it follows the listener, which
			// the splash's mute button also sets.
			if(muteLevel == 0) {
				muteLevel = 1;
				AudioListener.pause = false;
				AudioListener.volume = 1;
			} else if(muteLevel == 1) {
				muteLevel = 0;
				AudioListener.pause = true;
				AudioListener.volume = 0;
			}
		} else {
			muteLevel = AudioListener.pause ? 0 : 1;
		}
		
		// Each frame the finish screen rises 0.04 until its local y reaches 0.26. While it is
		// still rising, the completed banner also rises 0.2 per frame, but only while its y is
		// above -1. Both speeds depend on frame rate.
		if ( mode ==  "finish") {
			
			if(!Boo.Lang.Runtime.RuntimeServices.ToBool(multiplayerMode)) {
					if( screen_finish.transform.localPosition.y < 0.26) {
					var vec = screen_finish.transform.localPosition;
						vec.y += 0.04f;
						screen_finish.transform.localPosition = vec;
						
						if(screen_finish_completed)
						if( screen_finish_completed.transform.localPosition.y > -1) {   
							vec = screen_finish_completed.transform.localPosition;
							vec.y += 0.20f;
							screen_finish_completed.transform.localPosition = vec;
							
						}
				}
			}
			
		}
		// On foot, the main camera copies the infantry camera's position and rotation every frame.
		// Without infantryCam it only prints a warning.
		if (car && !car.isInCar) {
			if(!infantryCam) {
				print("WARNING:  isInCar is true, but there is no infantry cam!  (ABORT)");
					return;
			}
			cam.transform.position = infantryCam.transform.position;
			cam.transform.rotation = infantryCam.transform.rotation;
		}
	}
	
	/// <summary>
	/// Scans every GameObject in the scene. It returns null, not an empty array, when nothing is on
	/// the layer.
	/// </summary>
	public static GameObject[] FindGameObjectsWithLayer (int layer) {
	    GameObject[] goArray = (GameObject[]) FindObjectsOfType(typeof(GameObject));
	    System.Collections.Generic.List<GameObject> goList = new System.Collections.Generic.List<GameObject>();
	    for (int i = 0; i < goArray.Length; i++) {
			if (goArray[i].layer == layer) {
				goList.Add(goArray[i]);
			}
	    }
	    
		return goList.Count == 0 ? null : goList.ToArray();
	}
	
	/// <summary>
	/// Lap numbers above totalLaps are ignored, and a number equal to it shows "Final Lap!". With
	/// totalLaps 3, setLap(2) shows "Lap 2 of 3".
	/// </summary>
	public virtual void setLap (int num) {
		if(num>totalLaps)return;
		
		if(num == totalLaps) inform("Final Lap!");
		else inform("Lap "+num+" of "+(totalLaps));
	}
	
	/// <summary>
	/// Older texts tagged "informTxt" move up 0.3, and a clone of infoTxt appears 0.3 below the
	/// template. The clone holds for dur*2 seconds, then every 0.02 seconds its alpha and scale
	/// shrink by 10%. It is destroyed once the scale magnitude drops to 0.1 or below, which from
	/// 0.8 per axis (about 1.39) takes about 25 steps.
	/// </summary>
	public virtual IEnumerator inform (String txt, float dur, Color clr) {
		
		var ySpacing = 0.3f;
		//moves all previous stuff up one:
		var i = 0;
		var informTxts = GameObject.FindGameObjectsWithTag("informTxt");
		var n = informTxts.Length;
		while (i<n){
			var informPos = informTxts[i].transform.localPosition;
			informPos.y = informPos.y+ySpacing;
			informTxts[i].transform.localPosition = informPos;
			i += 1;
		}
		
		var informTxt = (TextMesh)Instantiate(infoTxt, infoTxt.transform.position, infoTxt.transform.rotation);
		var txtPos = informTxt.transform.localPosition;
		txtPos.y = txtPos.y-ySpacing;
		informTxt.transform.localPosition = txtPos;
		
		informTxt.transform.parent = infoTxt.transform.parent;
		informTxt.gameObject.active = true;
		var txtClr = informTxt.renderer.material.color;
		txtClr.a = 100;
		informTxt.renderer.material.color = txtClr;
		informTxt.transform.localScale = new Vector3(.8f, .8f, .8f);
		informTxt.text = txt;
		informTxt.renderer.material.color = clr;

		// Tagged after it is created, so the next inform call pushes this text up as well.
		informTxt.tag="informTxt";
		
		//show for a bit, at full alpha
		yield return new WaitForSeconds(dur*2);
		
		while (true) {
			if(informTxt.renderer.material.color.a > 0){
				var fadeClr = informTxt.renderer.material.color;
				fadeClr.a = (fadeClr.a*0.9f);
				informTxt.renderer.material.color = fadeClr;
			}
			if(informTxt.transform.localScale.magnitude > 0.1f){
				informTxt.transform.localScale = (informTxt.transform.localScale*0.9f);
			}else{
					Destroy(informTxt.gameObject);
					break;
				}
			yield return new WaitForSeconds(0.02f);
		}
	}
	
	/// <summary>
	/// White text. The int duration converts to the float parameter, so 3 holds the text for 6
	/// seconds.
	/// </summary>
	public virtual void inform (String txt, int dur) {
		StartCoroutine(inform(txt, dur, Color.white));
	}
	
	/// <summary>
	/// White text with a duration of 1, so the message holds for 2 seconds before it fades.
	/// </summary>
	public virtual void inform (String txt) {
		StartCoroutine(inform(txt, 1, Color.white));
	}
	
	/// <summary>
	/// The level is floor(sqrt(xp)/5). So 100 XP gives 2, 624 gives 4 and 625 gives 5.
	/// </summary>
	public static int calcLevel(int xp){
		return Mathf.FloorToInt(Mathf.Sqrt(xp)/5);
	}
	/// <summary>
	/// Raises the XP one point at a time until the level changes and returns that total, not the
	/// remaining difference. For example, 100 XP at level 2 returns 225, the first total at level
	/// 3.
	/// </summary>
	public static int calcXPNeededForNextLevel(int xp){
		var curLevel = calcLevel(xp);
		var nextLevel = curLevel;
		var i = xp;
		while (nextLevel == curLevel) {
			nextLevel = calcLevel(++i);
		}
		
		return i;
	}
	public virtual void Main() {}
}
