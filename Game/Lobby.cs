using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class Lobby : MonoBehaviour
{
    public GUISkin mySkin; //reference to GUI SKin, used to define a consistent look to all the windows

    //Kongregate stats names
    private string statsMinionsPasses = "Minions Passes"; 
    private string statsEarnedGold = "Earned Gold"; 
    private string statsReleasedMinions = "Released Minions"; 
    private string statsKilledMinions = "Killed Minions";
    private string statsBuiltTowers = "Built Towers"; 
    private string statsTowersUpgrades = "Towers Upgrades"; 
    private string statsEasyLevel = "Easy Level Win"; 
    private string statsMediumLevel = "Medium Level Win"; 
    private string statsHardLevel = "Hard Level Win"; 
    private string statsSinglePlayer2Lanes = "Single Player - 2 Lanes"; 
    private string statsSinglePlayer3Lanes = "Single Player - 3 Lanes";

    //Opponent info
    private string opponentName = "None";
    private object opponentNetworkPlayer = null;
    
    //Object references
    private dynamic prevPlayerName;
    private dynamic chObj;
    private dynamic playerInfo;

    /// <summary>
    /// The window is chosen from outside through setWindow. It stays -1 until then, so OnGUI draws
    /// nothing.
    /// </summary>
    private int windowNo = -1; //-1 not set (no window); 0 - Lobby; 1 - Stats; 2 - opponent disconnected
    /// <summary>
    /// All three windows share this rect. Dragging one moves the others too, because GUI.Window
    /// returns the new position.
    /// </summary>
    private Rect lobbyRect = new Rect(150, 160, 500, 280); //Rect for all the windows
    private bool resultSubmitted; // has the score been already submited
    private bool statsSubmitted; // have stats been already submitted
    private int finalScore = -1; //Player's final score

    //Callback when Level has been loaded
    public void OnNetworkLoadedLevel(){
        // Only the client starts the nick exchange. The host answers inside setOpponentNick.
        if (Network.isClient)
            networkView.RPC("setOpponentNick", RPCMode.Server, Network.player, ((dynamic)GameObject.Find("ConnectionHandler").GetComponent("ConnectionHandler")).playerNick); //send Player's info to host
    }

    public void Awake() {
        // These lookups run once and are reused. The ConnectionHandler and Player objects must
        // already exist in the scene when Awake runs.
        chObj = GameObject.Find("ConnectionHandler");
        playerInfo = GameObject.Find("Player").GetComponent("PlayerInfo");
        prevPlayerName = chObj.GetComponent("ConnectionHandler").playerNick;
        resultSubmitted = false;
        statsSubmitted = false;
    }

    public void Update () {
        //check for player's nick update
        if (chObj.GetComponent("ConnectionHandler").playerNick != prevPlayerName){ //update second player's nick
            // When the local nick changes, the new one is sent to the other side, and the cached
            // copy is updated so it is sent only once.
            networkView.RPC("setOpponentNick", RPCMode.Others, Network.player, chObj.GetComponent("ConnectionHandler").playerNick);
            prevPlayerName = chObj.GetComponent("ConnectionHandler").playerNick;
        }
    }

    public void OnGUI() {
        GUI.skin = mySkin; //equip the custom skin SKin to all GUI elements

        // All cases use window id 0, since only one window is shown at a time.
        switch (windowNo){ //draw one of the default avilable windows
            case 0:
                lobbyRect = GUI.Window(0, lobbyRect, LobbyWindow, "Lobby"); //lobby window
                break;
            case 1:
                lobbyRect = GUI.Window(0, lobbyRect, StatsWindow, "Game Results"); //game stats
                break;
            case 2:
                lobbyRect = GUI.Window(0, lobbyRect, DisconnectedWindow, "Game Results"); //when the second client disconnected
                break;
        }
    }

    public void LobbyWindow (int id) {
        //show opponent's name 
        GUI.skin.label.alignment = TextAnchor.UpperCenter;
        // The opponent label is shown only while a connection exists, so a kicked or departed
        // opponent's name goes away.
        if (Network.connections.Length > 0) //update opponent's nick if any opponent have joined
            GUI.Label (new Rect (lobbyRect.width/2-150, 30, 300, 25), "Opponent: "+opponentName);

        //go to main options
        GUI.skin.label.alignment = TextAnchor.UpperLeft;
        if (Network.isServer){ //for hosts
            if (Network.connections.Length > 0){ //only if the 2nd player is present
                if (GUI.Button (new Rect (lobbyRect.width/2-100, 60, 200, 30), "Kick Out Opponent")){ //kick him out
                    // opponentNetworkPlayer is filled in by setOpponentNick; before that the only
                    // connection is the opponent's. It is cleared right after the kick, together
                    // with the shown name.
                    Network.CloseConnection(opponentNetworkPlayer != null ? (NetworkPlayer)opponentNetworkPlayer : Network.connections[0], true);
                    opponentName = "None";
                    opponentNetworkPlayer = null;
                }

                //start the game
                if (GUI.Button (new Rect (lobbyRect.width/2-100, lobbyRect.height/2-5, 200, 50), "Start Game")){
                    // Setting the limit to zero keeps anyone else from joining once the match
                    // starts. The current opponent stays connected.
                    Network.maxConnections = 0; //disallow more connections in future
                    playerInfo.initializeNewGame(opponentName, chObj.GetComponent("ConnectionHandler").numberOfMinutes, chObj.GetComponent("ConnectionHandler").numberOfPasses, chObj.GetComponent("ConnectionHandler").isRanked); //initialize the game
                    chObj.GetComponent("NetworkLevelLoad").startGame();    //load the game world
                }
            }else{ //waiting until the other player connects
                GUI.skin.label.alignment = TextAnchor.MiddleCenter;
                GUI.Label (new Rect (lobbyRect.width/2-150, lobbyRect.height/2-15, 300, 30), "Waiting for second player...");
                GUI.skin.label.alignment = TextAnchor.UpperLeft;
            }
        }else if (Network.isClient){
            GUI.skin.label.alignment = TextAnchor.MiddleCenter; //for non host player
            GUI.Label (new Rect (lobbyRect.width/2-150, lobbyRect.height/2-15, 300, 30), "Waiting for host to accept the game...");
            GUI.skin.label.alignment = TextAnchor.UpperLeft;
        }

        // Both sides can leave from here. Unregistering covers the host's listing in the master
        // server.
        if (GUI.Button (new Rect (lobbyRect.width/2-100, lobbyRect.height-50, 200, 30), "Leave Lobby")){ //exit the game
            Network.Disconnect(); //Disconnect from the game
            MasterServer.UnregisterHost(); //Unregister Host (if it was any)
        }
    }

    public void StatsWindow(int id){ //show game stats
        GUI.skin.label.alignment = TextAnchor.UpperCenter;
        // The value -1 marks a score that is not yet computed. OnGUI calls this window several
        // times per frame, so the score is worked out only once and then reused.
        if (finalScore == -1){
            //calculate score
            dynamic passesFactor = playerInfo.passesPlayer+playerInfo.numberOfPasses-playerInfo.passesEnemy+1;
            // A negative time left is clamped to zero so it cannot lower the gold factor. This
            // writes back into playerInfo.
            if (playerInfo.timeLeft < 0) playerInfo.timeLeft = 0;
            dynamic goldFactor = playerInfo.goldEarnedPlayer+playerInfo.timeLeft;
            // Worked example: 5 own passes, 10 allowed passes and 3 enemy passes give a passes
            // factor of 13. Gold of 200 plus 40 seconds left gives 240. Difficulty 1 doubles the
            // result, so the score is 13*240*2 = 6240.
            finalScore = UnityBuiltins.parseInt(passesFactor*goldFactor*(playerInfo.difficultyLevel+1));
        }

        GUI.Label (new Rect (lobbyRect.width/2-220, 30, 200, 25), playerInfo.playerName); //player's nick
        GUI.Label (new Rect (lobbyRect.width/2+20, 30, 200, 25), playerInfo.opponentName); // opponent's nick

        GUI.Label (new Rect (lobbyRect.width/2-100, 50, 200, 25), "Minions Passes");
        GUI.Label (new Rect (lobbyRect.width/2-220, 50, 200, 25), playerInfo.passesPlayer.ToString());
        GUI.Label (new Rect (lobbyRect.width/2+20, 50, 200, 25), playerInfo.passesEnemy.ToString());

        GUI.Label (new Rect (lobbyRect.width/2-100, 70, 200, 25), "Earned Gold");
        GUI.Label (new Rect (lobbyRect.width/2-220, 70, 200, 25), playerInfo.goldEarnedPlayer.ToString("0.00"));
        GUI.Label (new Rect (lobbyRect.width/2+20, 70, 200, 25), playerInfo.goldEarnedEnemy.ToString("0.00"));
        
        GUI.Label (new Rect (lobbyRect.width/2-100, 90, 200, 25), "Released Minions");
        GUI.Label (new Rect (lobbyRect.width/2-220, 90, 200, 25), playerInfo.minionsProducedPlayer.ToString());
        GUI.Label (new Rect (lobbyRect.width/2+20, 90, 200, 25), playerInfo.minionsProducedEnemy.ToString());
        
        GUI.Label (new Rect (lobbyRect.width/2-100, 110, 200, 25), "Killed Minions");
        GUI.Label (new Rect (lobbyRect.width/2-220, 110, 200, 25), playerInfo.minionsKilledPlayer.ToString());
        GUI.Label (new Rect (lobbyRect.width/2+20, 110, 200, 25), playerInfo.minionsKilledEnemy.ToString());
        
        GUI.Label (new Rect (lobbyRect.width/2-100, 130, 200, 25), "Built Towers");
        GUI.Label (new Rect (lobbyRect.width/2-220, 130, 200, 25), playerInfo.towersBuildPlayer.ToString());
        GUI.Label (new Rect (lobbyRect.width/2+20, 130, 200, 25), playerInfo.towersBuildEnemy.ToString());
        
        GUI.Label (new Rect (lobbyRect.width/2-100, 150, 200, 25), "Towers Upgrades");
        GUI.Label (new Rect (lobbyRect.width/2-220, 150, 200, 25), playerInfo.towersUpgradesPlayer.ToString());
        GUI.Label (new Rect (lobbyRect.width/2+20, 150, 200, 25), playerInfo.towersUpgradesEnemy.ToString());

        string gameResult = "Draw!"; //calculate who has won the game
        // The winner is decided by minion passes alone. Equal passes count as a draw.
        if (playerInfo.passesPlayer > playerInfo.passesEnemy) gameResult = "You won!"; 
        else if (playerInfo.passesPlayer < playerInfo.passesEnemy) gameResult = "You lost!";
        GUI.Label (new Rect (lobbyRect.width/2-150, 180, 300, 25), gameResult); //display whether player won the game on the GUI
        
        if (!playerInfo.isGuest && chObj.GetComponent("ConnectionHandler").isKongregate){
            // OnGUI repeats every frame, so statsSubmitted makes sure each stat is sent to the
            // portal only once per results screen.
            if (playerInfo.isRanked > 0 && !statsSubmitted){ //update stats in Kongregate
                Application.ExternalCall("kongregate.stats.submit", statsMinionsPasses, playerInfo.passesPlayer); //update Minions Passed statistics
                // Gold is a fractional value, as the "0.00" display shows, so it is turned into an
                // integer before it is submitted.
                Application.ExternalCall("kongregate.stats.submit", statsEarnedGold, UnityBuiltins.parseInt(playerInfo.goldEarnedPlayer)); //update Earned Gold statistics
                Application.ExternalCall("kongregate.stats.submit", statsReleasedMinions, playerInfo.minionsProducedPlayer); //update Released Minions statistics
                Application.ExternalCall("kongregate.stats.submit", statsKilledMinions, playerInfo.minionsKilledPlayer); //update Killed Minions statistics
                Application.ExternalCall("kongregate.stats.submit", statsBuiltTowers, playerInfo.towersBuildPlayer); //update Built Towers statistics
                Application.ExternalCall("kongregate.stats.submit", statsTowersUpgrades, playerInfo.towersUpgradesPlayer); //update Towers Upgrades statistics
                statsSubmitted = true;
            }
            
            if (playerInfo.isRanked == 1){ //calculate ranked result
                object points = null; //calculate appropriate number of points
                // A win is worth 100 points, a loss 25 and a draw 50.
                if (playerInfo.passesPlayer > playerInfo.passesEnemy) points = 100;
                else if (playerInfo.passesPlayer < playerInfo.passesEnemy) points = 25;
                else points = 50;
                // The points label is redrawn every frame, but resultSubmitted lets the ranked
                // points be sent only once.
                if (!resultSubmitted){ //if the result has not been submitted yet
                    Application.ExternalCall("kongregate.stats.submit", playerInfo.statsName, points); //submit to Kongregate #1 ELO season stats;
                    resultSubmitted = true;
                }
                GUI.Label (new Rect (lobbyRect.width/2-150, 195, 300, 30), "You have received "+points+" points.");
            }else if (playerInfo.isRanked == 2 && !resultSubmitted){
                if (playerInfo.passesPlayer > playerInfo.passesEnemy){ //update single player statistics maps victories statistics
                    dynamic difficultyLevel = chObj.GetComponent("ConnectionHandler").difficulty; //update appropriate statistics value
                    // A win is recorded only for difficulties 0 to 2. Any other value sends
                    // nothing.
                    if (difficultyLevel == 0) Application.ExternalCall("kongregate.stats.submit", statsEasyLevel, 1);
                    else if (difficultyLevel == 1) Application.ExternalCall("kongregate.stats.submit", statsMediumLevel, 1);
                    else if (difficultyLevel == 2) Application.ExternalCall("kongregate.stats.submit", statsHardLevel, 1);
                }
                // Only terrain types 2 and 3 have a highscore stat. Other maps submit nothing
                // here, but resultSubmitted is still set, so no retry happens.
                if (chObj.GetComponent("ConnectionHandler").terrainType == 2) //update single player statistics with appropriate map
                    Application.ExternalCall("kongregate.stats.submit", statsSinglePlayer2Lanes, finalScore); //in single player game update 2 lanes map highscore
                else if (chObj.GetComponent("ConnectionHandler").terrainType == 3)
                    Application.ExternalCall("kongregate.stats.submit", statsSinglePlayer3Lanes, finalScore); //in single player game update 3 lanes map highscore
                resultSubmitted = true;
            }
        }
        // The score line appears for single player games even when nothing is sent to the portal.
        if (playerInfo.isRanked == 2) //for single player games show user's score
            GUI.Label (new Rect (lobbyRect.width/2-200, 195, 400, 30), "Your final score is "+finalScore+" points.");

        GUI.skin.label.alignment = TextAnchor.UpperLeft;
        if (GUI.Button (new Rect (lobbyRect.width/2-100, lobbyRect.height-50, 200, 30), "Exit")){
            Network.Disconnect(); //Disconnect from the game
            MasterServer.UnregisterHost(); //Unregister Host (if it was any)
            chObj.GetComponent("NetworkLevelLoad").enterMainMenu();
        }
    }

    public void DisconnectedWindow (int id) { //used when the second player decides to leave the game
        GUI.skin.label.alignment = TextAnchor.UpperCenter;
        // The message and the submission wait until the last connection is really gone.
        if (Network.connections.Length == 0){ //notify the user about 2nd player's disconnect
            GUI.Label (new Rect (lobbyRect.width/2-150, 40, 300, 25), "Second player has disconnected.");

            // When an opponent leaves a ranked game, it is scored the same as a draw: 50 points.
            if (playerInfo.isRanked == 1 && !playerInfo.isGuest && chObj.GetComponent("ConnectionHandler").isKongregate){ //upload ranked result to the Kongregate server (stats)
                if (!resultSubmitted){
                    Application.ExternalCall("kongregate.stats.submit", playerInfo.statsName, 50); //submit Kongregate #1 ELO season stats;
                    resultSubmitted = true;
                }
                GUI.Label (new Rect (lobbyRect.width/2-150, lobbyRect.height/2-15, 300, 30), "You have received 50 points.");
            }
        }
        GUI.skin.label.alignment = TextAnchor.UpperLeft;
        
        // Here Exit also returns to the main menu, which the lobby's leave button does not do
        // itself.
        if (GUI.Button (new Rect (lobbyRect.width/2-100, lobbyRect.height-50, 200, 30), "Exit")){ //the only button which if left to shut down the network game (because the second player has already disconnected)
            Network.Disconnect();
            MasterServer.UnregisterHost();
            chObj.GetComponent("NetworkLevelLoad").enterMainMenu();
        }
    }

    public void setWindow(int no){ //change the window displayed in OnGUI calls
        windowNo = no;
    }

    [RPC]
    public void setOpponentNick(NetworkPlayer np, string n){ //used to set both sides of the player's nicks
        opponentName = n; //called after second player has connected
        opponentNetworkPlayer = np;
        // Only the host answers, so the exchange stops after one round trip: the client's call
        // reaches the host, which replies, and the client's copy of this method sends nothing
        // further.
        if (Network.isServer) networkView.RPC("setOpponentNick", RPCMode.Others, Network.player, ((dynamic)GameObject.Find("ConnectionHandler").GetComponent("ConnectionHandler")).playerNick); //send host's nick back to the other player
    }
}
