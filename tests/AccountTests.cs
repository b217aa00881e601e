/*
 * Drives the game's account screens and its XP saving against an in-process web server.
 * WithWebServer starts a Server on a free loopback port for each test and points the game at it
 * through the WWW_SERVER and SHARED_SECRET environment variables, which Dispose clears again. Each
 * test seeds server.accounts directly, plays input through Play, then checks both the screen text
 * and what the server now holds.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using WebServer;
using Xunit;

/// <summary>A test with the web stand-in on a free port of this machine, reached through WWW_SERVER.</summary>
public class WithWebServer : IDisposable {
	protected readonly Server server;

	public WithWebServer() {
		// Binding port 0 lets the operating system pick an unused port; the probe is stopped at
		// once so Server can listen on that number.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		server = new Server(port);
		// These variables are process-wide, so every Play made in the test reads the same address
		// and secret until Dispose sets them back to null.
		Environment.SetEnvironmentVariable("WWW_SERVER", "http://127.0.0.1:" + port);
		Environment.SetEnvironmentVariable("SHARED_SECRET", Server.SharedSecret);
	}

	/// <summary>
	/// xUnit makes a new instance for each test and disposes it afterwards, so every test gets its
	/// own listener and an empty account table.
	/// </summary>
	public void Dispose() { server.Dispose(); Environment.SetEnvironmentVariable("WWW_SERVER", null); Environment.SetEnvironmentVariable("SHARED_SECRET", null); }
}

public class AccountTests : WithWebServer {
	[Fact]
	public void NewAccountWelcomesAndLogsInUnderTheLogin() {
		// Seeding "taken" makes the second attempt hit an existing key, for which Server.Login
		// answers "accountAlreadyExists".
		server.accounts["taken"] = new Account { password = "secret", nickname = "taken" };
		// "abcd" has four characters, one short of the five the message asks for; "abcde" later is
		// accepted.
		Play play = new Play().Do("click New Account", "type 2 ann", "type 3 abcd", "click Create Account", "wait 0.1");
		Assert.Contains("Password must be at least 5 characters!", play.Screen());
		play.Do("type 2 taken", "type 3 abcde", "click Create Account", "wait 0.1");
		Assert.Contains("That Login ID already exists!", play.Screen());
		play.Do("type 2 ann", "type 3 abcde", "click Create Account", "wait 0.1");
		Assert.Contains("Welcome To MotorWars!", play.Screen());
		play.Do("wait 1.1");
		Assert.True(phpLogin.logged);
		Assert.False(phpLogin.isGuest);
		// Server.Login gives a new account its login as nickname, so the player name is "ann", and
		// xp stays at the int default of 0.
		Assert.Equal("ann", PhotonNetwork.playerName);
		Assert.Equal(0, server.accounts["ann"].xp);
		play.NoErrors();
	}

	[Fact]
	public void SignInAnswersEachCaseAndShowsTheServersXP() {
		// Nickname and login differ so the welcome is seen to use the nickname from the server's
		// "nickname~xp" answer.
		server.accounts["bob"] = new Account { password = "secret", nickname = "Bobby", xp = 120 };
		Play play = new Play().Do("type 2 bob", "type 3 abc", "click Sign In", "wait 0.1");
		Assert.Contains("Please enter your Password!", play.Screen());
		play.Do("type 3 wrong", "click Sign In", "wait 0.1");
		Assert.Contains("Your Login or Password is wrong!", play.Screen());
		play.Do("type 2 nobody", "type 3 secret", "click Sign In", "wait 0.1");
		Assert.Contains("We cannot find that Login.", play.Screen());
		play.Do("type 2 bob", "type 3 secret", "click Sign In", "wait 0.1");
		Assert.Contains("Welcome Back, Bobby!", play.Screen());
		play.Do("wait 1.1");
		// With 120 XP the next level needs 225 (see ExperienceLevels), and 225 - 120 gives the 105
		// shown.
		Assert.Contains("Label: Level: 2     XP: 120    (need: 105)", play.Screen());
		Assert.Equal(2, Game.curPlayerLevel);
		// The secret is the setting's, not the code's: another one is refused.
		Environment.SetEnvironmentVariable("SHARED_SECRET", "another");
		play = new Play().Do("type 2 bob", "type 3 secret", "click Sign In", "wait 0.1");
		Assert.Contains("Servers are offline for maintenance!", play.Screen());
		Environment.SetEnvironmentVariable("SHARED_SECRET", Server.SharedSecret);
		server.Dispose();
		play = new Play().Do("type 2 bob", "type 3 secret", "click Sign In", "wait 0.1");
		Assert.Contains("Servers are offline for maintenance!", play.Screen());
	}

	[Fact]
	public void ALoginAlreadyInARoomIsRefused() {
		server.accounts["bob"] = new Account { password = "secret", nickname = "Bobby" };
		// The room's roomLogins value holds "bob" in a comma-ended list, so signing in as bob is
		// refused.
		Play play = new Play(null, () => PhotonServer.AddRoom("R", 10, new Hashtable { { "roomLogins", "amy,bob," } }, new[] { "roomLogins" }));
		play.Do("type 2 bob", "type 3 secret", "click Sign In", "wait 0.1");
		Assert.Contains("You are already logged in!", play.Screen());
		Assert.False(phpLogin.logged);
	}

	[Fact]
	public void LeadersAndNewsTabsReadTheServer() {
		server.accounts["a"] = new Account { password = "x", nickname = "Ace", xp = 400 };
		server.accounts["b"] = new Account { password = "x", nickname = "Bee", xp = 30 };
		Play play = Play.Lobby().Do("click Leaders", "wait 0.1");
		string screen = play.Screen();
		Assert.Contains("Label: ---- Top Players ----", screen);
		// Server sorts by xp descending and joins "nickname,xp" pairs with "~"; each row shows
		// rank, nickname, XP and level, 4 for 400 and 1 for 30.
		Assert.Contains("Label: 1. \n  Label: Ace\n  Label: 400\n  Label: 4\n", screen);
		Assert.Contains("Label: 2. \n  Label: Bee\n  Label: 30\n  Label: 1\n", screen);
		play.Do("click News", "wait 0.1");
		// Server reads the news from news.txt beside the test binaries, so that file must hold
		// this line.
		Assert.Contains("Welcome to the arena!", play.Screen());
		server.Dispose();
		play.Do("click Lobby", "click News", "wait 0.1");
		Assert.Contains("Cannot connect at this time.", play.Screen());
		play.NoErrors();
	}

	[Fact]
	public void LeavingARoundSavesTheEarnedXPForALoggedInPlayerOnly() {
		server.accounts["bob"] = new Account { password = "secret", nickname = "Bobby", xp = 30 };
		Play play = new Play().Do("type 2 bob", "type 3 secret", "click Sign In", "wait 1.2", "click NEW", "wait 2.5", "click btn_garage_Go", "wait 2.5");
		// Three kills on top of 30 XP give the 33 total that playerUpdate.php stores.
		Play.Game.car.killsWon = 3;
		play.Do("click MENU", "click LEAVE ROOM", "wait 0.1");
		Assert.Contains("..Saving Data..", play.Screen());
		play.Do("wait 1");
		// "Data Saved" shows as the scene goes back to Splash: its log line tells it was reached.
		Assert.Contains(Debug.Lines, line => line.Contains("SAVED TO DB"));
		Assert.Equal(33, server.accounts["bob"].xp);
		Assert.Equal(33, phpLogin.initXP);
		play.Do("wait 2");
		// With no account for the login, playerUpdate.php answers "dberror", which the game logs.
		server.accounts.Clear();
		play.Do("click NEW", "wait 2.5", "click btn_garage_Go", "wait 2.5");
		Play.Game.car.killsWon = 1;
		play.Do("click MENU", "click LEAVE ROOM", "wait 1");
		Assert.Contains(Debug.Lines, line => line.Contains("savePlayerData DB ERROR::dberror"));
		// Play.Battle plays as a guest: saving starts but sends no honour points, so the table
		// stays empty.
		play = Play.Battle();
		Play.Game.car.killsWon = 2;
		play.Do("click MENU", "click LEAVE ROOM", "wait 1");
		Assert.Contains(Debug.Lines, line => line.StartsWith("startSavePlayerData"));
		Assert.DoesNotContain(Debug.Lines, line => line.StartsWith("saving honorPoints"));
		Assert.Empty(server.accounts);
	}
}
