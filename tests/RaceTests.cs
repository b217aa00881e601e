/*
 * Plays the racing title named by Title through its splash menu, level select, track intro and
 * race, covering menus, saved progress, AI cars, damage and respawning. Racing is the shared way
 * in: from a fresh Play it clicks New Game and track 1, skips the title pan and instructions with
 * two space presses, and waits out the countdown. It asserts race mode before returning the Play.
 * RocketHit and PlayersRocket load the rocket prefab and start its fire coroutine for a chosen
 * shooter, so damage can be read frame by frame. Saved progress lives in PlayerPrefs, seeded
 * through the Play callback before start.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests {
	const string Title = "offroadrage";
	static Car Player { get { return Play.Game.car; } }

	/// <summary>On track 1, past the title pan and the instructions, the countdown done: racing.</summary>
	public static Play Racing() {
		// The first space ends the title pan and the second the instructions. In TrackTests the
		// race goes green about 6.1 s after the second press, so 8.5 s leaves slack.
		Play play = new Play(Title).Do("click splash_btn_NewGame", "wait 1", "click level_btn1", "wait 1", "key space", "key space", "wait 8.5");
		Assert.Equal("race", Play.Game.mode);
		return play;
	}

	[Fact]
	public void NewGameUnlocksTrackOneAndLoadsTheLevelSelectOnceReady() {
		Play play = new Play(Title);
		Transform menu = GameObject.Find("menu").transform;
		Transform loading = GameObject.Find("LoadingImg").transform;
		play.Do("click splash_btn_NewGame", "wait 0.2");
		// New Game saves track 1 both as the highest unlocked track and as the current one, and
		// starts sliding the menu out and the loading image in before the scene changes.
		Assert.Equal(1, PlayerPrefs.GetInt("unlockLevel"));
		Assert.Equal(1, PlayerPrefs.GetInt("trackNum"));
		Assert.True(menu.localPosition.x > 0.5f);
		Assert.True(loading.localPosition.x > -2);
		play.Do("wait 1");
		// The level select is identified by its scene index, Game.offsetLevelNum, not by name.
		Assert.Equal(Game.offsetLevelNum, Application.loadedLevel);
		play.NoErrors();
	}

	[Fact]
	public void ContinueIsGreyedOutUntilATrackIsUnlockedThenOpensTheLevelSelectOrTheSavedTrack() {
		// With no unlocked track saved, Continue is greyed out and clicking it stays on the
		// splash.
		Play play = new Play(Title).Do("click splash_btn_Continue", "wait 1");
		Assert.Equal(Color.grey, GameObject.Find("splash_btn_Continue").renderer.material.color);
		Assert.Equal("Splash", Application.loadedLevelName);
		// The callback writes PlayerPrefs before the host starts, so the splash already sees track
		// 2 unlocked.
		play = new Play(Title, () => PlayerPrefs.SetInt("unlockLevel", 2)).Do("click splash_btn_Continue", "wait 1.5");
		Assert.Equal("LevelSelect", Application.loadedLevelName);
		Assert.False(GameObject.Find("level_btn2").transform.Find("lock").gameObject.activeSelf);
		play = new Play(Title, () => { PlayerPrefs.SetInt("unlockLevel", 1); PlayerPrefs.SetInt("trackNum", 1); });
		// With gotoSceneNum set to 0 on the button, Continue loads the saved track, Lakeside,
		// instead of the level select.
		Play.Find<splash_btn_Continue>("splash_btn_Continue").gotoSceneNum = 0;
		play.Do("click splash_btn_Continue", "wait 1.5");
		Assert.Equal("Lakeside", Application.loadedLevelName);
	}

	[Fact]
	public void FullVersionOpensTheSponsorsOrTheDefaultSite() {
		Play play = new Play(Title).Do("click splash_btn_FullVersion");
		Assert.Equal("window.open('http://quadaria.com', '_top');", Application.externalCalls.Last());
		// Setting a sponsor and the openURL link mode before start turns the link from an external
		// script call into a plainly opened address built from the sponsor.
		play = new Play(Title, () => { Game.sponsor = "agame.com"; Game.outgoingLinksVers = "openURL"; }).Do("click splash_btn_FullVersion");
		Assert.Equal("http://agame.com", Application.openedURLs.Last());
	}

	[Fact]
	public void MuteFullscreenAndTheContinueButtonsSounds() {
		Play play = new Play(Title).Do("click splash_btn_mute");
		Assert.True(AudioListener.pause);
		Assert.Equal(0, AudioListener.volume);
		// The m key turns mute back off, undoing the button.
		play.Do("key m");
		Assert.False(AudioListener.pause);
		play.Do("click btn_fullscreen", "wait 0.1");
		Assert.True(Screen.fullScreen);
		Assert.False(GameObject.Find("btn_fullscreen").renderer.enabled);
		play.Do("click splash_btn_NewGame", "wait 1", "click level_btn1", "wait 1", "click Menu_Btn2_Continue");
		menu_btn_Continue button = Play.Find<menu_btn_Continue>("Menu_Btn2_Continue");
		// The button's audio records its plays in order: hover when pointed at, then the click.
		Assert.Equal(new[] { "hover", "click" }, button.audio.played.ToArray());
	}

	[Fact]
	public void LevelSelectLocksTheTracksAboveTheUnlockLevel() {
		Play play = new Play(Title).Do("click splash_btn_NewGame", "wait 1");
		Assert.Equal("LevelSelect", Application.loadedLevelName);
		GameObject locked = GameObject.Find("level_btn2");
		// Track 2 is above the unlock level of 1 saved by New Game, so it is darkened, shows its
		// lock and ignores clicks.
		Assert.Equal(new Color(0.2f, 0.2f, 0.2f), locked.renderer.material.color);
		Assert.True(locked.transform.Find("lock").gameObject.activeSelf);
		Assert.False(GameObject.Find("level_btn1").transform.Find("lock").gameObject.activeSelf);
		play.Do("click level_btn2", "wait 1");
		Assert.Equal("LevelSelect", Application.loadedLevelName);
		play.Do("click splash_btn_back", "wait 0.1");
		Assert.Equal("Splash", Application.loadedLevelName);
		play.Do("click splash_btn_NewGame", "wait 1", "click level_btn1", "wait 1");
		Assert.Equal("Lakeside", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("trackNum"));
	}
}

/// <summary>
/// Race behaviour on track 1: the intro, AI cars, laps, pause, rockets and respawns, with each test
/// starting from a new Play.
/// </summary>
public class TrackTests {
	static Car Player { get { return Play.Game.car; } }

	[Fact]
	public void TitlePanInstructionsAndTheCountdownStartTheRace() {
		Play play = new Play("offroadrage").Do("click splash_btn_NewGame", "wait 1", "click level_btn1", "wait 0.5");
		Game g = Play.Game;
		Assert.Equal("pan", g.mode);
		Assert.Equal(Player, g.car);
		// The camera starts the pan at CamPan1 and has reached CamPan2 six seconds later.
		Assert.True(Vector3.Distance(GameObject.Find("CamPan1").transform.position, Camera.main.transform.position) < 1);
		play.Do("wait 6");
		Assert.True(Vector3.Distance(GameObject.Find("CamPan2").transform.position, Camera.main.transform.position) < 1);
		play.Do("key space");
		Assert.Equal("countdown", g.mode);
		Assert.True(GameObject.Find("screen_inst").renderer.enabled);
		play.Do("key space", "wait 2.1");
		Stoplight stoplight = Play.Find<Stoplight>("Stoplight");
		Assert.True(stoplight.redLight.gameObject.activeSelf);
		play.Do("wait 2");
		Assert.True(stoplight.yellowLight.gameObject.activeSelf);
		Assert.False(stoplight.redLight.gameObject.activeSelf);
		play.Do("wait 2");
		Assert.True(stoplight.greenLight.gameObject.activeSelf);
		Assert.Equal("race", g.mode);
		// Sounds are gathered source by source in component order and compared as one sequence.
		Assert.Equal(new[] { "ignition", "count", "count", "go", "gunshot" }, stoplight.GetComponents(typeof(AudioSource)).Cast<AudioSource>().SelectMany(a => a.played).ToArray());
		float z = stoplight.transform.localPosition.z;
		play.Do("wait 0.5");
		// Once green, the stoplight moves back along its local z.
		Assert.True(stoplight.transform.localPosition.z < z);
		// When the race goes green, the clock starts from zero: half a second in, its middle field
		// reads 00, and two seconds in it reads 01 or 02.
		Assert.Matches("^00:00:[0-9][0-9]$", Play.Find<TextMesh>("clockTxt").text);
		play.Do("wait 1.5");
		Assert.Matches("^00:0[12]:[0-9][0-9]$", Play.Find<TextMesh>("clockTxt").text);
		play.NoErrors();
	}

	[Fact]
	public void AICarsFollowThePathFasterWithTheirIDAndTheRankFollows() {
		Play play = RaceTests.Racing();
		// Enemies are sorted by enemyID so their IDs compare as the sequence 1, 2, 3.
		Car[] enemies = Play.Game.getEnemies().Cast<Car>().OrderBy(c => c.enemyID).ToArray();
		Assert.Equal(new[] { 1, 2, 3 }, enemies.Select(c => c.enemyID));
		play.Do("wait 3");
		Assert.All(enemies, c => Assert.True(c.pCurPathNum > 0, c.name + " at " + c.pCurPathNum));
		Assert.All(enemies, c => Assert.True(Mathf.Abs(c.transform.position.x) < 6));
		// After three seconds standing still, the player is behind all three AI cars; moving the
		// car 150 units down the track puts it first.
		Assert.Equal("4th", Play.Find<TextMesh>("txt_rank").text);
		Player.transform.position = new Vector3(0, 0.7f, 150);
		play.Do("wait 0.5");
		Assert.Equal("1st", Play.Find<TextMesh>("txt_rank").text);
		play.NoErrors();
	}

	[Fact]
	public void CrossingTheFinishEndsTheRaceShowsRankAndTimeAndUnlocksTheNextTrack() {
		Play play = RaceTests.Racing();
		Car car = Player;
		Play.Game.totalLaps = 2;
		// Marking ten path points met this lap lets the finish box count the lap: with two laps
		// set, the first crossing moves to lap 2 and shows Final Lap.
		car.pcPathsMetCurLap = 10;
		car.transform.position = GameObject.Find("FinishBox").transform.position;
		play.Do("wait 0.1");
		Assert.Equal(2, car.pCurLap);
		Assert.Contains("Final Lap!", play.Screen());
		// The car leaves the box before it is placed there again, so the next placement is a new
		// entry.
		car.transform.position = new Vector3(0, 0.7f, 100);
		play.Do("wait 0.1");
		// Lowering the lap limit to 1 makes the next crossing the last one, without driving
		// another lap.
		Play.Game.totalLaps = 1;
		Transform finishScreen = GameObject.Find("screen_finish").transform;
		float y = finishScreen.localPosition.y;
		car.transform.position = GameObject.Find("FinishBox").transform.position;
		play.Do("wait 0.2");
		Assert.Equal("finish", Play.Game.mode);
		Assert.True(finishScreen.localPosition.y > y);
		string screen = play.Screen();
		Assert.Contains("TextMesh txt_finish_rank: " + Play.Find<TextMesh>("txt_rank").text, screen);
		Assert.Contains("TextMesh txt_finish_time: " + Play.Find<TextMesh>("clockTxt").text, screen);
		// Finishing track 1 unlocks track 2.
		Assert.Equal(2, PlayerPrefs.GetInt("unlockLevel"));
		play.NoErrors();
	}

	[Fact]
	public void PauseMuteAndEscape() {
		Play play = RaceTests.Racing().Do("key p");
		Assert.True(Play.Game.paused);
		Assert.True(GameObject.Find("txt_paused"));
		// Pausing brings the time scale close to zero, and unpausing sets it back to exactly 1.
		Assert.True(Time.timeScale < 0.001f);
		play.Do("key p");
		Assert.False(Play.Game.paused);
		Assert.Equal(1, Time.timeScale);
		play.Do("key m");
		Assert.True(AudioListener.pause);
		play.Do("key m");
		Assert.Equal(1, AudioListener.volume);
		play.Do("key escape", "wait 0.1");
		Assert.Equal("Splash", Application.loadedLevelName);
	}

	/// <summary>Drops a rocket of the shooter's onto the target: the most health the target lost.</summary>
	static float RocketHit(Play play, Car shooter, Car target) {
		// The rocket starts 3 units above the target and falls at 20 units per second, so it
		// arrives well within the 20 sampled frames.
		Rigidbody rocket = (Rigidbody)Object.Instantiate(((GameObject)Resources.Load("Rocket_motorwars")).rigidbody, target.transform.position + Vector3.up * 3, Quaternion.identity);
		rocket.velocity = Vector3.down * 20;
		shooter.StartCoroutine(rocket.GetComponent<Rocket>().fire(shooter));
		float lowest = target.health;
		// Health is sampled every 0.02 s and the lowest value kept, so a later change cannot hide
		// the hit; the loss is counted from 100, so the target must start at full health.
		for (int i = 0; i < 20; i++) { play.Do("wait 0.02"); lowest = Mathf.Min(lowest, target.health); }
		return 100 - lowest;
	}

	[Fact]
	public void RocketsHurtDirectlyAndWreckedOrStuckCarsGoBackOnTheTrack() {
		Play play = RaceTests.Racing();
		Car car = Player;
		Car enemy = Play.Game.getEnemies().Cast<Car>().First();
		// The player is moved 40 units to the side so it stays clear of the first blast.
		car.transform.position = enemy.transform.position + new Vector3(40, 0, 0);
		float enemyLoss = RocketHit(play, car, enemy);
		play.Do("wait 1");
		float playerLoss = RocketHit(play, enemy, car);
		Assert.True(enemyLoss > 10, "enemy lost " + enemyLoss);
		// The player takes a tenth (of a smaller hit: an AI rocket keeps its short trigger radius).
		Assert.InRange(playerLoss, 0.1f, enemyLoss / 10);
		enemy.addHealth(-100);
		// Taking away 100 health wrecks the car at once. Within 2.5 s it is active again, placed
		// about 2 units above its current path point.
		Assert.False(enemy.isActive);
		play.Do("wait 2.5");
		Assert.True(enemy.isActive);
		Point point = Game.paths.points[enemy.pCurPathNum] as Point;
		Assert.True(Vector3.Distance(enemy.transform.position, point.position + new Vector3(0, 2, 0)) < 3);
		// A track without water: every point is dry.
		Play.Game.water = null;
		// The r key puts the car back at its path point, pulling it from x 30 to within 1 of x 0.
		car.pCurPathNum = 20;
		car.transform.position = new Vector3(30, 0.7f, 60);
		play.Do("key r");
		Assert.True(Mathf.Abs(car.transform.position.x) < 1);
		// Stuck: held in place with the throttle on.
		car.transform.position = new Vector3(20, 0.7f, 80);
		car.pcPathsMetCurLap = 5;
		// Kinematic holds the car in place under throttle. After 0.5 s it has not yet counted as
		// stuck, but after 1.3 s in all it has been put back on the track.
		car.rigidbody.isKinematic = true;
		play.Do("key up 0.5");
		Assert.Equal(20, car.transform.position.x);
		play.Do("key up 0.8");
		Assert.True(Mathf.Abs(car.transform.position.x) < 1);
		play.NoErrors();
	}

	/// <summary>A rocket of the player's at that place, flying with that velocity, no gravity.</summary>
	static Rocket PlayersRocket(Vector3 at, Vector3 velocity) {
		Rigidbody rocket = (Rigidbody)Object.Instantiate(((GameObject)Resources.Load("Rocket_motorwars")).rigidbody, at, Quaternion.identity);
		// With gravity off and a fixed velocity, the rocket's path is fully set by the test.
		rocket.useGravity = false;
		rocket.velocity = velocity;
		Player.StartCoroutine(rocket.GetComponent<Rocket>().fire(Player));
		return rocket.GetComponent<Rocket>();
	}

	[Fact]
	public void ABlastFarOffDoesNoHarmAndALockedRocketBurstsAsItPassesItsTarget() {
		Play play = RaceTests.Racing();
		Car enemy = Play.Game.getEnemies().Cast<Car>().First();
		// The enemy is frozen, its script disabled and moved 200 units away, so only the test's
		// rockets act on it.
		enemy.rigidbody.isKinematic = true;
		enemy.enabled = false;
		enemy.transform.position = Player.transform.position + new Vector3(200, 0, 0);
		// Outside the trigger radius but inside the damage area: no damage, and no healing either.
		Rocket rocket = PlayersRocket(enemy.transform.position + new Vector3(0, 1, 20), Vector3.zero);
		play.Do("wait 0.1");
		// Health is set to 50 after the rocket settles, so the range 40 to 51 catches both a real
		// loss and any gain.
		enemy.health = 50;
		rocket.StartCoroutine(rocket.explode());
		play.Do("wait 0.02");
		Assert.InRange(enemy.health, 40, 51);
		// Flying by: it locks on inside the radius and bursts once it starts to move away.
		rocket = PlayersRocket(enemy.transform.position + new Vector3(-20, 1, 4), new Vector3(40, 0, 0));
		// Steps until the rocket stops, for at most 100 frames or 2 s; at 40 units per second from
		// 20 units away, it passes the target in about half a second.
		for (int i = 0; i < 100 && rocket.rigidbody.velocity != Vector3.zero; i++) play.Do("wait 0.02");
		Assert.Equal(Vector3.zero, rocket.rigidbody.velocity);
		// The burst must happen close by, within 8 units of the enemy.
		Assert.True(Vector3.Distance(rocket.transform.position, enemy.transform.position) < 8);
		play.NoErrors();
	}
}
