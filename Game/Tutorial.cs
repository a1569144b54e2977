/*
 * Runs a 17-step scripted tutorial in which step indexes text and the OnGUI window shows that
 * text. The step advances through the Next Step button, or at steps 4, 6, 9 and 11 from Update
 * once the asked action is seen. Start must run first: it locates the Buttons and PlayerInfo
 * components, sets the player's points to 90 and disables every button, and later steps re-enable
 * single buttons. From step 11 on, enemyMinionsSpawn answers the player's minions with training
 * minions and keeps the minion buttons within queue limits. Step 16 then disables everything and
 * offers Exit.
 */
using System;
using UnityEngine;

public class Tutorial : MonoBehaviour
{
  public UnityEngine.GUISkin mySkin;

  /// <summary>
  /// Components found by name and used through dynamic, so their members are only resolved at run
  /// time.
  /// </summary>
  private dynamic buttons;

  private dynamic playerInfo;

  /// <summary>
  /// Found lazily at step 4. enemyMinionsSpawn relies on it being set by then, which holds because
  /// step only increases.
  /// </summary>
  private dynamic minionTypes;

  /// <summary>
  /// Found lazily at step 9 and read every frame from step 11 on, relying on the same ordering.
  /// </summary>
  private dynamic minionSpawn;

  private int step;

  /// <summary>
  /// Cleared while the player acts at steps 4 and 11, and set again when those steps finish.
  /// </summary>
  private bool showWindow = true;

  /// <summary>
  /// Count of both texts and steps, indices 0 to 16.
  /// </summary>
  private int stepsNo = 17;

  private UnityScript.Lang.Array text;

  /// <summary>
  /// Time.fixedTime of the last training minion spawned, with 0 meaning none yet. Each spawn waits
  /// until fixedTime is more than one second past it.
  /// </summary>
  private float lastSpawn;

  /// <summary>
  /// Time of the first enemy spawn, which step 11 ends 12 seconds after. It stays 0 until that
  /// spawn.
  /// </summary>
  private float hideWindowTime;

  /// <summary>
  /// Counts spawned training minions. Only step 4 tests it, ending its wave at 3.
  /// </summary>
  private int minionsCounter;

  /// <summary>
  /// The first Tower-tagged object, taken when step 4 sees one built. Step 6 reads its level.
  /// </summary>
  private dynamic tower;

  /// <summary>
  /// Centred 300 by 150 box, computed from the screen size when the component is created. Being a
  /// struct, it is copied into tutorialRect on step changes, which undoes the offsets added at
  /// steps 3 and 5.
  /// </summary>
  private UnityEngine.Rect defaultTutorialRect = new UnityEngine.Rect(UnityEngine.Screen.width / 2 - 150, UnityEngine.Screen.height / 2 - 200, 300, 150);

  private Rect tutorialRect;

  public virtual void Start()
  {
    buttons = UnityEngine.GameObject.Find("Game Info").GetComponent("Buttons");
    playerInfo = UnityEngine.GameObject.Find("Player").GetComponent("PlayerInfo");
    playerInfo.playerPoints = 90f;
    buttons.tutorial = true;
    // Tutorial mode starts with every button off; steps 4, 9 and 11 each switch one back on.
    buttons.disableAll();
    tutorialRect = defaultTutorialRect;
    text = new UnityScript.Lang.Array();
    // Presizes the array so indices 0 to 16 can be assigned directly.
    text.length = stepsNo;
    this.text[0] = "Welcome to Clash of the Summoners tutorial.\nPress Next Step to continue.";
    this.text[1] = "Your goal is to defend from enemy minions and send your own monsters.";
    this.text[2] = "You can build 4 different towers.";
    this.text[3] = "You can only place them on the fields on the left side of a river.";
    this.text[4] = "Build a basic tower now so it protects top lane!";
    this.text[5] = "You get gold for sending minions to the field and killing enemy minions. For gold you can build and upgrade towers and upgrade minions.";
    this.text[6] = "Upgrade the tower now by clicking on it and pressing Upgrade button.";
    this.text[7] = "You can produce new minions by clicking the buttons with their faces.";
    this.text[8] = "You can build up to 8 units at once and you can have maximum of 16 units of each type. Moreover you can have maximum of 12 units on each lane.";
    this.text[9] = "Create a few Scouts now!";
    this.text[10] = "You can send minions on lanes by clicking miniatures next to the lane. Each minion release gives you some gold.";
    this.text[11] = "Send your minions now!";
    this.text[12] = "When minions meet on lane they start to fight.";
    this.text[13] = "The further the minion gets, the less gold he will give you so try to kill enemy minions as fast as you can.";
    this.text[14] = "If you produce 6 minions of one type all your minions will get upgrade, depending on what kind of minion you created. Check handbook for more information.";
    this.text[15] = "You can also manually upgrade minions by clicking Upgrade button next to the one with minion face. Such upgrade is much stronger but it is also quite expensive.";
    this.text[16] = "That is all for this tutorial. You can go to training mode to test your towers and minions.";
  }

