/*
 * Lets the local player choose a tower type, preview where it would go under the mouse, and buy
 * it. towersWindow selects a type by button click or by a key that Update latched in towersKeys,
 * setting towerId and showTowerIndicator. While showTowerIndicator is set, Update raycasts the
 * terrain each frame, moves the indicator and range disc, and colours the disc by free space and
 * affordability. A left click in the player's band calls SpawnTower, which deducts the price and
 * network-instantiates the prefab. Start must run first, because every other method uses the scene
 * objects it looks up.
 */
using UnityEngine;

[System.Serializable]
public class TowerSpawn : MonoBehaviour
{

	public GUISkin mySkin;
	
	int playerId = 1;
	bool showTowerIndicator = false;
	
	GameObject tiObj;
	GameObject trObj;
	GameObject playerObj;
	
	TerrainInfo terrainInfo;
	
	TowerTypes towerTypes;
	
	dynamic buttons;
	
	int towerId;
	int towerTypeInfoId;
	
	float towerRadius = 6.0f;

	Rect towersWindowRect = new Rect(0,Screen.height - 160,160,160);
	
	int infoWindowRectX = 10;
	
	/// <summary>
	/// Tower slot i is bound to availableKeys[i], and towersWindow prints that letter on the slot's
	/// button.
	/// </summary>
	string[] availableKeys = new string[]{"q","w","e","r","t","y","u","i","o","p"};
	/// <summary>
	/// Update sets an entry when its key is pressed, and the entry stays set until towersWindow
	/// handles it.
	/// </summary>
	bool[] towersKeys;
	
	/// <summary>
	/// Towers are raycast on layer 8 and the terrain on layer 9.
	/// </summary>
	int towerLayerMask = 1<<8;
	int terrainLayerMask = 1<<9;
	
	public void Start()
	{
		playerObj = GameObject.Find("Player");
		playerId = playerObj.GetComponent<PlayerInfo>().playerId;
		
		tiObj = GameObject.Find("Tower Indicator");
		
		trObj = GameObject.Find("Tower Range");
		
		towerTypes = GetComponent<TowerTypes>();
		
		trObj.renderer.material.color = Color.green;
		
		terrainInfo = GameObject.Find("Terrain").GetComponent<TerrainInfo>();
		
		buttons = GameObject.Find("Game Info").GetComponent<Buttons>();
		
		towersKeys = new bool[towerTypes.towers.Length];
		for(int k = 0; k < towersKeys.Length; k++)
			towersKeys[k] = false;
	}
	
	public void OnGUI()
	{
		GUI.skin = mySkin;
		towersWindowRect = GUI.Window(5,towersWindowRect,towersWindow,"Towers");
		
		//Tower Info
		int towerRectY = 20;
		int towerRectX = 15;
		// Uses the same layout as towersWindow: 60-pixel slots 70 apart, two per row, so slot 2
		// sits at (15,90). Mouse y is counted from the bottom, so it is flipped with Screen.height
		// before the hover test.
		for (var i = 0; i < towerTypes.towers.Length; i++) {
			if(Input.mousePosition.x > towersWindowRect.x + towerRectX && Input.mousePosition.x < towersWindowRect.x + towerRectX + 60 &&
			Screen.height - Input.mousePosition.y > towersWindowRect.y + towerRectY && Screen.height - Input.mousePosition.y < towersWindowRect.y + towerRectY + 60)
			{
				// infoWindow reads this index to know which tower to describe.
				towerTypeInfoId = i;
				// The window starts infoWindowRectX pixels right of the cursor and 110 pixels
				// above it, so its bottom edge is level with the cursor.
				GUI.Window(6,new Rect(Input.mousePosition.x + infoWindowRectX,Screen.height - Input.mousePosition.y - 110,150,110),new GUI.WindowFunction(infoWindow),towerTypes.towers[i].towerName.ToString());
				GUI.BringWindowToFront(6);
			}
			
			towerRectX += 70;
			
			if(i == 1)
			{
				towerRectX = 15;
				towerRectY += 70;
			}
		}
	}
	
