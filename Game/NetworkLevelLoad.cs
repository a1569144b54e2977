using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Keeps one scene-switching object alive across every level load; LoadLevel arrives as an RPC, so
/// the NetworkView is required.
/// </summary>
[RequireComponent(typeof(NetworkView))]
[System.Serializable]
public class NetworkLevelLoad : MonoBehaviour
{

	string disconnectedLevel = "empty_menu";
	string lobbyLevel = "lobby";
	string gameLevel = "game";
	string trainingLevel = "training";
	string tutorialLevel = "tutorial";

	int lastLevelPrefix = 0;
	public bool inLobby = false;
	public bool inGame = false;
	public bool inLobbyStats = false;
	
	bool levelLoaded = false;
	
	public void Awake()
	{
		DontDestroyOnLoad(this);
		// Group 1 keeps this object's RPCs apart from the level objects that send on channel 0,
		// which LoadLevel pauses while a scene loads.
		networkView.group = 1;
		Application.LoadLevel(disconnectedLevel);
	}
	
	public void OnGUI()
	{
		// Runs every GUI pass, but inLobby makes it fire once: the first time this peer is a
		// connected server it pulls everyone into the lobby.
		if(Network.isServer && Network.peerType != NetworkPeerType.Disconnected && !inLobby)
		{
			// AllBuffered replays the call to clients that join later, so they land in the lobby
			// too.
			networkView.RPC("LoadLevel", RPCMode.AllBuffered, lobbyLevel, lastLevelPrefix + 1, 0);
			inLobby = true;
		}
	}
	
	public void resetValues()
	{
		inLobby = false;
		inGame = false;
		inLobbyStats = false;
	}
	
	public void enterMainMenu()
	{
		Application.LoadLevel(disconnectedLevel);
	}
	
	public void enterLobby()
	{
		if(Network.isServer && Network.peerType != NetworkPeerType.Disconnected)
		networkView.RPC("LoadLevel", RPCMode.AllBuffered, lobbyLevel, lastLevelPrefix + 1, 0);
		inLobby = true;
		inGame = false;
		inLobbyStats = false;
	}
	
	public void startGame()
	{
		// Sent with All rather than AllBuffered, so a client joining mid-match does not get this
		// load replayed.
		networkView.RPC("LoadLevel", RPCMode.All, gameLevel, lastLevelPrefix + 1, 2);
	}
	
	// The new buffered load replaces the earlier ones, so a client joining later replays only it.
	public void endGame()
	{
		if(inGame)
		{
			Network.RemoveRPCs(networkView.viewID);
			networkView.RPC("LoadLevel", RPCMode.AllBuffered, lobbyLevel, lastLevelPrefix + 1, 1);
		}
	}
	
	public void disconnected()
	{
		if(inGame)
		{
			Network.RemoveRPCs(networkView.viewID);
			networkView.RPC("LoadLevel", RPCMode.AllBuffered, lobbyLevel, lastLevelPrefix + 1, 3);
		}
	}
	
	public void startTraining()
	{
		Application.LoadLevel(trainingLevel);
		inGame = true;
	}
	
	public void startTutorial()
	{
		Application.LoadLevel(tutorialLevel);
		inGame = true;
	}
	
	[RPC]
	public IEnumerator LoadLevel(string level, int levelPrefix, int viewStats)
	{
		lastLevelPrefix = levelPrefix;
		
		// There is no reason to send any more data over the network on the default channel,
		// because we are about to load the level, thus all those objects will get deleted anyway
		Network.SetSendingEnabled(0, false);		
		
		// We need to stop receiving because first the level must be loaded first.
		// Once the level is loaded, rpc's and other state update attached to objects in the level are allowed to fire
		Network.isMessageQueueRunning = false;
		
		// All network views loaded from a level will get a prefix into their NetworkViewID.
		// This will prevent old updates from clients leaking into a newly created scene.
		Network.SetLevelPrefix(levelPrefix);
		Application.LoadLevel(level);
		// Waits two frames so the new scene's objects, including "Lobby", exist before messages
		// resume and Find runs.
		yield return null;
		yield return null;
		
		// Allow receiving data again
		Network.isMessageQueueRunning = true;
		// Now the level has been loaded and we can start sending out data to clients
		Network.SetSendingEnabled(0, true);
		
		if(viewStats == 0)
		{
			GameObject.Find("Lobby").SendMessage("OnNetworkLoadedLevel");
			GameObject.Find("Lobby").SendMessage("setWindow", 0);
			inLobbyStats = false;
		}
		else if(viewStats == 1)
		{
			GameObject.Find("Lobby").SendMessage("setWindow", 1);
			inLobbyStats = true;
			inGame = false;
		}
		else if(viewStats == 2)
		{
			inGame = true;
			inLobbyStats = false;
		}
		else if(viewStats == 3)
		{
			GameObject.Find("Lobby").SendMessage("setWindow", 2);
			inLobbyStats = true;
			inGame = false;
		}
		
		levelLoaded = true;
	}
	
	public IEnumerator OnDisconnectedFromServer(NetworkDisconnection info)
	{
		// A lost connection, or any drop outside a match or results screen, goes back to the menu;
		// a drop in a match shows results window 2 in the lobby.
		if (info == NetworkDisconnection.LostConnection || (!inLobbyStats && !inGame))
			Application.LoadLevel(disconnectedLevel);
		else if(inGame)
		{
			Application.LoadLevel(lobbyLevel);
			yield return null;
			yield return null;
			
			GameObject.Find("Lobby").SendMessage("setWindow", 2);
		}
	}
	
	/// <summary>
	/// On the server, a leaving player ends a running match with results window 2 for everyone
	/// left.
	/// </summary>
	public void OnPlayerDisconnected(NetworkPlayer player)
	{
		disconnected();
	}

}
