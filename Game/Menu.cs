/*
 * Draws the pre-game menu with Unity's immediate-mode GUI and turns clicks into changes on a
 * shared ConnectionHandler component found at runtime. Update first finds that component and the
 * Player's PlayerInfo, and OnGUI draws nothing until then; afterwards Update keeps the lane,
 * ranked and difficulty toggles acting as radio groups every frame. OnGUI picks which windows to
 * draw from chObj.activeWindow, and the window methods both draw controls and set that value to
 * switch screens. Multiplayer hosting and joining go through Network and MasterServer, with the
 * match settings packed into the host comment string. Single-player, training and tutorial start a
 * local server with no remote slots, then hand control to NetworkLevelLoad.
 */
using UnityEngine;
using UnityScript.Lang;
using System;

[System.Serializable]
public class Menu : MonoBehaviour {

	/// <summary>
	/// Assigned to GUI.skin at the start of every OnGUI pass, so every window here draws with it.
	/// </summary>
	public GUISkin mySkin;
	/// <summary>
	/// Shown only in the About window, together with gameName; the master server type name comes
	/// from chObj.gameName instead.
	/// </summary>
	public string version = "1.0";
	public string gameName = "TDTest";
	public Texture2D logo;
	/// <summary>
	/// Must hold at least four textures, because Start reads indices 0 to 3 for the four minion
	/// pages; fewer throws when Start runs.
	/// </summary>
	public Texture2D[] minionsImg;
	/// <summary>
	/// Same rule as minionsImg: indices 0 to 3 become the pictures on the four tower pages.
	/// </summary>
	public Texture2D[] towersImg;
	
	/// <summary>
	/// The ConnectionHandler component, typed dynamic so its fields (activeWindow, toggles, match
	/// settings, network options) resolve at runtime. It stays null until Update finds the object.
	/// </summary>
	private dynamic chObj;
	private dynamic playerInfo;
	/// <summary>
	/// Starts far in the past so the first JoinGameWindow pass requests a host list at once. With
	/// the 2-second timeout the list is then requested again every two seconds of real time.
	/// </summary>
	private float lastHostListRequest = -1000.0f;
	private float hostListRefreshTimeout = 2.0f;
	
	/// <summary>
	/// Each rect goes into GUI.Window and is reassigned from its return value on every pass, so a
	/// window the player drags keeps its new position.
	/// </summary>
	private Rect mainMenuRect = new Rect(300, 310, 200, 240);
	private Rect playerNameRect = new Rect(150, 10, 500, 60);
	private Rect joinGameRect = new Rect(150, 80, 500, 280);
	private Rect createGameRect = new Rect(150, 370, 500, 210);
	private Rect rankedGameInfoRect = new Rect(10, 10, 130, 350);
	private Rect connectionInfoRect = new Rect(660, 370, 130, 210);
	private Rect singlePlayerRect = new Rect(150, 160, 500, 280);
	private Rect trainingRect = new Rect(150, 160, 500, 280);
	private Rect tutorialRect = new Rect(150, 160, 500, 280);
	private Rect handbookRect = new Rect(150, 160, 500, 280);
	private Rect aboutRect = new Rect(150, 125, 500, 350);
	
	/// <summary>
	/// Zero-based index into handbookText; the window title and footer show it plus one, so page 0
	/// reads as 1/12.
	/// </summary>
	private int handbookPage = 0;
	/// <summary>
	/// Each entry is a two-element array: the page text first, then a texture or null.
	/// </summary>
	private UnityScript.Lang.Array handbookText;
	private Vector2 scrollPosition = Vector2.zero;
	/// <summary>
	/// Index 0 on the JoinGameWindow toolbar lists 2-lane hosts and index 1 lists 3-lane hosts.
	/// </summary>
	private string[] linesToolbarStrings = {"2 lanes", "3 lanes"};
	/// <summary>
	/// Time.fixedTime of the last accepted step on any +/- counter button. One field serves every
	/// counter, so a step on one counter also holds back the others for 0.2 seconds.
	/// </summary>
	private float lastButtonClick = 0.0f;
	
	/// <summary>
	/// Set only once Update has found both components; OnGUI skips all drawing while it is false,
	/// since every window reads chObj.
	/// </summary>
	private bool initialized = false;
	
