/*
 * Plays whole rounds through Play and the PhotonServer fakes: a host creating its room and
 * spawning, a joiner taking over a room's state and team, the round clock, flag capture, rockets
 * and remote damage, and the round's end. Tests reach the player's car through Play.Game each
 * time, since every test builds a new game. CombatTests.Enemy and Move give a test a red opponent
 * owned by another client, and ComponentTests reuses them. RoundTests covers leaving, inactivity
 * and the results screen.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests {
	/// <summary>
	/// A property, not a field, so it reads the car of the game the current test built.
	/// </summary>
	static Car Player { get { return Play.Game.car; } }

	[Fact]
	public void TheHostCreatesTheMapsRoomAndSpawnsTheChosenCarOnTheSmallerTeam() {
		Play play = Play.Battle();
		Room room = PhotonNetwork.room;
		Assert.Equal(MainMenu.pRoomName, room.name);
		Assert.Equal(10, room.maxPlayers);
		// The room list exposes exactly these four keys; the keys are sorted so their order in the
		// Hashtable does not matter.
		Assert.Equal(new[] { "levelName", "levelReq", "roomLogins", "roomNicknames" }, PhotonNetwork.GetRoomList()[0].customProperties.Keys.Cast<string>().OrderBy(k => k));
		Assert.Equal("Forest", room.customProperties["levelName"]);
		Assert.Equal(0, room.customProperties["levelReq"]);
		// With no one else in the room the host is put on blue, and the car's colour, nametag and
		// spawn point follow that team.
		Assert.Equal("blue", PhotonNetwork.player.customProperties["teamName"]);
		Car car = Player;
		Assert.Equal(1, car.carTypeNum);
		Assert.True(car.isPlayer);
		Assert.Equal("1001", car.nameID);
		Assert.Equal(Color.blue, car.colorRenderers[0].material.color);
		// Blue tag colour; a red player's tag is (1, 0.3, 0.3, 0.8), as NametagsFace... checks.
		Assert.Equal(new Color(0.3f, 0.3f, 1.0f, 0.8f), car.transform.Find("Nametag").renderer.material.color);
		Assert.True(Vector3.Distance(car.transform.position, GameObject.Find("spawnPos_blue").transform.position) < 2);
		Assert.Equal(car.rigidbody, Play.Game.cam.target);
		Assert.True(Vector3.Distance(Camera.main.transform.position, car.transform.position) < 15);
		play.NoErrors();
	}

	[Fact]
	public void AJoinerTakesTheRoomsStateAndTheRedTeamWhenRedsAreFewer() {
		Play play = Play.Lobby(() => {
			// The host is on blue, so the joiner goes red; startTime, kills, flags and curMode
			// here are the values the joined game must take over.
			Room room = PhotonServer.AddRoom("Theirs", 10, new Hashtable { { "levelName", "Forest" }, { "levelReq", 0 }, { "startTime", 0.5d }, { "blueKills", 3 }, { "redKills", 1 },
				{ "blueFlags", 2 }, { "redFlags", 0 }, { "curMode", "battle" }, { "roomLogins", "" }, { "roomNicknames", "" }, { "flagOwner_red", "" }, { "flagOwner_blue", "" } },
				new[] { "levelName", "roomNicknames", "roomLogins", "levelReq" });
			PhotonServer.AddPlayer(room, "Host", new Hashtable { { "teamName", "blue" } });
		});
		play.Do("click JOIN", "wait 2.5", "click btn_garage_Go", "wait 2.5");
		Assert.Equal("Forest", Application.loadedLevelName);
		Assert.Equal("red", Player.teamName);
		Assert.Equal(0.5d, Play.Game.startTime);
		Assert.Equal("battle", Play.Game.mode);
		// These texts come from the room's blueKills 3 and blueFlags 2, not from anything the
		// joiner did.
		Assert.Equal("Kills: 3", Play.Find<TextMesh>("StatsBlueTeam/Kills").text);
		Assert.Equal("Flags: 2", Play.Find<TextMesh>("StatsBlueTeam/Flags").text);
		play.NoErrors();
	}

	[Fact]
	public void TheMastersClockCountsDownFromEightMinutes() {
		Play play = Play.Battle();
		Assert.Equal("battle", Play.Game.mode);
		Assert.Equal("battle", PhotonNetwork.room.customProperties["curMode"]);
		// The clock starts at eight minutes and counts down, so a moment after start it reads
		// 07:xx or 08:00; 61 seconds later it is 06:xx.
		Assert.Matches("0[78]:[0-9][0-9]", Play.Find<TextMesh>("clockTxt").text);
		play.Do("wait 61");
		Assert.Matches("06:[0-9][0-9]", Play.Find<TextMesh>("clockTxt").text);
		// The team stats text is visible during battle.
		Assert.True(GameObject.Find("StatsRedTeam/Kills").renderer.enabled);
		play.NoErrors();
	}

	[Fact]
	public void TheNetworkedRaceTitleJoinsItsRoomWithTheCarOnTheTracksPath() {
		// A different title from the default: guest play, then NEW and garage Go lead to its
		// networked Medieval track.
		Play play = new Play("OffroadRage2").Do("click Play as Guest", "wait 0.5", "click NEW", "wait 2.5", "click btn_garage_Go", "wait 2.5");
		Assert.Equal("Medieval", Application.loadedLevelName);
		Assert.Equal(PhotonNetwork.player, Player.GetComponent<PhotonView>().owner);
		// initPos takes the first point; resetToTrack then sets the player on point 1, the lowest it goes.
		Assert.True(Vector3.Distance(((Point)Game.paths.points[1]).position, Player.transform.position) < 1);
		string clock = Play.Find<TextMesh>("clockTxt").text;
		play.Do("wait 2");
		// The clock text changing over two seconds shows the race clock runs.
		Assert.NotEqual(clock, Play.Find<TextMesh>("clockTxt").text);
		play.NoErrors();
	}
}

public class CombatTests {
	static Car Player { get { return Play.Game.car; } }

	/// <summary>Another client on the red team with its car (a view it owns) at that place.</summary>
	public static Car Enemy(string name, Vector3 position) {
		// The enemy is a separate player on red with honour points given as the string "100";
		// InstantiateFor makes its car with that player as owner.
		PhotonPlayer eve = PhotonServer.AddPlayer(PhotonNetwork.room, name, new Hashtable { { "teamName", "red" }, { "honorPoints", "100" } });
		GameObject go = PhotonServer.InstantiateFor(eve, "car1", position, Quaternion.identity);
		Move(go.GetComponent<Car>(), position);
		return go.GetComponent<Car>();
	}

	internal static void Move(Car car, Vector3 position) {
		PhotonView view = car.GetComponent<PhotonView>();
		// Sends a state update for the car as if from its owner, at the position with identity
		// rotation and zero velocity, and also sets the transform so the car is there at once.
		PhotonServer.Serialize(view.owner, view, position, Quaternion.identity, Vector3.zero, 0f, 0f, position + Vector3.forward, false);
		car.transform.position = position;
	}

	[Fact]
	public void CapturingTheEnemyFlagScoresForTheTeamAndStartsTheNextRound() {
		// Both flag tests play 10 seconds before the car is put on the flag.
		Play play = Play.Battle().Do("wait 10");
		Car car = Player;
		Flag redFlag = Play.Find<Flag>("flag-red");
		car.transform.position = redFlag.transform.position;
		play.Do("wait 0.1");
		Assert.Equal(car, redFlag.ownerCar);
		Assert.Equal(car.nameID, PhotonNetwork.room.customProperties["flagOwner_red"]);
		Assert.Contains(" grabbed red flag!", play.Screen());
		// Moved away, the flag stays within 3 units of the car: it is carried.
		car.transform.position = new Vector3(10, 1, 0);
		play.Do("wait 0.1");
		Assert.True(Vector3.Distance(redFlag.transform.position, car.transform.position) < 3);
		// The blue base trigger, lifted one unit, takes the carried red flag as a capture.
		car.transform.position = GameObject.Find("baseTrig-blue").transform.position + Vector3.up;
		play.Do("wait 0.1");
		Assert.Equal("flagCaptured", Play.Game.mode);
		Assert.Equal("Flags: 1", Play.Find<TextMesh>("StatsBlueTeam/Flags").text);
		Assert.Equal(1, PhotonNetwork.room.customProperties["blueFlags"]);
		Assert.Contains("captured the flag! +1 blue Team!", play.Screen());
		Assert.True(redFlag.attachedToBase);
		Assert.Equal(GameObject.Find("flagPole-red").transform.position, redFlag.transform.position);
		// After 1.6 seconds a new round starts and the flag leaves its pole for (0, 1, 60).
		play.Do("wait 1.6");
		Assert.Equal("battle", Play.Game.mode);
		Assert.False(redFlag.attachedToBase);
		Assert.Equal(new Vector3(0, 1, 60), redFlag.transform.position);
		play.NoErrors();
	}

	[Fact]
	public void RocketsFireAtTheFireRateAndAskForDamageOnARemoteCar() {
		Play play = Play.Battle();
		Car car = Player;
		// The enemy stands 30 units straight ahead of the player's car.
		Car enemy = Enemy("Eve", car.transform.position + car.transform.forward * 30);
		play.Do("wait 0.2");
		Input.mousePosition = Camera.main.WorldToScreenPoint(enemy.transform.position);
		// Holding button 0 for 0.6 seconds fires exactly two rockets, so the fire rate allows a
		// second shot in that time but not a third.
		play.Do("mouse 0 0.6");
		Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(Rocket)).Length);
		play.Do("wait 1");
		// The damage request goes to the others: argument 1 is the hit car's nameID and argument 2
		// a negative amount, in the same order the RPC below uses (attacker, target, amount,
		// health).
		Assert.Contains(PhotonServer.sentToOthers, rpc => rpc.Key.EndsWith("RPCdoDamage") && (string)rpc.Value[1] == enemy.nameID && (float)rpc.Value[2] < 0);
		play.NoErrors();
	}

	[Fact]
	public void KilledByARemotePlayerTheCarExplodesScoresTheKillerAndRespawns() {
		Play play = Play.Battle();
		Car car = Player;
		Car enemy = Enemy("Eve", new Vector3(50, 1, 0));
		PhotonView view = car.GetComponent<PhotonView>();
		// Forty damage from 100 health leaves about 60, so health is under 61 and the health bar
		// shows.
		PhotonServer.RPC(enemy.GetComponent<PhotonView>().owner, view, "RPCdoDamage", enemy.nameID, car.nameID, -40f, 100f);
		Assert.True(car.health < 61);
		Assert.True(car.transform.Find("HealthBar").renderer.enabled);
		// Seventy more than the car's remaining health kills it, and the kill counts for Eve and
		// the red team.
		PhotonServer.RPC(enemy.GetComponent<PhotonView>().owner, view, "RPCdoDamage", enemy.nameID, car.nameID, -70f, car.health);
		Assert.False(car.isActive);
		Assert.Equal(1, enemy.killsWon);
		Assert.Equal(1, Play.Game.teamRedKills);
		Assert.Equal("Kills: 1", Play.Find<TextMesh>("StatsRedTeam/Kills").text);
		play.Do("wait 0.1");
		Assert.Contains(" was killed by Eve!  +1 red Team!", play.Screen());
		Vector3 died = car.transform.position;
		// After 1.5 seconds the car is back with full health, more than 100 units from where it
		// died.
		play.Do("wait 1.5");
		Assert.True(car.isActive);
		Assert.Equal(100f, car.health, 0);
		Assert.True(Vector3.Distance(car.transform.position, died) > 100);
		play.NoErrors();
	}
}

public class RoundTests {
	static Car Player { get { return Play.Game.car; } }

	[Fact]
	public void AJoinerWhoseLoginIsAlreadyInARoomIsSentBack() {
		Play play = Play.Lobby(() => {
			// roomLogins already holds "bob," and formLogin is set to "bob" below, so joining this
			// room is refused and the game goes back to Splash with the Sign In button.
			Room room = PhotonServer.AddRoom("Theirs", 10, new Hashtable { { "levelName", "Forest" }, { "roomLogins", "bob," }, { "startTime", 1d }, { "curMode", "battle" } }, new[] { "levelName", "roomLogins" });
			PhotonServer.AddPlayer(room, "Bob", null);
		});
		phpLogin.formLogin = "bob";
		play.Do("click JOIN", "wait 2.5", "click btn_garage_Go", "wait 2.5");
		Assert.False(phpLogin.logged);
		Assert.Null(PhotonNetwork.room);
		play.Do("wait 2");
		Assert.Equal("Splash", Application.loadedLevelName);
		Assert.Contains("Button: Sign In", play.Screen());
	}

	[Fact]
	public void TheMenuLeavesTheRoomWithTheHonourPointsAndGoesBackToSplash() {
		Play play = Play.Battle();
		// Two kills become 2 honour points once the player leaves the room.
		Player.killsWon = 2;
		play.Do("click MENU", "click LEAVE ROOM", "wait 0.1");
		Assert.Null(PhotonNetwork.room);
		Assert.Equal(2, phpLogin.honorPoints);
		play.Do("wait 2");
		Assert.Equal("Splash", Application.loadedLevelName);
		Assert.False(Game.optionsMenuVisible);
	}

	[Fact]
	public void ResetAndInactivityInBattle() {
		Play play = Play.Battle().Do("wait 10", "key r");
		Car car = Player;
		Assert.Contains("..RESETING..", play.Screen());
		// A second reset within the cooldown is refused with a countdown of seconds.
		play.Do("wait 2", "key r");
		Assert.Matches("\\[You cannot Reset for [0-9] seconds\\]", play.Screen());
		play.Do("wait 1.2");
		Assert.False(car.isActive);
		// Last activity just over five minutes ago starts a nine-second logout warning; after it
		// the player leaves the room and returns to Splash.
		car.timeOfLastActivity = Time.time - 301;
		play.Do("wait 0.1");
		Assert.Contains("[INACTIVE] You will be logged out in:9", play.Screen());
		play.Do("wait 9.5");
		Assert.Null(PhotonNetwork.room);
		play.Do("wait 2");
		Assert.Equal("Splash", Application.loadedLevelName);
	}

	[Fact]
	public void AtTheRoundsEndTheWinnersGetDoubleXPAndTheNextRoundStarts() {
		// A 20-second round, so waiting 21 seconds reaches its end.
		Play play = Play.Battle(() => Game.totalTime = 20);
		Car car = Player;
		PhotonPlayer eve = PhotonServer.AddPlayer(PhotonNetwork.room, "Eve", new Hashtable { { "teamName", "red" }, { "killsWon", "4" }, { "flagsWon", "0" }, { "honorPoints", "10" } });
		car.killsWon = 1; car.flagsWon = 1;
		// Blue leads on kills, 5 to 4, and no team has more flags, so blue wins and its players'
		// XP is doubled.
		Play.Game.teamBlueKills = 5; Play.Game.teamRedKills = 4;
		GameManager manager = Play.Find<GameManager>("Photon");
		manager.setMyCustomProp("killsWon", "1");
		manager.setMyCustomProp("flagsWon", "1");
		play.Do("wait 21");
		Assert.Equal("resetBattle", Play.Game.mode);
		string screen = play.Screen();
		Assert.Contains("Label: BLUE Won most Kills! (x2 XP)", screen);
		// Sorted by XP earned (doubled for the winners); the total adds the player's honour points.
		Assert.Matches("Label: #1. Guest [0-9]+:\n  Label: 1\n  Label: 1\n  Label: \\+12\n  Label: 24\n  Label: 0\n  Label: #2. Eve:\n  Label: 0\n  Label: 4\n  Label: \\+4\n  Label: 14\n  Label: 0\n", screen);
		// Won on kills alone: the winners' points are doubled too, and put in the player's properties to save.
		Assert.Equal(12, phpLogin.honorPoints);
		Assert.Equal("12", PhotonNetwork.player.customProperties["honorPoints"]);
		Assert.Contains("Label: Next Round In: ", screen);
		play.Do("wait 10.5");
		Assert.Equal("battle", Play.Game.mode);
		Assert.Equal(0, Play.Game.teamBlueKills);
		Assert.Equal(0, car.killsWon);
		Assert.Matches("00:1[0-9]", Play.Find<TextMesh>("clockTxt").text);
		play.NoErrors();
	}

	[Theory]
	[InlineData(0, 0, 2, 3, "BLUE Won most Kills! (x2 XP)")]
	[InlineData(1, 0, 0, 3, "Team RED Wins! (x2 XP)")]
	[InlineData(0, 0, 0, 0, "It's a TIE!")]
	public void TheWinnerIsTheTeamWithMoreFlagsThenMoreKills(int redFlags, int blueFlags, int redKills, int blueKills, string message) {
		Play play = Play.Battle();
		Game g = Play.Game;
		g.teamRedFlags = redFlags; g.teamBlueFlags = blueFlags; g.teamRedKills = redKills; g.teamBlueKills = blueKills;
		// resetBattle is called directly here only to compute resultsMsg from these counts.
		g.resetBattle();
		Assert.Equal(message, g.resultsMsg);
	}
}
