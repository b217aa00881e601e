/*
 * Puts cars, a boat, a tank and a jet into running races and drives them with simulated keys and
 * mouse, then checks wheel roll and steering, skidmarks and smoke, floating height, wakes and
 * movement. Vehicle builds a car from a prefab. For a player car it destroys the scene's car and
 * points the game and the camera at the new one, so later key commands steer it.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

public class VehicleTests {
	/// <summary>A car of that type put in the running race as the player, in place of the scene's.</summary>
	static Car Vehicle(string type, Vector3 at, bool player = true) {
		GameObject go = null;
		Engine.Build(() => {
			go = Scenes.CarPrefab(type, 1, type, false);
			go.GetComponent<Car>().isPlayer = player;
			go.transform.position = at;
		});
		Car car = go.GetComponent<Car>();
		// Only a player car replaces the game's car; the boat is built with false, so the scene's
		// player car stays alongside it.
		if (player) {
			Object.Destroy(Play.Game.car.gameObject);
			Play.Game.car = car;
			Play.Game.cam.target = car.rigidbody;
		}
		return car;
	}

	[Fact]
	public void WheelsSteerAndRollAndASlidingWheelLeavesSkidmarksAndSmoke() {
		Play play = RaceTests.Racing();
		Car car = Play.Game.car;
		Transform steerColumn = car.WheelFL.transform.parent;
		Transform tire = car.WheelBL.transform.Find("tire");
		Quaternion rolled = tire.localRotation;
		play.Do("key up 1");
		Assert.True(Quaternion.Angle(rolled, tire.localRotation) > 1);
		Input.Press(KeyCode.RightArrow);
		play.Do("wait 0.1");
		// With the right arrow held, the front-left wheel's parent turns to maximumTurn around y,
		// compared to one decimal place.
		Assert.Equal(car.maximumTurn, steerColumn.localEulerAngles.y, 1);
		Input.Release(KeyCode.RightArrow);
		// A fast car spun sideways slides.
		car.rigidbody.velocity = car.transform.forward * 45;
		// Turning the car 90 degrees while its velocity stays along the old forward makes the
		// wheels move sideways at 45 units per second.
		car.transform.rotation = Quaternion.Euler(0, 90, 0) * car.transform.rotation;
		play.Do("key up 0.2");
		// Several Skidmarks objects may exist, so the first one with any marks is checked.
		Skidmarks marks = (Skidmarks)Object.FindObjectsOfType(typeof(Skidmarks)).Cast<Skidmarks>().First(s => s.numMarks > 0);
		Assert.Contains(marks.skidmarks.Take(marks.numMarks), mark => mark.lastIndex >= 0);
		Assert.True(marks.GetComponentInChildren(typeof(ParticleEmitter)).GetComponent<ParticleEmitter>().particleCount > 0);
		play.NoErrors();
	}

	[Fact]
	public void ABoatFloatsOnTheLakeAndLeavesAWakeAndTheAIBoatSteers() {
		Play play = new Play("offroadrage").Do("click splash_btn_NewGame", "wait 1", "click level_btn1", "wait 0.5");
		// The track flooded: its water stands above the ground.
		Play.Game.water.transform.position = new Vector3(0, 2, 0);
		Car boat = Vehicle("boat", new Vector3(8, 3, 20), false);
		play.Do("key space", "key space", "wait 8.5");
		Assert.Equal("race", Play.Game.mode);
		Camera.main.transform.position = boat.transform.position - Vector3.forward * 10;
		play.Do("wait 2");
		// Over 2 s the boat stays between 0.5 and 3 high near the water raised to 2, passes z 30
		// from its start at 20, and keeps within 7 of x 0.
		Assert.InRange(boat.transform.position.y, 0.5f, 3);
		Assert.True(boat.transform.position.z > 30);
		Assert.True(Mathf.Abs(boat.transform.position.x) < 7);
		Assert.NotEmpty(Object.FindObjectsOfType(typeof(WakeSeg)));
		Assert.Equal(boat, ((WakeSeg)Object.FindObjectOfType(typeof(WakeSeg))).parentCar);
		play.NoErrors();
	}

	[Fact]
	public void ATankTurnsInPlaceAndAJetFliesTowardTheMouse() {
		Play play = RaceTests.Racing();
		Car tank = Vehicle("tank", new Vector3(20, 0.7f, 50));
		play.Do("wait 0.5");
		Vector3 at = tank.transform.position;
		play.Do("key right 1");
		// DeltaAngle maps the yaw into -180..180, so turning right by more than 20 degrees passes
		// while the tank moves under 2 units.
		Assert.True(Mathf.DeltaAngle(0, tank.transform.eulerAngles.y) > 20);
		Assert.True(Vector3.Distance(at, tank.transform.position) < 2);
		at = tank.transform.position;
		play.Do("key up 1");
		Assert.True(Vector3.Distance(at, tank.transform.position) > 3);
		Car jet = Vehicle("jet", new Vector3(-20, 20, 50));
		// Mouse at the right edge, half height; the jet must turn more than 10 degrees toward it
		// and pass its start z of 50.
		Input.mousePosition = new Vector3(Screen.width, Screen.height / 2, 0);
		play.Do("wait 1");
		Assert.True(Mathf.DeltaAngle(0, jet.transform.eulerAngles.y) > 10);
		Assert.True(jet.transform.position.z > 51);
		play.NoErrors();
	}
}
