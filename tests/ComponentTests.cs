/*
 * Exercises the game's smaller scripts one at a time: inform messages and lap notices, XP levels,
 * LOD hiding, path recording, nametags and screen icons, floating and bobbing bodies,
 * self-destructing objects, crash sparks, water swapping, and getting in and out of a car. Most
 * tests start from Play.Battle and add objects with Play.Thing, placed far apart (x 500, 600, 700,
 * 800) so they do not touch each other or the car. CombatTests.Enemy supplies the remote car whose
 * nametag is checked.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class ComponentTests {
	[Fact]
	public void InformStacksMessagesThenFadesThemAndLapsAreAnnounced() {
		Play play = Play.Battle();
		Game g = Play.Game;
		Transform template = g.infoTxt.transform;
		g.inform("first", 1);
		TextMesh first = GameObject.FindGameObjectsWithTag("informTxt").Single().GetComponent<TextMesh>();
		Assert.Equal("first", first.text);
		// A message is placed 0.3 below the infoTxt template.
		Assert.Equal(template.position.y - 0.3f, first.transform.position.y, 3);
		play.Do("wait 0.1");
		float firstY = first.transform.localPosition.y;
		g.inform("second", 1);
		// Each new message pushes the older ones up by 0.3.
		Assert.Equal(firstY + 0.3f, first.transform.localPosition.y, 3);
		play.Do("wait 0.1");
		// At 1.9 seconds after it appeared the first message is still at scale 0.8; by 2.2 it
		// shrinks and fades, and by 4.2 it is destroyed.
		play.Do("wait 1.7");
		Assert.Equal(0.8f, first.transform.localScale.x, 3);
		play.Do("wait 0.3");
		Assert.True(first.transform.localScale.x < 0.8f);
		Assert.True(first.renderer.material.color.a < 1);
		play.Do("wait 2");
		Assert.False(first);
		// With 3 laps, lap 2 is announced with the total, lap 3 as the final lap, and lap 4
		// announces nothing.
		g.totalLaps = 3;
		g.setLap(2);
		g.setLap(3);
		g.setLap(4);
		play.Do("wait 0.1");
		// Where(t => t) drops messages already destroyed.
		string[] texts = GameObject.FindGameObjectsWithTag("informTxt").Select(o => o.GetComponent<TextMesh>()).Where(t => t).Select(t => t.text).ToArray();
		Assert.Equal(new[] { "Lap 2 of 3", "Final Lap!" }, texts);
	}

	[Fact]
	public void ExperienceLevels() {
		// 100 XP is the first step to level 2; at 30 XP the next level needs 100, and at 120 it
		// needs 225.
		Assert.Equal(1, Game.calcLevel(99));
		Assert.Equal(2, Game.calcLevel(100));
		Assert.Equal(100, Game.calcXPNeededForNextLevel(30));
		Play play = Play.Battle();
		phpLogin.honorPoints = 120;
		phpLogin.updateXPstats();
		Assert.Equal(2, phpLogin.curLevel);
		Assert.Equal(225, phpLogin.xpNeeded);
		Assert.Equal(2, Game.curPlayerLevel);
		Assert.Equal(2, Play.Game.car.curLevel);
		// 400 XP sets the car to level 4.
		Play.Game.car.assignLevel(400);
		Assert.Equal(4, Play.Game.car.curLevel);
	}

	[Fact]
	public void LODHidesFarModelsInPlayAndLODcityTheCitysFarBlocks() {
		Play play = Play.Battle();
		Vector3 cam = Camera.main.transform.position;
		// The model sits 400 units ahead of the camera, where it and its child are hidden; at 250
		// the child shows again.
		GameObject model = Play.Thing("model", cam + new Vector3(0, 0, 400), typeof(MeshRenderer));
		Play.Thing("part", Vector3.zero, typeof(MeshRenderer)).transform.parent = model.transform;
		model.transform.Find("part").localPosition = Vector3.zero;
		LOD lod = model.AddComponent<LOD>();
		play.Do("wait 0.1");
		// forceUpdate is set after a first frame so the next check happens within the 0.3-second
		// wait.
		lod.forceUpdate = true;
		play.Do("wait 0.3");
		Assert.False(model.renderer.enabled);
		Assert.False(model.transform.Find("part").renderer.enabled);
		model.transform.position = cam + new Vector3(0, 0, 250);
		lod.forceUpdate = true;
		play.Do("wait 0.3");
		Assert.True(model.transform.Find("part").renderer.enabled);
		GameObject city = Play.Thing("city", Vector3.zero);
		city.tag = "city";
		GameObject near = Play.Thing("near", cam + new Vector3(0, 0, 100), typeof(MeshRenderer));
		// Children of the "city"-tagged object are judged by distance: the block at 500 loses its
		// renderer but stays active, the one at 100 stays visible.
		GameObject far = Play.Thing("far", cam + new Vector3(0, 0, 500), typeof(MeshRenderer));
		near.transform.parent = city.transform; far.transform.parent = city.transform;
		LODcity lodCity = Play.Thing("lodcity", Vector3.zero, typeof(LODcity)).GetComponent<LODcity>();
		play.Do("wait 0.1");
		lodCity.forceUpdate = true;
		play.Do("wait 0.3");
		Assert.False(far.renderer.enabled);
		Assert.True(far.activeSelf);
		Assert.True(near.renderer.enabled);
	}

	[Fact]
	public void PathRecordMarksEveryTwelveUnitsAndPrintsThePaths() {
		Play play = Play.Battle();
		GameObject recorder = Play.Thing("recorder", Vector3.zero, typeof(PathRecord));
		play.Do("wait 0.1");
		// A point is marked each time the recorder is 12 units or more from the last mark: 13
		// marks, 20 is only 7 on, 26 is 13 on and marks again, and the start is not recorded.
		recorder.transform.position = new Vector3(0, 0, 13);
		play.Do("wait 0.1");
		recorder.transform.position = new Vector3(0, 0, 20);
		play.Do("wait 0.1");
		recorder.transform.position = new Vector3(0, 0, 26);
		play.Do("wait 0.1", "key p");
		Assert.Equal(2, recorder.GetComponent<PathRecord>().points.Count);
		Assert.Equal(2, Object.FindObjectsOfType(typeof(SphereCollider)).Count(c => c.name == "Sphere"));
		// Key p logs the points as lines of code, one per marked point.
		Assert.Contains(Debug.Lines, line => line.StartsWith("points.Push(new Point( Vector3(0.0, 0.0, 13.0), Quaternion(0.0, 0.0, 0.0, 1.0)));\npoints.Push(new Point( Vector3(0.0, 0.0, 26.0), "));
	}

	[Fact]
	public void NametagsFaceTheCameraAndGrowBaseAndFlagIconsShowFarOffAndOutlinesAfterARepaint() {
		Play play = Play.Battle();
		Car enemy = CombatTests.Enemy("Eve", Play.Game.car.transform.position + new Vector3(0, 0, 100));
		play.Do("wait 0.1");
		Transform tag = enemy.transform.Find("Nametag");
		Assert.Equal(new Color(1.0f, 0.3f, 0.3f, 0.8f), tag.renderer.material.color);
		// The tag's scale grows with distance as 1.2 + 0.06 × distance (about 7.2 at 100 units)
		// and is negative on x, a mirrored tag that faces the camera.
		float sc = 1.2f + enemy.distToCam * 0.06f;
		Assert.Equal(-sc, tag.localScale.x, 1);
		Assert.True(Vector3.Angle(tag.forward, Camera.main.transform.position - tag.position) < 2);
		CombatTests.Move(enemy, Play.Game.car.transform.position + new Vector3(0, 0, 1000));
		play.Do("wait 0.1");
		// At 1000 units the tag is hidden.
		Assert.False(tag.renderer.enabled);
		Basetag baseTag = Play.Thing("basetag", Vector3.zero, typeof(Basetag)).GetComponent<Basetag>();
		baseTag.icon = new Texture2D { name = "baseIcon" };
		// The base icon is drawn at 400 units; the flag icon is not drawn at 10 units but is at
		// 30, so it shows only from further off.
		baseTag.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 400;
		Flagtag flagTag = Play.Thing("flagtag", Camera.main.transform.position + Camera.main.transform.forward * 10, typeof(Flagtag)).GetComponent<Flagtag>();
		flagTag.icon = new Texture2D { name = "flagIcon" };
		play.Do("wait 0.02");
		Assert.Contains("Image: baseIcon", GUI.LastPass);
		Assert.DoesNotContain("Image: flagIcon", GUI.LastPass);
		flagTag.transform.position = Camera.main.transform.position + Camera.main.transform.forward * 30;
		play.Do("wait 0.02");
		Assert.Contains("Image: flagIcon", GUI.LastPass);
		Play.Thing("outline", Vector3.zero, typeof(OutlineText));
		play.Do("wait 0.02");
		// The first pass draws the text once; from the next pass it is drawn five times, four
		// copies in red forming the outline.
		Assert.Equal(1, GUI.LastPass.Count(l => l.StartsWith("Label: hi")));
		play.Do("wait 0.02");
		Assert.Equal(5, GUI.LastPass.Count(l => l.StartsWith("Label: hi")));
		Assert.Equal(4, GUI.LastPass.Count(l => l == "Label: hi " + Color.red));
	}
}

public class PhysicsComponentTests {
	[Fact]
	public void FloatSinySleepAndTheSelfDestructingObjects() {
		Play play = Play.Battle();
		GameObject water = Play.Thing("lake", new Vector3(500, 5, 0), typeof(BoxCollider));
		// Layer 19 marks the collider as water for Float.
		water.layer = 19;
		water.collider.size = new Vector3(50, 0.1f, 50);
		GameObject floater = Play.Thing("floater", new Vector3(500, 4, 0), typeof(Rigidbody), typeof(Float));
		floater.rigidbody.useGravity = false;
		play.Do("wait 0.02");
		// Ten times the depth below the water's surface (the top of its collider), upward.
		Assert.Equal((5.05f - 4) * 10 * Engine.FrameStep, floater.rigidbody.velocity.y, 3);
		GameObject bobber = Play.Thing("bobber", new Vector3(600, 7, 0), typeof(Rigidbody), typeof(siny));
		bobber.rigidbody.useGravity = false;
		bobber.rigidbody.mass = 2;
		play.Do("wait 0.02");
		// Velocity is force over mass 2 for one frame step, with force 2 × 5 + 10 × sin(10) here.
		Assert.Equal((2 * 5 + Mathf.Sin(10) * 10) / 2 * Engine.FrameStep, bobber.rigidbody.velocity.y, 3);
		GameObject sleeper = Play.Thing("sleeper", new Vector3(700, 7, 0), typeof(Rigidbody), typeof(SleepRB));
		play.Do("wait 0.5");
		Assert.True(sleeper.rigidbody.IsSleeping());
		// SleepRB puts the body to sleep, so it stays at height 7 though gravity is on.
		Assert.Equal(7, sleeper.transform.position.y);
		GameObject shortLived = Play.Thing("shortLived", Vector3.zero, typeof(SelfDestruct));
		shortLived.GetComponent<SelfDestruct>().lifespan = 1;
		GameObject tire = Play.Thing("tire", new Vector3(800, 1, 0), typeof(BlastTire));
		// Lifespan 1 ends between 0.9 and 1.1 seconds; the tire lasts past 5.7 seconds and is gone
		// by 5.9.
		play.Do("wait 0.9");
		Assert.True(shortLived);
		play.Do("wait 0.2");
		Assert.False(shortLived);
		play.Do("wait 4.8");
		Assert.True(tire);
		play.Do("wait 0.2");
		Assert.False(tire);
	}

	[Fact]
	public void CrashesSparkOnWallsButNotOnTheFloorAndTheGrinderTakesItsHits() {
		Play play = Play.Battle();
		Car car = Play.Game.car;
		GameObject floor = Play.Thing("floor", car.transform.position + new Vector3(0, -1.5f, 0), typeof(BoxCollider));
		floor.collider.size = new Vector3(10, 1, 10);
		play.Do("wait 0.1");
		// Landing on the floor 1.5 below makes no spark.
		Assert.Empty(Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(g => g.name == "spark(Clone)"));
		GameObject wall = Play.Thing("wall", car.transform.position + new Vector3(2, 0, 0), typeof(BoxCollider));
		// Driven at 30 into the wall 2 units to the side, the car makes exactly one spark and
		// plays a sound; the spark is gone within 1.1 seconds.
		car.rigidbody.velocity = new Vector3(30, 0, 0);
		play.Do("wait 0.02");
		Assert.Single(Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(g => g.name == "spark(Clone)"));
		Assert.Contains(car.GetComponents(typeof(AudioSource)).Cast<AudioSource>(), a => a.played.Count > 0);
		play.Do("wait 1.1");
		Assert.Empty(Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(g => g.name == "spark(Clone)"));
		// The grinder touching the car logs no line starting with "grinder".
		GameObject grinder = Play.Thing("grinder", car.transform.position + new Vector3(0, 0, 3), typeof(BoxCollider), typeof(Grinder));
		play.Do("wait 0.1");
		Assert.DoesNotContain(Debug.Lines, line => line.StartsWith("grinder"));
		play.NoErrors();
	}

	[Fact]
	public void WaterSwapGlassTimerAndFindingObjectsByLayer() {
		Play play = Play.Battle();
		Car car = Play.Game.car;
		GameObject near = Play.Thing("nearWater", new Vector3(0, -20, 0), typeof(MeshRenderer));
		GameObject far = Play.Thing("farWater", new Vector3(0, -20, 0), typeof(MeshRenderer));
		GameObject zone = null;
		Engine.Build(() => {
			zone = new GameObject("waterZone");
			zone.transform.position = new Vector3(300, 1, 0);
			zone.AddComponent<BoxCollider>().isTrigger = true;
			zone.collider.size = new Vector3(10, 10, 10);
			// The far water shows until the car enters the trigger zone, then only the near one,
			// and leaving it hides the near one again.
			ShowOnlyOneWaterObject swap = zone.AddComponent<ShowOnlyOneWaterObject>();
			swap.nearWaterObject = near; swap.farWaterObject = far;
		});
		Assert.False(near.renderer.enabled);
		Assert.True(far.renderer.enabled);
		car.transform.position = zone.transform.position;
		play.Do("wait 0.05");
		Assert.True(near.renderer.enabled);
		Assert.False(far.renderer.enabled);
		car.transform.position = new Vector3(0, 1, 0);
		play.Do("wait 0.05");
		Assert.False(near.renderer.enabled);
		Play.Thing("glass", Vector3.zero, typeof(GlassManager));
		play.Do("wait 1");
		// After one second the glass audio timer has counted down to -1.
		Assert.Equal(-1, GlassManager.timeToPlayAudio, 2);
		// With no object on layer 23 the search gives null, not an empty array.
		Assert.Null(Game.FindGameObjectsWithLayer(23));
		zone.layer = 23;
		Assert.Equal(new[] { zone }, Game.FindGameObjectsWithLayer(23));
	}
}

public class VehicleEntryTests {
	[Fact]
	public void ThePlayerOnFootGetsIntoACarAndOutBesideIt() {
		Play play = RaceTests.Racing();
		Game g = Play.Game;
		Car vehicle = g.car;
		// Exiting with no car being driven only logs a warning.
		g.exitCar();
		Assert.Contains(Debug.Lines, line => line == "WARNING: trying to exit a null drivingCar!");
		GameObject person = null;
		Engine.Build(() => {
			new GameObject("LookObject");
			person = new GameObject("person", typeof(Rigidbody), typeof(CharacterController), typeof(MouseLook), typeof(FPScontroller), typeof(FPSinput), typeof(LadderPlayer));
			person.rigidbody.isKinematic = true;
			// On foot the player's Car script only carries the state; it does not drive.
			Car walker = person.AddComponent<Car>();
			walker.carTypeNum = 0;
			walker.enabled = false;
		});
		Car onFoot = person.GetComponent<Car>();
		// The on-foot Car takes the player's place before entering the vehicle, which then becomes
		// the player's car, camera target and gun.
		g.car = onFoot;
		Renderer speedometer = GameObject.Find("speedometer").renderer;
		g.enterCar(vehicle);
		Assert.True(vehicle.isPlayer);
		Assert.True(onFoot.isInCar);
		Assert.True(WeaponPickUp.isInCar);
		Assert.Equal(vehicle.rigidbody, g.cam.target);
		Assert.Equal(vehicle.gun, onFoot.gun);
		Assert.Equal(vehicle.transform, person.transform.parent);
		Assert.False(person.GetComponent<MouseLook>().enabled);
		Assert.False(person.GetComponent<CharacterController>().enabled);
		Assert.False(person.GetComponent<LadderPlayer>().enabled);
		Assert.False(GameObject.Find("LookObject"));
		Assert.True(speedometer.enabled);
		vehicle.transform.rotation = Quaternion.Euler(10, 30, 5);
		play.Do("wait 0.02");
		g.exitCar();
		Assert.False(vehicle.isPlayer);
		Assert.Null(person.transform.parent);
		// Getting out puts the person 4 units to the car's left and 1 up, upright despite the
		// car's tilt, with walking controls, LookObject and cursor lock back.
		Assert.Equal(vehicle.transform.position - vehicle.transform.right * 4 + Vector3.up, person.transform.position);
		Assert.Equal(0, person.transform.rotation.x);
		Assert.Equal(0, person.transform.rotation.z);
		Assert.True(person.GetComponent<MouseLook>().enabled);
		Assert.True(person.GetComponent<FPSinput>().enabled);
		Assert.True(GameObject.Find("LookObject"));
		Assert.False(speedometer.enabled);
		Assert.True(Screen.lockCursor);
	}
}
