/*
 * Runs a player's minion production: minion types are queued for training with timed entries,
 * become available once their training time passes, and are then spawned onto a lane over the
 * network. Start sizes parallel per-type arrays from MinionTypes.minions, so index i means the
 * same minion type in every array, hotkey and button list. Update moves finished queue entries
 * into availableMinions and records hotkey presses. OnGUI counts lanes, draws the windows, applies
 * automatic upgrades and shows hover windows, while minionsWindow consumes the hotkey flags and
 * fills the queue. Manual upgrades are mirrored on the other player through the
 * manualMinionUpgrade and synchronizePoints RPCs.
 */
using UnityEngine;
using System;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class MinionSpawn : MonoBehaviour
{
    public GUISkin mySkin;
    public GUIStyle myStyle;
    public GUIStyle myStyle2;
    public GUIStyle myStyle3;

    private dynamic playerInfo;
    private dynamic playerId;

    /// <summary>
    /// MinionTypes component on this object; the length of its minions list sets the length of
    /// every per-type array below.
    /// </summary>
    private dynamic minionTypes;
    /// <summary>
    /// Type index whose stats window is hovered; set in OnGUI and read by infoWindow.
    /// </summary>
    private dynamic minionTypeInfoId;

    /// <summary>
    /// Passed to info() in infoWindow: true when the hover is over the upgrade column, false when
    /// it is over the minion button.
    /// </summary>
    private bool upgradeMode = new bool();

    /// <summary>
    /// Trained minions ready to spawn, per type; raised in Update when a queue entry finishes and
    /// lowered by SpawnMinion.
    /// </summary>
    public dynamic availableMinions;
    /// <summary>
    /// Each entry is an object array {type index, createTime, Time.fixedTime when queued}; training
    /// ends at createTime plus the queued time.
    /// </summary>
    public Array minionsQueue = new Array();

    /// <summary>
    /// Minions spawned per type; multiples of upgradeFrequency trigger the automatic upgrade in
    /// OnGUI.
    /// </summary>
    private dynamic minionsCounter;
    /// <summary>
    /// Per-type flags that let an automatic upgrade fire once per multiple rather than on every
    /// OnGUI call while the counter sits on it.
    /// </summary>
    private dynamic upgraded;

    public int upgradeFrequency = 5;

    /// <summary>
    /// Counterpart of minionsCounter counted when a minion is queued rather than spawned; it drives
    /// upgrades of minionsAttrCopy, which is what the stats window shows.
    /// </summary>
    private dynamic minionsCounterCopy;
    private dynamic minionsAttrCopy;
    private dynamic upgradedCopy;

    private dynamic terrainInfo;

    /// <summary>
    /// The queue holds at most 8 entries; queueInfoWindow splits them into two columns of
    /// queueSize/2.
    /// </summary>
    private int queueSize = 8;
    /// <summary>
    /// Cap on available plus queued minions of one type.
    /// </summary>
    private int maxWaitingMinions = 16;
    /// <summary>
    /// Cap on the player's own minions on one lane; lane spawn buttons are disabled at this count.
    /// </summary>
    private int maxMinionsOnLane = 12;

    private dynamic cameraMinionMode;
    private dynamic buttons;
    /// <summary>
    /// Placed 110 px above the bottom using Screen.height at creation; OnGUI also uses its position
    /// for the hover tests.
    /// </summary>
    private Rect minionsWindowRect = new Rect(160, Screen.height-110, 640, 110);
    private Rect minionsQueueWindowRect = new Rect(0, 250, 70, 180);
    /// <summary>
    /// Own-minion counts for lanes 0, 1 and 2, rebuilt by countMinionsOnLanes.
    /// </summary>
    private int tLane;
    private int mLane;
    private int bLane;

    /// <summary>
    /// Per-type flags set in Update on a hotkey press and cleared in minionsWindow.
    /// </summary>
    private dynamic minionsKeys;
    /// <summary>
    /// The key at index i is the hotkey for minion type i.
    /// </summary>
    private string[] availableKeys = new string[]{"a", "s", "d", "f", "g", "h", "j", "k", "l"};

    public GUIStyle barStyle = new GUIStyle();
    public Texture2D bar;

    public virtual void Start()
    {
        minionTypes = GetComponent("MinionTypes");
        
        terrainInfo = GameObject.Find("Terrain").GetComponent("TerrainInfo");
        
        playerInfo = GameObject.Find("Player").GetComponent("PlayerInfo");
        playerId = playerInfo.playerId;

        buttons = GameObject.Find("Game Info").GetComponent("Buttons");

        // Each array below gets one slot per minion type so they stay index-aligned.
        availableMinions = new Array();
        availableMinions.length = minionTypes.minions.length;
        for (int a = 0; a < availableMinions.length; a++) availableMinions[a] = 0;

        minionsCounter = new Array();
        minionsCounter.length = minionTypes.minions.length;
        for (int a = 0; a < minionsCounter.length; a++) minionsCounter[a] = 0;

        upgraded = new Array();
        upgraded.length = minionsCounter.length;
        for (int a = 0; a < upgraded.length; a++) upgraded[a] = false;

        minionsAttrCopy = new Array();
        minionsAttrCopy.length = minionTypes.minions.length;
        // Stats shown in the info window come from these per-type copies rather than from
        // minionTypes.minions.
        for (int i = 0; i < minionsAttrCopy.length; i++) this.minionsAttrCopy[i] = minionTypes.minions[i].getCopy();

        minionsCounterCopy = new Array();
        minionsCounterCopy.length = minionTypes.minions.length;
        for (int a = 0; a < minionsCounterCopy.length; a++) minionsCounterCopy[a] = 0;

        upgradedCopy = new Array();
        upgradedCopy.length = minionsCounter.length;
        for (int a = 0; a < upgradedCopy.length; a++) upgradedCopy[a] = false;

        minionsKeys = new Array();
        minionsKeys.length = minionTypes.minions.length;
        for (int a = 0; a < minionsKeys.length; a++) minionsKeys[a] = false;

        cameraMinionMode = GameObject.Find("Main Camera").GetComponent("CameraMinionMode");
    }

    public virtual void Update()
    {       
        for (int i = 0; i < minionsQueue.length; i++)
        {
            dynamic m = minionsQueue[i];

            // Training ends once the fixed time reaches queued time plus createTime; e.g. queued
            // at 12.0 with createTime 4, the minion becomes available from 16.0.
            if (UnityEngine.Time.fixedTime >= m[1] + m[2])
            {
                this.availableMinions[m[0]] = this.availableMinions[m[0]] + 1;
                minionsQueue.RemoveAt(i);
            }            
        }

        // Only records the press; minionsWindow acts on it while drawing, so it passes the same
        // enable checks as a click.
        for (int i = 0; i < minionsKeys.length; i++)
        {
            if (Input.GetKeyDown(availableKeys[i]))
            {
                this.minionsKeys[i] = true;
            }
        }
    }

    // Creates a window where we can get some information on the current players 
    // and some buttons to create new minions
    public virtual void OnGUI()
    {
        GUI.skin = this.mySkin;

        // Sets the number of current player's minions on each lane
        countMinionsOnLanes();

        // Create a queue window only if it's necessary
        if (this.minionsQueue.length > 0) this.minionsQueueWindowRect = GUI.Window(10, this.minionsQueueWindowRect, queueInfoWindow, "Queue");

        // Window that displays all the buttons needed to create minions
        this.minionsWindowRect = GUI.Window(11, this.minionsWindowRect, minionsWindow, "Minions");

        dynamic xAxis = null;
        dynamic yAxis = null;
        dynamic i = null;

        // Displays available minions and the current minion's training status
        if (cameraMinionMode.minionMode != 2)
        {
            // Lane counts are copied so they can be swapped for player 2 below.
            int topLaneCount = tLane;
            int middleLaneCount = mLane;
            int bottomLaneCount = bLane;

            int topLaneNo = 0;
            int bottomLaneNo = 2;

            // For player 2 the top panel shows lane 2's count and spawns into lane 2, and the
            // bottom panel uses lane 0; the middle lane stays 1.
            if (playerId == 2)
            {
                topLaneCount = bLane;
                bottomLaneCount = tLane;
                topLaneNo = 2;
                bottomLaneNo = 0;
            }

            // Two-lane terrain gets top and bottom panels only; otherwise a third, middle panel is
            // drawn.
            if (terrainInfo.lines == 2)
            {
                GUI.Box(new Rect(20, 200, 58, 17), topLaneCount + "/" + this.maxMinionsOnLane);

                xAxis = 20;
                yAxis = 140;
                
                // Buttons are 28 px wide on a 30 px step and the row wraps once after type 1, so
                // four types form a 2x2 grid: types 0 and 1 on the first row, 2 and 3 on the
                // second.
                for (i = 0; i < minionTypes.minions.length; i++)
                {
                    // A button is usable only when minionsWindow has enabled it, which needs at
                    // least one available, and the lane is below maxMinionsOnLane.
                    GUI.enabled = buttons.buttonMinionSpawn[i];

                    if (topLaneCount >= maxMinionsOnLane) GUI.enabled = false;

                    if (GUI.Button(new Rect(xAxis, yAxis, 28, 28), minionTypes.minions[i].minionTexture, myStyle)) SpawnMinion(i, topLaneNo);

                    // Reset so the count label and later controls are not greyed out.
                    GUI.enabled = true;

                    // The label drawn over the button shows how many of this type are ready.
                    GUI.Label(new Rect(xAxis, yAxis, 28, 28), availableMinions[i].ToString(), myStyle2);
                    xAxis += 30;

                    if (i == 1)
                    {
                        yAxis += 30;
                        xAxis = 20;
                    }
                }


                GUI.Box(new Rect(100, 320, 58, 17), bottomLaneCount + "/" + this.maxMinionsOnLane);

                xAxis = 100;
                yAxis = 340;

                for (i = 0; i < minionTypes.minions.length; i++)
                {
                    GUI.enabled = buttons.buttonMinionSpawn[i];

                    if (bottomLaneCount >= maxMinionsOnLane) GUI.enabled = false;

                    if (GUI.Button(new Rect(xAxis, yAxis, 28, 28), minionTypes.minions[i].minionTexture, myStyle)) SpawnMinion(i, bottomLaneNo);

                    GUI.enabled = true;

                    GUI.Label(new Rect(xAxis, yAxis, 28, 28), availableMinions[i].ToString(), myStyle2);
                    xAxis += 30;

                    if (i == 1)
                    {
                        yAxis += 30;
                        xAxis = 100;
                    }
                }
            }
            else
            {
                GUI.Box(new Rect(20, 200, 58, 17), topLaneCount + "/" + this.maxMinionsOnLane);

                xAxis = 20;
                yAxis = 140;
               
                for (i = 0; i < minionTypes.minions.length; i++)
                {
                    GUI.enabled = buttons.buttonMinionSpawn[i];

                    if (topLaneCount >= maxMinionsOnLane) GUI.enabled = false;

                    if (GUI.Button(new Rect(xAxis, yAxis, 28, 28), minionTypes.minions[i].minionTexture, myStyle)) SpawnMinion(i, topLaneNo);

                    GUI.enabled = true;

                    GUI.Label(new Rect(xAxis, yAxis, 28, 28), availableMinions[i].ToString(), myStyle2);
                    xAxis += 30;

                    if (i == 1)
                    {
                        yAxis += 30;
                        xAxis = 20;
                    }
                }


                GUI.Box(new Rect(80, 320, 58, 17), middleLaneCount + "/" + this.maxMinionsOnLane);

                xAxis = 80;
                yAxis = 260;

                for (i = 0; i < minionTypes.minions.length; i++)
                {
                    GUI.enabled = buttons.buttonMinionSpawn[i];

                    if (middleLaneCount >= maxMinionsOnLane) GUI.enabled = false;

                    // The middle lane is lane 1 for both players.
                    if (GUI.Button(new Rect(xAxis, yAxis, 28, 28), minionTypes.minions[i].minionTexture, myStyle)) SpawnMinion(i, 1);

                    GUI.enabled = true;

                    GUI.Label(new Rect(xAxis, yAxis, 28, 28), availableMinions[i].ToString(), myStyle2);
                    xAxis += 30;

                    if (i == 1)
                    {
                        yAxis += 30;
                        xAxis = 80;
                    }
                }


                GUI.Box(new Rect(120, 420, 58, 17), bottomLaneCount + "/" + this.maxMinionsOnLane);

                xAxis = 120;
                yAxis = 360;

                for (i = 0; i < minionTypes.minions.length; i++)
                {
                    GUI.enabled = buttons.buttonMinionSpawn[i];

                    if (bottomLaneCount >= maxMinionsOnLane) GUI.enabled = false;

                    if (GUI.Button(new Rect(xAxis, yAxis, 28, 28), minionTypes.minions[i].minionTexture, myStyle)) SpawnMinion(i, bottomLaneNo);

                    GUI.enabled = true;

                    GUI.Label(new Rect(xAxis, yAxis, 28, 28), availableMinions[i].ToString(), myStyle2);
                    xAxis += 30;

                    if (i == 1)
                    {
                        yAxis += 30;
                        xAxis = 120;
                    }
                }
            }
        }

        // Displays a tooltip on mouse hover
        int tooltipY = 15;
        // tooltipX steps 120 px per type like the columns in minionsWindow, so the hover regions
        // below line up with that window's buttons.
        int tooltipX = 10;

        for (i = 0; i < minionTypes.minions.length; i += 1, tooltipX += 120)
        {
            // Compute minins upgrades
            if (upgraded[i] == false && minionsCounter[i] > 0 && minionsCounter[i] % this.upgradeFrequency == 0)
            {
                // Spawning the upgradeFrequency-th minion of type i calls upgrade(i) on entries 0
                // to 3, and the flag blocks a repeat until the counter leaves that multiple. With
                // frequency 5: counter 5 upgrades, 6 clears the flag, 10 upgrades again.
                minionTypes.minions[0].upgrade(i);
                minionTypes.minions[1].upgrade(i);
                minionTypes.minions[2].upgrade(i);
                minionTypes.minions[3].upgrade(i);

                upgraded[i] = true;
            }
            else if (upgraded[i] == true && minionsCounter[i] > 0 && minionsCounter[i] % this.upgradeFrequency != 0) upgraded[i] = false;

            // Same scheme for the display copies, but keyed to queued counts with remainder 1, so
            // with frequency 5 the copies upgrade when the 6th, 11th and 16th minion of type i is
            // queued.
            if (upgradedCopy[i] == false && minionsCounterCopy[i] > 1 && minionsCounterCopy[i] % this.upgradeFrequency == 1)
            {
                this.minionsAttrCopy[0].upgrade(i);
                this.minionsAttrCopy[1].upgrade(i);
                this.minionsAttrCopy[2].upgrade(i);
                this.minionsAttrCopy[3].upgrade(i);

                upgradedCopy[i] = true;
            }
            else if (upgradedCopy[i] == true && minionsCounterCopy[i] > 1 && minionsCounterCopy[i] % this.upgradeFrequency != 1) upgradedCopy[i] = false;

            // Minion stats window
            if (Input.mousePosition.x > minionsWindowRect.x + tooltipX + 30 &&
                Input.mousePosition.x < minionsWindowRect.x + tooltipX + 110 &&
                Screen.height - Input.mousePosition.y > minionsWindowRect.y + tooltipY &&
                Screen.height - Input.mousePosition.y < minionsWindowRect.y + tooltipY + 80)
            {
                // Mouse y counts from the bottom, hence Screen.height minus y when compared with
                // GUI rects. Hovering the 80 px minion button column opens window 12 near the
                // cursor, and these two fields tell infoWindow what to draw.
                minionTypeInfoId = i;
                upgradeMode = false;

                GUI.Window(12, new Rect(Input.mousePosition.x+10, Screen.height-Input.mousePosition.y-150, 150, 150), new GUI.WindowFunction(infoWindow), minionTypes.minions[i].minionName.ToString());
                GUI.BringWindowToFront(12);
                // The upgrade column test below is skipped for this type once the stats window is
                // shown.
                continue;
            }

            // Minion upgrade window
            if (Input.mousePosition.x > minionsWindowRect.x + tooltipX &&
                Input.mousePosition.x < minionsWindowRect.x + tooltipX + 25 &&
                Screen.height - Input.mousePosition.y > minionsWindowRect.y + tooltipY &&
                Screen.height - Input.mousePosition.y < minionsWindowRect.y + tooltipY + 80)
            {
                // Hovering the 25 px upgrade column opens the same window id in upgrade mode, 180
                // px square instead of 150.
                minionTypeInfoId = i;
                upgradeMode = true;

                GUI.Window(12, new Rect(Input.mousePosition.x+10, Screen.height-Input.mousePosition.y-180, 180, 180), new GUI.WindowFunction(infoWindow), minionTypes.minions[i].minionName.ToString() + " - Upgrade");
                GUI.BringWindowToFront(12);
            }
        }

        // Display information when only focusing on player's minions
        if (cameraMinionMode.minionMode == 1)
        {
            // Alignment is changed on the shared skin and restored right after so other labels
            // stay left-aligned.
            GUI.skin.label.alignment = TextAnchor.UpperCenter;
            GUI.Label(new Rect(Screen.width / 2 - 150, 2, 300, 25), "Click on the minion you want to follow...");
            GUI.skin.label.alignment = TextAnchor.UpperLeft;
        }

    }

    // Spawns selected minion on player's side
    public virtual void SpawnMinion(int minionTypeId, int lineNo)
    {
        // Does nothing when no minion of this type is ready.
        if (availableMinions[minionTypeId] > 0)
        {
            this.availableMinions[minionTypeId] = this.availableMinions[minionTypeId] - 1;
            // The spawn count feeds the automatic upgrade check in OnGUI.
            this.minionsCounter[minionTypeId] = this.minionsCounter[minionTypeId] + 1;

           dynamic minionPrefab = minionTypes.minions[minionTypeId].minionPrefab;
           // Network.Instantiate creates the minion for the connected peers in network group 0;
           // initializeMinion then receives the type and lane.
           dynamic minion = UnityEngine.Network.Instantiate((UnityEngine.Object)minionPrefab, new Vector3(300, 300, 300), Quaternion.identity, 0);
           minion.GetComponent("Minion").initializeMinion(minionTypeId, lineNo);
        }
    }

    // Counts the player's minions on each lane
    public virtual void countMinionsOnLanes()
    {
        // Counts are rebuilt from scratch on each call, which happens at the start of each OnGUI
        // call.
        tLane = 0;
        mLane = 0;
        bLane = 0;

        GameObject[] minionsOnField = GameObject.FindGameObjectsWithTag("Minion");

        foreach (GameObject go in minionsOnField)
        {
            dynamic m = go.GetComponent("Minion");

            // Only this player's minions count; lane numbers other than 0 to 2 are ignored.
            if (m.playerId == playerId)
            {
                var laneNo = m.lineNo;

                if (laneNo == 0) tLane++;
                else if (laneNo == 1) mLane++;
                else if (laneNo == 2) bLane++;
            }
        }
    }

    // Displays minion info, only used with "new Window()" call in void OnGUI()
    public virtual void infoWindow(int windowID)
    {
        // Uses the hovered type and mode set by OnGUI just before GUI.Window, drawing from the
        // display copy.
        this.minionsAttrCopy[minionTypeInfoId].info(upgradeMode);
    }

    // Displays minion spawn buttons and player's minions, only used with "new Window()" call in void OnGUI()
    public virtual void minionsWindow(int windowID)
    {
        // Each type occupies a 120 px column: a 25x80 upgrade button at tooltipX and an 80x80
        // train button beside it at tooltipX+26.
        int tooltipY = 20;
        int tooltipX = 10;

        dynamic i = null;

        for (i = 0; i < minionTypes.minions.length; i++)
        {
            // Disables minion spawn buttons if you don't have enough minions
            if (availableMinions[i] == 0) buttons.buttonMinionSpawn[i] = false;
            else if (!buttons.tutorial) buttons.buttonMinionSpawn[i] = true;

            // Disables minion upgrade buttons if you don't have enough gold
            if (playerInfo.playerPoints < minionTypes.minions[i].upgradePrice) buttons.buttonMinionUpgrade[i] = false;
            else if (!buttons.tutorial) buttons.buttonMinionUpgrade[i] = true;

            // When buttons.tutorial is true, these button flags are only cleared here, never set.
            GUI.enabled = buttons.buttonMinionUpgrade[i];

            if (GUI.Button(new Rect(tooltipX, tooltipY, 25, 80), "U\nP\nG\nR\nA\nD\nE", myStyle3))
            {
                // Charges upgradePrice, applies manualUpgrade to both the live type and its
                // display copy, then tells the other peers so they apply it to their enemy minion
                // of the same index.
                playerInfo.addPoints(-minionTypes.minions[i].upgradePrice);
                minionTypes.minions[i].manualUpgrade();
                this.minionsAttrCopy[i].manualUpgrade();
                this.networkView.RPC("manualMinionUpgrade", RPCMode.Others, i);
            }

            GUI.enabled = true;

            // Load minion texture, if texture is not found, use the name as text in the button
            dynamic btnTexture = null;

            if (minionTypes.minions[i].minionTexture != null) btnTexture = minionTypes.minions[i].minionTexture;
            else btnTexture = minionTypes.minions[i].minionName.ToString();

            // Get number of minions in queue for each type of minions
            int queuedMinions = 0;

            // Counts this type's pending entries; element 0 of an entry is the type index.
            for (int j = 0; j < minionsQueue.length; j++)
                if (((dynamic)minionsQueue[j])[0] == i)
                    queuedMinions++;

            // Disables minion buttons if the queue or the waiting slots are full
            if (minionsQueue.length >= this.queueSize || availableMinions[i] + queuedMinions >= this.maxWaitingMinions) buttons.buttonMinion[i] = false;
            else if (!buttons.tutorial) buttons.buttonMinion[i] = true;            

            // The train button is off when the queue has queueSize entries or available plus
            // queued reaches maxWaitingMinions; e.g. 10 ready and 6 queued of a type makes 16 and
            // blocks it.
            GUI.enabled = buttons.buttonMinion[i];

            // A click, or a hotkey flag while the button is enabled, queues one minion; the ||
            // skips the flag on a click, but the flag is cleared either way.
            if (GUI.Button(new Rect(tooltipX + 26, tooltipY, 80, 80), btnTexture) || (minionsKeys[i] && GUI.enabled))
            {
                minionsKeys[i] = false;
                
                // Add spawn minion in queue
                if (minionsQueue.length < queueSize && (availableMinions[i] + queuedMinions) < maxWaitingMinions)
                {
                    // The limits are checked again before this. Counted at queue time for the
                    // display-copy upgrades in OnGUI; the entry records createTime and the queue
                    // time read by Update and queueInfoWindow.
                    this.minionsCounterCopy[i] = this.minionsCounterCopy[i] + 1;
                    minionsQueue.Push(new System.Object[] { i, minionTypes.minions[i].createTime, UnityEngine.Time.fixedTime });
                }
            }
            else if (minionsKeys[i] && !GUI.enabled)
            {
                // A hotkey pressed while the button is disabled is dropped rather than kept for
                // later.
                minionsKeys[i] = false;
            }
   
            // Shows the hotkey letter in the button's bottom-right corner.
            GUI.Box(new Rect(tooltipX + 86, tooltipY + 62, 20, 18), availableKeys[i]);

            GUI.enabled = true;

            GUI.Box(new Rect(tooltipX + 26, tooltipY, 22, 17), availableMinions[i].ToString());

            tooltipX += 120;
        }

        // The mode toggle is enabled by buttons.minionMode; escape also leaves minion mode while
        // it is on.
        GUI.enabled = buttons.minionMode;

        if (cameraMinionMode.minionMode == 0)
        {
            if (GUI.Button(new Rect(minionsWindowRect.width - 130, 20, 120, 25), "Minion Mode")) cameraMinionMode.setMinionMode();
        }
        else
        {
            if (GUI.Button(new Rect(minionsWindowRect.width - 130, 20, 120, 25), "Exit Minion Mode") || Input.GetKey("escape")) cameraMinionMode.exitMinionMode();
        }

        // Exit button

        GUI.enabled = true;

        // Only sets disconnectConfirmation on PlayerInfo; no disconnect happens here.
        if (GUI.Button(new Rect(minionsWindowRect.width - 130, minionsWindowRect.height - 35, 120, 25), "Exit")) ((dynamic)GameObject.Find("Player").GetComponent("PlayerInfo")).disconnectConfirmation = true;

    }

    // Displays queued minions, only used with "new Window()" call in void OnGUI()
    public virtual void queueInfoWindow(int windowID)
    {
        int tooltipY = 20;
        int tooltipX = 5;

        for (int i = 0; i < minionsQueue.length; i++)
        {
            if (minionTypes.minions[((dynamic)minionsQueue[i])[0]].minionTexture != null)
                GUI.Label(new Rect(tooltipX, tooltipY, 30, 30), minionTypes.minions[((dynamic)minionsQueue[i])[0]].minionTexture);
            else
                GUI.Label(new Rect(tooltipX, tooltipY, 30, 30), minionTypes.minions[((dynamic)minionsQueue[i])[0]].minionName);

            // Remaining training time; the bar width is 25 * remaining / createTime, so it shrinks
            // from 25 to 0. E.g. createTime 10 with 4 s elapsed gives 6 s left and a 15 px bar.
            float time = (((dynamic)minionsQueue[i])[1] + ((dynamic)minionsQueue[i])[2]) - UnityEngine.Time.fixedTime;
            barStyle.normal.background = bar;

            // The group clips the bar to 25x3 px below this entry's icon.
            GUI.BeginGroup(new Rect(tooltipX, tooltipY + 30, 25, 3));
            GUI.Box(new Rect(0, 0, ((25 * time) / ((dynamic)minionsQueue[i])[1]), 3), new GUIContent(""), barStyle);
            GUI.EndGroup();

            tooltipY += 40;

            // Entries run top-down 40 px apart; after index queueSize/2 - 1, which is 3, the list
            // continues in a second column at x 40.
            if (i == queueSize/2 - 1)
            {
                tooltipX = 40;
                tooltipY = 20;
            }
        }
    }

    // RPC called on the other player, applies the upgrade of an enemy minion and its price
    [RPC]
    public virtual void manualMinionUpgrade(int id)
    {
        // Indexes outside enemyMinions are ignored.
        if (id < 0 || id >= minionTypes.enemyMinions.length) return;

        // Mirrors the sender's purchase: charges the price to this peer's record of enemy points
        // and upgrades the matching enemy minion type.
        playerInfo.addEnemyPoints(-minionTypes.enemyMinions[id].upgradePrice);
        minionTypes.enemyMinions[id].manualUpgrade();

        // Only the server replies, sending its enemy points tally so the upgrading client's points
        // match it.
        if (UnityEngine.Network.isServer) this.networkView.RPC("synchronizePoints", RPCMode.Others, playerInfo.enemyPoints);
    }

    // RPC called by server to client, synchronize enemy points
    [RPC]
    public virtual void synchronizePoints(float points)
    {
        // Overwrites this peer's own points with the value the server holds for it as enemy
        // points.
        playerInfo.playerPoints = points;
    }

}