  public virtual void Update()
  {
    if (step == 4)
    {
      // Set every frame, so the first tower button stays usable throughout this step.
      buttons.buttonTower[0] = true;
      if (showWindow && UnityEngine.GameObject.FindGameObjectsWithTag("Tower").Length > 0)
      {
        tower = UnityEngine.GameObject.FindGameObjectsWithTag("Tower")[0];
        showWindow = false;
      }

      if (!showWindow)
      {
        // The first frame after the window closes only records the time, so spawns follow roughly
        // a second apart. For example, if the window closes at 10.0, minions appear just after
        // 11.0, then about 12.0 and 13.0.
        if (lastSpawn == 0)
          lastSpawn = Time.fixedTime;
        else if (!(lastSpawn + 1f >= Time.fixedTime) && minionsCounter < 3)
        {
          if (minionTypes == null)
            minionTypes = UnityEngine.GameObject.Find("Minion Spawn").GetComponent("MinionTypes");

          object prefab = minionTypes.minions[0].minionPrefab;
          dynamic minion = Network.Instantiate((UnityEngine.Object)prefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, 0);
          minion.GetComponent("Minion").initializeTrainingMinion(0, 0);
          minionsCounter = minionsCounter + 1;
          lastSpawn = Time.fixedTime;
        }

        // The step ends only after all three spawns and once no Minion-tagged object remains.
        if (minionsCounter >= 3 && UnityEngine.GameObject.FindGameObjectsWithTag("Minion").Length == 0)
        {
          step = step + 1;
          tutorialRect = defaultTutorialRect;
          showWindow = true;
        }
      }
    }
    else if (step == 6)
    {
      // Advances as soon as the tower's levelId is no longer -1.
      if (tower.GetComponent("Tower").towerAttr.levelId != -1)
      {
        tutorialRect = defaultTutorialRect;
        step = step + 1;
      }
    }
    else if (step == 9)
    {
      // Unlocks the first minion button. The step ends once availableMinions[0] is above zero.
      buttons.buttonMinion[0] = true;
      if (minionSpawn == null)
        minionSpawn = UnityEngine.GameObject.Find("Minion Spawn").GetComponent("MinionSpawn");

      // Reached in sequence only, so minionSpawn is non-null from here for enemyMinionsSpawn.
      if (minionSpawn.availableMinions[0] > 0) step = step + 1;
    }
    else if (step == 11)
    {
      // Unlocks sending. The window hides once any minion exists, and the step ends 12 seconds
      // after hideWindowTime. While hideWindowTime is still 0, the step keeps waiting.
      buttons.buttonMinionSpawn[0] = true;
      if (UnityEngine.GameObject.FindGameObjectsWithTag("Minion").Length > 0)
      {
        if (showWindow) showWindow = false;
        if (!showWindow && hideWindowTime != 0 && !(hideWindowTime + 12f >= Time.fixedTime))
        {
          step = step + 1;
          showWindow = true;
        }
      }
    }

    // Step 16 removes every control, while steps 11 to 15 run the enemy spawner every frame.
    if (step == 16)
      buttons.disableAll();
    else if (step >= 11)
      enemyMinionsSpawn();
  }

