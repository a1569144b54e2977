/*
 * Keeps per-match state for a networked game: points, pass counts, time limit and end-of-match
 * statistics for both sides. Once the level loader reports inGame, Update runs a ready handshake:
 * levels 3 and 4 are ready at once, while in level 5 the server sends sendReady, the client
 * answers with confirmReady, and both record a start time. After that the server counts down,
 * resends elapsed time every ten seconds and, when time runs out or either side reaches the pass
 * limit, pushes final statistics to the other side and calls endGame on the loader. Leaving the
 * game outside the lobby stats screen resets everything.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class PlayerInfo : MonoBehaviour {
	public string statsName = "Summoners Ranking";
	public object playerName;
	public object opponentName;
	public object isGuest;
	public object isRanked;
	public float playerPoints = 200f;
	public float enemyPoints = 200f;
	public int playerId = 1;
	public int passesPlayer;
	public int passesEnemy;
	public int numberOfPasses = 10;
	public int numberOfMinutes = 10;
	object chObj;
	object levelLoader;
	float gameTime;
	float prevGameTime;
	float gameStartTime;
	public int timeLeft;
	public bool minionResetStatic;
	public bool towerResetStatic;
	public bool resetEnemyMinionsCounter;
	public bool disconnectConfirmation;
	public bool ready;
	public bool readySent;
	bool gameEnd;
	public int difficultyLevel;
	public int minionsProducedPlayer;
	public int minionsProducedEnemy;
	public int minionsKilledPlayer;
	public int minionsKilledEnemy;
	public float goldEarnedPlayer;
	public float goldEarnedEnemy;
	public int towersBuildPlayer;
	public int towersBuildEnemy;
	public int towersUpgradesPlayer;
	public int towersUpgradesEnemy;

	public virtual void Start() {
		this.ready = false;
		this.chObj = GameObject.Find("ConnectionHandler");
		this.levelLoader = (this.chObj as GameObject).GetComponent("NetworkLevelLoad");
	}

	public virtual void Update() {
		if (RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(this.levelLoader, "inGame"))) {
			if (!this.ready) {
				int level = Application.loadedLevel;
				// Levels 3 and 4 skip the handshake, so their start time is the one set in
				// initializeNewGame.
				if (level == 3 || level == 4) {
					this.ready = true;
				} else if (Network.isServer && !this.readySent && level == 5) {
					this.networkView.RPC("sendReady", RPCMode.Others, new object[0]);
					this.readySent = true;
				} else if (Network.isClient && this.readySent && level == 5) {
					this.networkView.RPC("confirmReady", RPCMode.Others, new object[0]);
					this.gameStartTime = Time.fixedTime;
					this.ready = true;
					this.readySent = false;
				}
			} else {
				// Example: start at fixedTime 100.0, now 125.7, gives gameTime 25; with 10 minutes
				// timeLeft is 600 - 25 = 575.
				this.gameTime = Mathf.Floor(Time.fixedTime - this.gameStartTime);
				this.timeLeft = UnityBuiltins.parseInt(this.numberOfMinutes * 60 - this.gameTime);
				if (Network.isServer) {
					// Update runs many frames within one floored second, so comparing with
					// prevGameTime sends a single sync for each multiple of ten, including 0.
					if (this.gameTime % 10 == 0 && this.prevGameTime != this.gameTime) this.networkView.RPC("synchronizeTime", RPCMode.Others, this.gameTime);
					this.prevGameTime = this.gameTime;
					// gameEnd stops the results and endGame from being sent again on every later
					// frame while the end condition still holds.
					if (this.timeLeft <= 0 || this.passesPlayer >= this.numberOfPasses || this.passesEnemy >= this.numberOfPasses) {
						if (!this.gameEnd) {
							// Enemy and player values are passed in swapped order, so on the
							// receiving side the "Player" fields hold that side's own figures.
							this.networkView.RPC("synchronizeResults", RPCMode.Others, this.minionsProducedEnemy, this.minionsProducedPlayer, this.minionsKilledEnemy, this.minionsKilledPlayer, this.goldEarnedEnemy, this.goldEarnedPlayer, this.towersBuildEnemy, this.towersBuildPlayer, this.towersUpgradesEnemy, this.towersUpgradesPlayer, this.timeLeft);
							UnityRuntimeServices.Invoke(this.levelLoader, "endGame", new object[0], typeof(MonoBehaviour));
							this.gameEnd = true;
						}
					}
				}
			}
		} else if (this.ready || this.readySent) if (!RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(this.levelLoader, "inLobbyStats"))) resetValues();
	}

	/// <summary>
	/// gameEnd is not cleared here; initializeNewGame clears it after calling this.
	/// </summary>
	public virtual void resetValues() {
		this.playerPoints = 200f;
		this.enemyPoints = 200f;
		this.playerId = 1;
		this.passesPlayer = 0;
		this.passesEnemy = 0;
		this.numberOfPasses = 10;
		this.numberOfMinutes = 10;
		this.gameTime = 0;
		this.prevGameTime = 0;
		this.gameStartTime = 0;
		this.difficultyLevel = 0;
		this.minionsProducedPlayer = 0;
		this.minionsProducedEnemy = 0;
		this.minionsKilledPlayer = 0;
		this.minionsKilledEnemy = 0;
		this.goldEarnedPlayer = 0;
		this.goldEarnedEnemy = 0;
		this.towersBuildPlayer = 0;
		this.towersBuildEnemy = 0;
		this.towersUpgradesPlayer = 0;
		this.towersUpgradesEnemy = 0;
		this.minionResetStatic = true;
		this.towerResetStatic = true;
		this.resetEnemyMinionsCounter = true;
		this.readySent = false;
		this.ready = false;
	}

	[RPC]
	public virtual void initializeNewGame(string oName, int minutes, int passes, int ranked) {
		this.resetValues();
		this.playerName = UnityRuntimeServices.GetProperty((this.chObj as GameObject).GetComponent("ConnectionHandler"), "playerNick");
		this.isGuest = UnityRuntimeServices.GetProperty((this.chObj as GameObject).GetComponent("ConnectionHandler"), "isGuest");
		this.isRanked = ranked;
		if (RuntimeServices.EqualityOperator(this.isRanked, 2)) this.difficultyLevel = RuntimeServices.UnboxInt32(UnityRuntimeServices.GetProperty((this.chObj as GameObject).GetComponent("ConnectionHandler"), "difficulty"));
		else this.difficultyLevel = 0;
		this.opponentName = oName;
		if (Network.isServer) {
			this.playerId = 1;
			this.networkView.RPC("initializeNewGame", RPCMode.Others, this.playerName, minutes, passes, ranked);
		} else this.playerId = 2;
		if (RuntimeServices.EqualityOperator(this.isRanked, 1) && !RuntimeServices.ToBool(this.isGuest) && RuntimeServices.ToBool(UnityRuntimeServices.GetProperty((this.chObj as GameObject).GetComponent("ConnectionHandler"), "isKongregate"))) Application.ExternalCall("kongregate.stats.submit", this.statsName, -50);
		this.gameStartTime = Time.fixedTime;
		this.numberOfMinutes = minutes;
		this.numberOfPasses = passes;
		this.gameEnd = false;
	}

	[RPC]
	public virtual void sendReady() {this.readySent = true;}

	[RPC]
	public virtual void confirmReady() {
		this.gameStartTime = Time.fixedTime;
		this.ready = true;
	}

	[RPC]
	public virtual void synchronizeTime(float t) {this.gameStartTime = Time.fixedTime - t;}

	[RPC]
	public virtual void synchronizeResults(int mpp, int mpe, int mkp, int mke, float gep, float gee, int tbp, int tbe, int tup, int tue, int tl) {
		this.minionsProducedPlayer = mpp;
		this.minionsProducedEnemy = mpe;
		this.minionsKilledPlayer = mkp;
		this.minionsKilledEnemy = mke;
		this.goldEarnedPlayer = gep;
		this.goldEarnedEnemy = gee;
		this.towersBuildPlayer = tbp;
		this.towersBuildEnemy = tbe;
		this.towersUpgradesPlayer = tup;
		this.towersUpgradesEnemy = tue;
		this.timeLeft = tl;
	}

	/// <summary>
	/// Negative amounts lower points without touching goldEarnedPlayer; only positive ones count as
	/// gold earned.
	/// </summary>
	public virtual void addPoints(float p) {
		this.playerPoints = this.playerPoints + p;
		if (p > 0) this.goldEarnedPlayer = this.goldEarnedPlayer + p;
	}

	public virtual void addEnemyPoints(float p) {
		this.enemyPoints = this.enemyPoints + p;
		if (p > 0) this.goldEarnedEnemy = this.goldEarnedEnemy + p;
	}

	/// <summary>
	/// Keeps this object across scene loads so match state survives level changes.
	/// </summary>
	public virtual void Main() {
		GameObject.DontDestroyOnLoad(this);
	}
}
