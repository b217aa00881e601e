/*
 * Keeps one car in step across a Photon room. Awake links the car to the scene's Game and to the
 * Photon manager objects, and marks the car as the local player or a remote enemy. Most actions
 * run on this client first and then send an RPC so the other clients run the same handler. Room
 * custom properties are pushed to the server from master-client branches. OnPhotonSerializeView
 * streams the owner's driving state, and Update eases remote copies toward it. Damage is applied
 * only by the client that owns the hit car, which then broadcasts the new health and any kill.
 */
using UnityEngine;
using System.Collections;

public class NetCar : Photon.MonoBehaviour {
	
	GameObject photon;
	ChatVik chat;
	Car car;
	Gun gun;
	Game g;
	GameManager gameManager;
	TextMesh nametag;
	
	void Awake() {
		g = GameObject.FindObjectOfType(typeof(Game)) as Game;
		// When networking is off or there is no multiplayer mode, the component disables itself
		// before any lookups. Car, gun and the Photon references stay unassigned, and Update no
		// longer runs.
		if(Game.dbNetOff || g.multiplayerMode == null) { // net mode can be off even for automatic spawns set in edt
			enabled = false;
			return;
		}
		
		photon = GameObject.Find("Photon");
		chat = photon.GetComponent<ChatVik>();
		gameManager = photon.GetComponent<GameManager>();
		
		car = GetComponent<Car>();
		gun = car.gun;
		// Ownership of the photonView decides both flags and the tag, so exactly one client treats
		// this car as its player.
		car.isPlayer = photonView.isMine;
		car.isNetEnemy = !photonView.isMine;
		if (!photonView.isMine) {
			gameObject.tag = "enemy";
		} else {
			gameObject.tag = "Player";
		}
		
		// The viewID is the same on every client, so nameID works as the shared key that
		// g.getCarNamed resolves in every RPC below.
		name += photonView.viewID;
		car.nameID = ""+photonView.viewID;
		car.nickname = photonView.owner.name;
		
		// Only remote cars get a nametag reference, and Update writes to it only for cars this
		// client does not own.
		if (car.isNetEnemy) {
			nametag=car.tf.Find("Nametag").GetComponent<TextMesh>();
			nametag.text = car.nickname;
		}
		
	}
//-------------------------------------------
	void updateMode(string newMode) {
		if (PhotonNetwork.isMasterClient) {
			// Only the master client records the mode, and it never stores flagCaptured.
			if (newMode == "flagCaptured") { // flagCaptured mode is transitionary anyway.
				print ("--NEW:isMasterClient:  do not update room props for flagCaptured mode");
				return;
			}
			// The cached hashtable is changed in place and then sent back whole.
			PhotonNetwork.room.customProperties ["curMode"] = newMode;
			PhotonNetwork.room.SetCustomProperties (PhotonNetwork.room.customProperties);
			print("__updateMode:"+newMode);
		}
	}
	void nextRound() {
		print ("nextRound()");
		g.resetRound();
		// The caller resets locally and targets Others, so each client resets exactly once.
		photonView.RPC("RPCnextRound", PhotonTargets.Others, new object[]{});
	}
	[RPC] void RPCnextRound() {
		print ("RPCnextRound()");
		g.resetRound();
	}
	
	/// <summary>
	/// Zeros the local team counters and the cached room properties, but does not itself call
	/// SetCustomProperties.
	/// </summary>
	void resetBattleStats() {
		print ("resetBattleStats.. isMaster=="+PhotonNetwork.isMasterClient);
		gameManager.resetMyProps();
		g.teamBlueKills = 0;
		g.teamRedKills = 0;
		g.teamBlueFlags = 0;
		g.teamRedFlags = 0;
		PhotonNetwork.room.customProperties["blueKills"] = 0;
		PhotonNetwork.room.customProperties["redKills"] = 0;
		PhotonNetwork.room.customProperties["blueFlags"] = 0;
		PhotonNetwork.room.customProperties["redFlags"] = 0;
		g.updateTeamStats();
	}
	