  /// <summary>
  /// Spawns at most one training minion per second to answer lanes where playerId 1 has more
  /// minions, then sets the minion button states.
  /// </summary>
  public virtual void enemyMinionsSpawn()
  {
    int[] topLaneCounts;
    int[] bottomLaneCounts;
    if (UnityEngine.GameObject.FindGameObjectsWithTag("Minion").Length > 0)
    {
      // Index 0 counts minions whose playerId is 1 and index 1 all others. lineNo 0 counts as top
      // and any other value as bottom.
      topLaneCounts = new int[2];
      bottomLaneCounts = new int[2];
      int i = 0;
      GameObject[] minions = UnityEngine.GameObject.FindGameObjectsWithTag("Minion");
      int count = minions.Length;
      for (; i < count; i = i + 1)
      {
        if (((dynamic)minions[i].GetComponent("Minion")).lineNo == 0)
        {
          if (((dynamic)minions[i].GetComponent("Minion")).playerId == 1)
            topLaneCounts[0] = topLaneCounts[0] + 1;
          else
            topLaneCounts[1] = topLaneCounts[1] + 1;
        }
        else if (((dynamic)minions[i].GetComponent("Minion")).playerId == 1)
          bottomLaneCounts[0] = bottomLaneCounts[0] + 1;
        else bottomLaneCounts[1] = bottomLaneCounts[1] + 1;
      }

      if (!(lastSpawn + 1f >= Time.fixedTime))
      {
        object prefab = minionTypes.minions[0].minionPrefab;
        dynamic spawned = null;
        // Top is checked first, so if both lanes qualify only top gets a spawn this time. For
        // example, with top 2 vs 1 and bottom 3 vs 0, initializeTrainingMinion(0, 0) runs and
        // bottom waits for a later call a second on.
        if (topLaneCounts[0] > topLaneCounts[1])
        {
          spawned = Network.Instantiate((UnityEngine.Object)prefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, 0);
          spawned.GetComponent("Minion").initializeTrainingMinion(0, 0);
          minionsCounter = minionsCounter + 1;
          if (hideWindowTime == 0) hideWindowTime = Time.fixedTime;
          lastSpawn = Time.fixedTime;
        }
        else if (bottomLaneCounts[0] > bottomLaneCounts[1])
        {
          spawned = Network.Instantiate((UnityEngine.Object)prefab, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity, 0);
          spawned.GetComponent("Minion").initializeTrainingMinion(0, 2);
          minionsCounter = minionsCounter + 1;
          if (hideWindowTime == 0) hideWindowTime = Time.fixedTime;
          lastSpawn = Time.fixedTime;
        }
      }
    }

    // Runs even when no minions exist. Building is disabled once the queue alone, or available
    // plus queued, reaches 10; for example, 6 available and 4 queued.
    if (minionSpawn.minionsQueue.length >= 10 || minionSpawn.availableMinions[0] + minionSpawn.minionsQueue.length >= 10)
      buttons.buttonMinion[0] = false;
    else
      buttons.buttonMinion[0] = true;

    // Sending stays off while no first-type minion is available.
    if (minionSpawn.availableMinions[0] == 0) buttons.buttonMinionSpawn[0] = false;
    else buttons.buttonMinionSpawn[0] = true;
  }

  public virtual void OnGUI()
  {
    GUI.skin = mySkin;
    if (showWindow)
      tutorialRect = GUI.Window(50, tutorialRect, TutorialWindow, "Tutorial - Step " + (step + 1));
  }

  public virtual void TutorialWindow(int id)
  {
    // The alignment is changed on the shared skin, so it is set back to UpperLeft right after this
    // label.
    GUI.skin.label.alignment = TextAnchor.MiddleCenter;
    GUI.Label(new UnityEngine.Rect(10, 20, 280, 80), (string)this.text[step]);
    GUI.skin.label.alignment = TextAnchor.UpperLeft;
    if (step == 16)
    {
      // Exit resets the NetworkLevelLoad values, disconnects, and unregisters the host from the
      // master server.
      if (GUI.Button(new UnityEngine.Rect((tutorialRect.width / 2 - 75),
        (tutorialRect.height - 50), 150, 30), "Exit"))
      {
        ((dynamic)GameObject.Find("ConnectionHandler").GetComponent("NetworkLevelLoad")).resetValues();
        Network.Disconnect();
        MasterServer.UnregisterHost();
      }
    }
    else if (step != 4 && step != 6 && step != 9 && step != 11)
    {
      // Steps 4, 6, 9 and 11 get no button because Update advances them.
      if (GUI.Button(new UnityEngine.Rect((tutorialRect.width / 2 - 75),
        (tutorialRect.height - 50), 150, 30), "Next Step"))
      {
        // Leaving step 3 moves the window 220 right, and leaving step 5 moves it another 220 right
        // and 130 down. The resets to defaultTutorialRect in Update bring it back.
        if (step == 3 || step == 5) tutorialRect.x = tutorialRect.x + 220;
        if (step == 5) tutorialRect.y = tutorialRect.y + 130;
        step = step + 1;
      }
    }
  }
}
