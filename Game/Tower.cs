/*
 * A networked tower that, once set up with a tower type index, keeps looking for enemy minions in
 * range, targets the one with the lowest minionId and spawns a shot prefab at it. If the tower
 * type has splash damage, the shot can also hit a second nearby enemy. Building, upgrading and
 * selling travel as RPCs: the owner sends initializeTower and updateTowerInfo to the others, and
 * the server charges or refunds the other player's points and sends them back through
 * synchronizePoints. One shared "Tower Range" object marks the selected tower's range, and moving
 * it elsewhere closes this tower's upgrade window.
 */
using UnityEngine;

public class Tower : MonoBehaviour {
	
	public GUISkin mySkin;
	public Transform shot;
	/// <summary>
	/// Shared by every tower: the next id to hand out, set back to 1 when PlayerInfo raises
	/// towerResetStatic.
	/// </summary>
	public static int tId;
	
	public int towerId;
	public int playerId = 1;
	public TowerAttributes towerAttr;
	public object towerAttrId;
	public float posY;
	public float shotStartPosY;
	
	private float splashMaxDistance = 14f;
	
	private GameObject trObj;
	private PlayerInfo playerInfo;
	private Buttons buttons;
	
	private float shotTime;
	private bool showUpgradeWindow;
	
	private bool initialized;
	
	/// <summary>
	/// Starts as a 240x200 box in the top-right corner; GUI.Window returns the dragged rect each
	/// frame.
	/// </summary>
	private Rect upgradeWindowRect = new Rect(Screen.width - 240, 0, 240, 200);
	
	/// <summary>
	/// 1024 is 1 &lt;&lt; 10, so the overlap search only sees colliders on layer 10.
	/// </summary>
	private int minionLayerMask = 1024;
	
	void Awake() {
		// A client's own towers, and the server's copies of the client's towers, count as player
		// 2; the server's own towers keep the default 1.
		if ((Network.isClient && networkView.isMine) || (Network.isServer && !networkView.isMine))
			playerId = 2;
		trObj = GameObject.Find("Tower Range");
		playerInfo = GameObject.Find("Player").GetComponent<PlayerInfo>();
		buttons = GameObject.Find("Game Info").GetComponent<Buttons>();
		Vector3 pos = transform.position;
		pos.y = posY;
		transform.position = pos;
	}
	
	[RPC]
	public void initializeTower(int taId) {
		TowerTypes towerTypes = GameObject.Find("Tower Spawn").GetComponent<TowerTypes>();
		// An out-of-range index returns early, so initialized stays false and Update and OnGUI do
		// nothing.
		if (taId < 0 || taId >= towerTypes.towers.Count)
			return;
		if (playerInfo.towerResetStatic) {
			tId = 1;
			playerInfo.towerResetStatic = false;
		}
		// Post-increment: after a reset the first tower gets id 1 and tId becomes 2.
		towerId = tId++;
		towerAttrId = taId;
		towerAttr = towerTypes.towers[taId].getCopy();
		// The owner sends the same index to the other peers, where this method runs with isMine
		// false and counts as an enemy build.
		if (networkView.isMine) {
			networkView.RPC("initializeTower", RPCMode.Others, taId);
			playerInfo.towersBuildPlayer = playerInfo.towersBuildPlayer + 1;
		}
		else
			playerInfo.towersBuildEnemy = playerInfo.towersBuildEnemy + 1;
		if (!networkView.isMine && Network.isServer) {
			//The tower was built by the other player: take its price from the enemy points and send them to that player.
			playerInfo.addEnemyPoints(-towerAttr.towerPrice);
			networkView.RPC("synchronizePoints", RPCMode.Others, playerInfo.enemyPoints, false);
		}
		upgradeMode();
		initialized = true;
	}
	
	public void initializeTrainingTower(int taId) {
		if (playerInfo.towerResetStatic) {
			tId = 1;
			playerInfo.towerResetStatic = false;
		}
		playerId = 2;
		towerId = tId++;
		towerAttrId = taId;
		towerAttr = GameObject.Find("Tower Spawn").GetComponent<TowerTypes>().towers[taId].getCopy();
		playerInfo.addEnemyPoints(-towerAttr.towerPrice);
		playerInfo.towersBuildEnemy = playerInfo.towersBuildEnemy + 1;
		initialized = true;
	}
	