	/// <summary>
	/// Builds the twelve handbook pages in display order: four minions, four towers, then four
	/// effects. Paging in HandbookWindow relies on this order only through the count.
	/// </summary>
	public void Start () {		
		handbookText = new UnityScript.Lang.Array();
		handbookText.Push((object)new object[] {
			"Minion - Scout\n\nScouts are very fast minions but lacking in both offensive and defensive capability. Upgrades make them extremely fast. It might be a good idea to send them behind other units that are able to clear the lane after which scouts will run for points. If you have trouble with them try building slowing towers.\nWhen you upgrade scouts all your units get:\n- more move speed\n- more armor\n- shorter creation time",
			minionsImg[0]
		});
		handbookText.Push((object)new object[] {
			"Minion - Grunt\n\nAt the beginning of the game this is the weakest minion. After few upgrades they become quite strong in all fields. They also get good health scaling so they are less vulnerable to armor piercing towers. Send Panzers against them, as they deal less damage to heavy armored units.\nWhen you upgrade them, all your units get:\n- more health\n- more attack speed\n- shorter creation time",
			minionsImg[1]
		});
		handbookText.Push((object)new object[] {
			"Minion - Panzer\n\nThis minions are slow and have slow attack but they are very durable. Use them to block lanes and protect more fragile units. They are however dependant on armor so if you have armor piercing towers you can destroy them quite fast. Mages are also quite strong against them thanks to huge raw damage they deal.\nUpgrading them gives all your units:\n- more armor\n- more health\n- more damage",
			minionsImg[2]
		});
		handbookText.Push((object)new object[] {
			"Minion - Mage\n\nMages are strongest offensive units in game. Not only they deal more damage then others but they can attack from distance. On the other hand they are extremely fragile. If your opponent makes lots of them try poison towers that will weaken their attack and send Grunts who can deal with them quite well.\nWhen upgraded, they give all units:\n- more damage\n- more attack speed\n- more move speed",
			minionsImg[3]
		});
		
		handbookText.Push((object)new object[] {
			"Balanced Tower\n\nThis tower is quite cheap, has good range, damage and attack speed. You can decide to give it slow effect on level 3 or poison on level 5. While it is a good choice at the begining it gets a bit weaker later in the game.",
			towersImg[0]
		});
		handbookText.Push((object)new object[] {
			"Fast Tower\n\nThis tower is the cheapest both to build and to upgrade. It has very good attack speed but lacks in damage and range. You can give it poison effect on level 3 or splash on level 5. Because of low base damage it is very weak against armored targets. On the other hand it is effective against Mages.",
			towersImg[1]
		});
		handbookText.Push((object)new object[] {
			"Long Range Tower\n\nThis tower is very expensive to build and upgrade and has low damage and attack speed at low levels. At level 3 you can give it armor piercing effect or slow on level 5. This tower has great range and no matter which upgrades you choose it becomes very strong above level 3 so it is strongest at the later stages of the game.",
			towersImg[2]
		});
		handbookText.Push((object)new object[] {
			"Strong Tower\n\nStrong tower is expensive to build but upgrades are relatively cheap. It has great base damage and good range but lacks in shooting speed. You can decide to give it splash damage effect on level 3 or armor piercing on level 5. It is good choice that remains useful through the whole game as long as you upgrade it regularly.",
			towersImg[3]
		});
		
		// Effect pages are string arrays with a null second element. HandbookWindow still casts
		// them to object[], which array covariance allows, and the null sends them to the
		// text-only layout.
		handbookText.Push((object)new string[] {
			"Effect - Slow\n\nThis effect reduces moving speed of enemy minions for a short time so it is very strong against fast units, especialy Scouts. You can get it from Balanced and Long Range towers. It is also useful to make other towers get more shots on the enemy.",
			null
		});
		handbookText.Push((object)new string[] {
			"Effect - Poison\n\nThis effect reduces offensive power of the enemy minions for a short time. You can upgrade Fast and Balanced towers to have it. It is best against Mages, who are very good at clearing lanes and Grunts who can deal lots of damage late in the game.",
			null
		});
		handbookText.Push((object)new string[] {
			"Effect - Splash Damage\n\nSplash Damage lets your tower deal some percent of base damage to the minion behind the one it is shooting at. You can add this effect to Strong and Fast towers. It is great to kill minions faster and to get rid of Mages that are hiding behind Panzers.",
			null
		});
		handbookText.Push((object)new string[] {
			"Effect - Armor Piercing\n\nThis effect lowers armor of enemy minion by constant amount. You can give this effect to Long Range and Strong towers. This effect is very good against Panzers and quite useful against other types of minions as it allows your other towers to deal more damage.",
			null
		});
	}
	
	/// <summary>
	/// Runs once per frame, while OnGUI may run several times per frame. The toggles drawn in OnGUI
	/// write straight into chObj, and this method settles each group on the next frame.
	/// </summary>
	public void Update () {
		// Searches by name on every frame until the ConnectionHandler object exists; no toggle
		// logic runs before that.
		if (chObj == null) {
			if (GameObject.Find("ConnectionHandler") != null) {
				// Lookup by string name returns a plain Component; storing it in a dynamic field
				// lets the menu read and write its fields without a compile-time type.
				chObj = GameObject.Find("ConnectionHandler").GetComponent("ConnectionHandler");
				// Looked up in the same frame, so a Player object must exist as soon as
				// ConnectionHandler does.
				playerInfo = GameObject.Find("Player").GetComponent("PlayerInfo");
				initialized = true;
			}
			else {
				return;
			}
		}
		
		// A prev flag holds the value seen last frame. If a toggle went from on to off, the player
		// clicked the selected option, so it is switched back on and one option always stays
		// selected. If a toggle went from off to on, the other option and its prev flag are
		// cleared. Example: 2 lanes on, player clicks 3; the first three tests fail and the fourth
		// clears toggle2lines and prevToggle2lines. Only one branch runs per frame.
		if (!chObj.toggle2lines && chObj.prevToggle2lines) {
			chObj.toggle2lines = true;
		}
		else if (!chObj.toggle3lines && chObj.prevToggle3lines) {
			chObj.toggle3lines = true;
		}
		else if (chObj.toggle2lines && !chObj.prevToggle2lines) {
			chObj.toggle3lines = false;
			chObj.prevToggle3lines = false;
			chObj.prevToggle2lines = true;
		}
		else if (chObj.toggle3lines && !chObj.prevToggle3lines) {
			chObj.toggle2lines = false;
			chObj.prevToggle2lines = false;
			chObj.prevToggle3lines = true;
		}
		
		// Same radio rule for the ranked Yes/No pair.
		if (!chObj.toggleYes && chObj.prevToggleYes) {
			chObj.toggleYes = true;
		}
		else if (!chObj.toggleNo && chObj.prevToggleNo) {
			chObj.toggleNo = true;
		}
		else if (chObj.toggleYes && !chObj.prevToggleYes) {
			chObj.toggleNo = false;
			chObj.prevToggleNo = false;
			chObj.prevToggleYes = true;
		}
		else if (chObj.toggleNo && !chObj.prevToggleNo) {
			chObj.toggleYes = false;
			chObj.prevToggleYes = false;
			chObj.prevToggleNo = true;
		}
		
		// Same rule for the three difficulty toggles: a newly set one clears the other two, and
		// clicking the selected one turns it back on.
		if (!chObj.toggleEasy && chObj.prevToggleEasy) {
			chObj.toggleEasy = true;
		}
		else if (!chObj.toggleMedium && chObj.prevToggleMedium) {
			chObj.toggleMedium = true;
		}
		else if (!chObj.toggleHard && chObj.prevToggleHard) {
			chObj.toggleHard = true;
		}
		else if (chObj.toggleEasy && !chObj.prevToggleEasy) {
			chObj.toggleMedium = false;
			chObj.prevToggleMedium = false;
			chObj.toggleHard = false;
			chObj.prevToggleHard = false;
			chObj.prevToggleEasy = true;
		}
		else if (chObj.toggleMedium && !chObj.prevToggleMedium) {
			chObj.toggleEasy = false;
			chObj.prevToggleEasy = false;
			chObj.toggleHard = false;
			chObj.prevToggleHard = false;
			chObj.prevToggleMedium = true;
		}
		else if (chObj.toggleHard && !chObj.prevToggleHard) {
			chObj.toggleEasy = false;
			chObj.prevToggleEasy = false;
			chObj.toggleMedium = false;
			chObj.prevToggleMedium = false;
			chObj.prevToggleHard = true;
		}
	}
	