	void resetBattle() {
		print ("NetCar: resetBattle()");
		g.resetBattle();
		photonView.RPC("RPCresetBattle", PhotonTargets.Others, new object[]{});
	}
	[RPC] void RPCresetBattle() {
		print ("RPCresetBattle()");
		g.resetBattle();
	}
//-------------------------------------------
	void resetClock() {
		print ("NetCar: resetClock!");
		// PhotonNetwork.time is the shared server clock, so every client gets a comparable start
		// time. Only the master publishes it as startTime.
		g.startTime = PhotonNetwork.time;
		gameManager.startClock();
		if (PhotonNetwork.isMasterClient) {
			PhotonNetwork.room.customProperties["startTime"] = g.startTime;
			PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.customProperties);
			print ("isMasterClient, so updating the custom room property 'startTime'");
		} else {
			print ("is NOT MasterClient, so setting the custom room property as: PhotonNetwork.time: "+g.startTime);
		}
	}
//-------------------------------------------
	void startRace() {
		print ("NetCar: startRace()");
		// g.startRace is a coroutine, so it must be started on a MonoBehaviour such as this one.
		StartCoroutine(g.startRace());
		photonView.RPC("RPCstartRace", PhotonTargets.Others, new object[]{});
	}
	[RPC] void RPCstartRace() {
		print ("RPCstartRace()");
		StartCoroutine(g.startRace());
	}
