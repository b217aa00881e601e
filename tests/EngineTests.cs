/*
 * Starts a bare Play with no title and checks the game's static defaults: its title, the four
 * arena map names, the arena mode and the splash scene.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class EngineTests {
	[Fact]
	public void GameAwakeWithTheCodesOwnTitleKnowsItsFourArenaMaps() {
		Play play = new Play();
		Assert.Equal("MotorWars", Game.title);
		Assert.Equal(new[] { "Forest", "City", "Suburbs", "Halloween" }, Game.levelNames.Cast<string>());
		Assert.Equal(4, Game.numAvailableMaps);
		Assert.Equal("arena", Play.Game.multiplayerMode);
		Assert.Equal("Splash", Application.loadedLevelName);
		play.NoErrors();
	}
}