	public void upgradeMode() {
		if (networkView.isMine) {
			refreshRange();
			showUpgradeWindow = true;
		}
	}
	
	public void refreshRange() {
		//Color
		trObj.renderer.material.color = Color.blue;
		//Size
		float z = towerAttr.shotRange / 5 + 1;
		trObj.transform.localScale = new Vector3(z, 1, z);
		//Position
		trObj.transform.position = new Vector3(transform.position.x, 10.1f, transform.position.z);
	}
	
	void Update () {
		if (initialized) {
			//Searching minion
			if (shotTime == 0 || Time.fixedTime - shotTime >= 1f / towerAttr.shotSpeed) {
				Collider[] collider = Physics.OverlapSphere(transform.position, towerAttr.shotRange, minionLayerMask);
				if (collider.Length > 0) {
					//Find minion with lowest id, targetable for -this- tower
					Collider targetHigh = null; //Used for targeting first
					for (int c = 0; c < collider.Length; c += 1) {
						// Only colliders tagged Minion that belong to the other player count; the
						// lowest minionId wins.
						if (collider[c].tag == "Minion" && collider[c].GetComponent<Minion>().playerId != playerId)
							if (targetHigh == null || targetHigh.GetComponent<Minion>().minionId > collider[c].GetComponent<Minion>().minionId)
								targetHigh = collider[c];
					}
					if (targetHigh != null) {
					
						//Find another minion with lowest id
						Collider targetClose = null; //Used for targeting splash
						// -1 is a plain shot. The other types are set only when there is no
						// splash, with the priority armor piercing (1), then slow (2), then poison
						// (3).
						int tmpType = -1;
						if (towerAttr.splashDamage > 0) {
							// Second pass: the lowest-id enemy other than the main target becomes
							// the splash partner.
							for (int ct = 0; ct < collider.Length; ct += 1) {
								if (collider[ct].tag == "Minion" && collider[ct].GetComponent<Minion>().playerId != playerId)
									if (targetClose == null || targetClose.GetComponent<Minion>().minionId > collider[ct].GetComponent<Minion>().minionId)
										if (collider[ct].GetComponent<Minion>().minionId != targetHigh.GetComponent<Minion>().minionId)
											targetClose = collider[ct];
							}
						}
						else if (towerAttr.armorPiercing > 0)
							tmpType = 1;
						else if (towerAttr.slow[0] > 0 || towerAttr.slow[1] > 0)
							tmpType = 2;
						else if (towerAttr.poison[0] > 0 || towerAttr.poison[1] > 0)
							tmpType = 3;
						
						SendMessage("shotAnim");
						Vector3 tmpPos = new Vector3(transform.position.x, shotStartPosY, transform.position.z);
						Transform tmpInstObj = null;
						// A splash shot is used only if the partner lies within splashMaxDistance
						// (14) of the main target; otherwise one shot carries tmpType.
						if (targetClose != null && Vector3.Distance(targetHigh.transform.position, targetClose.transform.position) < splashMaxDistance) {
							tmpInstObj = Instantiate(shot, tmpPos, Quaternion.identity) as Transform;
							tmpInstObj.GetComponent<Shot>().initializeSplashShotTower(targetHigh.gameObject, targetClose.gameObject, towerAttr);
						}
						else {
							tmpInstObj = Instantiate(shot, tmpPos, Quaternion.identity) as Transform;
							tmpInstObj.GetComponent<Shot>().initializeShotTower(targetHigh.gameObject, towerAttr, tmpType);
						}
						
						// The timer is set only when a shot is fired, so an empty range is
						// searched again on the next frame.
						shotTime = Time.fixedTime;
					}
				}
			}
			// Another tower's refreshRange or hideTowerRange has moved the indicator, so this
			// window closes.
			if (trObj.transform.position != new Vector3(transform.position.x, 10.1f, transform.position.z))
				showUpgradeWindow = false;
		}
	}
	