//-------------------------------------------	
	void updateFlagOwner(string flagName, Car grabCar) {
		// The Unity null check skips missing or destroyed cars. The stored nameID is what
		// OnPhotonInstantiate later compares against for late joiners.
		if (grabCar) {
			print ("updateFlagOwner:"+flagName+":"+grabCar);
			PhotonNetwork.room.customProperties["flagOwner_"+flagName] = grabCar.nameID;
			PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.customProperties);
		}
	}
	void removeFlagOwner(string flagName) {
		if (PhotonNetwork.isMasterClient) {
			print ("removeFlagOwner:"+flagName);
			// Writing an empty string clears ownership, because no nameID will equal it in
			// OnPhotonInstantiate.
			PhotonNetwork.room.customProperties["flagOwner_"+flagName] = string.Empty;
			PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.customProperties);
		}
	}
	void addMyHonorPoints() {
		print ("____addMyHonorPoints____"); // 1 point per kill, flagWinBonusCoef points per capture, doubled for winning team
		// For example, if flagWinBonusCoef were 5, 3 kills and 2 captures would give 3 + 10 = 13,
		// and the winning team would get 26.
		int addHPs = g.car.killsWon + (g.car.flagsWon * Game.flagWinBonusCoef); 
		print ("base addHP="+addHPs);
		// A null winningTeam means no team won, so the points are not doubled.
		if (g.winningTeam != null && string.Equals(g.car.teamName, g.winningTeam)){
			addHPs *= 2;
			print ("final addHP="+addHPs);
		}
		phpLogin.honorPoints += addHPs;
		print ("phpLogin.honorPoints="+phpLogin.honorPoints);
		phpLogin.updateXPstats();
		// Honor points travel as a string property, and OnPhotonInstantiate parses them back with
		// int.Parse.
		gameManager.setMyCustomProp("honorPoints", ""+phpLogin.honorPoints);
		gameManager.startSavePlayerData();
	}
	void flagGrab() { 
		if (g.mode != "battle") return; // only relevant in battle mode
		string s = g.car.nickname+" grabbed "+g.car.enemyTeamName+" flag!";
		if(string.Equals(g.mode, "battle")) {
			g.inform(s, 1);
		}
		// The message is built once by the grabber and passed along, so every client shows the
		// same text.
		photonView.RPC("RPCflagGrab", PhotonTargets.Others, new object[]{g.car.nameID, s});
		if (PhotonNetwork.isMasterClient) {
			updateFlagOwner(g.car.enemyTeamName, g.car);
		}
	}
	[RPC] void RPCflagGrab(string carName, string msg) {
		if(string.Equals(g.mode, "battle")) {
			g.inform(msg, 1);
		}
		Car carX = g.getCarNamed(carName);
		if(carX) {
			Flag flagGrabbed = GameObject.Find("flag-"+carX.enemyTeamName).GetComponent<Flag>();
			flagGrabbed.attachTo( carX );
			carX.flagAttached = flagGrabbed;
			// Whether the master is the grabber or a receiver, the master is the one that writes
			// the flag owner into the room properties.
			if (PhotonNetwork.isMasterClient) {
				updateFlagOwner(carX.enemyTeamName, carX);
			}
		}
	}
	/// <summary>
	/// Shared debounce timestamp for flagWon and RPCflagWon.
	/// </summary>
	float timeOfLastFlagWon=0;
	void flagWon() { // client sends RPC to instigate this
		float tdiff = Time.time-timeOfLastFlagWon; // kill flagWon spam (some init bugs?): only 15 secs apart or ignore
		// A second call within 15 seconds does not score. Instead the client resets its own
		// properties and leaves the room.
		if (tdiff < 15) {
			gameManager.resetMyProps();
			StartCoroutine(gameManager.LeaveRoom());
			return;
		}
		// The timestamp is set before the mode check, so calls outside battle mode also restart
		// the 15-second window.
		timeOfLastFlagWon=Time.time;

		if (g.mode != "battle") return; // only relevant in battle mode
		
		Car carCapturingFlag = g.car;
		carCapturingFlag.flagsWon++;
		string s = carCapturingFlag.nickname+" captured the flag! +1 "+carCapturingFlag.teamName+" Team!";
		photonView.RPC("RPCflagWon", PhotonTargets.Others, new object[]{g.car.nameID, s});
		g.inform(s, 5);
		g.winningTeam = carCapturingFlag.teamName;
		g.flagCaptured();
		// Only the team names red and blue move the flag counters.
		if (g.winningTeam == "red") g.teamRedFlags ++;
		else if(g.winningTeam == "blue") g.teamBlueFlags ++;
		g.updateTeamStats();
		gameManager.setMyCustomProp("flagsWon", ""+g.car.flagsWon);
	}
	[RPC] void RPCflagWon(string winningCarName, string msg) {
		// A zero timestamp means no capture has been seen yet, so the first RPC is always
		// accepted. Later ones within 15 seconds are dropped.
		if(timeOfLastFlagWon != 0) {
			float tdiff = Time.time-timeOfLastFlagWon; // kill flagWon spam (some init bugs?): only 15 secs apart or ignore
			if (tdiff < 15) {
				return; 
			} 
		}
		timeOfLastFlagWon=Time.time;
		
		Car winningCar = g.getCarNamed(winningCarName);
		if (!winningCar) return;
		// The capturing client already scored itself in flagWon, so it does not count a second
		// time.
		if (winningCar == g.car) {
			print ("WARNING: receiving RPCflagWon, but i am the winner!  ABORTing");
			return;
		}
		// The carried flag is moved onto the object named BaseTeam- plus the enemy team name, and
		// the car's reference to it is cleared.
		if (winningCar.flagAttached) {
			winningCar.flagAttached.attachTo(GameObject.Find("BaseTeam-"+winningCar.enemyTeamName));
			winningCar.flagAttached = null;
		}
		g.inform(msg, 5);
		g.winningTeam = winningCar.teamName;
		g.flagCaptured();
		if (g.winningTeam == "red") g.teamRedFlags ++;
		else if(g.winningTeam == "blue") g.teamBlueFlags ++;
		g.updateTeamStats();
	}
	
	void showFire(System.Collections.ArrayList p) {
		Car carFiring = (Car) p[0];
		// The RPC goes to All, including the sender, and RPCshowFire filters out the local car.
		photonView.RPC("RPCshowFire", PhotonTargets.All, new object[]{carFiring.nameID});
	}
	[RPC] void RPCshowFire(string carFiring_Name) {
		Car carFiring = g.getCarNamed(carFiring_Name);
		if (carFiring && carFiring != g.car) { // we already triggered showFire on our own game when doDamage is called.
			carFiring.gun.showFire(null, null); // fire on real/remote car
		}
	}
	void updateTeamStats() {
		if (PhotonNetwork.isMasterClient) {
			PhotonNetwork.room.customProperties["blueKills"] = g.teamBlueKills;
			PhotonNetwork.room.customProperties["redKills"] = g.teamRedKills;
			PhotonNetwork.room.customProperties["blueFlags"] = g.teamBlueFlags;
			PhotonNetwork.room.customProperties["redFlags"] = g.teamRedFlags;
			PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.customProperties);
		}
	}
	
	/// <summary>
	/// Receivers put the car's nickname before the message and drive its health to 0.
	/// </summary>
	void netSelfDestruct(string msg) {
		if (g.car != null) {
			photonView.RPC("RPCselfDestruct", PhotonTargets.Others, new object[]{g.car.nameID, msg});
		}
	}
	[RPC] void RPCselfDestruct(string carName, string msg) {
		if (!g.getCarNamed(carName)) return;
		msg = g.getCarNamed(carName).nickname+" "+msg;
		if(string.Equals(g.mode, "battle")) {
			g.inform(msg, 1);
		}
		g.getCarNamed(carName).updateHealth(0);
	}
	
	void doDamage(System.Collections.ArrayList p) { // attacker, target, dmg
		Car attacker = (Car)p[0];
		Car target = (Car)p[1];
		float dmg = (float)p[2];
		// The RPC targets All so that every client, the shooter included, queues the visual
		// target.
		photonView.RPC("RPCdoDamage", PhotonTargets.All, new object[]{attacker.nameID, target.nameID, dmg, target.health});
	}
	[RPC] void RPCdoDamage(string carName1, string carName2, float dmg, float newCar2health, PhotonMessageInfo info) {
		Car c1 = g.getCarNamed(carName1);
		Car c2 = g.getCarNamed(carName2);
		
		if ( !c1 || !c2) {
			Debug.Log ("Warning:  a car is missing! -> "+c1+":"+c2);
			return;
		}
		// tricky: single car is receiving mutiple RPCCs, from FIRE BURST..
		c1.gun.queueTarget( c2 ); // makes for more smooth visual effects on remote cars
		// Only the client that owns the hit car applies the damage, so its health value is the one
		// every client adopts.
		if(c2 == g.car && g.car.isActive) {
			g.car.addHealth(dmg);
			// This broadcast is what updates remote copies. RPCnewHealth ignores the owner's own
			// car.
			photonView.RPC("RPCnewHealth", PhotonTargets.All, new object[]{g.car.nameID, g.car.health});
			if (g.car.health <= 0){
				// The kill credit goes out to All, so every client raises the attacker's killsWon.
				photonView.RPC("RPCnewKill", PhotonTargets.All, new object[]{c1.nameID});
				string msg = g.car.nickname+" was killed by "+c1.nickname+"!  +1 "+c1.teamName+" Team!";
				if(string.Equals(g.mode, "battle")) {
					g.inform(msg, 2);
				}
				// A red victim scores for blue, and a blue victim scores for red. Other clients
				// count the same kill in RPCnewHealth when health reaches 0.
				if(g.car.teamName == "red") g.teamBlueKills ++;
				else if(g.car.teamName == "blue") g.teamRedKills ++;
				g.updateTeamStats();
			}
		}
	}
	[RPC] void RPCnewKill(string carName) {
		print ("RPCnewKill:"+carName);
		Car c = g.getCarNamed(carName);
		if (!c) {
			Debug.Log ("RPCnewKill:Warning:  a car is missing! -> "+c);
			return;
		}
		c.killsWon ++;
		// Only the killer's own client publishes its killsWon property.
		if (c == g.car) {
			gameManager.setMyCustomProp("killsWon", ""+g.car.killsWon);
		}
	}
	
	[RPC] void RPCnewHealth(string carName, float newHealth) {
		Car c = g.getCarNamed(carName);
		if (!c) {
			Debug.Log ("RPCnewHealth:Warning:  a car is missing! -> "+c);
			return;
		}
		// The owning client already applied this health in RPCdoDamage and counted the kill there,
		// so it skips both here.
		if (c != g.car) {
			c.updateHealth(newHealth);
			if (newHealth <= 0){
				if(c.teamName == "red") g.teamBlueKills ++;
				else if(c.teamName == "blue") g.teamRedKills ++;
				g.updateTeamStats();
			}
		}
	}
