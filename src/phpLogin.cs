using UnityEngine;
using System.Collections;

public class phpLogin : MonoBehaviour
{
	private Game g;	// reference to the Game script
	
	// set this in the inspector
	public GUISkin customSkin;
	WWW www = null;

	//--------------- login window parameters -----------------
	public int width = 250;
	public int formTextWidth = 300;
	public int height = 170;
	public float yposCoef =.5f;			// change this to position the login window
	
	//-------------- public static variables ----------
	public static bool logged = false;	// checks if user is logged in
	public static bool isGuest = false;
	public static bool lockForms = false;
	public static int honorPoints = 0;
	public static int initXP = 0;
	
	
	public static string formLogin = string.Empty;
	string formPassword = string.Empty;
	[HideInInspector]
	public string formText = string.Empty;
	string formEmail = string.Empty;
	
	public static string phpPath = "https://games.example/games/"+Game.title+"/php/";
	public static string URL_playerUpdate = phpPath + "playerUpdate.php";
	public static string URL_getLeaders = phpPath + "getLeaders.php";
	public static string hash { get { return System.Environment.GetEnvironmentVariable("SHARED_SECRET"); } }	// the password used for communication: the SHARED_SECRET setting, the same as in the php files
	
	
	string guiMode = "login"; // this variable carries info about which form is shown
	string savedLogin = string.Empty;
	int minPasswordLength = 5;
	int minEmailLength = 0;		// we don't require emails
	
