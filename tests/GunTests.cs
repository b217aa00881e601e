/*
 * Checks aiming and firing in a started game. BattleIn walks from the lobby through the garage
 * with a chosen car number. Tests then move the mouse, hold buttons or switch the gun type, and
 * read back the gun, turret and shell state. The AI test instead starts a race and sets path
 * numbers directly to control when an enemy fires.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GunTests {
	/// <summary>In battle with car N (a turret from car 3 on).</summary>
	static Play BattleIn(int carNum) {
		Play play = Play.Lobby().Do("click NEW", "wait 2.5");
		// The car number is set on Game after the garage has loaded and before Go is clicked, so
		// the battle loads with that car.
		Game.chosenCarNum = carNum;
		return play.Do("click btn_garage_Go", "wait 2.5");
	}

	[Fact]
	public void ThePlayersGunAndTurretTurnTowardThePointUnderTheMouse() {
		Play play = BattleIn(3);
		Car car = Play.Game.car;
		GameObject wall = new GameObject("wall");
		wall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
		wall.transform.position = car.transform.position + new Vector3(25, 1, 10);
		play.Do("wait 0.5");
		Input.mousePosition = Camera.main.WorldToScreenPoint(wall.transform.position);
		play.Do("wait 2");
		Gun gun = car.gun;
		// The wall is a 4-unit box centred 25 units along x, so its near face is at the centre's x
		// minus 2; the aim point must land there, compared to zero decimal places.
		Assert.Equal(wall.transform.position.x - 2, gun.aimPos.x, 0);
		Assert.True(Vector3.Angle(gun.transform.forward, gun.aimPos - gun.transform.position) < 3);
		Transform turret = car.transform.Find("Turret");
		Assert.Equal(gun.transform.eulerAngles.y, turret.eulerAngles.y, 1);
		play.NoErrors();
	}

	[Fact]
	public void PanningWithTheRightButtonTurnsTheCameraWithTheGun() {
		Play play = Play.Battle().Do("wait 1");
		Gun gun = Play.Game.car.gun;
		Input.Press(KeyCode.Mouse1);
		Input.axes["Mouse X"] = 20;
		play.Do("wait 1.5");
		Assert.True(gun.isPanning);
		// While panning, the camera must look almost along the gun while the gun points well away
		// from the car's heading.
		Assert.True(Vector3.Angle(gun.transform.forward, Camera.main.transform.forward) < 5);
		Assert.True(Vector3.Angle(gun.transform.forward, Play.Game.car.transform.forward) > 10);
		Input.Release(KeyCode.Mouse1);
		play.Do("wait 0.1");
		Assert.False(gun.isPanning);
	}

	[Fact]
	public void ACannonFiresShellsWithGravityAndRecoils() {
		Play play = BattleIn(3);
		Gun gun = Play.Game.car.gun;
		gun.setType("cannon");
		Transform tip = Play.Game.car.transform.Find("Turret/Shaft/GunTip");
		play.Do("mouse 0");
		Rocket shell = (Rocket)Object.FindObjectOfType(typeof(Rocket));
		Assert.True(shell.rigidbody.useGravity);
		Assert.True(tip.localPosition.z < 1);
		play.Do("wait 1");
		Assert.True(tip.localPosition.z > 1.4f);
		play.NoErrors();
		// A car without a turret fires shells too.
		play = BattleIn(1);
		Play.Game.car.gun.setType("cannon");
		play.Do("mouse 0");
		Assert.True(((Rocket)Object.FindObjectOfType(typeof(Rocket))).rigidbody.useGravity);
		play.NoErrors();
	}

	[Fact]
	public void AnAICarsGunFiresOnlyTwoToNinePathPointsFromThePlayer() {
		Play play = RaceTests.Racing();
		Car player = Play.Game.car;
		Car enemy = Play.Game.getEnemies().Cast<Car>().First();
		player.pCurPathNum = enemy.pCurPathNum;
		play.Do("wait 0.02");
		Assert.False(enemy.gun.isFiring);
		// Four path points ahead lies inside the firing window; ten ahead, checked next, lies
		// outside it, as does the same point.
		enemy.pCurPathNum = player.pCurPathNum + 4;
		play.Do("wait 0.02");
		Assert.True(enemy.gun.isFiring);
		enemy.pCurPathNum = player.pCurPathNum + 10;
		play.Do("wait 0.02");
		Assert.False(enemy.gun.isFiring);
	}
}