// -------------------- RPC messaging out and in	
	void RPCsendDbMsg(string txt) {
		photonView.RPC("SendDebugMessage", PhotonTargets.All, new object[]{txt});
	}
	[RPC] void SendDebugMessage(string text, PhotonMessageInfo info) { // https://doc-api.photonengine.com/en/pun/current/group___p_r_c__r_p_c.html
		Debug.Log("["+info.sender+"] "+text);
	}
//---------------------------------	
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
		// A carTypeNum of 0 marks a destroyed car, so the stream is neither written nor read.
		if(car.carTypeNum == 0) return;//car is destroyed
		if (stream.isWriting) { // only happens on local Instance
			// Values must be sent in the same order that the reading branch below takes them.
			stream.SendNext( transform.position );
			stream.SendNext( transform.rotation );
			stream.SendNext( rigidbody.velocity );
		    stream.SendNext( car.throttle ); // allows us to simulate hi-f instead of real engine (smoother)
			stream.SendNext( car.steer );
			stream.SendNext( gun.aimPos ); // all the rotation we need is in here already
			stream.SendNext( car.turboActive );
		} else {  // THIS RUNS ON EVERY INSTANCE EXCEPT LOCAL
			correctPlayerPos = (Vector3) stream.ReceiveNext();
		    correctPlayerRot =  (Quaternion) stream.ReceiveNext();
			rigidbody.velocity = (Vector3) stream.ReceiveNext();
		  	correctThrottle = (float) stream.ReceiveNext();
		    correctSteer = (float) stream.ReceiveNext();
			correctAimPos = (Vector3) stream.ReceiveNext(); // v1.5: was correctPlayerRot, but gun.aimPos is more direct control
			// stream & net version fallback
			if (stream.data.Count > stream.currentItem) {
				correctTurboActive = (bool)stream.ReceiveNext();
			} 
		}

	}

	/// <summary>
	/// Set by OnPhotonSerializeView and used by Update each frame.
	/// </summary>
	Vector3 correctPlayerPos = Vector3.zero; //We lerp towards this
		Quaternion correctPlayerRot = Quaternion.identity; //We lerp towards this
		Vector3 correctAimPos = Vector3.zero; //We lerp towards this
		float correctThrottle;
		float correctSteer;
		bool correctTurboActive;
		
		void Update() {
			if (car.carTypeNum == 0) return;
			if(!photonView.isMine && car.isActive && car.cHideMe == 0) { // all cars except player
				    // Within 20 units the car moves a fraction of 5 × deltaTime toward the target,
				    // about 8% of the gap per frame at 60 fps. Larger errors snap straight to the
				    // target.
				    if (Vector3.Distance(transform.position, correctPlayerPos) < 20) {
						transform.position = Vector3.Lerp(transform.position, correctPlayerPos, Time.deltaTime * 5);
					} else {
						transform.position = correctPlayerPos;
					}
				    transform.rotation = Quaternion.Lerp(transform.rotation, correctPlayerRot, Time.deltaTime * 5);
					// Throttle and steer are copied directly, so the local Car simulation drives
					// the remote copy.
					car.throttle = correctThrottle; // instead of turbo acceleration/throttle ramp: 
					car.muTurboActive = correctTurboActive;
					car.steer = correctSteer;
					if (gun != null) {
						gun.aimPos = correctAimPos;
					}
					
					// prevent auto hash nametag rep
					if (car.distToCam >= 100) {
						// The distance is shown in tenths, rounded down. For example, a distToCam
						// of 253 shows 25 under the nickname.
						nametag.text = car.nickname+"\n"+System.Math.Floor(car.distToCam*0.1);
					} else {
						nametag.text = car.nickname;
					}
			}
		}
	void OnPhotonInstantiate(PhotonMessageInfo info) {
		if(car == null) return; // bullet?  where's my Car script?
		// In arena mode a remote car takes its team from its owner's teamName property. In race
		// mode every car starts from initPos.
		if( g.multiplayerMode == "arena") {
			if(!photonView.isMine){
				string temp = (string)photonView.owner.customProperties["teamName"];
				car.assignTeam(temp);
			}
		} else if(g.multiplayerMode == "race") {
			car.initPos();
		}
		// A missing honorPoints property falls back to level 0.
		if (photonView.owner.customProperties["honorPoints"] != null                                                              ) {
			int temp = int.Parse((string)photonView.owner.customProperties["honorPoints"]);
			car.assignLevel(temp);
		} else {
			print ("HONOR POINTS IS NULL___");
			car.assignLevel(0);
		}
		
		// if remote players loads in after flag has been grabbed, make sure they attach that flag
		if( PhotonNetwork.room.customProperties["flagOwner_"+car.enemyTeamName] != null && ((string)PhotonNetwork.room.customProperties["flagOwner_"+car.enemyTeamName]).Equals (car.nameID) ) {
			Flag flagGrabbed = GameObject.Find("flag-"+car.enemyTeamName).GetComponent<Flag>();
			flagGrabbed.attachTo( car );
			car.flagAttached = flagGrabbed;

		}
	}
}
