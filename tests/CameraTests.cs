/*
 * Checks how the cameras follow play: CarCam keeps behind and above the car and widens with turbo,
 * the fog closes under water, an event camera turns to the base after a capture, and SmoothFollow
 * and MouseLook respond to their target and to mouse axes.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class CameraTests {
	[Fact]
	public void CarCamFollowsBehindAndWidensWithTurbo() {
		Play play = Play.Battle().Do("wait 1");
		Car car = Play.Game.car;
		CarCam cam = Play.Game.cam;
		// Distance and height are checked apart: the horizontal point cam.distance behind the car,
		// and the car's height plus cam.height.
		Vector3 behind = car.transform.position - car.transform.forward * cam.distance;
		Assert.True(Vector3.Distance(new Vector3(behind.x, 0, behind.z), new Vector3(cam.transform.position.x, 0, cam.transform.position.z)) < 1);
		Assert.Equal(car.transform.position.y + cam.height, cam.transform.position.y, 1);
		// The camera aims at a point cam.height + cam.targetHeight above the car.
		Assert.True(Vector3.Angle(cam.transform.forward, car.transform.position + Vector3.up * (cam.height + cam.targetHeight) - cam.transform.position) < 1);
		play.Do("key LeftShift 1.5");
		Assert.True(Camera.main.fieldOfView > 61, "fov " + Camera.main.fieldOfView);
		play.NoErrors();
	}

	[Fact]
	public void UnderWaterTheFogCloses() {
		Play play = RaceTests.Racing();
		float far = RenderSettings.fogEndDistance;
		// The car is made kinematic so it stays at depth while the camera sits under water too.
		Play.Game.car.transform.position = new Vector3(0, -12, 40);
		Play.Game.car.rigidbody.isKinematic = true;
		Camera.main.transform.position = new Vector3(0, -9, 30);
		play.Do("wait 0.1");
		Assert.True(Play.Game.cam.isUnderwater);
		// Under water the fog ends at 80; back above, it returns to its earlier distance.
		Assert.Equal(80, RenderSettings.fogEndDistance);
		Play.Game.car.transform.position = new Vector3(0, 0.7f, 40);
		Camera.main.transform.position = new Vector3(0, 5, 30);
		play.Do("wait 0.5");
		Assert.False(Play.Game.cam.isUnderwater);
		Assert.Equal(far, RenderSettings.fogEndDistance);
		// The water flipped below the surface is turned back.
		Assert.Equal(1, Mathf.Abs(Play.Game.water.transform.rotation.w), 3);
	}

	[Fact]
	public void AfterACaptureTheEventCameraShowsTheWinningBase() {
		Play play = Play.Battle().Do("wait 10");
		Car car = Play.Game.car;
		car.transform.position = GameObject.Find("flag-red").transform.position;
		play.Do("wait 0.1");
		car.transform.position = GameObject.Find("baseTrig-blue").transform.position + Vector3.up;
		play.Do("wait 0.1");
		Camera eventCam = CarCam.eventCam;
		// Unity objects convert to bool, so this checks the event camera exists, and the last
		// check that it is gone two seconds later.
		Assert.True(eventCam);
		Vector3 teamBase = GameObject.Find("BaseTeam-blue").transform.position;
		Assert.True(Vector3.Angle(eventCam.transform.forward, teamBase - eventCam.transform.position) < 1);
		play.Do("wait 2");
		Assert.False(CarCam.eventCam);
	}

	[Fact]
	public void SmoothFollowAndMouseLook() {
		Play play = Play.Battle();
		Car car = Play.Game.car;
		SmoothFollow follow = new GameObject("follower").AddComponent<SmoothFollow>();
		follow.target = car.transform;
		play.Do("wait 3");
		Vector3 offset = follow.transform.position - car.transform.position;
		Assert.Equal(follow.height, offset.y, 1);
		Assert.Equal(follow.distance, new Vector3(offset.x, 0, offset.z).magnitude, 1);
		Assert.True(Vector3.Dot(offset, car.transform.forward) < 0);
		Assert.True(Vector3.Angle(follow.transform.forward, car.transform.position - follow.transform.position) < 1);
		MouseLook look = new GameObject("looker").AddComponent<MouseLook>();
		play.Do("wait 0.1");
		// A Mouse X of 5 turns the yaw past 20 degrees in half a second; the huge Mouse Y below
		// hits the pitch clamp, seen as -maximumY.
		Input.axes["Mouse X"] = 5;
		play.Do("wait 0.5");
		Assert.True(Mathf.DeltaAngle(0, look.transform.eulerAngles.y) > 20);
		Input.axes["Mouse Y"] = 5000;
		play.Do("wait 0.1");
		Assert.Equal(-look.maximumY, Mathf.DeltaAngle(0, look.transform.eulerAngles.x), 1);
	}
}