	void OnGUI() {
		GUI.skin = mySkin;
		if (initialized && showUpgradeWindow) {
			upgradeWindowRect = GUI.Window(2, upgradeWindowRect, upgradeWindow, towerAttr.towerName);
			
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
				// Input.mousePosition counts y from the bottom while GUI rects count from the top,
				// hence the flip; clicks inside the window are left to the window.
				if (Input.mousePosition.x >= upgradeWindowRect.x &&
					 Input.mousePosition.x <= upgradeWindowRect.x + upgradeWindowRect.width &&
					 Screen.height - Input.mousePosition.y >= upgradeWindowRect.y &&
					 Screen.height - Input.mousePosition.y <= upgradeWindowRect.y + upgradeWindowRect.height)
					return;
				Ray rayTt = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit hitTt;
				if (Physics.Raycast (rayTt, out hitTt)) {
					// Clicking this same tower keeps the window open. Clicking another tower or
					// any other hit closes it, and a click that hits nothing leaves it open.
					if (hitTt.transform.tag == "Tower") {
						if (hitTt.transform.GetComponent<Tower>().towerId != towerId) {
							showUpgradeWindow = false;
							hideTowerRange();
						}
					}
					else {
						showUpgradeWindow = false;
						hideTowerRange();
					}
				}
			}
		}
	}
	
	public void upgradeWindow (int windowID) {
		//Restore color - it's because of GUI.skin
		GUI.color = Color.white;
		// When upgradeInfo reports an upgrade, the owner sends the new levelId so the other peers
		// apply it through updateTowerInfo.
		if (towerAttr.upgradeInfo(upgradeWindowRect)) {
			if (networkView.isMine) {
				networkView.RPC("updateTowerInfo", RPCMode.Others, towerAttr.levelId);
				
				if (playerId == playerInfo.playerId)
					playerInfo.towersUpgradesPlayer = playerInfo.towersUpgradesPlayer + 1;
				else
					playerInfo.towersUpgradesEnemy = playerInfo.towersUpgradesEnemy + 1;
			}
			refreshRange();
		}
		if (buttons.tutorial)
			GUI.enabled = false;
		// Selling refunds half the price, e.g. 100 gives 50. The server destroys the tower itself,
		// while a client asks the server through sellTower.
		if (GUI.Button(new Rect(65, upgradeWindowRect.height - 35, 110, 25), "Sell for " + towerAttr.towerPrice / 2f)) {
			if (Network.isServer) {
				showUpgradeWindow = false;
				hideTowerRange();
				Network.Destroy(gameObject);
				playerInfo.addPoints(towerAttr.towerPrice / 2f);
			}
			else {
				networkView.RPC("sellTower", RPCMode.Others);
			}
		}
		GUI.enabled = true;
	}
	
	[RPC]
	public void updateTowerInfo(int levelId) {
		towerAttr.upgradeToLevelId(levelId);
		if (playerId == playerInfo.playerId)
			playerInfo.towersUpgradesPlayer = playerInfo.towersUpgradesPlayer + 1;
		else
			playerInfo.towersUpgradesEnemy = playerInfo.towersUpgradesEnemy + 1;
		// The server charges the other player's upgrade at currLevelPrice and sends back their new
		// total.
		if (Network.isServer && !networkView.isMine) {
			//The tower belongs to the other player: take the upgrade price from the enemy points and send them to that player.
			playerInfo.addEnemyPoints(0 - towerAttr.currLevelPrice);
			networkView.RPC("synchronizePoints", RPCMode.Others, playerInfo.enemyPoints, false);
		}
	}
	
	[RPC]
	public void synchronizePoints(float points, bool destroy) {
		// On the receiving peer, the value sent overwrites that player's own points.
		playerInfo.playerPoints = points;
		if (destroy) {
			showUpgradeWindow = false;
			hideTowerRange();
			Network.Destroy(gameObject);
		}
	}

	[RPC]
	public void sellTower() {
		// The server credits the half-price refund to the client's points, then tells the client
		// to take the new total and destroy the tower.
		playerInfo.addEnemyPoints(towerAttr.towerPrice / 2f);
		networkView.RPC("synchronizePoints", RPCMode.Others, playerInfo.enemyPoints, true);
	}
	
	public void hideTowerRange() {
		// Parks the indicator at -100, -100, away from every tower, which also makes Update close
		// the window.
		trObj.transform.position = new Vector3(-100, 10.1f, -100);	
	}

	void OnPlayerDisconnected(NetworkPlayer player) {
	    Network.RemoveRPCs(player);
	    Network.DestroyPlayerObjects(player);
	}
}