	//---------------------- experience ---------------------
	public static int curLevel = 0;
	public static int xp = 0;
	public static int xpNeeded = 0;
	
	 
	void Start()
	{
		g = FindObjectOfType(typeof(Game)) as Game;
		if(g.multiplayerMode!=null)
		{
			showWelcome();
		} 
		else 
		{
			logged = true;
			return;
		}
		
	}
	
	
	private void showWelcome()
	{
		savedLogin = PlayerPrefs.GetString("savedLogin");
		formText = string.Empty;
		if (savedLogin !=null && savedLogin.Length>0)
		{
			formText = "Welcome back, "+savedLogin+"!"; 
		}
		formText = formText + "\nPlease Login or Create a New Account";
	}
	
	
	void OnGUI()
	{
		if (logged || g.multiplayerMode==null) 
		{
			return; // if user is logged in, just display nothing
		}
		
		
		bool loginByEnterKeyDown = Event.current.type == EventType.KeyDown && Event.current.keyCode==KeyCode.Return;
	
	
		
		GUI.skin = customSkin;
		
		// display the text area
		Rect textArea = new Rect ((Screen.width - formTextWidth) / 2, Screen.height * yposCoef + height, formTextWidth, height/3);
		GUILayout.BeginArea(textArea);
		GUI.skin.textArea.alignment = TextAnchor.UpperCenter;
		GUILayout.TextArea(formText, GUILayout.Width(formTextWidth), GUILayout.Height(height/3));
		GUILayout.EndArea();

		
		if(!PhotonNetwork.connected)
		{
			formText = "...Connecting...";
			return;
		}
		else
		{
			if (formText=="...Connecting...")
			{
				showWelcome();
			}
		}
		
		
		if (lockForms) 
		{
			return; // if lock, we had successful login/new accoount, and are waiting for the welcome message, we don't show forms now
		}

		// position the forms
		GUI.skin.textArea.alignment = TextAnchor.UpperLeft;
		GUILayout.BeginArea(new Rect((Screen.width - width) / 2, Screen.height * yposCoef, width, height));

		GUILayout.BeginVertical();

		switch (guiMode)
		{
			case "login":
			// if mode is "login", we display the login form
				GUILayout.Space (20);
				GUILayout.BeginHorizontal();
				GUILayout.Label("Login ID:", GUILayout.Width(width/2));
				formLogin = GUILayout.TextArea(formLogin,24);
				formLogin = System.Text.RegularExpressions.Regex.Replace(formLogin,"[^a-zA-Z0-9 ]","");	// allow only alfanumeric characters
				if (formLogin == "" && savedLogin !=null) { formLogin = savedLogin; savedLogin = null; }
				GUILayout.EndHorizontal();
					
				GUILayout.BeginHorizontal();
				GUILayout.Label("Password:", GUILayout.Width(width/2));
				formPassword = GUILayout.TextArea(formPassword,24);
				formPassword = System.Text.RegularExpressions.Regex.Replace(formPassword,"[^a-zA-Z0-9 ]","");	// allow only alfanumeric characters
				GUILayout.EndHorizontal();
							
				GUILayout.BeginHorizontal();
				if (GUILayout.Button("New Account", GUILayout.Width(width/2)) )
					{
						guiMode = "newAccount";
						formText = "\nEnter a new Login and Password.";
					}	

				if (loginByEnterKeyDown || GUILayout.Button("Sign In") ) 
				{ 
				if (formPassword.ToCharArray().Length <= 3) 
					{ formText = "\nPlease enter your Password!";}
				else
					{ StartCoroutine(Login()); }
				}			
				GUILayout.EndHorizontal();
				
				// display a Guest login button.
				if (formPassword.ToCharArray().Length==0)
				{
					GUILayout.Space (20);
					if(GUILayout.Button("Play as Guest") )
					{
						honorPoints = 0;
						updateXPstats();
						formLogin = string.Empty;
						logged = true;
						isGuest = true;
					}
				}
				
			break;
			
			
			
			case "newAccount":
			// if mode is "newAccount", we display the create account form
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();
				GUILayout.Label("CREATING A NEW ACCOUNT");
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				
				GUILayout.Space (10);
				GUILayout.BeginHorizontal();
				GUILayout.Label("Login ID:", GUILayout.Width(width/3));
				formLogin = GUILayout.TextArea(formLogin,24);
				formLogin = System.Text.RegularExpressions.Regex.Replace(formLogin,"[^a-zA-Z0-9 ]","");	// allow only alfanumeric characters
				GUILayout.EndHorizontal();
					
				GUILayout.BeginHorizontal();
				GUILayout.Label("Password:", GUILayout.Width(width/3));
				formPassword = GUILayout.TextArea(formPassword,24);
				formPassword = System.Text.RegularExpressions.Regex.Replace(formPassword,"[^a-zA-Z0-9 ]","");	// allow only alfanumeric characters
				GUILayout.EndHorizontal();
				
				GUILayout.BeginHorizontal();
				GUILayout.Label("Email (optional):", GUILayout.Width(width/3));
				formEmail = GUILayout.TextArea(formEmail, 32);
				formEmail = System.Text.RegularExpressions.Regex.Replace(formEmail,"[^.@a-zA-Z0-9 ]","");	// allow only alfanumeric and "." "@" characters
				GUILayout.EndHorizontal();
				
				GUILayout.Space (20);
				GUILayout.BeginHorizontal();
				if (GUILayout.Button("Cancel")) 
					{ 
					formText = "\nPlease Login or Create an Account";
					guiMode = "login";
					}		
						
				if (GUILayout.Button("Create Account") ) 
				{ 
					if (formPassword.ToCharArray().Length < minPasswordLength) {
					formText = "PROBLEM!\n" + "Password must be at least "+minPasswordLength+" characters!";}
					else if (formEmail.ToCharArray().Length < minEmailLength) { formText = "\nPlease Provide an Email!";}
					else { StartCoroutine(Login()); }
				}
				GUILayout.EndHorizontal();
				
			break;
		}
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
	
		
	
	// ------------------- register/login player --------------
	IEnumerator Login()
	{
		formText = "\n" + "...Connecting...";
		WWWForm form = new WWWForm();
		// add all the form data to the page send
		form.AddField("hash", hash);
		form.AddField("formLogin", formLogin);
		form.AddField("formPassword", formPassword);
		form.AddField("formEmail", formEmail);
		form.AddField("guiMode", guiMode);		// this indicates the button we clicked, so the php page knows how to handle the form data
		
		print ("path:" + phpPath+"playerLogin.php");
		www = new WWW(phpPath+"playerLogin.php", form);
		
		
		// keep checking if a response was sent from php file, or if an error occured
		while (!www.isDone && www.error==null)
		{			
			yield return null;
		}

		// handle errors we might have received 
		if ( www.error != null || www.text.Equals("dberror") )
		{
			formText = "Servers are offline for maintenance!\n Check back later or Play as a Guest!";
		}
		else
		{
			//handle responses from our web server
			
			// this part happens if registration / login was successful -----------
			if (readSavedPlayerData(www.text))
			{
				//if there are no duplicate logins, we are ok to continue
				if (!alreadyLoggedIn())
				{
					// save this login info for next time we play
					PlayerPrefs.SetString("savedLogin", formLogin);
					formText = "\n" + "Welcome Back, " + PlayerPrefs.GetString("nickname") + "!";
					lockForms = true;
					yield return new WaitForSeconds(1);
					logged = true;	//log in was successful
					isGuest = false;
					www.Dispose();
					yield return true;
					yield break;
				}
				else
				{ 
					formText = "PROBLEM!\n" + "You are already logged in!\n" +
					"If this seems to be an error, contact:\n" + "support@games.example";
				}
			}
			// ---------------------------------------------------------------------	 
			
			// this happens if we have an error due to php process ------------------
			if (www.text == "missingLoginOrPass")
				{ formText = "PROBLEM!\n" + "You must enter your Login and Password!";} 
				
			if (www.text == "wrongPassword")
				{ formText = "PROBLEM!\n" + "Your Login or Password is wrong!"; }
			
			if (www.text == "noAccount")
				{ formText = "PROBLEM!\n" + "We cannot find that Login.\n"+"Have you created an account?"; } 
				
			if (www.text == "createdAccount")
				{ 
					formText = "\nWelcome To "+Game.title+"!";
					
					PlayerPrefs.SetString("savedLogin", formLogin);
					honorPoints = 0;
					updateXPstats();
					
					if(formLogin!=null && formLogin.Length>0) 
					{
						PlayerPrefs.SetString("nickname", formLogin);
						PhotonNetwork.playerName = formLogin;
					}
							
					lockForms = true;
					yield return new WaitForSeconds(1);
					logged = true;	//log in was successful
					isGuest = false;
				} 
			
			if (www.text == "accountAlreadyExists")	{ 
				formText = "PROBLEM!\nThat Login ID already exists!\n(Please choose another)"; } 
			// --------------------------------------------------------------
		}
		www.Dispose(); 
				
		formPassword = string.Empty;
	}
	
	
	//----------function to validate whether we have logged in already
	public static bool alreadyLoggedIn()
	{
		foreach(RoomInfo game in PhotonNetwork.GetRoomList()) 
		{
			string roomLoginString = game.customProperties["roomLogins"] as string;
			if (roomLoginString!=null)
			{
				string[] roomLogins = roomLoginString.Split(",".ToCharArray());
				foreach (string aLogin in roomLogins)
				{
					if(aLogin==string.Empty) continue;
					if(aLogin==formLogin)
					{
						print ("alreadyLoggedIn!!!");
						return true;
					}
				}
			}
		}	
		return false;
	}
	
	
	bool readSavedPlayerData(string webdata)
	{
		string[] serverInfo = webdata.Split("~".ToCharArray()[0]);		// get the nickname and honor points sent from the server
		if (serverInfo.Length > 1) {
			if (serverInfo[0]!=null && serverInfo[0].Length>0)
			{
				PlayerPrefs.SetString("nickname", serverInfo[0]);
				PhotonNetwork.playerName = PlayerPrefs.GetString("nickname");
			}
			else
			{
				if(formLogin!=null && formLogin.Length>0) 
				{
					PlayerPrefs.SetString("nickname", formLogin);
					PhotonNetwork.playerName = PlayerPrefs.GetString("nickname");
				}
				print ("nickname data is missing!");
			}
			if (serverInfo.Length>1 && serverInfo[1].Length>0) 
			{
				initXP = int.Parse(serverInfo[1]);
				honorPoints = initXP;
				print ("honorPoints=="+honorPoints);
				updateXPstats();
			}
			else
			{
				print ("honorPoints data is missing!");
			}
			return true;
		}
		return false;
	}
	
	
	public static void updateXPstats()
	{
		xp = honorPoints;
		xpNeeded = Game.calcXPNeededForNextLevel(xp);
		curLevel = Game.calcLevel(xp);
		Game.curPlayerLevel = curLevel;
		Game g = FindObjectOfType(typeof(Game)) as Game;
		if(g != null && g.car!=null) 
		{
			g.car.assignLevel(xp);
		}
		print ("updateXPstats:  xp:"+xp+" /"+xpNeeded+"  Level:"+curLevel);
	}
	
	
}