	/// <summary>
	/// Draws only while Network.peerType is Disconnected, so the menu disappears as soon as a
	/// server starts or a connection opens.
	/// </summary>
	public void OnGUI () {
		if (initialized) {
			GUI.skin = mySkin;
			
			if (Network.peerType == NetworkPeerType.Disconnected) {
				// activeWindow picks the screen: 0 main menu, 1 multiplayer, 2 training, 3
				// tutorial, 4 about, 5 handbook, 6 single player.
				if (chObj.activeWindow == 0) {
					GUI.Box(new Rect(Screen.width / 2 - 192, 60, 384, 192), logo);
					mainMenuRect = GUI.Window(0, mainMenuRect, MainMenuWindow, "Main Menu");
				}
				else if (chObj.activeWindow == 1) {
					// Windows drawn on the same screen need distinct ids (0 to 4). Other screens
					// can reuse id 0 because only one screen is drawn per pass.
					playerNameRect = GUI.Window(0, playerNameRect, PlayerNameWindow, "Player Name");
					joinGameRect = GUI.Window(1, joinGameRect, JoinGameWindow, "Join Game");
					createGameRect = GUI.Window(2, createGameRect, CreateGameWindow, "Create Game");
					connectionInfoRect = GUI.Window(3, connectionInfoRect, ConnectionInfoWindow, "Connection Test");
					rankedGameInfoRect = GUI.Window(4, rankedGameInfoRect, RankedGameInfoWindow, "Ranked Game");
				}
				else if (chObj.activeWindow == 2) {
					trainingRect = GUI.Window(0, trainingRect, TrainingWindow, "Training");
				}
				else if (chObj.activeWindow == 3) {
					tutorialRect = GUI.Window(0, tutorialRect, TutorialWindow, "Tutorial");
				}
				else if (chObj.activeWindow == 4) {
					aboutRect = GUI.Window(0, aboutRect, AboutWindow, "About");
				}
				else if (chObj.activeWindow == 5) {
					// The title repeats the page counter from the footer, with handbookText.length
					// as the total.
					handbookRect = GUI.Window(0, handbookRect, HandbookWindow, "Summoner's Handbook - Page " + (handbookPage + 1) + "/" + (handbookText.length).ToString());
				}
				else if (chObj.activeWindow == 6) {
					singlePlayerRect = GUI.Window(0, singlePlayerRect, SinglePlayerWindow, "Single Player");
				}
			}
		}
	}
	
	/// <summary>
	/// Each button only sets activeWindow; OnGUI shows the new screen on its next pass.
	/// </summary>
	public void MainMenuWindow (int id) {
		if (GUI.Button(new Rect(25, 30, 150, 30), "Multiplayer")) {
			chObj.activeWindow = 1;
		}
		if (GUI.Button(new Rect(25, 70, 150, 30), "Single Player")) {
			chObj.activeWindow = 6;
		}
		if (GUI.Button(new Rect(25, 110, 150, 30), "Training")) {
			chObj.activeWindow = 2;
		}
		if (GUI.Button(new Rect(25, 150, 150, 30), "Tutorial")) {
			chObj.activeWindow = 3;
		}
		if (GUI.Button(new Rect(25, 190, 150, 30), "About")) {
			chObj.activeWindow = 4;
		}
	}
	
	/// <summary>
	/// Guests can edit their nick, up to 16 characters. Other players only see it as a centered
	/// label.
	/// </summary>
	public void PlayerNameWindow (int id) {
		if (chObj.isGuest) {
			chObj.playerNick = GUI.TextField(new Rect(playerNameRect.width / 2 - 100, 25, 200, 25), chObj.playerNick, 16);
		}
		else {
			// GUI.skin is shared by every window, so each alignment change here is put back to
			// UpperLeft right after the label that needs it.
			GUI.skin.label.alignment = TextAnchor.UpperCenter;
			GUI.Label(new Rect(playerNameRect.width / 2 - 150, 25, 300, 25), chObj.playerNick);
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
		}
	}
	