	public void Update ()
	{
		if(showTowerIndicator)//Tower indicator and range
		{
			Ray terrainRay = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit rayHit = new RaycastHit();
			if(Physics.Raycast(terrainRay,out rayHit,Mathf.Infinity,terrainLayerMask))
			{
				// Outside the player's x band, with a 6-unit margin on one edge, or outside z 15
				// to 185, the preview is hidden and left unpositioned.
				if(((rayHit.point.x >= terrainInfo.towersP1BoundX2 || rayHit.point.x <= terrainInfo.towersP1BoundX1 + 6) && playerId == 1)
				|| ((rayHit.point.x >= terrainInfo.towersP2BoundX2 - 6 || rayHit.point.x <= terrainInfo.towersP2BoundX1) && playerId == 2)
				|| (rayHit.point.z < 15 || rayHit.point.z > 185))
				{
					hideTowerIndicator();
				}
				else
				{
					// Fewer than two colliders within towerRadius counts as free space.
					Collider[] hitColliders = Physics.OverlapSphere(new Vector3(rayHit.point.x,12,rayHit.point.z),towerRadius);
					if(hitColliders.Length < 2)
					{
						if(playerObj.GetComponent<PlayerInfo>().playerPoints >= towerTypes.towers[towerId].towerPrice)
						{
							trObj.renderer.material.color = Color.green;
							
							if(Input.GetMouseButtonDown(0))
							{
								// A purchase needs the hit inside the player's band, edges
								// included, and z within 15 to 185.
								if(((rayHit.point.x >= terrainInfo.towersP1BoundX1 && rayHit.point.x <= terrainInfo.towersP1BoundX2) && playerId == 1)
								|| ((rayHit.point.x >= terrainInfo.towersP2BoundX1 && rayHit.point.x <= terrainInfo.towersP2BoundX2) && playerId == 2))
								{
									if(!(rayHit.point.z < 15) && !(rayHit.point.z > 185))
									{
										hideTowerIndicator();
										showTowerIndicator = false;
										SpawnTower(new Vector3(rayHit.point.x,12,rayHit.point.z));
										// Returning here skips the upgrade check, so the same
										// click cannot also open a tower's upgrade mode.
										return;
									}
								}
							}
						}
						else
							trObj.renderer.material.color = Color.red;
					}
					else
						trObj.renderer.material.color = Color.red;
					
					tiObj.transform.position = new Vector3(rayHit.point.x,10.2f,rayHit.point.z);
					// The disc scale comes from the range, so shotRange 20 gives a scale of 5.
					trObj.transform.localScale = new Vector3((towerTypes.towers[towerId].shotRange / 5) + 1,1,(towerTypes.towers[towerId].shotRange / 5) + 1);
					trObj.transform.position = new Vector3(rayHit.point.x,10.1f,rayHit.point.z);
				}
			}
		}
		
		// This check runs whether or not a tower is being placed, and it only reacts to the
		// player's own towers.
		if(Input.GetMouseButtonDown(0)) // Upgrade mode
		{
			Ray towerRay = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit rayHit = new RaycastHit();
			if(Physics.Raycast(towerRay,out rayHit,Mathf.Infinity,towerLayerMask))
			{
				if(rayHit.transform.tag == "Tower" && rayHit.transform.GetComponent<Tower>().playerId == playerId)
				{
					hideTowerIndicator();
					showTowerIndicator = false;
					// Setting towerId to -1 marks no selection, and clearing showTowerIndicator
					// keeps Update from indexing towers with it.
					towerId = -1;
					rayHit.transform.GetComponent<Tower>().upgradeMode();
				}
			}
		}
		
		if(Input.GetKey("escape") || Input.GetMouseButtonDown(1)) //Cancel
		{
			hideTowerIndicator();
			showTowerIndicator = false;
			towerId = -1;
		}
		
		//Keys to activate the spawn of tower
		for(var i = 0; i < towersKeys.Length;i++)
		{
			if(Input.GetKeyDown(availableKeys[i]))
				towersKeys[i] = true;
		}
	}
	
	/// <summary>
	/// Uses the towerId still selected, and deducts the price before the tower is created on the
	/// network.
	/// </summary>
	public void SpawnTower (Vector3 spawnPoint)
	{
		var tower = towerTypes.towers[towerId];
		playerObj.GetComponent<PlayerInfo>().addPoints(-tower.towerPrice);
		var spawn = Network.Instantiate(tower.towerPrefab, spawnPoint,Quaternion.identity,0) as Transform;
		spawn.GetComponent<Tower>().initializeTower(towerId);
	}
	
	public void hideTowerIndicator ()
	{
		// Hiding moves both objects to (-100, -100) instead of disabling them.
		tiObj.transform.position = new Vector3(-100,10.2f,-100);
		trObj.transform.position = new Vector3(-100,10.1f,-100);
	}
	
	public void towersWindow (int windowID)
	{		
		//Tower Buttons
		int towerRectY = 20;
		int towerRectX = 15;
		GUI.skin.button.wordWrap = true;
		for (var i = 0; i < towerTypes.towers.Length; i++) {
			// In tutorial mode, affordability can only disable a button, and enabling it is left
			// to Buttons.
			if(playerObj.GetComponent<PlayerInfo>().playerPoints < towerTypes.towers[i].towerPrice)
				buttons.buttonTower[i] = false;
			else if (!buttons.tutorial)
				buttons.buttonTower[i] = true;
			
			// The selected slot turns into a Cancel button, and pressing its key again also
			// deselects it.
			if(showTowerIndicator && towerId == i)
			{
				GUI.enabled = true;
				if(GUI.Button(new Rect(towerRectX,towerRectY,60,60),"Cancel") || towersKeys[i]){
					towersKeys[i] = false;
					showTowerIndicator = false;
					hideTowerIndicator();
					towerId = -1;
				}
				GUI.Box(new Rect(towerRectX+40,towerRectY+42,20,18),availableKeys[i]);
			}
			else
			{
				GUI.enabled = buttons.buttonTower[i];
				GUIContent texture;
				if(towerTypes.towers[i].towerTexture != null)
					texture = new GUIContent(towerTypes.towers[i].towerTexture);
				else
					texture = new GUIContent(towerTypes.towers[i].towerName.ToString());
				
				// A key pressed while its button is disabled stays latched and selects the tower
				// once the button becomes enabled.
				if(GUI.Button(new Rect(towerRectX,towerRectY,60,60),texture) || (towersKeys[i] && GUI.enabled)){
					towersKeys[i] = false;
					showTowerIndicator = true;
					towerId = i;
				}
				GUI.Box(new Rect(towerRectX+40,towerRectY+42,20,18),availableKeys[i]);
			}
			
			towerRectX += 70;
			
			if(i == 1)
			{
				towerRectX = 15;
				towerRectY += 70;
			}
		}
		// Restores the shared GUI state so that later GUI drawing is unaffected.
		GUI.enabled = true;
		GUI.skin.button.wordWrap = false;
	}
	
	public void infoWindow (int windowID) {
		// Describes the tower that OnGUI last found under the mouse.
		towerTypes.towers[towerTypeInfoId].info();
	}
}
