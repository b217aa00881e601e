/*
 * Drives the start menu, lobby and garage with click and type commands, and reads the printed
 * screen text and the static fields of MainMenu, phpLogin and btn_garage_Arrow. OtherRoom
 * registers extra rooms with PhotonServer. Tests call it inside the Lobby callback so the rooms
 * exist before the host starts. Each room carries the map, level requirement and nickname
 * properties the lobby lists read, plus a number of added players.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;

public class LobbyTests {
	static Room OtherRoom(string name, string map, int levelReq, int players, int maxPlayers = 10, string nicknames = "") {
		Hashtable props = new Hashtable { { "levelName", map }, { "levelReq", levelReq }, { "roomNicknames", nicknames }, { "roomLogins", "" } };
		Room room = PhotonServer.AddRoom(name, maxPlayers, props, new[] { "levelName", "roomNicknames", "roomLogins", "levelReq" });
		// No nickname or login is passed for these players; the names the Find tab shows come from
		// the roomNicknames string instead.
		for (int i = 0; i < players; i++) PhotonServer.AddPlayer(room, null, null);
		return room;
	}

	[Fact]
	public void GuestReachesTheLobbyAndTheNicknameKeepsLettersOnly() {
		Play play = new Play();
		Assert.Contains("Button: Play as Guest", play.Screen());
		// Typing Bob!! into field 1 must leave Bob, because the nickname field keeps letters only,
		// and the result is saved in PlayerPrefs.
		play.Do("click Play as Guest", "wait 0.1", "type 1 Bob!!", "wait 0.1");
		string screen = play.Screen();
		foreach (string item in new[] { "Button: Lobby", "Button: Find", "Button: Leaders", "Button: News", "Label: Nickname:", "TextArea: Bob\n",
			"Label: Level: 0     XP: 0", "Button: Forest", "Button: City", "Button: Suburbs", "Button: Halloween", "Label: ..no games available..", "Label: Create Room:", "Button: NEW" })
			Assert.Contains(item, screen);
		Assert.True(phpLogin.isGuest);
		Assert.Equal("Bob", PlayerPrefs.GetString("nickname"));
		play.NoErrors();
	}

	[Fact]
	public void CreatingARoomReadsTheLevelRequirementAndCountsTheLoadingToTheGarage() {
		Play play = Play.Lobby();
		phpLogin.curLevel = 7;
		// The room name loses its exclamation mark, and 007 parses to a level requirement of 7,
		// which the level 7 player meets.
		play.Do("type 2 My Room!", "type 3 007", "wait 0.1");
		Assert.Equal("My Room", MainMenu.pRoomName);
		Assert.Equal(7, MainMenu.pLevelReq);
		Assert.Contains("TextArea: 7\n", play.Screen());
		// After the player's level drops to 3, the requirement field shows 3 on the next frame.
		phpLogin.curLevel = 3;
		play.Do("wait 0.1");
		Assert.Contains("TextArea: 3\n", play.Screen());
		play.Do("click NEW", "wait 0.5");
		// Half a second into loading, the progress text shows a one- or two-digit percentage from
		// 1 to 99.
		Assert.Matches("GUIText progText: [1-9][0-9]?%", play.Screen());
		play.Do("wait 2");
		Assert.Equal("Garage", Application.loadedLevelName);
		Assert.True(MainMenu.pIsHost);
		play.NoErrors();
	}

	[Fact]
	public void GarageArrowsCycleTheCarsAndGoLoadsTheMapOnlyForAnUnlockedCar() {
		Play play = Play.Lobby().Do("click NEW", "wait 2.5");
		Assert.Equal("Garage", Application.loadedLevelName);
		Renderer stats = Play.Find<Renderer>("stats");
		play.Do("click btn_garage_ArrowLeft", "wait 0.1");
		// Left from the starting car wraps round to car 5, which stays locked until level 20 for a
		// level 0 guest, so Go leaves the garage loaded.
		Assert.Equal(5, btn_garage_Arrow.curChosenNum);
		Assert.Equal("garageCar5(Clone)", btn_garage_Arrow.garageCar.name);
		Assert.Equal("stats5", stats.material.mainTexture.name);
		Assert.Contains("Label: Locked Until Level 20", play.Screen());
		play.Do("click btn_garage_Go", "wait 1");
		Assert.Equal("Garage", Application.loadedLevelName);
		play.Do("click btn_garage_ArrowRight", "wait 0.1");
		// Right from car 5 wraps back to car 1, and the choice is copied into Game.chosenCarNum.
		Assert.Equal(1, btn_garage_Arrow.curChosenNum);
		Assert.Equal(1, Game.chosenCarNum);
		Assert.DoesNotContain("Locked", play.Screen());
		play.Do("click btn_garage_Go", "wait 0.5");
		Assert.Matches("GUIText progText: [0-9]+%", play.Screen());
		play.Do("wait 2");
		Assert.Equal("Forest", Application.loadedLevelName);
		play.NoErrors();
	}

	[Fact]
	public void GarageLobbyButtonGoesBackToSplash() {
		Play play = Play.Lobby().Do("click NEW", "wait 2.5", "click LOBBY", "wait 0.1");
		Assert.Equal("Splash", Application.loadedLevelName);
	}

	[Fact]
	public void LobbyListsTheChosenMapsRoomsAndJoinsOne() {
		Play play = Play.Lobby(() => {
			OtherRoom("Open", "Forest", 0, 1);
			OtherRoom("Hard", "Forest", 2, 1);
			OtherRoom("Packed", "Forest", 0, 8);
			OtherRoom("Elsewhere", "City", 0, 1);
		});
		// At level 2 the Hard room's requirement is met, so Hard keeps its JOIN button. Packed is
		// full and Elsewhere is on another map, which leaves exactly two JOIN buttons.
		phpLogin.curLevel = 2;
		play.Do("wait 0.1");
		string screen = play.Screen();
		Assert.Contains("Label: \"Open\"  [Forest] 1/8", screen);
		Assert.Contains("Label: \"Hard\"  [Forest]  (Level Req: 2)   1/8", screen);
		Assert.Contains("Label: \"Packed\"  [Forest] 8/8\n  Label: [FULL]", screen);
		Assert.DoesNotContain("Elsewhere", screen);
		// Splitting on the label gives one more piece than there are matches, hence the minus 1.
		Assert.Equal(2, screen.Split("Button: JOIN").Length - 1);
		// The City tab lists only Elsewhere, so the single JOIN click joins it, not as host.
		play.Do("click City", "wait 0.1", "click JOIN", "wait 2.5");
		Assert.Equal("Garage", Application.loadedLevelName);
		Assert.Equal("Elsewhere", MainMenu.pRoomName);
		Assert.Equal("City", MainMenu.chosenMapName);
		Assert.False(MainMenu.pIsHost);
		play.NoErrors();
	}

	[Fact]
	public void FindTabListsPlayersByTheStartOfTheirNameAndLogoutBringsTheLoginBack() {
		Play play = Play.Lobby(() => {
			OtherRoom("Bobs", "Suburbs", 0, 2, 10, "Bob,Alice,");
			OtherRoom("Full", "Forest", 0, 9, 10, "bobby,");
		});
		// The search text bo matches Bob and bobby whatever their case, but not Alice; bobby's
		// room, with nine players, shows FULL instead of JOIN.
		play.Do("click Find", "type 1 bo", "wait 0.1");
		string screen = play.Screen();
		Assert.Contains("Label: Bob\n  Label: [Suburbs]   \"Bobs\"\n  Button: JOIN", screen);
		Assert.Contains("Label: bobby\n  Label: [Forest]   \"Full\"\n  Label: [FULL]", screen);
		Assert.DoesNotContain("Alice", screen);
		play.Do("click JOIN", "wait 2.5");
		Assert.Equal("Garage", Application.loadedLevelName);
		Assert.Equal("Suburbs", MainMenu.chosenMapName);
		// Logging out clears the login flag at once, while the login prompt appears only after a
		// further wait; a new guest login then reconnects.
		play.Do("click LOBBY", "wait 0.1", "click LOGOUT", "wait 0.1");
		Assert.False(phpLogin.logged);
		play.Do("wait 2");
		Assert.Contains("Please Login or Create a New Account", play.Screen());
		play.Do("click Play as Guest", "wait 0.5");
		Assert.True(PhotonNetwork.connected);
		Assert.Contains("Button: NEW", play.Screen());
		play.NoErrors();
	}
}