	/// <summary>
	/// Collects the match settings into chObj and starts hosting when Start Server is pressed. The
	/// toggles write into chObj, and Update turns them into radio groups on the next frame.
	/// </summary>
	public void CreateGameWindow (int id) {
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		GUI.Label(new Rect(createGameRect.width / 2 - 225, 20, 200, 25), "Game name");
		chObj.matchName = GUI.TextField(new Rect(createGameRect.width / 2 - 225, 40, 200, 25), chObj.matchName, 15);
		
		GUI.Label(new Rect(createGameRect.width / 2 - 50, 20, 200, 25), "Number of lanes");
		chObj.toggle2lines = GUI.Toggle(new Rect(createGameRect.width / 2 + 20, 40, 30, 25), chObj.toggle2lines, "2");
		chObj.toggle3lines = GUI.Toggle(new Rect(createGameRect.width / 2 + 60, 40, 30, 25), chObj.toggle3lines, "3");
		
		// A guest is forced to an unranked match, and the Yes/No toggles are greyed out until
		// GUI.enabled is set back on.
		if (chObj.isGuest) {
			GUI.enabled = false;
			chObj.toggleYes = false;
			chObj.toggleNo = true;
		}
		GUI.Label(new Rect(createGameRect.width / 2 + 70, 20, 200, 25), "Ranked");
		chObj.toggleYes = GUI.Toggle(new Rect(createGameRect.width / 2 + 130, 40, 40, 25), chObj.toggleYes, "Yes");
		chObj.toggleNo = GUI.Toggle(new Rect(createGameRect.width / 2 + 180, 40, 40, 25), chObj.toggleNo, "No");
		GUI.enabled = true;
		GUI.Label(new Rect(createGameRect.width / 2 - 75, 75, 150, 25), "Game end rules");
		
		GUI.Label(new Rect(createGameRect.width / 2 - 225, 90, 200, 25), "Number of passes");
		// Passes stay within 5 to 60. The minus buttons are greyed out at 5 and the plus buttons
		// at 60, and every step also clamps. Example: at 12, "-10" gives 2, which is raised to 5.
		if (chObj.numberOfPasses <= 5) GUI.enabled = false;
		// RepeatButton returns true on every GUI pass while held. The lastButtonClick test accepts
		// a step only when more than 0.2 seconds of fixedTime have passed since the last one, so
		// holding a button steps about five times a second.
		if(GUI.RepeatButton(new Rect(createGameRect.width / 2 - 210, 110, 40, 25), "-10") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			chObj.numberOfPasses -= 10;
			if (chObj.numberOfPasses < 5) chObj.numberOfPasses = 5;
			lastButtonClick = Time.fixedTime;
		}
		if (GUI.RepeatButton(new Rect(createGameRect.width / 2 - 165, 110, 25, 25), "-") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			if (chObj.numberOfPasses > 5) chObj.numberOfPasses -= 1;
			lastButtonClick = Time.fixedTime;
		}
		GUI.enabled = true;
		GUI.Label(new Rect(createGameRect.width / 2 - 140, 110, 25, 25), chObj.numberOfPasses.ToString());
		if (chObj.numberOfPasses >= 60) GUI.enabled = false;
		if (GUI.RepeatButton(new Rect(createGameRect.width / 2 - 115, 110, 25, 25), "+") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			if (chObj.numberOfPasses < 60) chObj.numberOfPasses += 1;
			lastButtonClick = Time.fixedTime;
		}
		if (GUI.RepeatButton(new Rect(createGameRect.width / 2 - 85, 110, 40, 25), "+10") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			chObj.numberOfPasses += 10;
			if (chObj.numberOfPasses > 60) chObj.numberOfPasses = 60;
			lastButtonClick = Time.fixedTime;
		}
		GUI.enabled = true;
		
		GUI.Label(new Rect(createGameRect.width / 2 + 25, 90, 200, 30), "Number of minutes");
		// Minutes follow the same 5 to 60 range, clamping and throttle as the passes counter
		// above.
		if (chObj.numberOfMinutes <= 5) GUI.enabled = false;
		if(GUI.RepeatButton(new Rect(createGameRect.width / 2 + 45, 110, 40, 25), "-10") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			chObj.numberOfMinutes -= 10;
			if (chObj.numberOfMinutes < 5) chObj.numberOfMinutes = 5;
			lastButtonClick = Time.fixedTime;
		}
		if (GUI.RepeatButton(new Rect(createGameRect.width / 2 + 90, 110, 25, 25), "-") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			if (chObj.numberOfMinutes > 5) chObj.numberOfMinutes -= 1;
			lastButtonClick = Time.fixedTime;
		}
		GUI.enabled = true;
		GUI.Label(new Rect(createGameRect.width / 2 + 115, 110, 25, 25), chObj.numberOfMinutes.ToString());
		if (chObj.numberOfMinutes >= 60) GUI.enabled = false;
		if (GUI.RepeatButton(new Rect(createGameRect.width / 2 + 140, 110, 25, 25), "+") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			if (chObj.numberOfMinutes < 60) chObj.numberOfMinutes += 1;
			lastButtonClick = Time.fixedTime;
		}
		if (GUI.RepeatButton(new Rect(createGameRect.width / 2 + 170, 110, 40, 25), "+10") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			chObj.numberOfMinutes += 10;
			if (chObj.numberOfMinutes > 60) chObj.numberOfMinutes = 60;
			lastButtonClick = Time.fixedTime;
		}
		
		GUI.enabled = true;
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		if (GUI.Button(new Rect(50, createGameRect.height - 50, 150, 30), "Main Menu")) chObj.activeWindow = 0;
		// Start Server stays greyed out until the connection test has finished and both the nick
		// and the match name are non-empty.
		if (!chObj.doneTesting || chObj.playerNick == String.Empty || chObj.matchName == String.Empty) GUI.enabled = false;
		// Lane count becomes terrainType 2 or 3, and isRanked is 1 unless No is selected.
		if (GUI.Button(new Rect(createGameRect.width - 200, createGameRect.height - 50, 150, 30), "Start Server")) {
			chObj.terrainType = 2;
			if (chObj.toggle3lines) chObj.terrainType = 3;
			
			chObj.isRanked = 1;
			if (chObj.toggleNo) chObj.isRanked = 0;
			
			int guestInt = 0;
			if (chObj.isGuest) guestInt = 1;
			
			// Colon-separated fields: guest flag, nick, passes, minutes, ranked flag, e.g.
			// "0:Nick:30:20:1". JoinGameWindow reads them back by position, so this order must
			// match there.
			var comment = guestInt + ":" + chObj.playerNick + ":" + chObj.numberOfPasses + ":" + chObj.numberOfMinutes + ":" + chObj.isRanked;
			
			// Clients joining from JoinGameWindow pass the same string to Network.Connect.
			Network.incomingPassword = "MULTIPLAYER_PASSWORD_PLACEHOLDER";
			Network.InitializeServer(chObj.playersNo, chObj.serverPort, chObj.useNat);
			// The type name is chObj.gameName plus the lane count, so JoinGameWindow finds 2-lane
			// and 3-lane matches under separate names.
			MasterServer.RegisterHost(chObj.gameName + chObj.terrainType, chObj.matchName, comment);
			chObj.GetComponent("NetworkLevelLoad").enterLobby();
		}
		GUI.enabled = true;
	}
	
