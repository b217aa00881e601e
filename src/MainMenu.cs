/*
 * Draws the lobby menu with Unity's immediate-mode GUI and takes the player from the Splash scene
 * into a multiplayer room. Awake connects to Photon and sets a nickname, Start preselects the
 * first map, and OnGUI redraws everything every frame: the tab buttons set menuMode, which picks
 * the nickname, map and room view, the player search, the leaderboard or the news. Joining or
 * creating a room only fills the public static fields and then runs the loadLevel coroutine. The
 * attemptingToConnect and loadingLevel flags hide the menu while waitForConnect or loadLevel is
 * running.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class MainMenu : MonoBehaviour {
	
	private Game g;
	
	public static string pRoomName; //current game/room name
	public static string pLevelName; //current level to play
	/// <summary>
	/// Minimum level for a room this client creates, parsed from the Level Req box; it is 0 when
	/// the box is empty.
	/// </summary>
	public static int pLevelReq;
	public static bool pIsHost;
	/// <summary>
	/// Read only in the room list, where it lets full rooms be listed even when more than 10 rooms
	/// exist.
	/// </summary>
	public static bool pIsAdmin;
	
	public static string gameVersion = null; //game Version for matchmaking
	/// <summary>
	/// Text of the Level Req box, kept to at most 3 digits, so the parsed value never exceeds 999.
	/// </summary>
	private string levelReqStr = "0";
	/// <summary>
	/// One offset is shared by the news, leaders, rooms and find scroll views, so switching tabs
	/// keeps the previous offset.
	/// </summary>
	private Vector2 scrollPos = Vector2.zero; //search results scrolling
	
	/// <summary>
	/// menuMode picks the content, while curTab only picks which tab button gets activeStyle; each
	/// tab button sets both.
	/// </summary>
	private string menuMode = "main"; //main, leaders, news, find
	
	private bool attemptingToConnect;
	private bool loadingLevel;
	/// <summary>
	/// Static, so it keeps its value across scene loads; the room list shows only rooms whose
	/// levelName property equals it.
	/// </summary>
	public static string chosenMapName;
	
	/// <summary>
	/// While false the locked-map branch is never taken. If enabled, map number n requires level
	/// n-2, so map 5 needs level 3.
	/// </summary>
	private bool mapLockEnabled = false;
    public GUISkin customSkin;
    public GUISkin customSkin_Locked;
    public GUIStyle activeStyle;
    public GUIStyle scrollViewStyle;
	
	private string leadersText 	= string.Empty;
	private string newsText 	= string.Empty;
	/// <summary>
	/// Stays null until the first successful leaderboard fetch, and a failed fetch leaves the
	/// previous list in place.
	/// </summary>
	private string[] leaders;
	
	private string curTab = "Lobby"; //Lobby, News, Find, Leaders
	private string findName = string.Empty;
	public Texture bgImg;
	
	/// <summary>
	/// Runs its setup only in the Splash scene; in other scenes it returns early, so the static
	/// room fields keep the values set before loading.
	/// </summary>
	void Awake () {
		Screen.lockCursor = false;
		if ( Application.loadedLevelName != "Splash" ){ return; }
		
		gameVersion = Game.gameVersion;
		
		pIsHost = false;
		// Random.Range with ints excludes the upper bound, so the default name runs from "Room
		// 1000" to "Room 9998".
		pRoomName = "Room " + Random.Range(1000, 9999);
		pLevelReq = 0;
		
		if( !PhotonNetwork.connected ) {
	    	PhotonNetwork.ConnectUsingSettings(gameVersion);
		}
		
		// A saved nickname is used only when it is non-empty; otherwise a random "Guest N" name is
		// made.
		if ( PlayerPrefs.GetString("nickname").Length > 0 ) {
			PhotonNetwork.playerName = PlayerPrefs.GetString("nickname", "Guest " + Random.Range(1, 9999));
		} else {
			PhotonNetwork.playerName = "Guest " + Random.Range(1, 9999);	
		}
    }
	
	void Start () {
		if ( Application.loadedLevelName != "Splash" ){ return; }
		
		chosenMapName = (string)Game.levelNames[0];
	}
	
	
    void OnGUI() {
		
		// On Splash nothing is drawn until phpLogin reports a login.
		if ( Application.loadedLevelName == "Splash" && !phpLogin.logged ) { return; }
		
		if ( loadingLevel || Application.loadedLevelName == "Garage" ) {
			if ( GUI.Button(new Rect(20, 5, 90, 20), "LOBBY") ) {
				// The object is destroyed before Splash reloads, and that scene's MainMenu runs
				// Awake again.
				Destroy(gameObject); //just in case, it will delete the old version of this class
				Application.LoadLevel("Splash");
				return;
			}
		} else {
			if ( PhotonNetwork.connected == true ) {
				if ( GUI.Button(new Rect(20, 5, 90, 20), "LOGOUT") ) {
					// Clearing the login flags makes the early return above hide the whole menu
					// from the next frame on.
					phpLogin.logged = false;
					phpLogin.lockForms = false;
					PhotonNetwork.Disconnect();
					return;
				}
			}
		}
		
		GUI.Label(new Rect(20, 35, 90, 20), phpLogin.formLogin); //bottom info box
		
		
		GUIStyle tmpstyle;
		int sideWid = 120;
		
		GUI.skin = customSkin;
		GUI.skin.textArea.alignment = TextAnchor.UpperLeft; 
		GUI.skin.verticalScrollbar.fixedWidth = 15f;
		GUI.skin.label.fixedHeight = 0;
		// activeStyle is rebuilt and its textures reloaded through Resources on every OnGUI call.
		// It marks the current tab and the chosen map.
		activeStyle = new GUIStyle(GUI.skin.button);
		activeStyle.normal.background = Resources.Load("greyButton") as Texture2D;
		activeStyle.hover.background = Resources.Load("greyButtonDown") as Texture2D;

		
		if ( Application.loadedLevelName == "Garage" ){ return; } //no menu in garage
		
		
		//--------------------------------
		if ( !PhotonNetwork.connected ) {
			GUI.Label( new Rect((Screen.width/2-100), Screen.height/2, 300, 40), "... Connecting To Network ..." );	
		}
		
		
		if ( Application.loadedLevelName != "Splash" ) {
			return;
		} else {
			
			// Once waitForConnect or loadLevel is running, the menu is skipped. This also keeps
			// ShowConnectingGUI from starting a new wait coroutine on every frame.
			if ( attemptingToConnect || loadingLevel ) { return; }
			
			if( !PhotonNetwork.connected ) {
				ShowConnectingGUI();
				return;
			} else if ( PhotonNetwork.room != null ) {
				return;
			}
		}
		
		// A 650x340 panel, centred horizontally; the vertical offset uses 250, so it sits lower
		// than centre. On 1024x768 it starts at (187, 259).
		Rect menuRect = new Rect( ((Screen.width - 650)/2),
								 ((Screen.height - 250)/2), 
								 650,
								 340 );
		float bgExt = 12f;
		// x and y shrink by bgExt while width and height grow by it only once, so the background
		// extends 12 pixels past the left and top edges only.
		GUILayout.BeginArea(new Rect((menuRect.x - bgExt),
									(menuRect.y - bgExt),
									(menuRect.width + bgExt),
									(menuRect.height + bgExt)));
		GUILayout.Label(new GUIContent(bgImg));
		GUILayout.EndArea();
		GUILayout.BeginArea( menuRect );

		
		//-----------Nav Tabs----------
		GUILayout.Space(5);
		GUILayout.BeginHorizontal();
		// An empty label of width sideWid lines the tabs up with the label column used by the rows
		// below.
		GUILayout.Label("", GUILayout.Width(sideWid));
		
		tmpstyle = (curTab == "Lobby") 	? activeStyle : GUI.skin.button;
		if ( GUILayout.Button("Lobby", tmpstyle, GUILayout.Width(100))) { 
			curTab = "Lobby";
			menuMode = "main";
		}
		tmpstyle = (curTab == "Find") 	? activeStyle : GUI.skin.button;
		if ( GUILayout.Button("Find", tmpstyle, GUILayout.Width(100))) {
			curTab = "Find";
			menuMode = "find";
		}
		tmpstyle = (curTab == "Leaders") ? activeStyle : GUI.skin.button;
		if ( GUILayout.Button("Leaders", tmpstyle, GUILayout.Width(100))) {
			curTab = "Leaders";
			menuMode = "leaders";
			StartCoroutine(ShowLeaders()); //run this again to make sure we get latest leaders
		}
		tmpstyle = (curTab == "News") ? activeStyle : GUI.skin.button;
		if ( GUILayout.Button("News", tmpstyle, GUILayout.Width(100))) {
			curTab = "News";
			menuMode = "news";
			StartCoroutine(ShowNews());
		}
		GUILayout.EndHorizontal();
		
		
		//-------Individual Tab Stuff--------
		GUILayout.Space(15); 
		if ( menuMode == "main" ) {
			GUILayout.BeginHorizontal();
			GUILayout.Label("Nickname:", GUILayout.Width(sideWid));
			// The text area caps input at 16 characters and the regex then removes anything but
			// letters, digits and spaces. GUI.changed saves the result to PlayerPrefs.
			PhotonNetwork.playerName = GUILayout.TextArea(PhotonNetwork.playerName, 16, GUILayout.Width(200));
			PhotonNetwork.playerName = Regex.Replace(PhotonNetwork.playerName, @"[^a-zA-Z0-9 ]", string.Empty);
			if ( GUI.changed ) {
					PlayerPrefs.SetString("nickname", PhotonNetwork.playerName);	
			}
			GUILayout.Label( "Level: " + phpLogin.curLevel 
							+ "     XP: " + phpLogin.xp 
							+ "    (need: " + (phpLogin.xpNeeded - phpLogin.xp) + ")"
							, GUILayout.Width(300));
			GUILayout.EndHorizontal();
		} else if ( menuMode == "find" ) {
			GUILayout.BeginHorizontal();
			GUILayout.Label("Find Player:", GUILayout.Width(sideWid));
			findName = GUILayout.TextArea(findName, 16, GUILayout.Width(200));
			findName = Regex.Replace(findName, @"[^a-zA-Z0-9 ]", string.Empty);
			GUILayout.EndHorizontal();
		} 
		
		
		//-----------News/Leaders-----------
		GUILayout.Space(5);
		if ( menuMode == "news" ) {
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			GUILayout.BeginHorizontal();
			GUILayout.BeginHorizontal();
			GUILayout.BeginVertical();
			scrollPos = GUILayout.BeginScrollView(scrollPos);
			GUILayout.Label(newsText);
			GUILayout.EndHorizontal();
			GUILayout.EndVertical();
			GUILayout.EndScrollView();
		}
		if ( menuMode == "leaders" ) {
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
			int sw = 120;
			GUILayout.BeginHorizontal();
			GUILayout.BeginVertical();
			GUILayout.BeginHorizontal();
			GUILayout.Space(sw);
			GUILayout.Label("---- Top Players ----", GUILayout.Width(240));
			GUILayout.Label("-- XP --", GUILayout.Width(80));
			GUILayout.Label("-- LEVEL --", GUILayout.Width(100));
			GUILayout.EndHorizontal();
			scrollPos = GUILayout.BeginScrollView(scrollPos);
			if ( leaders != null ) {
				// n counts every entry, including rows without a comma that draw empty, and the
				// loop stops after 99.
				int n = 0;
				if ( leaders.Length > 0 ) {
					foreach( string s in leaders ) {
							n++;
							if ( n > 99 ) { break; }
							GUILayout.BeginHorizontal();
							// Each entry splits on commas. Field 0 fills the name column and field
							// 1 the XP column, and field 1 is parsed as an int for Game.calcLevel.
							// For "Bob,1500" it shows Bob, 1500 and calcLevel(1500).
							if ( s.Split(","[0]).Length > 1 ) {
								GUILayout.Space(sw);
								GUILayout.Label( n+". ", GUI.skin.customStyles[0], GUILayout.Width(30)  );
								GUILayout.Label( s.Split(","[0])[0], GUI.skin.customStyles[0], GUILayout.Width(220)  );
								GUILayout.Label( s.Split(","[0])[1], GUI.skin.customStyles[0], GUILayout.Width(110)  );
								GUILayout.Label( "" + Game.calcLevel(int.Parse(s.Split(","[0])[1])), GUI.skin.customStyles[0], GUILayout.Width(50)  );
							}
							GUILayout.EndHorizontal();
					}
				}
			}
			GUILayout.EndVertical();
			GUILayout.EndScrollView();
		}
		
		
		if ( menuMode == "main" ) { //main tab
			GUILayout.BeginHorizontal();
			GUILayout.BeginHorizontal();
			
			
			//----Maps-----
			GUILayout.Label("Choose Map:", GUILayout.Width(sideWid));
			// n is 1-based. Maps past Game.numAvailableMaps are drawn as plain labels, so they
			// cannot be chosen.
			int n = 0;
			foreach( string s in Game.levelNames ) {
				n = n + 1;
				Texture2D tx = Resources.Load("Btn"+s) as Texture2D;
				if ( mapLockEnabled && ((n-2) > phpLogin.curLevel) ) {
					tmpstyle = customSkin_Locked.button;
					// The GUIContent tooltip holds the map name, and GUI.Label draws GUI.tooltip
					// after the loop while the mouse is over a map.
					GUILayout.Label( new GUIContent("[ LOCKED ]\nRequires Level: " + (n-2), s), tmpstyle, GUILayout.Width(128), GUILayout.Height(64));
				} else {
					tmpstyle = (string.Equals(s, chosenMapName)) ? activeStyle : GUI.skin.button;
					if ( n > Game.numAvailableMaps ) {
						GUILayout.Label( new GUIContent(tx, s), tmpstyle, GUILayout.Width(128), GUILayout.Height(64));
					} else {
						if ( GUILayout.Button( new GUIContent(tx, s) , tmpstyle, GUILayout.Width(128), GUILayout.Height(64))) {
							chosenMapName = s;
						}
					}
				}
			}
			GUI.Label( new Rect(30, 100, 80, 30), GUI.tooltip );
			
			GUILayout.EndHorizontal();
		} else if ( menuMode == "find" ) {
			GUILayout.BeginHorizontal();
		}
		GUILayout.EndHorizontal();
		
		
		//esto es la lista de salas --------
		GUILayout.Space(10);
		int roomsFound = 0;
		if ( menuMode == "main" ) {
			if ( PhotonNetwork.GetRoomList().Length == 0 ) {
				GUILayout.Label("..no games available..");
			 } else {
				GUILayout.BeginHorizontal();
				GUILayout.Label("Rooms:", GUILayout.Width(sideWid));
				scrollPos = GUILayout.BeginScrollView(scrollPos);
				foreach (RoomInfo game in PhotonNetwork.GetRoomList()) {
					// Rooms for other maps are skipped here, but they still appear in the Find
					// tab.
					if (!object.Equals(chosenMapName, game.customProperties["levelName"])) {
						//they can still find people in these rooms (maybe they are the host..)
						continue;
					}
					GUILayout.BeginHorizontal();
					
					int levelReq = 0;
					if (game.customProperties["levelReq"] != null) {
						levelReq = (int)game.customProperties["levelReq"];
					}
					string s = string.Empty;
					if ( levelReq > 0 ) {
						s = "  (Level Req: " + levelReq + ")  ";	
					}
					
					// Shown capacity is maxPlayers-2. With maxPlayers 10, a room with 8 players
					// counts as full and reads 8/8. Full rooms are listed only for admins or when
					// there are at most 10 rooms, and rooms whose level requirement is above the
					// player's level are not listed.
					if ( game.playerCount >= game.maxPlayers-2 ) {
						if ( pIsAdmin || PhotonNetwork.countOfRooms <= 10 ) {
							GUILayout.Label("\"" + game.name + "\"  [" + game.customProperties["levelName"] + "]" + s + " " + game.playerCount + "/" + (game.maxPlayers-2)); //room is full..
							GUILayout.Label("[FULL]", GUILayout.Width(100));
						}
					} else if (levelReq <= phpLogin.curLevel) {
						GUILayout.Label("\"" + game.name + "\"  [" + game.customProperties["levelName"] + "]" + s + " " + game.playerCount + "/" + (game.maxPlayers-2));
						// Counts joinable rooms; zero makes the create-room row appear below.
						roomsFound++;
						if (GUILayout.Button("JOIN", GUILayout.Width(100))) {
							// Joining only records the room and map in statics. One Game.title
							// value goes straight to the map, and every other title goes to the
							// Garage scene first.
							pIsHost = false;
							pRoomName = game.name;
							chosenMapName = game.customProperties["levelName"] as string;
							if ( Game.title == "MartianWars" ) { //no garage for MW
								loadChosenMap();
							} else {
								StartCoroutine(loadLevel("Garage"));
							}
						}
					}
					
					GUILayout.EndHorizontal();
				}
				GUILayout.EndScrollView();
				GUILayout.EndHorizontal();
			}
			
			
			
			// The create row shows when this map has no joinable room, or always once the player
			// is above level 4.
			if ( roomsFound == 0 || phpLogin.curLevel > 4 ) { //create room..
				GUILayout.BeginHorizontal();
				GUILayout.Label("Create Room:", GUILayout.Width(sideWid));
				pRoomName = GUILayout.TextArea(pRoomName, 16, GUILayout.Width(150));
				pRoomName = Regex.Replace(pRoomName, @"[^a-zA-Z0-9 ]", string.Empty);
				GUI.skin.label.alignment = TextAnchor.UpperRight;
				GUILayout.Label("Level Req:", GUILayout.Width(100));
				GUI.skin.label.alignment = TextAnchor.UpperLeft;
				levelReqStr = GUILayout.TextArea(levelReqStr, 3, GUILayout.Width(40));
				levelReqStr = Regex.Replace(levelReqStr, @"[^0-9]", string.Empty);
				if ( levelReqStr.Length > 0 ) {
					// Parsing and writing the number back removes leading zeros, so "007" becomes
					// 7 and the box then shows "7".
					pLevelReq = short.Parse(levelReqStr);
					levelReqStr = "" + pLevelReq;	
				} else {
					pLevelReq = 0;	
				}
				// A requirement above the player's level resets only the text. With curLevel 2 and
				// input 5, pLevelReq is 5 for this frame and becomes 2 when the text is parsed on
				// the next frame.
				if ( pLevelReq > phpLogin.curLevel ) { 
					levelReqStr = "" + phpLogin.curLevel; 
				}
				GUILayout.Space(50);
				if (GUILayout.Button("NEW", GUILayout.Width(170))) {
					pIsHost = true;
					pLevelName = chosenMapName;
					if ( Game.title == "MartianWars" ) { //no garage for MW
						StartCoroutine(loadLevel(pLevelName));
					} else {
						StartCoroutine(loadLevel("Garage"));
					}
				}
				GUILayout.EndHorizontal();
			}
		} else if ( menuMode == "find" ) {
			GUILayout.BeginHorizontal();
			GUILayout.Label("Players:", GUILayout.Width(sideWid));
			scrollPos = GUILayout.BeginScrollView(scrollPos);
			foreach (RoomInfo game in PhotonNetwork.GetRoomList()) {
				GUILayout.BeginVertical();
				// roomNicknames is a comma-separated list of names; rooms where it is not set yet
				// are skipped.
				string str = (game.customProperties["roomNicknames"] as string);
				if ( str != null ) { //sometimes not set yet
					string[] strr = str.Split(",".ToCharArray());
					foreach( string s in strr ) {
						if ( s == string.Empty ) { continue; }
						// With the search box empty and more than 30 players online, names
						// starting with "Guest" are hidden.
						if ( findName.Length == 0 && PhotonNetwork.countOfPlayers > 30 && s.Length > 4 && s.Substring(0,5) == "Guest" ) {
							continue; //skip if no name typed, too many players online
						}
						if ( findName.Length > s.Length ) { continue; }
						// A case-insensitive prefix match, so "bo" finds "Bobby". An empty search
						// matches every name.
						if ( findName.ToLower() != s.ToLower().Substring(0, findName.Length) ) { continue; }
						GUILayout.BeginHorizontal();
						// This view counts a room as full at maxPlayers-1, not maxPlayers-2 as in
						// the room list.
						if ( game.playerCount >= game.maxPlayers-1 ) { //room is full..
							GUILayout.Label(s, GUILayout.Width(140));
							GUILayout.Label("[" + game.customProperties["levelName"] + "]   \"" + game.name + "\"");
							GUILayout.Label("[FULL]", GUILayout.Width(100));
						} else {
							roomsFound++;
							GUILayout.Label(s, GUILayout.Width(140));
							GUILayout.Label("[" + game.customProperties["levelName"] + "]   \"" + game.name + "\"");
							if (GUILayout.Button("JOIN", GUILayout.Width(100))) {
								pIsHost = false;
								pRoomName = game.name;
								chosenMapName = game.customProperties["levelName"] as string;
								if ( Game.title == "MartianWars" ) { //no garage for MW
									loadChosenMap();
								} else {
									StartCoroutine(loadLevel("Garage"));
								}
							}
						}
						GUILayout.EndHorizontal();
					}
				}
				GUILayout.EndVertical();
			}
			GUILayout.EndScrollView();
			GUILayout.EndHorizontal();
		}
		GUILayout.EndArea();

		//player info box in bottom left
		GUI.Label( new Rect(30, Screen.height-50, 100, 60), PhotonNetwork.countOfPlayers + " Players\n" + PhotonNetwork.countOfRooms + " Rooms" ); 
	}
	
	void ShowConnectingGUI() {
		GUILayout.BeginArea(new Rect((Screen.width - 400)/2, (Screen.height - 300)/2, 400, 300));
		GUILayout.Label("Connecting to server...");
		// Drawn only while attemptingToConnect is false, so there is one wait per pass.
		StartCoroutine(waitForConnect());
		GUILayout.EndArea();
	}
	
	void loadChosenMap() {
		StartCoroutine(loadLevel(chosenMapName));
	}
	
	
	/// <summary>
	/// Sets loadingLevel so OnGUI stops drawing the menu. Each step slides LoadingImg 10% of the
	/// remaining distance from x=-2 toward (0,0,0.8) and advances progTextNum by at most one. The
	/// level loads once the counter reaches 100 and Unity reports the level can be loaded.
	/// </summary>
	private IEnumerator loadLevel( string levelName ) {
		pLevelName = levelName;
		loadingLevel = true;
		
		GameObject loadingImg = GameObject.Find("LoadingImg");
		loadingImg.renderer.enabled = true;
		if ( GameObject.Find("screen_inst") ) {
			GameObject.Find("screen_inst").renderer.enabled = true;	
		}
		
		GUIText progText = GameObject.Find("progText").GetComponent<GUIText>();
		
		float percLoaded = 0;
		int progTextNum = 0; //1-100 (need to do this to smoothe between levels that load too fast)
		Vector3 startPos = loadingImg.transform.localPosition;
		Vector3 endPos = new Vector3(0,0,0.8f);
		startPos.x = -2f;
		loadingImg.transform.localPosition = startPos;
		progText.gameObject.active = true;
		progText.enabled = true;
		while ( true ) {
			loadingImg.transform.localPosition = Vector3.Lerp(loadingImg.transform.localPosition, endPos, 0.1f ); // move the loading img (it is sliding in from left)
			if ( Application.GetStreamProgressForLevel (pLevelName) != 1 ) {
				percLoaded = Application.GetStreamProgressForLevel(pLevelName) * 100;
				// The counter trails the real progress. At a stream progress of 0.5, percLoaded is
				// 50 and the counter climbs one step at a time up to 50.
				if ( Mathf.Floor(percLoaded) > progTextNum ) {
					progTextNum ++;
				}
			} else {
				// Once fully streamed, the counter keeps climbing by one per step, so even a level
				// that is already available shows 0 to 100%.
				if ( progTextNum < 100 ) { 
					progTextNum ++; 
				}
			}
			
			progText.text = "" + progTextNum + "%";
			
			if ( progTextNum == 100 && Application.CanStreamedLevelBeLoaded(pLevelName) ) {
				Application.LoadLevel(pLevelName);
				yield break;
			}
			
			// A wait shorter than a frame resumes on the next frame, so the slide and the count
			// move about once per frame.
			yield return new WaitForSeconds(0.005f);
		}
	}
	
		
	
    /// <summary>
    /// Polls the request each frame until it is done or reports an error. An error, or the body
    /// "dberror", sets leadersText to a message. Otherwise the body splits on '~' into the entries
    /// the Leaders tab draws.
    /// </summary>
    IEnumerator ShowLeaders() {
		leadersText = "\n...Connecting...";
		WWW www = new WWW(phpLogin.URL_getLeaders);
		while ( !www.isDone ) { 
			if ( www.error != null) { break; }
			yield return null; 
		}
		if ( www.error != null || string.Equals(www.text, "dberror") ) {
			leadersText = www.error + "\n(Sorry)\n Cannot connect at this time.\nPlease try again later.";
		} else {
			//--------------------------
			leadersText = "___Top Players___";
			string webdata = www.text;
			leaders = webdata.Split("~"[0]);
		}
		www.Dispose();
	}
	
	
	/// <summary>
	/// Posts the login hash with callback "getNews" to callback.php and shows the response body as
	/// the news text. Errors and "dberror" are handled the same way as in ShowLeaders.
	/// </summary>
	IEnumerator ShowNews() {
		newsText = "\n...Connecting...";

		WWWForm form = new WWWForm();
		form.AddField("hash", phpLogin.hash);
		form.AddField("callback", "getNews");
		
		WWW www = new WWW( phpLogin.phpPath + "callback.php", form );
		while ( !www.isDone ) { 
			if ( www.error != null) { break; }
			yield return null; 
		}
		if ( www.error != null || string.Equals(www.text, "dberror") ) {
			newsText = www.error + "\n(Sorry)\n Cannot connect at this time.\nPlease try again later.";
		} else {
			newsText = www.text;
		}
		www.Dispose();
	}
	
	/// <summary>
	/// While the flag is set, OnGUI returns early. Only the "... Connecting To Network ..." label
	/// is drawn until the 2-second wait ends and the counts are logged.
	/// </summary>
	IEnumerator waitForConnect() {
		attemptingToConnect = true;
		yield return StartCoroutine( wait( 2 ) ); //ensure we get the current player count and room count
		print("---------------------------");
		print("countOfPlayers: " + PhotonNetwork.countOfPlayers);
		print("countOfRooms: " + PhotonNetwork.countOfRooms);
		print("---------------------------");
		attemptingToConnect = false;
	}
	
	/// <summary>
	/// Checks Time.time once per frame, so it can finish up to a frame after the delay.
	/// </summary>
	IEnumerator wait(float delay) {
		float timer = Time.time + delay;
		while( Time.time < timer ) { yield return null; }
	}

}
