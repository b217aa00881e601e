/*
 * Runs one networked team match on Photon. Start creates the room (host, which lists nicknames,
 * logins, level and requirement in the lobby) or joins it by name, and OnJoinedRoom then calls
 * StartGame. StartGame picks a team, publishes the player's properties, spawns a vehicle or
 * infantry, and syncs the shared start time and team scores. startCountdown drives the match clock
 * until time runs out, then sortThePlayerList builds the ranked results that OnGUI draws.
 * LeaveRoom, Reconnect and OnLeftRoom return to the Splash scene, each waiting while savingData is
 * set so a score upload started by savePlayerData can finish first.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameManager : Photon.MonoBehaviour
{

    /// <summary>
    /// Set only by Unity attributes here; nothing in this class reads or writes it.
    /// </summary>
    [HideInInspector]
    private GameObject Player;
    /// <summary>
    /// Prefab spawned by name through PhotonNetwork.Instantiate when no car is chosen
    /// (Game.chosenCarNum == 0).
    /// </summary>
    public GameObject playerPrefab;

    /// <summary>
    /// Vehicle prefabs picked by Game.chosenCarNum - 1, so car number 1 is element 0.
    /// </summary>
    public Transform[] playerPrefabs;
    public List<Transform> spawnPoints;
    public string levelName = string.Empty;

    /// <summary>
    /// Shared Game component found in Start; most methods read or write match state through it and
    /// assume it exists.
    /// </summary>
    Game g;
    /// <summary>
    /// True while savePlayerData is uploading; OnLeftRoom and Reconnect poll it before changing
    /// scene.
    /// </summary>
    private bool savingData = false;

    [HideInInspector]
    public Car car;

    GameObject photon;
    /// <summary>
    /// This player's Photon custom properties, created in StartGame; setMyCustomProp and
    /// resetMyProps change it and resend the whole table.
    /// </summary>
    Hashtable myProps;
    ChatVik chat;

    public GUISkin customSkin;

    public Texture flagIconRed;
    public Texture flagIconBlue;
    public Texture bgResults;

    /// <summary>
    /// Last countdown value shown by Update, so each whole second produces only one message.
    /// </summary>
    private float prevLogoutCountdown = 0;
    public static Color clr_brightRed = new Color(1.0f, 0.2f, 0.2f);
    public static Color clr_brightBlue = new Color(0.2f, 0.2f, 1.0f);
    public static Color clr_brightRed2 = new Color(1.0f, 0.5f, 0.5f);
    public static Color clr_brightBlue2 = new Color(0.5f, 0.5f, 1.0f);

    /// <summary>
    /// Seconds without activity before the logout countdown begins; the countdown itself lasts 10
    /// more seconds.
    /// </summary>
    private float inactivityLogout = 300;
    private float logoutCountdown = 10;
    /// <summary>
    /// Static so the nested PhotonPlayerCompare can read it; sortThePlayerList copies g.winningTeam
    /// here before sorting.
    /// </summary>
    public static string winningTeam = null;
    /// <summary>
    /// Accumulates frame time for the blinking of the player's own row on the results screen.
    /// </summary>
    private float cGUIframeTime = 0;

    PhotonPlayer[] sortedPlayerList;
    /// <summary>
    /// One Hashtable per ranked player holding display strings (name, flags, kills, xp, total,
    /// level, teamName) plus the bool isPlayer; null until the first sort.
    /// </summary>
    Hashtable[] sortedPlayerListResults;

    /// <summary>
    /// Photon callback. On a play level it refuses the session when phpLogin reports the account
    /// already logged in: it leaves, clears the login flags and disconnects.
    /// </summary>
    void OnJoinedRoom()
    {
        print("OnJoinedRoom() : " + PhotonNetwork.room);

        if (g.isPlayLevel)
        {
            if (phpLogin.alreadyLoggedIn())
            {
                print("WARNING: OnJoinedRoom(): ALREADY LOGGED IN! (Abort)");
                StartCoroutine(LeaveRoom());
                phpLogin.logged = false;
                phpLogin.lockForms = false;
                PhotonNetwork.Disconnect();
            }
            else
            {
                StartGame();
            }
        }
        else
        {
            // Not a play level, so the room is left and LeaveRoom's chain reloads Splash.
            print("WARNING: is NOT PlayLevel .. so Leaving Room ro try again...!");
            StartCoroutine(LeaveRoom());
        }
    }

    IEnumerator OnLeftRoom()
    { // called from within Extensions !!

        print("LEFT ROOM!");

        // Waits for a pending save so the scene change does not stop the upload coroutine.
        while (savingData)
        {
            print("OnLeftRoom:savingData...");
            yield return new WaitForSeconds(.2f);
        }
        if (Application.loadedLevelName != "Splash")
        {
            print("Load Splash!");
            Application.LoadLevel("Splash");
        }
    }

    void Start()
    {
        // Must run before anything else here, since every later method dereferences g.
        g = FindObjectOfType(typeof(Game)) as Game;

        // Offline mode: the manager removes itself and no room is created or joined.
        if (Game.dbNetOff)
        {
            Destroy(gameObject);
            return;
        }

        if (MainMenu.pRoomName == null)
        {
            print("WARNING: MainMenu.pRoomName is null!");
            if (Application.loadedLevelName != "Splash")
            {
                print("Load Splash!");
                Application.LoadLevel("Splash");
                return;
            }
        }

        photon = GameObject.Find("Photon");
        chat = photon.GetComponent<ChatVik>();

        levelName = Application.loadedLevelName;

        // Scenes numbered below Game.offsetLevelNum are not match levels, so no room is created or
        // joined from them.
        if (Application.loadedLevel < Game.offsetLevelNum)
        {
            // Game not Loaded yet
            return;
        }

        // The host creates the room and seeds every shared property that joiners later cast:
        // scores as int, startTime as double, the rest as strings.
        if (MainMenu.pIsHost)
        {
            int maxPlayers = 8;
            if (MainMenu.pLevelName == "City")
            {
                // City allows 10 players, other levels 8; two extra slots are added in CreateRoom,
                // giving 12 or 10.
                maxPlayers = 10;
            }
            string tmpNicknames = string.Empty;
            string tmpLogins = string.Empty;
            Hashtable roomProps = new Hashtable();
            roomProps.Add("roomNicknames", tmpNicknames);
            roomProps.Add("roomLogins", tmpLogins);
            roomProps.Add("levelName", levelName);
            roomProps.Add("levelReq", MainMenu.pLevelReq);
            roomProps.Add("blueKills", 0);
            roomProps.Add("redKills", 0);
            roomProps.Add("blueFlags", 0);
            roomProps.Add("redFlags", 0);
            roomProps.Add("flagOwner_red", string.Empty);
            roomProps.Add("flagOwner_blue", string.Empty);
            roomProps.Add("startTime", 0.0d);
            roomProps.Add("curMode", string.Empty);
            // Only these keys are visible to clients browsing the lobby; the score keys are
            // visible only inside the room.
            string[] roomPropsInLobby = { "levelName", "roomNicknames", "roomLogins", "levelReq" };
            PhotonNetwork.CreateRoom(MainMenu.pRoomName, true, true, maxPlayers + 2, roomProps, roomPropsInLobby);
        }
        else
        {
            PhotonNetwork.JoinRoom(MainMenu.pRoomName);
        }
    }

    /// <summary>
    /// Runs once the room is joined; it must set myProps before setMyCustomProp or resetMyProps are
    /// used.
    /// </summary>
    void StartGame()
    {
        int blueCount = 0;
        int redCount = 0;
        // Counts only other players, so the local player is not yet included.
        foreach (PhotonPlayer _player in PhotonNetwork.otherPlayers)
        {
            string _teamName = (string)_player.customProperties["teamName"];
            if (string.Equals(_teamName, "red"))
            {
                redCount++;
            }
            else if (string.Equals(_teamName, "blue"))
            {
                blueCount++;
            }
        }
        string myteamName;
        // Joins red only when red is strictly smaller; ties go blue. Example: 2 red and 3 blue
        // gives red, 2 and 2 gives blue.
        if (redCount < blueCount)
        {
            myteamName = "red";
        }
        else
        {
            myteamName = "blue";
        }

        myProps = new Hashtable();
        myProps.Add("teamName", myteamName);
        // Counts are stored as strings; every reader parses them with int.Parse.
        myProps.Add("killsWon", "0");
        myProps.Add("flagsWon", "0");
        myProps.Add("honorPoints", string.Empty + phpLogin.honorPoints);
        myProps.Add("login", string.Empty + phpLogin.formLogin);
        PhotonNetwork.player.SetCustomProperties(myProps);

        print("my props: " + PhotonNetwork.player.customProperties.ToStringFull());

        // Infantry does not set the camera target, unlike the car branch.
        if (Game.chosenCarNum == 0)
        { // if infantry

            print("YOU CHOSE NO CAR!  init Infantry!");
            GameObject go_infantry = (GameObject)PhotonNetwork.Instantiate(playerPrefab.name, transform.position, Quaternion.identity, 0);
            car = go_infantry.GetComponent<Car>();
            car.assignTeam(myteamName);
            g.car = car;
        }
        else
        {
            GameObject go = (GameObject)PhotonNetwork.Instantiate(playerPrefabs[Game.chosenCarNum - 1].name, transform.position, Quaternion.identity, 0);
            car = go.GetComponent<Car>();
            car.assignTeam(myteamName);
            g.car = car;
            g.cam.target = car.rigidbody;
        }
        // The master defines the match start from the shared network clock; other clients copy it
        // and the running scores from room properties.
        if (PhotonNetwork.isMasterClient)
        {
            g.startTime = PhotonNetwork.time;
            PhotonNetwork.room.customProperties["startTime"] = g.startTime;
            PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.customProperties);
            startClock();
        }
        else
        {
            // These casts rely on the types the host stored in Start (double and int).
            g.startTime = (double)PhotonNetwork.room.customProperties["startTime"];
            g.teamBlueKills = (int)PhotonNetwork.room.customProperties["blueKills"];
            g.teamRedKills = (int)PhotonNetwork.room.customProperties["redKills"];
            g.teamBlueFlags = (int)PhotonNetwork.room.customProperties["blueFlags"];
            g.teamRedFlags = (int)PhotonNetwork.room.customProperties["redFlags"];
            g.updateTeamStats();

            // A joiner only starts the clock if the room is mid-battle; otherwise it enters
            // whatever mode the room reports.
            if ((string)PhotonNetwork.room.customProperties["curMode"] == "battle")
            {
                startClock();
            }
            else
            {
                StartCoroutine(g.setMode((string)PhotonNetwork.room.customProperties["curMode"]));
                print("JOINER MODE:" + g.mode);
            }
        }
    }

    /// <summary>
    /// Starts the clock loop and the lobby-list refresh together.
    /// </summary>
    public void startClock()
    {
        StartCoroutine(startCountdown());
        StartCoroutine(slowUpdate());
    }

    /// <summary>
    /// Every 8 seconds while connected, the master republishes room nickname and login lists; other
    /// clients just wait.
    /// </summary>
    IEnumerator slowUpdate()
    {
        while (PhotonNetwork.connected)
        {
            if (PhotonNetwork.isMasterClient)
            {
                roomNicknames_updateForLobby(); // for server-master()
            }

            yield return new WaitForSeconds(8.0f);
        }
    }

    /// <summary>
    /// First waits, polling every 0.1 s, until a non-zero start time exists; the master takes it
    /// from PhotonNetwork.time and publishes it, others read it from the room. Then starts the
    /// battle and updates the clock until the round ends or the connection drops.
    /// </summary>
    IEnumerator startCountdown()
    {
        while (PhotonNetwork.connected && g && g.startTime == 0)
        {
            if (PhotonNetwork.isMasterClient)
            {
                g.startTime = PhotonNetwork.time;
                if (g.startTime > 0)
                {
                    print("__NEW startTime:" + g.startTime);
                    PhotonNetwork.room.customProperties["startTime"] = g.startTime;
                    PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.customProperties);
                    break;
                }
            }
            else
            {
                g.startTime = (double)PhotonNetwork.room.customProperties["startTime"];
                if (g.startTime > 0)
                {
                    break;
                }
            }
            yield return new WaitForSeconds(.1f);
        }
        g.StartBattle();

        while (PhotonNetwork.connected)
        {
            // Time left is derived from the shared start time, so every client shows the same
            // countdown regardless of when it joined.
            g.elapsedTime = PhotonNetwork.time - g.startTime;
            g.curTimeLeft = Game.totalTime - g.elapsedTime;

            // Caps the round at 480 seconds (8 minutes); totalTime is capped after curTimeLeft was
            // computed, so that cap takes effect on the next pass.
            if (Game.totalTime > 480) Game.totalTime = 480;
            if (g.curTimeLeft > 480) g.curTimeLeft = 480;

            // A non-master learns the round ended through the mode the master set, not its own
            // clock, so it stops and builds results at once.
            if (!PhotonNetwork.isMasterClient && g.mode == "resetBattle")
            {
                // NON-MASTER no longer in battle..
                g.curTimeLeft = 0;
                g.clockTxt.text = string.Empty;
                print("NonMaster, NO LONGER IN BATTLE, so setting clock immediately to 0");
                sortThePlayerList();
                print("===============SORT IT!====================");
                break;
            }

            if (g.curTimeLeft < 0) {
                print("GameManager Clock : BATTLE FINISHED!");
                print("PhotonNetwork.time:" + PhotonNetwork.time + ":" + g.startTime + ":" + g.elapsedTime + ":" + g.curTimeLeft + ":" + Game.totalTime);
                print("Battle Needs to be reset!");
                // Normally only the master resets the battle; a non-master does it once the clock
                // is more than 10 s past zero, which happens when no master ends the round.
                if (PhotonNetwork.isMasterClient || g.curTimeLeft < -10)
                { // if master is gone, the timer goes more negative..
                    g.car.gameObject.SendMessage("resetBattle");
                }
                g.clockTxt.text = string.Empty;
                g.curTimeLeft = 0;
                sortThePlayerList();
                break;
            }

            // Formats as MM:SS. Example: 125.7 s floors to 125, minutes 125/60 = 2.08 shown as
            // "02", seconds 125 % 60 = 5 shown as "05", giving "02:05".
            float fTime = (float)g.curTimeLeft; // convert to float

            float nSecond = Mathf.Floor(fTime);
            float nMin = nSecond / 60;
            nSecond = nSecond % 60;

            string minTxt = Mathf.FloorToInt(nMin).ToString();
            string secTxt = Mathf.FloorToInt(nSecond).ToString();

            if (minTxt.Length < 2)
            {
                minTxt = "0" + minTxt;
            }
            if (secTxt.Length < 2)
            {
                secTxt = "0" + secTxt;
            }


            string sText = minTxt + ":" + secTxt;
            g.clockTxt.text = sText;

            yield return new WaitForSeconds(.01f);
        }
    }

    /// <summary>
    /// Callable by RPC so non-masters can ask the master to refresh; on any other client it does
    /// nothing.
    /// </summary>
    [RPC]
    void roomNicknames_updateForLobby()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Builds comma-terminated lists, e.g. two players A and B give "A,B,"; logins only
            // include players whose login property is set.
            string roomNames = string.Empty;
            string roomLogins = string.Empty;
            for (int i = 0; i < PhotonNetwork.playerList.Count(); i++)
            {
                roomNames += PhotonNetwork.playerList[i].name + ",";

                if (PhotonNetwork.playerList[i].customProperties["login"] != null)
                {
                    roomLogins += PhotonNetwork.playerList[i].customProperties["login"] + ",";
                    print("roomLogins:" + roomLogins);
                }
            }
            PhotonNetwork.room.customProperties["roomNicknames"] = roomNames;
            PhotonNetwork.room.customProperties["roomLogins"] = roomLogins;
            PhotonNetwork.room.SetCustomProperties(PhotonNetwork.room.customProperties);
        }
    }

    /// <summary>
    /// Uploads only when honorPoints exceeds the last saved value (initXP); otherwise reports saved
    /// without a request.
    /// </summary>
    public void startSavePlayerData()
    {
        print("startSavePlayerData()");
        if (phpLogin.honorPoints > phpLogin.initXP)
        {
            StartCoroutine(savePlayerData());
        }
        else
        {
            g.inform("Data Saved");
            print("No XP Earned");
        }
    }

    /// <summary>
    /// Guests are never saved. For others, sets savingData, posts login, nickname, points and a
    /// check string, and clears savingData after the request ends in success or error.
    /// </summary>
    IEnumerator savePlayerData()
    {
        if (phpLogin.isGuest)
        {
            yield return true;
            yield break;
        }

        savingData = true;

        g.inform("..Saving Data..");
        WWWForm form = new WWWForm();

        string hash = string.Empty;
        // The check input is honorPoints followed by initXP + 2 * honorPoints as digits; e.g.
        // honorPoints 12 and initXP 5 give "12" + "29" = "1229".
        char[] xpStr = (string.Empty + phpLogin.honorPoints + string.Empty + (phpLogin.initXP + phpLogin.honorPoints * 2)).ToCharArray();
        print("xpStr=" + xpStr);
        char[] crypt = "YOUR_HASH_SALT_XXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXXX".ToCharArray(); //=50 char hash
        int index = int.Parse(string.Empty + xpStr[0]);
        int prevXPnum = index;
        // Each digit advances an index into the character table, using the digit and the previous
        // digit, and appends the character found there. For "1229": start 1, first '1' gives
        // 1+1+7+3(digit<5)+13 = 25 before wrapping.
        foreach (char XPnumChar in xpStr)
        {
            int XPnum = int.Parse(string.Empty + XPnumChar);
            index += XPnum;
            index += prevXPnum * 7;
            if (prevXPnum > 5)
            {
                index += 1;
            }
            if (XPnum < 5)
            {
                index += 3;
            }
            index += XPnum * 13;
            // Wraps the index back into the table's range by repeated subtraction, so the hash has
            // one character per input digit.
            while (index >= crypt.Length)
            {
                index -= crypt.Length;
            }
            hash += crypt[index];
            prevXPnum = XPnum;
        }
        crypt = null;

        print("==========================");
        print("saving honorPoints=" + phpLogin.honorPoints);
        print("(OLD initXP)=" + phpLogin.initXP);

        form.AddField("hash", hash);
        form.AddField("login", phpLogin.formLogin);
        form.AddField("nickname", PlayerPrefs.GetString("nickname"));
        form.AddField("honorPoints", phpLogin.honorPoints);

        WWW www = new WWW(phpLogin.URL_playerUpdate, form);
        // Polls once a second until the request finishes or reports an error.
        while (!www.isDone && www.error == null)
        {
            print("www.isDone=" + www.isDone);
            yield return new WaitForSeconds(1);
        }
        if (www.error != null)
        {
            print("www.error=" + www.error);
        }
        // Success requires a response body of exactly "success"; any other text counts as failure
        // even without a transport error.
        if (www.error != null || !string.Equals(www.text, "success"))
        {
            g.inform("* ERROR: Save Failed! **");
            print("savePlayerData DB ERROR:" + www.error + ":" + www.text);
        }
        else
        {
            // Raising initXP to the saved value makes the next startSavePlayerData skip the upload
            // unless more points are earned.
            phpLogin.initXP = phpLogin.honorPoints;
            g.inform("Data Saved");
            print("\tsavePlayerData()  SAVED TO DB.. new initXP:" + phpLogin.initXP);
        }

        savingData = false;

        yield return true;
    }

    /// <summary>
    /// Called when a round ends; ranks all players by earned XP, highest first, and caches display
    /// rows for the results screen in OnGUI.
    /// </summary>
    void sortThePlayerList()
    {
        sortedPlayerList = new PhotonPlayer[PhotonNetwork.playerList.Count()];
        int cnt = 0;
        foreach (PhotonPlayer _player in PhotonNetwork.playerList)
        {
            sortedPlayerList[cnt++] = _player;
        }
        // Sorting the Player List
        winningTeam = g.winningTeam;

        // The comparer reads the static winningTeam, so it must be assigned before this sort.
        System.Array.Sort(sortedPlayerList, new PhotonPlayerCompare());

        sortedPlayerListResults = new Hashtable[sortedPlayerList.Length];
        cnt = 0;
        foreach (PhotonPlayer _player in sortedPlayerList)
        {
            int killsWon = 0;
            int flagsWon = 0;
            Car _car = g.getCarByID(_player.ID);
            if (_player.customProperties["killsWon"] != null)
            {
                killsWon = int.Parse((string)_player.customProperties["killsWon"]);
            }
            if (_player.customProperties["flagsWon"] != null)
            {
                flagsWon = int.Parse((string)_player.customProperties["flagsWon"]);
            }
            // Earned XP is kills plus flags times Game.flagWinBonusCoef, doubled for the winning
            // team; with a coefficient of 5, 3 kills and 1 flag give 8, or 16 when winning.
            int XPearned = (killsWon + flagsWon * Game.flagWinBonusCoef);
            if (string.Equals((string)_player.customProperties["teamName"], g.winningTeam))
            {
                XPearned *= 2;
            }

            string playerName = "#" + (cnt + 1) + ". " + _player.name + ":";
            string flags = (string)_player.customProperties["flagsWon"];
            string kills = (string)_player.customProperties["killsWon"];
            string xp = "+" + XPearned;
            // Total is earned XP plus the points the player reported at join; level stays 0 when
            // no honorPoints property exists.
            int honorPoints = XPearned;
            if (_player.customProperties["honorPoints"] != null)
            {
                honorPoints += int.Parse((string)_player.customProperties["honorPoints"]);
            }
            int level = 0;
            if (_player.customProperties["honorPoints"] != null)
            {
                level = Game.calcLevel(honorPoints);
            }

            if (_car != null)
            {
                if (!_car.isPlayer)
                {
                    // Only non-player cars get their level set here from the computed total.
                    _car.assignLevel(honorPoints); // assign them a level if they are a bot..
                }
            }
            else
            {
                print("WARNING: _car is null!");
            }
            string level_CSV = string.Empty + level;

            sortedPlayerListResults[cnt] = new Hashtable();
            sortedPlayerListResults[cnt]["name"] = playerName;
            sortedPlayerListResults[cnt]["flags"] = flags;
            sortedPlayerListResults[cnt]["kills"] = kills;
            sortedPlayerListResults[cnt]["xp"] = xp;
            sortedPlayerListResults[cnt]["total"] = string.Empty + honorPoints;
            sortedPlayerListResults[cnt]["level"] = level_CSV;
            sortedPlayerListResults[cnt]["teamName"] = (string)_player.customProperties["teamName"];
            // Marks the local player's row, which OnGUI blinks.
            sortedPlayerListResults[cnt]["isPlayer"] = (_car == g.car);

            cnt++;
        }
    }

    /// <summary>
    /// Once a car has been idle for more than 300 s in battle, shows a per-second warning counting
    /// down from about 10 and leaves the room when it reaches 0 or below. Example: idle 303.2 s
    /// gives ceil(310 - 303.2) = 7.
    /// </summary>
    void Update()
    {
        // Player has logged out?
        if (string.Equals(g.mode, "battle") && PhotonNetwork.room != null && g.car && Time.time - g.car.timeOfLastActivity > inactivityLogout)
        {
            logoutCountdown = Mathf.CeilToInt(inactivityLogout + 10 - (Time.time - g.car.timeOfLastActivity));
            if (logoutCountdown != prevLogoutCountdown)
            {
                if (logoutCountdown > 0)
                {
                    g.inform("[INACTIVE] You will be logged out in:" + logoutCountdown);
                }
                else
                {
                    StartCoroutine(LeaveRoom());
                }
                prevLogoutCountdown = logoutCountdown;
            }
        }
    }

    public void startLeaveRoom()
    {
        StartCoroutine(LeaveRoom());
    }

    /// <summary>
    /// Awards honor points unless the round is in resetBattle, removes the local car, has a
    /// non-master ask the master to refresh lobby lists, leaves the room, then waits half a second
    /// and hands off to Reconnect.
    /// </summary>
    public IEnumerator LeaveRoom()
    {

        print("gameManager.LeaveRoom()");
        if (car != null && g.mode != "resetBattle")
        {
            print("NEW: Leaving Room, so Adding Honor Points!");
            car.gameObject.SendMessage("addMyHonorPoints");
        }
        else
        {
            print("WARNING:  no car created, so aborting addMyHonorPoints()");
        }

        if (PhotonNetwork.room != null)
        {

            // The car is self-destructed only if chat and its photonView still exist.
            if (g.car && chat && chat.photonView)
            {
                g.car.selfDestruct("Departed!");
            }

            if (!PhotonNetwork.isMasterClient)
            {
                // Sent before LeaveRoom so this client can still reach the master.
                photonView.RPC("roomNicknames_updateForLobby", PhotonTargets.MasterClient); // call on server-master()
            }
            PhotonNetwork.LeaveRoom();
            if (GameObject.Find("StreamBundle"))
            {
                GameObject.Find("StreamBundle").GetComponent<StreamBundle>().kill();
            }
        }

        print("LeaveRoom: Pausing for 1 sec");
        yield return new WaitForSeconds(0.5f);
        StartCoroutine(Reconnect());
    }

    /// <summary>
    /// After a one-second pause and any pending save, destroys this manager and loads the Splash
    /// scene.
    /// </summary>
    IEnumerator Reconnect()
    {

        print("Reconnect: PAUSE");
        yield return new WaitForSeconds(1.0f);
        while (savingData)
        {
            print("savingData...");
            yield return new WaitForSeconds(.2f);
        }
        print("Destroying GameManager");
        Destroy(gameObject);
        print("RELOADING SPLASH..");
        Application.LoadLevel("Splash");
        print("Reconnect:DONE!");
    }

    /// <summary>
    /// A dropped connection goes through the normal leave path, including honor points and the
    /// return to Splash.
    /// </summary>
    void OnDisconnectedFromPhoton()
    {
        Debug.LogWarning("OnDisconnectedFromPhoton");
        StartCoroutine(LeaveRoom());
    }

    /// <summary>
    /// Leaves any room directly without LeaveRoom's honor points or save wait, then returns to
    /// Splash.
    /// </summary>
    void OnFailedToConnectToPhoton()
    {
        Debug.LogWarning("OnFailedToConnectToPhoton");
        if (PhotonNetwork.room != null)
        {
            print("LEAVING Room because we are disconnected!");
            PhotonNetwork.LeaveRoom();
        }
        if (Application.loadedLevelName != "Splash")
        {
            print("Load Splash!");
            Application.LoadLevel("Splash");
        }
    }

    /// <summary>
    /// Needs myProps from StartGame; sends the whole table, not just the changed key.
    /// </summary>
    public void setMyCustomProp(string propName, string propValue)
    {
        myProps[propName] = propValue;
        PhotonNetwork.player.SetCustomProperties(myProps);
        print(PhotonNetwork.player + "setMyCustomProp: " + propName + " = " + propValue);
        print(PhotonNetwork.player.customProperties.ToStringFull());
    }
    /// <summary>
    /// Zeroes both the car's counters and the published strings so the HUD and ranking restart from
    /// 0.
    /// </summary>
    public void resetMyProps()
    {
        g.car.killsWon = 0;
        g.car.flagsWon = 0;
        myProps["killsWon"] = "0";
        myProps["flagsWon"] = "0";
        PhotonNetwork.player.SetCustomProperties(myProps);
        print("*** resetMyProps ***");
    }

    /// <summary>
    /// Draws nothing outside a room. In resetBattle mode it shows the ranked results panel and
    /// returns; otherwise it draws the team columns, but only once the blue flag exists.
    /// </summary>
    void OnGUI()
    {
        if (PhotonNetwork.room == null) return;

        if (GUI.Button(new Rect(0, 0, 50, 24), "MENU"))
        {
            Camera.main.gameObject.SendMessage("toggleVisibleOptionMenu");
        }

        GUI.skin = customSkin;

        cGUIframeTime += Time.deltaTime;
        // Results are drawn only after sortThePlayerList has filled the cache.
        if (string.Equals(g.mode, "resetBattle") && sortedPlayerListResults == null)
        {
            print("WARNING!: sortedPlayerListResults is NULL!  This should be populated no matter what!");
        }
        if (string.Equals(g.mode, "resetBattle") && sortedPlayerListResults != null)
        {

            GUIStyle style_menuBig = GUI.skin.GetStyle("headerBig");
            GUIStyle style_text = GUI.skin.GetStyle("header");

            Rect r = new Rect(Screen.width / 2 - bgResults.width / 2, 60, bgResults.width, bgResults.height);
            GUI.Label(r, bgResults);
            GUILayout.BeginArea(r);
            GUILayout.BeginVertical();
            GUILayout.Space(35);

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // The headline colour follows the winning team, white when neither matches.
            if (string.Equals(g.winningTeam, "red"))
            {
                style_menuBig.normal.textColor = clr_brightRed;
            }
            else if (string.Equals(g.winningTeam, "blue"))
            {
                style_menuBig.normal.textColor = clr_brightBlue;
            }
            else
            {
                style_menuBig.normal.textColor = Color.white;
            }
            GUILayout.Label(g.resultsMsg, style_menuBig);
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            GUILayout.BeginVertical();
            GUILayout.Space(75);
            for (int i = 0; i < sortedPlayerListResults.Length; i++)
            {
                string resultName = (string)sortedPlayerListResults[i]["name"];
                string resultFlags = (string)sortedPlayerListResults[i]["flags"];
                string resultKills = (string)sortedPlayerListResults[i]["kills"];
                string resultXp = (string)sortedPlayerListResults[i]["xp"];
                string resultTotal = (string)sortedPlayerListResults[i]["total"];
                string resultLevel = (string)sortedPlayerListResults[i]["level"];
                string resultTeamName = (string)sortedPlayerListResults[i]["teamName"];
                bool resultIsPlayer = (bool)sortedPlayerListResults[i]["isPlayer"];

                GUI.skin.label.alignment = TextAnchor.UpperLeft;
                if (resultTeamName == "red")
                {
                    style_text.normal.textColor = clr_brightRed2;
                }
                else
                {
                    style_text.normal.textColor = clr_brightBlue2;
                }
                // Own row is white from 0.3 s and the timer resets at 0.6 s, so it blinks about
                // every 0.6 s.
                if (resultIsPlayer && cGUIframeTime > .3)
                { // flash white myself
                    style_text.normal.textColor = Color.white;
                    if (cGUIframeTime > .6)
                    {
                        cGUIframeTime = 0;
                    }
                }
                int colWidth = 62;
                GUILayout.BeginVertical();
                GUILayout.BeginHorizontal();
                GUILayout.Space(60);
                GUILayout.Label(resultName, style_text, GUILayout.Width(180));
                GUILayout.Label(resultFlags, style_text, GUILayout.Width(colWidth));
                GUILayout.Label(resultKills, style_text, GUILayout.Width(colWidth));
                GUILayout.Label(resultXp, style_text, GUILayout.Width(colWidth));
                GUILayout.Label(resultTotal, style_text, GUILayout.Width(colWidth));
                GUILayout.Label(resultLevel, style_text, GUILayout.Width(colWidth));
                GUILayout.EndHorizontal();
                GUILayout.EndVertical();
            }
            GUILayout.EndVertical();

            GUILayout.EndVertical();
            GUILayout.EndArea();

            // second menu part, outside of the frame!
            r = new Rect(Screen.width / 2 - bgResults.width / 2, bgResults.height - 50, bgResults.width, bgResults.height);
            GUILayout.BeginArea(r);
            GUILayout.BeginVertical();

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace(); // keep center
            style_menuBig.normal.textColor = Color.white;
            GUILayout.Label("Next Round In: " + g.countdownToNextRound + " seconds...", style_menuBig);
            GUILayout.FlexibleSpace(); // keep center
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.Space(20);
            GUILayout.FlexibleSpace(); // keep center
            GUI.skin.label.alignment = TextAnchor.UpperCenter;
            if (GUILayout.Button("3D-Multiplayer Games"))
            {
                // Game.outgoingLinksVers selects Application.OpenURL or a browser script for the
                // link.
                if (Game.outgoingLinksVers == "openURL")
                {
                    Application.OpenURL("http://games.example");
                }
                else
                { // externEval
                    Application.ExternalEval("window.open('http://games.example', '_top');");
                }

            }
            GUILayout.FlexibleSpace(); // keep center
            GUILayout.EndHorizontal();

            GUILayout.EndVertical();
            GUILayout.EndArea();

            return;
        }

        if (!g || !g.flagBlue)
        {
            return;
        }

        // Cars holding each flag; a carrier is matched to a player by comparing the car nickname
        // with the player name.
        Car blueKillFlagCar = g.flagBlue.ownerCar;
        Car redKillFlagCar = g.flagRed.ownerCar;


        string playerList = string.Empty;
        GUILayout.BeginArea(new Rect(10, 60, 100, 400));

        // Blue team column on the left; a red flag icon precedes the blue player carrying it.
        GUILayout.BeginVertical();
        GUI.skin.label.normal.textColor = clr_brightBlue;
        GUI.skin.label.alignment = TextAnchor.UpperLeft;
        playerList = string.Empty;
        foreach (PhotonPlayer _player in PhotonNetwork.playerList)
        {
            if (string.Equals((string)_player.customProperties["teamName"], "blue"))
            {

                Car _car = g.getCarByID(_player.ID);
                int curLevel = 0;
                if (_car != null)
                {
                    curLevel = _car.curLevel;
                }

                GUILayout.BeginHorizontal();

                if (redKillFlagCar && string.Equals(redKillFlagCar.nickname, _player.name))
                {
                    GUILayout.Label(flagIconRed, GUILayout.Width(24));
                }

                playerList = _player.name;
                playerList += "\nLvl: " + curLevel;
                if (_player.customProperties["killsWon"] != null)
                {
                    playerList += "\nK: " + (string)_player.customProperties["killsWon"];
                }
                if (_player.customProperties["flagsWon"] != null)
                {
                    playerList += "   F: " + (string)_player.customProperties["flagsWon"];
                }
                GUILayout.Label(playerList);
                GUILayout.EndHorizontal();
            }
        }
        GUILayout.EndVertical();
        GUILayout.EndArea();

        // Red team column on the right; the blue flag icon follows the red player carrying it.
        GUILayout.BeginArea(new Rect(Screen.width - 110, 60, 100, 400));

        GUILayout.BeginVertical();
        GUI.skin.label.normal.textColor = clr_brightRed;
        GUI.skin.label.alignment = TextAnchor.UpperRight;
        foreach (PhotonPlayer _player in PhotonNetwork.playerList)
        {
            if (string.Equals((string)_player.customProperties["teamName"], "red"))
            {
                Car _car = g.getCarByID(_player.ID);
                int curLevel = 0;
                if (_car != null)
                {
                    curLevel = _car.curLevel;
                }
                GUILayout.BeginHorizontal();

                playerList = _player.name;
                playerList += "\nLvl: " + curLevel;
                if (_player.customProperties["killsWon"] != null)
                {
                    playerList += "\nK: " + (string)_player.customProperties["killsWon"];
                }
                if (_player.customProperties["flagsWon"] != null)
                {
                    playerList += "   F: " + (string)_player.customProperties["flagsWon"];
                }

                GUILayout.Label(playerList);
                if (blueKillFlagCar && string.Equals(blueKillFlagCar.nickname, _player.name))
                {
                    GUILayout.Label(flagIconBlue, GUILayout.Width(24));
                }
                GUILayout.EndHorizontal();
            }
        }
        GUILayout.EndVertical();
        GUILayout.EndArea();

    }

    /// <summary>
    /// Orders players by earned XP, highest first, using the same formula as sortThePlayerList and
    /// the static winningTeam.
    /// </summary>
    public class PhotonPlayerCompare : Comparer<PhotonPlayer>
    {
        public override int Compare(PhotonPlayer playerX, PhotonPlayer playerY)
        {
            int killsWon = 0;
            int flagsWon = 0;
            if (playerX.customProperties["killsWon"] != null)
            {
                killsWon = int.Parse((string)playerX.customProperties["killsWon"]);
            }
            if (playerX.customProperties["flagsWon"] != null)
            {
                flagsWon = int.Parse((string)playerX.customProperties["flagsWon"]);
            }
            int XPearned = (killsWon + flagsWon * Game.flagWinBonusCoef);
            if (string.Equals((string)playerX.customProperties["teamName"], GameManager.winningTeam))
            {
                XPearned *= 2;
            }

            killsWon = 0;
            flagsWon = 0;
            if (playerY.customProperties["killsWon"] != null)
            {
                killsWon = int.Parse((string)playerY.customProperties["killsWon"]);
            }
            if (playerY.customProperties["flagsWon"] != null)
            {
                flagsWon = int.Parse((string)playerY.customProperties["flagsWon"]);
            }
            int XPearned2 = (killsWon + flagsWon * Game.flagWinBonusCoef);
            if (string.Equals((string)playerY.customProperties["teamName"], GameManager.winningTeam))
            {
                XPearned2 *= 2;
            }

            // Returning Y minus X sorts descending; e.g. X with 8 and Y with 16 gives 8, so Y
            // comes first.
            return XPearned2 - XPearned;
        }
    }

}