	/// <summary>
	/// Lists hosts for the chosen lane count and connects to one. The terrainType set here tells
	/// later code the lane count of the joined match.
	/// </summary>
	public void JoinGameWindow (int id) {
		chObj.linesToolbarInt = GUI.Toolbar(new Rect(joinGameRect.width / 2 - 220, 30, 300, 25), chObj.linesToolbarInt, linesToolbarStrings);
		
		string gameNameGlobal = null;
		
		if (chObj.linesToolbarInt == 0) {
			gameNameGlobal = chObj.gameName + "2";
			chObj.terrainType = 2;
		}
		else if (chObj.linesToolbarInt == 1) {
			gameNameGlobal = chObj.gameName + "3";
			chObj.terrainType = 3;
		}
		
		// A new host list is requested when Refresh is pressed or when two seconds have passed
		// since the last request.
		if (GUI.Button(new Rect(joinGameRect.width - 90, 30, 60, 25), "Refresh") || Time.realtimeSinceStartup > lastHostListRequest + hostListRefreshTimeout) {
			MasterServer.RequestHostList(gameNameGlobal);
			lastHostListRequest = Time.realtimeSinceStartup;
		}
		
		// Switching the lane tab requests the other list right away, without waiting for the
		// timer.
		if (chObj.prevLinesToolbarInt != chObj.linesToolbarInt) {
			MasterServer.RequestHostList(gameNameGlobal);
			lastHostListRequest = Time.realtimeSinceStartup;
		}
		chObj.prevLinesToolbarInt = chObj.linesToolbarInt;
		
		// Returns the most recently received list for the requested type; it can still hold the
		// old tab's hosts until the new reply arrives.
		HostData[] hosts = MasterServer.PollHostList();
		int contrSize = 55;
		// The scroll content is 55 pixels per host, and at least 55 when the list is empty.
		if (hosts.Length > 0) contrSize = hosts.Length * 55;
		
		scrollPosition = GUI.BeginScrollView(new Rect(10, 65, 480, 200), scrollPosition, new Rect(0, 0, 220, contrSize));		
			if (hosts.Length == 0) {
				GUI.skin.label.alignment = TextAnchor.UpperCenter;
				GUI.Label(new Rect(90, 10, 300, 25), "There are currently no games available.");
				GUI.skin.label.alignment = TextAnchor.UpperLeft;
			}
			else {
				int top = 0;
				for (int i = 0; i < hosts.Length; i++) {
					// When chObj.filterNATHosts is set, hosts that use NAT are skipped.
					if (!chObj.filterNATHosts || !hosts[i].useNat) {
						// Splits the comment built in CreateGameWindow: [0] guest flag, [1] nick,
						// [2] passes, [3] minutes, [4] ranked flag. A nick may hold colons itself,
						// so the last three fields are counted from the end.
						string[] hostInfo = hosts[i].comment.ToString().Split(':');
						if (hostInfo.Length > 5) hostInfo = new string[] {hostInfo[0], String.Join(":", hostInfo, 1, hostInfo.Length - 4), hostInfo[hostInfo.Length - 3], hostInfo[hostInfo.Length - 2], hostInfo[hostInfo.Length - 1]};
						int guestFlag, rankedFlag;
						// A host of the same type whose comment is not in this form is not listed.
						if (hostInfo.Length < 5 || !int.TryParse(hostInfo[0], out guestFlag) || !int.TryParse(hostInfo[4], out rankedFlag)) continue;
						
						string isGuestString = String.Empty;
						if (guestFlag == 1) isGuestString = " (guest)";
						
						string isRankedString = "Ranked";
						if (rankedFlag == 0) isRankedString = "Not Ranked";
						
						// Guests see only unranked games; other players see all.
						if (!chObj.isGuest || (chObj.isGuest && rankedFlag == 0)) {
							// The shown limit is the larger of playerLimit and connectedPlayers,
							// so the count never reads as more than full, e.g. 3/2 shows as 3/3.
							string playerLimit = "Players: " + hosts[i].connectedPlayers + "/" + ((hosts[i].playerLimit >= hosts[i].connectedPlayers) ? hosts[i].playerLimit : hosts[i].connectedPlayers);
							GUI.Label(new Rect(0, top, 80, 25), playerLimit);
							GUI.Label(new Rect(200, top, 180, 25), hosts[i].gameName);
							GUI.Label(new Rect(0, top + 16, 200, 50), "Host" + isGuestString + ": " + hostInfo[1]);
							GUI.Label(new Rect(200, top + 16, 150, 50), "Passes: " + hostInfo[2] + ", Minutes: " + hostInfo[3]);
							GUI.Label(new Rect(200, top + 32, 150, 50), isRankedString);
							// The Connect button is drawn only while the game has room, and it is
							// greyed out until the player has a nick.
							if (hosts[i].connectedPlayers < hosts[i].playerLimit) {
								if (chObj.playerNick == String.Empty) GUI.enabled = false;
								if (GUI.Button(new Rect(390, top + 5, 70, 25), "Connect")) {
									Network.Connect(hosts[i].ip, hosts[i].port, "MULTIPLAYER_PASSWORD_PLACEHOLDER");
									chObj.GetComponent("NetworkLevelLoad").enterLobby();
								}
								GUI.enabled = true;
							}
							
							// Only hosts that were drawn move the row position down, so hidden
							// hosts leave no gaps.
							top += 55;
						}
					}
				}
			}
		GUI.EndScrollView();
	}
	
