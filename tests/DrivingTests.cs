/*
 * Drives the player's car through a started battle with timed key commands and checks the physics
 * result. Each test builds a fresh Play with Play.Battle and reads the car back through Play.Game.
 * It then sends key or wait commands with Do and asserts on velocity, position, heading, lights
 * and flags. Two of the three tests end with NoErrors, so any error the engine logged fails them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class DrivingTests {
	static Car Player { get { return Play.Game.car; } }
	/// <summary>
	/// Speed along the car's own forward axis: world velocity turned into local space, so positive
	/// z means moving ahead and negative z means reversing, whatever the heading.
	/// </summary>
	static float Forward(Car car) { return car.transform.InverseTransformDirection(car.rigidbody.velocity).z; }

	[Fact]
	public void ThrottleBrakeReverseAndSteer() {
		Play play = Play.Battle();
		Car car = Player;
		Vector3 start = car.transform.position;
		play.Do("key up 2");
		float speed = Forward(car);
		Assert.True(speed > 5, "speed " + speed);
		Assert.True(Vector3.Dot(car.transform.position - start, car.transform.forward) > 5);
		play.Do("key down 0.5");
		Assert.True(Forward(car) < speed);
		play.Do("key down 3");
		Assert.True(Forward(car) < 0, "reversing " + Forward(car));
		float heading = car.transform.eulerAngles.y;
		play.Do("key up 1", "key right 1");
		// DeltaAngle gives the signed shortest difference, so a yaw going from 358 to 5 degrees
		// still counts as a 7 degree turn; steering right must raise the yaw.
		Assert.True(Mathf.DeltaAngle(heading, car.transform.eulerAngles.y) > 5, "turned " + car.transform.eulerAngles.y);
		play.NoErrors();
	}

	[Fact]
	public void HandbrakeTurboAndJump() {
		Play play = Play.Battle();
		Car car = Player;
		play.Do("key x 0.1");
		Assert.False(car.TailLightL.enabled);
		Input.Press(KeyCode.X);
		play.Do("wait 0.1");
		Assert.True(car.handbrake);
		Assert.True(car.TailLightL.enabled);
		Input.Release(KeyCode.X);
		play.Do("wait 0.1");
		Transform meter = GameObject.Find("TurbometerBubbles").transform;
		float full = meter.localPosition.z;
		play.Do("key LeftShift 1");
		Assert.True(meter.localPosition.z > full + 1, "meter " + meter.localPosition.z);
		Assert.True(Forward(car) > 5);
		play.Do("key LeftShift 3", "key LeftShift 0.5");
		Assert.False(car.turboActive);
		play.Do("wait 1");
		Assert.True(car.wheelsOnGround >= 2);
		play.Do("key space");
		Assert.True(car.rigidbody.velocity.y > 10 || car.transform.position.y > 1.5f);
		play.NoErrors();
	}

	[Fact]
	public void ACarLeftUpsideDownIsFlipped() {
		Play play = Play.Battle();
		Car car = Player;
		car.transform.rotation = Quaternion.Euler(0, 0, 180);
		// Four seconds on, the car is still upside down, and only by six seconds has it been set
		// upright, so the flip waits out a delay.
		play.Do("wait 4");
		Assert.True(car.transform.up.y < 0);
		play.Do("wait 2");
		Assert.True(car.transform.up.y > 0.9f);
	}
}