	/// <summary>
	/// Shows fixed text only: the ranked-play requirement and the points for each result.
	/// </summary>
	public void RankedGameInfoWindow (int id) {
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		GUI.Label(new Rect(rankedGameInfoRect.width / 2 - 100, 25, 200, 30), "Requirement");
		GUI.Label(new Rect(rankedGameInfoRect.width / 2 - 100, 40, 200, 30), "Logged in to");
		GUI.Label(new Rect(rankedGameInfoRect.width / 2 - 100, 55, 200, 30), "Kongregate");
		
		GUI.Label(new Rect(rankedGameInfoRect.width / 2 - 100, 90, 200, 30), "Game enter");
		GUI.Label(new Rect(rankedGameInfoRect.width / 2 - 100, 105, 200, 30), "-50 points");
		
		GUI.Label(new Rect(rankedGameInfoRect.width / 2 - 100, 130, 200, 30), "Victory");
		GUI.Label(new Rect(rankedGameInfoRect.width / 2 - 100, 145, 200, 30), "+100 points");
		
		GUI.Label(new Rect(rankedGameInfoRect.width / 2 - 100, 170, 200, 30), "Draw");
		GUI.Label(new Rect(rankedGameInfoRect.width / 2 - 100, 185, 200, 30), "+50 points");
		
		GUI.Label(new Rect(rankedGameInfoRect.width / 2 - 100, 210, 200, 30), "Defeat");
		GUI.Label(new Rect(rankedGameInfoRect.width / 2 - 100, 225, 200, 30), "+25 points");
		
		GUI.Label(new Rect(rankedGameInfoRect.width / 2 - 100, 260, 200, 30), "Player Leaving");
		GUI.Label(new Rect(rankedGameInfoRect.width / 2 - 100, 275, 200, 30), "+0 points");
		
		GUI.Label(new Rect(rankedGameInfoRect.width / 2 - 100, 300, 200, 30), "Opponent Leaving");
		GUI.Label(new Rect(rankedGameInfoRect.width / 2 - 100, 315, 200, 30), "+50 points");
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
	}
	
	/// <summary>
	/// Difficulty toggles choose one of chObj's easy, medium or hard arrays. Its values are shown
	/// read-only, and no counters can be changed here.
	/// </summary>
	public void SinglePlayerWindow (int id) {
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		GUI.Label(new Rect(trainingRect.width / 2 - 200, 50, 200, 25), "Difficulty");
		chObj.toggleEasy = GUI.Toggle(new Rect(trainingRect.width / 2 - 190, 70, 50, 25), chObj.toggleEasy, "easy");
		chObj.toggleMedium = GUI.Toggle(new Rect(trainingRect.width / 2 - 130, 70, 70, 25), chObj.toggleMedium, "medium");
		chObj.toggleHard = GUI.Toggle(new Rect(trainingRect.width / 2 - 50, 70, 50, 25), chObj.toggleHard, "hard");
		
		GUI.Label(new Rect(trainingRect.width / 2 + 30, 50, 200, 25), "Number of lanes");
		chObj.toggle2lines = GUI.Toggle(new Rect(trainingRect.width / 2 + 90, 70, 30, 25), chObj.toggle2lines, "2");
		chObj.toggle3lines = GUI.Toggle(new Rect(trainingRect.width / 2 + 145, 70, 30, 25), chObj.toggle3lines, "3");
		
		GUI.Label(new Rect(trainingRect.width / 2 - 75, 125, 150, 25), "Game end rules");
		GUI.Label(new Rect(trainingRect.width / 2 - 225, 140, 200, 25), "Number of passes");
		
		// When no difficulty toggle is on, this stays null, and the index reads below would fail.
		dynamic difficultyArray = null;
		if (chObj.toggleEasy) {
			difficultyArray = chObj.easy;
			chObj.difficulty = 0;
		}
		else if (chObj.toggleMedium) {
			difficultyArray = chObj.medium;
			chObj.difficulty = 1;
		}
		else if (chObj.toggleHard) {
			difficultyArray = chObj.hard;
			chObj.difficulty = 2;
		}
		
		// Index 0 of the difficulty array is shown under passes, and index 1 under minutes.
		GUI.Label(new Rect(trainingRect.width / 2 - 140, 160, 25, 25), difficultyArray[0].ToString());
		GUI.Label(new Rect(trainingRect.width / 2 + 25, 140, 200, 30), "Number of minutes");
		GUI.Label(new Rect(trainingRect.width / 2 + 115, 160, 25, 25), difficultyArray[1].ToString());
		
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		if (GUI.Button(new Rect(50, trainingRect.height - 50, 150, 30), "Main Menu")) chObj.activeWindow = 0;
		if (GUI.Button(new Rect(trainingRect.width - 200, trainingRect.height - 50, 150, 30), "Start Game")) {
			chObj.terrainType = 2;
			if (chObj.toggle3lines) chObj.terrainType = 3;
			
			chObj.GetComponent("NetworkLevelLoad").inLobby = true;
			// maxConnections 0 and a zero-slot server run the game locally as host, with no room
			// for remote players.
			Network.maxConnections = 0;
			Network.incomingPassword = "SINGLE_PLAYER_PASSWORD_PLACEHOLDER";
			Network.InitializeServer(0, chObj.serverPort, chObj.useNat);
			// The "_single" suffix keeps this host out of the "2" and "3" lists that
			// JoinGameWindow requests.
			MasterServer.RegisterHost(chObj.gameName + "_single", "Single", String.Empty);
			// Arguments follow the same order as in TrainingWindow: opponent name, minutes (index
			// 1), passes (index 0), then a final integer that is 2 here and 0 for training and the
			// tutorial.
			playerInfo.initializeNewGame("Computer", difficultyArray[1], difficultyArray[0], 2);
			chObj.GetComponent("NetworkLevelLoad").startTraining();
		}
	}
	
	/// <summary>
	/// Same lane toggles and 5 to 60 pass and minute counters as CreateGameWindow, but it starts a
	/// local game against "Computer" instead of hosting.
	/// </summary>
	public void TrainingWindow (int id) {
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		GUI.Label(new Rect(trainingRect.width / 2 - 100, 40, 200, 25), "Number of lanes");
		chObj.toggle2lines = GUI.Toggle(new Rect(trainingRect.width / 2 - 40, 60, 30, 25), chObj.toggle2lines, "2");
		chObj.toggle3lines = GUI.Toggle(new Rect(trainingRect.width / 2 + 20, 60, 30, 25), chObj.toggle3lines, "3");
		GUI.Label(new Rect(trainingRect.width / 2 - 75, 95, 150, 25), "Game end rules");
		
		GUI.Label(new Rect(trainingRect.width / 2 - 225, 110, 200, 25), "Number of passes");
		if (chObj.numberOfPasses <= 5) GUI.enabled = false;
		if (GUI.RepeatButton(new Rect(trainingRect.width / 2 - 210, 130, 40, 25), "-10") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			chObj.numberOfPasses -= 10;
			if (chObj.numberOfPasses < 5) chObj.numberOfPasses = 5;
			lastButtonClick = Time.fixedTime;
		}
		if (GUI.RepeatButton(new Rect(trainingRect.width / 2 - 165, 130, 25, 25), "-") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			if (chObj.numberOfPasses > 5) chObj.numberOfPasses -= 1;
			lastButtonClick = Time.fixedTime;
		}
		GUI.enabled = true;
		GUI.Label(new Rect(trainingRect.width / 2 - 140, 130, 25, 25), chObj.numberOfPasses.ToString());
		if (chObj.numberOfPasses >= 60) GUI.enabled = false;
		if (GUI.RepeatButton(new Rect(trainingRect.width / 2 - 115, 130, 25, 25), "+") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			if (chObj.numberOfPasses < 60) chObj.numberOfPasses += 1;
			lastButtonClick = Time.fixedTime;
		}
		if (GUI.RepeatButton(new Rect(trainingRect.width / 2 - 85, 130, 40, 25), "+10") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			chObj.numberOfPasses += 10;
			if (chObj.numberOfPasses > 60) chObj.numberOfPasses = 60;
			lastButtonClick = Time.fixedTime;
		}
		GUI.enabled = true;
		
		GUI.Label(new Rect(trainingRect.width / 2 + 25, 110, 200, 30), "Number of minutes");
		if (chObj.numberOfMinutes <= 5) GUI.enabled = false;
		if(GUI.RepeatButton(new Rect(trainingRect.width / 2 + 45, 130, 40, 25), "-10") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			chObj.numberOfMinutes -= 10;
			if (chObj.numberOfMinutes < 5) chObj.numberOfMinutes = 5;
			lastButtonClick = Time.fixedTime;
		}
		if (GUI.RepeatButton(new Rect(trainingRect.width / 2 + 90, 130, 25, 25), "-") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			if (chObj.numberOfMinutes > 5) chObj.numberOfMinutes -= 1;
			lastButtonClick = Time.fixedTime;
		}
		GUI.enabled = true;
		GUI.Label(new Rect(trainingRect.width / 2 + 115, 130, 25, 25), chObj.numberOfMinutes.ToString());
		if (chObj.numberOfMinutes >= 60) GUI.enabled = false;
		if (GUI.RepeatButton(new Rect(trainingRect.width / 2 + 140, 130, 25, 25), "+") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			if (chObj.numberOfMinutes < 60) chObj.numberOfMinutes += 1;
			lastButtonClick = Time.fixedTime;
		}
		if (GUI.RepeatButton(new Rect(trainingRect.width / 2 + 170, 130, 40, 25), "+10") && !(lastButtonClick + 0.2f >= Time.fixedTime)) {
			chObj.numberOfMinutes += 10;
			if (chObj.numberOfMinutes > 60) chObj.numberOfMinutes = 60;
			lastButtonClick = Time.fixedTime;
		}
		GUI.enabled = true;
		
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		if (GUI.Button(new Rect(50, trainingRect.height - 50, 150, 30), "Main Menu")) chObj.activeWindow = 0;
		if (GUI.Button(new Rect(trainingRect.width - 200, trainingRect.height - 50, 150, 30), "Start Training")) {
			chObj.terrainType = 2;
			if (chObj.toggle3lines) chObj.terrainType = 3;
			// Training always sets difficulty 0, whatever the single-player toggles hold.
			chObj.difficulty = 0;
			
			chObj.GetComponent("NetworkLevelLoad").inLobby = true;
			Network.maxConnections = 0;
			Network.incomingPassword = "TRAINING_PASSWORD_PLACEHOLDER";
			Network.InitializeServer(0, chObj.serverPort, chObj.useNat);
			MasterServer.RegisterHost(chObj.gameName + "_training", "Training", String.Empty);
			// GetComponent on a component looks at its own GameObject, so these calls reach the
			// same ConnectionHandler as chObj.
			playerInfo.initializeNewGame("Computer", chObj.GetComponent("ConnectionHandler").numberOfMinutes, chObj.GetComponent("ConnectionHandler").numberOfPasses, 0);
			chObj.GetComponent("NetworkLevelLoad").startTraining();
		}
	}
	
	/// <summary>
	/// Both entry points to learning: the tutorial game and the handbook. Main Menu leads back to
	/// screen 0.
	/// </summary>
	public void TutorialWindow (int id) {
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		GUI.Label(new Rect(10, 30, tutorialRect.width - 20, 25), "Learn basic rules of the game and how to play.");
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		if (GUI.Button(new Rect(tutorialRect.width / 2 - 75, 60, 150, 30), "Start Tutorial")) {
			startTutorial();
		}
		
		GUI.skin.label.alignment = TextAnchor.UpperCenter;
		GUI.Label(new Rect(10, 120, tutorialRect.width - 20, 25), "Read about towers and minions available in the game.");
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		if (GUI.Button(new Rect(tutorialRect.width / 2 - 75, 150, 150, 30), "Summoner's Handbook")) {
			// Every visit to the handbook starts again at its first page.
			handbookPage = 0;
			chObj.activeWindow = 5;
		}
		
		if (GUI.Button(new Rect(tutorialRect.width / 2 - 75, tutorialRect.height - 50, 150, 30), "Main Menu")) chObj.activeWindow = 0;
	}
	
	/// <summary>
	/// Draws the current page. The arrows wrap around, so "&lt;" on page 1 goes to page 12 and
	/// "&gt;" on page 12 goes to page 1.
	/// </summary>
	public void HandbookWindow (int id) {
		object[] page = (object[])handbookText[handbookPage];
		// Pages with no picture use the full width for text; pages with one put the picture at the
		// left and move the text to its right.
		if (page[1] == null) {
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.Label(new Rect(10, 30, tutorialRect.width - 20, 190), (string)page[0]);
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
		}
		else {
			GUI.Box(new Rect(15, 80, 80, 80), (Texture)page[1]);
			
			GUI.skin.label.alignment = TextAnchor.MiddleCenter;
			GUI.Label(new Rect(100, 30, tutorialRect.width - 115, 190), (string)page[0]);
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
		}
		
		if (GUI.Button(new Rect(handbookRect.width - 150, handbookRect.height - 50, 30, 30), "<")) {
			if (handbookPage == 0) handbookPage = handbookText.length - 1;
			else handbookPage--;
		}
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.Label(new Rect(handbookRect.width - 120, handbookRect.height - 50, 60, 30), (handbookPage + 1) + "/" + handbookText.length);
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		if (GUI.Button(new Rect(handbookRect.width - 60, handbookRect.height - 50, 30, 30), ">")) {
			if (handbookPage == handbookText.length - 1) handbookPage = 0;
			else handbookPage++;
		}
		
		// Returns to the tutorial screen (3), the only place that opens the handbook.
		if (GUI.Button(new Rect(30, handbookRect.height - 50, 150, 30), "Go Back")) chObj.activeWindow = 3;
	}
	
	/// <summary>
	/// Starts a local tutorial game the same way training does, under the "_tutorial" type name.
	/// </summary>
	public void startTutorial () {
		chObj.GetComponent("NetworkLevelLoad").inLobby = true;
		Network.maxConnections = 0;
		Network.incomingPassword = "TUTORIAL_PASSWORD_PLACEHOLDER";
		Network.InitializeServer(0, chObj.serverPort, chObj.useNat);
		MasterServer.RegisterHost(chObj.gameName + "_tutorial", "Tutorial", String.Empty);
		// Passes, minutes and lanes are fixed at 30, 30 and 2 before initializeNewGame reads them
		// back. This also overwrites the values the player set in the other windows.
		chObj.numberOfMinutes = 30;
		chObj.numberOfPasses = 30;
		chObj.terrainType = 2;
		playerInfo.initializeNewGame("Tutor", chObj.GetComponent("ConnectionHandler").numberOfMinutes, chObj.GetComponent("ConnectionHandler").numberOfPasses, 0);
		chObj.GetComponent("NetworkLevelLoad").startTutorial();
	}
	
	/// <summary>
	/// Shows gameName and version above the credits text, with a button back to the main menu.
	/// </summary>
	public void AboutWindow (int id) {
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		GUI.Label(new Rect(10, 20, tutorialRect.width - 20, 260), gameName +" v."+ version + 
																	"\n\nImplementation\nAlex Carter" +
																	"\n\nGame Design and 3D Models\nSam Morgan" +
																	"\n\nConcept Arts and 2D Graphics\nRobin Hale" +
																	"\n\nSpecial thanks to\nTester1\tTester2\tTester3\tTester4\tTester5\nTester6\tTester7\tTester8\tTester9");
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		
		if (GUI.Button(new Rect(aboutRect.width / 2 - 75, aboutRect.height - 50, 150, 30), "Main Menu")) chObj.activeWindow = 0;
	}
	
	/// <summary>
	/// Shows a wait message until chObj.doneTesting is set, then chObj.testMessage. The same flag
	/// also enables Start Server in CreateGameWindow.
	/// </summary>
	public void ConnectionInfoWindow (int id) {
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		string statusMessage = "Please wait.\nConnection test\nin progress...";
		if (chObj.doneTesting) {
			statusMessage = chObj.testMessage;
		}
		
		GUI.Label(new Rect(10, 20, connectionInfoRect.width - 20, connectionInfoRect.height - 20), statusMessage);
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
	}
}
