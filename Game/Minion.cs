/*
 * Runs one networked lane minion: it picks its stats and a shared spawn id when initialized, then
 * each frame targets or attacks an enemy and expires slow and poison effects, and on the server it
 * resolves death, lane passes and position sync. The owner initializes first and forwards the same
 * arguments to other peers by RPC; owners copy stats from the MinionTypes "minions" list, while
 * other peers copy from "enemyMinions" and update per-type counters that trigger upgrades. Damage
 * is computed only on the server in towerHit and minionHit, then sent to every peer through
 * applyDamage and the other apply RPCs, so each copy changes its own minionAttr in the same way.
 * The static id counter and enemyMinionsCounter are shared by all Minion instances and reset
 * through flags on PlayerInfo.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Runtime = Boo.Lang.Runtime;

[Serializable]
public class Minion : MonoBehaviour
{
    /// <summary>
    /// Static counter shared by all minions; each initialization takes the current value and
    /// increments it, so a lower minionId means an earlier spawn on this peer. It restarts at 1
    /// when PlayerInfo.minionResetStatic is set.
    /// </summary>
    public static int id = 1;
    public GUISkin mySkin;
    public Transform sparks;
    public Transform fireball;
    /// <summary>
    /// Point a tower should aim at: the rigidbody position, moved 5 units along each axis the
    /// minion is moving on (set in Update).
    /// </summary>
    public object towerShotPosition;
    private object upgradeFrequency;
    public int playerId = 1; // 1 = player1 | 2 = player2
    public int minionId; // used to determine the dynamic zindex of each minion
    public object lineNo;
    public MinionAttributes minionAttr;
    public object minionAttrId;
    private float lastShotTime;
    /// <summary>
    /// The collider met in OnTriggerEnter/OnTriggerStay; while it is non-null, Update attacks it
    /// instead of scanning for targets.
    /// </summary>
    private object enemy;
    /// <summary>
    /// True while the minion is halted to fight or queue; Update uses it to decide whether to
    /// resume walking.
    /// </summary>
    private bool stop;
    private object playerInfo;
    private float posUpdateFrequency = 1; // update pos only once every X seconds
    private float lastPosUpdate;
    public float slowdown; // effects: values in percentage
    public float slowdownTime;
    private float slowdownStart;
    public float poison;
    public float poisonTime;
    private float poisonStart;
    public float goldReduction = 15;
    private bool initialized;
    private object minionMovement;
    private object minionMode;
    /// <summary>
    /// Layer mask passed to Physics.OverlapSphere when a shooter looks for targets in range.
    /// </summary>
    private int minionLayerMask = 1024;
    public GUIStyle lifeBarStyle = new GUIStyle();
    public Texture2D lifeBarFull; // life bar textures
    public Texture2D lifeBarEmpty;
    /// <summary>
    /// Per-type count of enemy minions produced on this peer, indexed by minion type id. The
    /// upgrade check in the initializers reads it.
    /// </summary>
    public static UnityScript.Lang.Array enemyMinionsCounter = new UnityScript.Lang.Array();
    
    public virtual void Awake()
    {
        // Server-owned minions are player 1 on both peers and client-owned minions are player 2 on
        // both peers. On the client, the owned ones become 2; on the server, the remote ones
        // become 2. Every other case keeps the default 1.
        if ((Network.isClient && this.networkView.isMine) || (Network.isServer && !this.networkView.isMine)) this.playerId = 2;
        playerInfo = GameObject.Find("Player").GetComponent("PlayerInfo");
        minionMovement = this.GetComponent("MinionMovement");
    }
    
    [RPC]
    public virtual void initializeMinion(int maId, int lNo)
    {
        // The reset flag is consumed here, so only the first minion initialized after a reset
        // restarts the shared id sequence at 1.
        if (Runtime.RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(playerInfo, "minionResetStatic")))
        {
            id = 1;
            Runtime.RuntimeServices.SetProperty(playerInfo, "minionResetStatic", false);
        }
        this.minionId = id;
        id++;
        this.lineNo = lNo;
        this.minionAttrId = maId;
        upgradeFrequency = UnityRuntimeServices.GetProperty(GameObject.Find("Minion Spawn").GetComponent("MinionSpawn"), "upgradeFrequency");
        minionMode = GameObject.Find("Main Camera").GetComponent("CameraMinionMode");
        // The owner broadcasts the same type and line to every other peer. Those peers run the
        // else branch, so there the minion counts as an enemy spawn.
        if (this.networkView.isMine)
        {
            this.networkView.RPC("initializeMinion", RPCMode.Others, new object[]{this.minionAttrId, this.lineNo});
            // Stats come from a copy (getCopy), so damage and armor loss applied later to
            // minionAttr change only this minion.
            this.minionAttr = (MinionAttributes) Runtime.RuntimeServices.Coerce(UnityRuntimeServices.Invoke(Runtime.RuntimeServices.GetSlice(GameObject.Find("Minion Spawn").GetComponent("MinionTypes"), "minions", new object[]{maId}), "getCopy", new object[]{}, typeof(MonoBehaviour)), typeof(MinionAttributes));
            Runtime.RuntimeServices.SetProperty(playerInfo, "minionsProducedPlayer", Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(playerInfo, "minionsProducedPlayer"), 1));
            UnityRuntimeServices.Invoke(playerInfo, "addPoints", new object[]{this.minionAttr.earnedGold}, typeof(MonoBehaviour));
        }
        else
        {
            object minionTypes = GameObject.Find("Minion Spawn").GetComponent("MinionTypes");
            // initializes every minion counter with 0 on game start
            // gets call again from within this block after one of the enemys minions has killed your's
            if (enemyMinionsCounter.length == 0 || Runtime.RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(playerInfo, "resetEnemyMinionsCounter")))
            {
                enemyMinionsCounter = new UnityScript.Lang.Array();
                enemyMinionsCounter.length = Runtime.RuntimeServices.UnboxInt32(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(minionTypes, "enemyMinions"), "length"));
                for (int i = 0; i < enemyMinionsCounter.length; i++) enemyMinionsCounter[i] = 0;
                Runtime.RuntimeServices.SetProperty(playerInfo, "resetEnemyMinionsCounter", false);
            }

            // A type id outside the counter array ends initialization early, so initialized stays
            // false. Update and OnGUI then do nothing for this minion.
            if (maId < 0 || maId >= enemyMinionsCounter.length)
            {
                return;
            }

            // counts the produced minions of every type and upgrades the stats of the type the player is about to produce
            // upgrading happens in the MinionType script depending on upgradeFrequency in MinionSpawn
            if (Runtime.RuntimeServices.ToBool(Runtime.RuntimeServices.InvokeBinaryOperator("op_GreaterThan", enemyMinionsCounter[Runtime.RuntimeServices.UnboxInt32(minionAttrId)], 0)) && Runtime.RuntimeServices.EqualityOperator(Runtime.RuntimeServices.InvokeBinaryOperator("op_Modulus", enemyMinionsCounter[Runtime.RuntimeServices.UnboxInt32(minionAttrId)], upgradeFrequency), 0))
            {
                UnityRuntimeServices.Invoke(Runtime.RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] {0}), "upgrade", new object[] { this.minionAttrId }, typeof(MonoBehaviour));
                UnityRuntimeServices.Invoke(Runtime.RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] {1}), "upgrade", new object[] { this.minionAttrId }, typeof(MonoBehaviour));
                UnityRuntimeServices.Invoke(Runtime.RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] {2}), "upgrade", new object[] { this.minionAttrId }, typeof(MonoBehaviour));
                UnityRuntimeServices.Invoke(Runtime.RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] {3}), "upgrade", new object[] { this.minionAttrId }, typeof(MonoBehaviour));
            }

            this.minionAttr = (MinionAttributes) Runtime.RuntimeServices.Coerce(UnityRuntimeServices.Invoke(Runtime.RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[]{maId}), "getCopy", new object[]{}, typeof(MonoBehaviour)), typeof(MinionAttributes));
            // The counter is incremented only after the check and copy, so the check sees how many
            // minions of this type existed before this one.
            enemyMinionsCounter[Runtime.RuntimeServices.UnboxInt32(minionAttrId)] = Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", enemyMinionsCounter[Runtime.RuntimeServices.UnboxInt32(minionAttrId)], 1);
            Runtime.RuntimeServices.SetProperty(playerInfo, "minionsProducedEnemy", Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(playerInfo, "minionsProducedEnemy"), 1));
            UnityRuntimeServices.Invoke(playerInfo, "addEnemyPoints", new object[]{this.minionAttr.earnedGold}, typeof(MonoBehaviour));
        }
        // Seeds the tower aim point before the first Update, which would otherwise leave it unset.
        this.towerShotPosition = this.GetComponent<Rigidbody>().position;
        UnityRuntimeServices.Invoke(minionMovement, "initialize", new object[]{this.lineNo}, typeof(MonoBehaviour));
        this.initialized = true;
    }
    
    /// <summary>
    /// Local-only variant of the non-owner path in initializeMinion. It sends no RPC, always sets
    /// playerId 2, and always uses the "enemyMinions" stats and counters. There is no range check
    /// on maId here.
    /// </summary>
    public virtual void initializeTrainingMinion(int maId, int lNo)
    {
        if (Runtime.RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(playerInfo, "minionResetStatic")))
        {
            id = 1;
            Runtime.RuntimeServices.SetProperty(playerInfo, "minionResetStatic", false);
        }
        this.playerId = 2;
        this.minionId = id;
        id++;
        this.lineNo = lNo;
        this.minionAttrId = maId;
        upgradeFrequency = UnityRuntimeServices.GetProperty(GameObject.Find("Minion Spawn").GetComponent("MinionSpawn"), "upgradeFrequency");
        minionMode = GameObject.Find("Main Camera").GetComponent("CameraMinionMode");
        object minionTypes = GameObject.Find("Minion Spawn").GetComponent("MinionTypes");
        // initializes every minion counter with 0 on game start
        // gets call again from within this block after one of the enemys minions has killed your's
        if (enemyMinionsCounter.length == 0 || Runtime.RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(playerInfo, "resetEnemyMinionsCounter")))
        {
            enemyMinionsCounter = new UnityScript.Lang.Array();
            enemyMinionsCounter.length = Runtime.RuntimeServices.UnboxInt32(UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(minionTypes, "enemyMinions"), "length"));
            for (int i = 0; i < enemyMinionsCounter.length; i++) enemyMinionsCounter[i] = 0;
            Runtime.RuntimeServices.SetProperty(playerInfo, "resetEnemyMinionsCounter", false);
        }

        // counts the produced minions of every type and upgrades the stats of the type the player is about to produce
        // upgrading happens in the MinionType script depending on upgradeFrequency in MinionSpawn
        if (Runtime.RuntimeServices.ToBool(Runtime.RuntimeServices.InvokeBinaryOperator("op_GreaterThan", enemyMinionsCounter[Runtime.RuntimeServices.UnboxInt32(minionAttrId)], 0)) && Runtime.RuntimeServices.EqualityOperator(Runtime.RuntimeServices.InvokeBinaryOperator("op_Modulus", enemyMinionsCounter[Runtime.RuntimeServices.UnboxInt32(minionAttrId)], upgradeFrequency), 0))
        {
            UnityRuntimeServices.Invoke(Runtime.RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] {0}), "upgrade", new object[] { this.minionAttrId }, typeof(MonoBehaviour));
            UnityRuntimeServices.Invoke(Runtime.RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] {1}), "upgrade", new object[] { this.minionAttrId }, typeof(MonoBehaviour));
            UnityRuntimeServices.Invoke(Runtime.RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] {2}), "upgrade", new object[] { this.minionAttrId }, typeof(MonoBehaviour));
            UnityRuntimeServices.Invoke(Runtime.RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] {3}), "upgrade", new object[] { this.minionAttrId }, typeof(MonoBehaviour));
        }

        this.minionAttr = (MinionAttributes) Runtime.RuntimeServices.Coerce(UnityRuntimeServices.Invoke(Runtime.RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[]{maId}), "getCopy", new object[]{}, typeof(MonoBehaviour)), typeof(MinionAttributes));
        enemyMinionsCounter[Runtime.RuntimeServices.UnboxInt32(minionAttrId)] = Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", enemyMinionsCounter[Runtime.RuntimeServices.UnboxInt32(minionAttrId)], 1);
        Runtime.RuntimeServices.SetProperty(playerInfo, "minionsProducedEnemy", Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(playerInfo, "minionsProducedEnemy"), 1));
        UnityRuntimeServices.Invoke(playerInfo, "addEnemyPoints", new object[]{this.minionAttr.earnedGold}, typeof(MonoBehaviour));
        this.towerShotPosition = this.GetComponent<Rigidbody>().position;
        UnityRuntimeServices.Invoke(minionMovement, "initialize", new object[]{this.lineNo}, typeof(MonoBehaviour));
        this.initialized = true;
    }
    
    public virtual void Update()
    {
        if (this.initialized)
        {
            // The sign of the velocity picks the aim offset. For example, x velocity 3 gives +5,
            // -0.5 gives 0 (within ±1 counts as not moving on that axis), and -2 gives -5. The z
            // axis works the same way.
            int posX = (this.GetComponent<Rigidbody>().velocity.x <= 1) ? ((this.GetComponent<Rigidbody>().velocity.x >= -1) ? 0 : -5) : 5;
            int posZ = (this.GetComponent<Rigidbody>().velocity.z <= 1) ? ((this.GetComponent<Rigidbody>().velocity.z >= -1) ? 0 : -5) : 5;
            this.towerShotPosition = new Vector3(this.GetComponent<Rigidbody>().position.x + posX, this.GetComponent<Rigidbody>().position.y, this.GetComponent<Rigidbody>().position.z + posZ);
            object fireball = null;
            // Dead minions skip combat and effect expiry but still reach the server check below,
            // which resolves the kill.
            if (!(this.minionAttr.lifePoints <= 0))
            {
                if (!Runtime.RuntimeServices.EqualityOperator(this.enemy, null))
                {
                    // Attacks only a remembered collider from the other team, and only while
                    // halted. A same-team collider stored by the trigger handlers just keeps this
                    // minion queued behind it.
                    if (!Runtime.RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(Runtime.RuntimeServices.Invoke(this.enemy, "GetComponent", new object[]{"Minion"}), "playerId"), this.playerId) && this.stop)
                    {
                        // shoot at enemy
                        if (this.lastShotTime == 0 || Time.fixedTime - this.lastShotTime >= 1f / this.minionAttr.shotSpeed)
                        {
                            this.SendMessage("attackAnim");
                            if (this.minionAttr.isShooter)
                            {
                                // Ranged attack: a fireball spawned at this minion receives the
                                // target, this minion's attributes and current poison value. Melee
                                // instead calls minionHit on the target directly.
                                fireball = Instantiate(this.fireball, this.GetComponent<Rigidbody>().position, Quaternion.identity);
                                UnityRuntimeServices.Invoke(Runtime.RuntimeServices.Invoke(fireball, "GetComponent", new object[]{"Shot"}), "initializeShotMinion", new object[]{UnityRuntimeServices.GetProperty(this.enemy, "gameObject"), this.minionAttr, this.poison}, typeof(MonoBehaviour));
                            }
                            else
                            {
                                UnityRuntimeServices.Invoke(Runtime.RuntimeServices.Invoke(this.enemy, "GetComponent", new object[]{"Minion"}), "minionHit", new object[]{this.minionAttr, this.poison}, typeof(MonoBehaviour));
                                Instantiate(this.sparks, (Vector3) UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(this.enemy, "rigidbody"), "position"), Quaternion.identity);
                            }
                            this.lastShotTime = Time.fixedTime;
                        }
                    }
                }
                else
                {
                    if (this.minionAttr.isShooter)
                    {
                        // With no remembered enemy, shooters scan a sphere of radius shotRange for
                        // possible targets. Non-shooters just resume walking if they were stopped.
                        Collider[] collidersInRange = Physics.OverlapSphere(this.transform.position, this.minionAttr.shotRange, this.minionLayerMask);
                        if (collidersInRange.Length > 0)
                        {
                            object dude = null;
                            for (int r = 0; r < collidersInRange.Length; r++)
                            {
                                var currentDude = collidersInRange[r];
                                // Keeps only enemy-team minions on the same line. Among them it
                                // picks the one with the lowest minionId, which is the earliest
                                // spawned on this peer, so all shooters on the line tend to focus
                                // the same front target.
                                if (currentDude.tag == "Minion" && !Runtime.RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(currentDude.GetComponent("Minion"), "playerId"), this.playerId) && Runtime.RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(currentDude.GetComponent("Minion"), "lineNo"), this.lineNo) && (Runtime.RuntimeServices.EqualityOperator(dude, null) || Runtime.RuntimeServices.ToBool(Runtime.RuntimeServices.InvokeBinaryOperator("op_GreaterThan", UnityRuntimeServices.GetProperty(Runtime.RuntimeServices.Invoke(dude, "GetComponent", new object[]{"Minion"}), "minionId"), UnityRuntimeServices.GetProperty(currentDude.GetComponent("Minion"), "minionId")))))
                                {
                                    dude = currentDude;
                                }
                            }
                            if (!Runtime.RuntimeServices.EqualityOperator(dude, null))
                            {
                                // A found target halts the minion and puts its rigidbody to sleep
                                // before firing, using the same cooldown rule as the melee branch.
                                this.stop = true;
                                this.GetComponent<Rigidbody>().Sleep();
                                // shoot at enemy
                                if (this.lastShotTime == 0 || Time.fixedTime - this.lastShotTime >= 1f / this.minionAttr.shotSpeed)
                                {
                                    this.SendMessage("attackAnim");
                                    if (this.minionAttr.isShooter)
                                    {
                                        fireball = Instantiate(this.fireball, this.GetComponent<Rigidbody>().position, Quaternion.identity);
                                        UnityRuntimeServices.Invoke(Runtime.RuntimeServices.Invoke(fireball, "GetComponent", new object[]{"Shot"}), "initializeShotMinion", new object[]{UnityRuntimeServices.GetProperty(dude, "gameObject"), this.minionAttr, this.poison}, typeof(MonoBehaviour));
                                    }
                                    else
                                    {
                                        UnityRuntimeServices.Invoke(Runtime.RuntimeServices.Invoke(dude, "GetComponent", new object[]{"Minion"}), "minionHit", new object[]{this.minionAttr, this.poison}, typeof(MonoBehaviour));
                                        Instantiate(this.sparks, (Vector3) UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(this.enemy, "rigidbody"), "position"), Quaternion.identity);
                                    }
                                    this.lastShotTime = Time.fixedTime;
                                }
                            }
                            else
                            {
                                // No target left in range, so a stopped shooter starts walking
                                // again. The walking animation message is sent only on that
                                // change.
                                if (this.stop)
                                {
                                    this.stop = false;
                                    this.SendMessage("startWalkingAnim");
                                }
                            }
                        }
                    }
                    else
                    {
                        if (this.stop)
                        {
                            this.stop = false;
                            this.SendMessage("startWalkingAnim");
                        }
                    }
                }
                // An effect ends once start + duration is no longer ahead of the fixed time. For
                // example, a slowdown started at 10 s for 3 s is cleared from 13 s on. Idle
                // effects (all zero) are cleared again every frame, which has no effect.
                if (!(this.slowdownStart + this.slowdownTime > Time.fixedTime))
                {
                    this.slowdown = 0;
                    this.slowdownStart = 0;
                    this.slowdownTime = 0;
                }
                if (!(this.poisonStart + this.poisonTime > Time.fixedTime))
                {
                    this.poison = 0;
                    this.poisonStart = 0;
                    this.poisonTime = 0;
                } 
            }
            // The outcome is decided only on the server, which tells the other peers by RPC and
            // destroys the networked object.
            if (Network.isServer)
            {
                if (!(this.minionAttr.lifePoints > 0))
                {
                    // The server notifies the others, then runs minionKilled locally, which scores
                    // the kill and destroys the object.
                    this.networkView.RPC("minionKilled", RPCMode.Others, new object[]{this.minionAttr.killPoints});
                    this.minionKilled(this.minionAttr.killPoints);
                }
                else
                {
                    // A pass is reached when player 1 minions get to x ≥ 200 or player 2 minions
                    // get to x ≤ 0. Every peer records it through successfulPass, then the object
                    // is destroyed on the network.
                    if ((this.playerId == 1 && this.GetComponent<Rigidbody>().position.x >= 200) || (this.playerId == 2 && !(this.GetComponent<Rigidbody>().position.x > 0)))
                    {
                        this.networkView.RPC("successfulPass", RPCMode.All, new object[]{this.playerId});
                        Network.Destroy(this.gameObject);
                    }
                    else
                    {
                        // check if time reached to sent pos update
                        if (this.lastPosUpdate == 0 || Time.fixedTime > this.lastPosUpdate + this.posUpdateFrequency)
                        {
                            this.networkView.RPC("updateMinionPosition", RPCMode.Others, new object[]{this.transform.position.x, this.transform.position.z, UnityRuntimeServices.GetProperty(this.minionMovement, "currentWaypoint")});
                            this.lastPosUpdate = Time.fixedTime;
                        }
                    }
                }
            }
        }
    }
    
    public virtual void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Minion") {
            // Stops for any minion of the other team, or for a teammate with a lower minionId
            // (spawned earlier), which makes later minions queue behind earlier ones instead of
            // overlapping.
            if (!Runtime.RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(other.GetComponent("Minion"), "playerId"), this.playerId) || Runtime.RuntimeServices.ToBool(Runtime.RuntimeServices.InvokeBinaryOperator("op_LessThan", UnityRuntimeServices.GetProperty(other.GetComponent("Minion"), "minionId"), this.minionId))) 
            {
                this.enemy = other;
                this.stop = true;
                this.GetComponent<Rigidbody>().Sleep();
                this.SendMessage("stopWalkingAnim");
            }
        }

    }
    
    public virtual void OnTriggerStay(Collider other)
    {
        // Handles teammates only. Re-applies the queue stop every physics step while a lower-id
        // teammate is still touching, so a minion that was restarted elsewhere halts again.
        if(other.tag == "Minion" && Runtime.RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(other.GetComponent("Minion"), "playerId"), this.playerId)) 
        {
            if (Runtime.RuntimeServices.ToBool(Runtime.RuntimeServices.InvokeBinaryOperator("op_LessThan", UnityRuntimeServices.GetProperty(other.GetComponent("Minion"), "minionId"), this.minionId))) 
            {
                this.enemy = other;
                this.stop = true;
                this.GetComponent<Rigidbody>().Sleep();
                this.SendMessage("stopWalkingAnim");
            }
        }
    }
    
    public virtual void OnTriggerExit(Collider other)
    {
        if(other.tag == "Minion" && Runtime.RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(other.GetComponent("Minion"), "playerId"), this.playerId)) 
        {
            // Leaving a lower-id teammate clears the stored collider and resumes walking. Enemies
            // leaving the trigger do not reset anything here.
            if (Runtime.RuntimeServices.ToBool(Runtime.RuntimeServices.InvokeBinaryOperator("op_LessThan", UnityRuntimeServices.GetProperty(other.GetComponent("Minion"), "minionId"), this.minionId))) 
            {
                this.enemy = null;
                this.stop = false;
                this.SendMessage("startWalkingAnim");
            }
        }
    }
    
    public virtual void OnGUI()
    {
        if (this.initialized)
        {
            GUI.skin = this.mySkin;
            // The life bar is skipped while CameraMinionMode.minionMode is 2.
            if (this.initialized && !Runtime.RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(this.minionMode, "minionMode"), 2))
            {
                // WorldToScreenPoint measures y from the bottom of the screen, while GUI measures
                // from the top, so Screen.height - y flips it. The +25 places the bar just below
                // the minion.
                Vector3 lifeBarPos = Camera.main.WorldToScreenPoint(this.transform.position);
                this.lifeBarStyle.normal.background = this.lifeBarEmpty;
                GUI.BeginGroup(new Rect(lifeBarPos.x - 15, Screen.height - lifeBarPos.y + 25, 30, 5));
                GUI.Box(new Rect(0, 0, 30, 5), new GUIContent(string.Empty), this.lifeBarStyle);
                GUI.EndGroup();
                this.lifeBarStyle.normal.background = this.lifeBarFull;
                // The filled part is inset 1 pixel inside the 30×5 frame, and its width scales
                // with remaining life. For example, 40 of 100 life points gives 28 × 40 / 100 =
                // 11.2 pixels.
                GUI.BeginGroup(new Rect(lifeBarPos.x - 14, Screen.height - lifeBarPos.y + 26, 28, 3));
                GUI.Box(new Rect(0, 0, (28 * this.minionAttr.lifePoints / this.minionAttr.maxLifePoints), 5), new GUIContent(string.Empty), this.lifeBarStyle);
                GUI.EndGroup();
            }
        }
    }
    
    public virtual void towerHit(TowerAttributes enemyAttr, int special)
    {
        if (Network.isServer && !Runtime.RuntimeServices.EqualityOperator(enemyAttr, null))
        {
            // Armor gives a percentage reduction of armor / (armor + 50). For example, 50 armor
            // removes 50% and 10 armor removes about 16.7%.
            float damageReducedByArmor = this.minionAttr.armorPoints / (this.minionAttr.armorPoints + 50f);
            float damage = enemyAttr.shotPower - enemyAttr.shotPower * damageReducedByArmor;
            // Damage is the larger of the percentage result and flat subtraction. For example,
            // shotPower 40 with armor 10: the percentage gives 33.3 and the flat result is 30, so
            // 33.3 stays. With shotPower 100 and armor 10, the percentage gives 83.3 and the flat
            // result is 90, so 90 wins. The flat result only wins when shotPower exceeds armor +
            // 50.
            if (!(enemyAttr.shotPower - this.minionAttr.armorPoints <= damage))
            {
                damage = enemyAttr.shotPower - this.minionAttr.armorPoints;
            }
            // Special towers deal the full computed damage and then add their effect below. Type 0
            // deals only the splash share instead. For example, damage 20 with splashDamage 50
            // sends 10.
            if (special != 0)
            {
                this.networkView.RPC("applyDamage", RPCMode.All, new object[]{damage});
            }
            if (special == 0)
            {
                // kanone hit
                this.networkView.RPC("applyDamage", RPCMode.All, new object[]{damage * (enemyAttr.splashDamage / 100f)});
            }
            else
            {
                // tesla hit
                if (special == 1)
                {
                    this.networkView.RPC("applyArmorPiercing", RPCMode.All, new object[]{enemyAttr.armorPiercing});
                }
                else
                {
                    // frost hit
                    if (special == 2)
                    {
                        // slow and poison arrays hold the effect value at index 0 and its duration
                        // at index 1. This order matches the parameters of applySlowdown and
                        // applyPoison.
                        this.networkView.RPC("applySlowdown", RPCMode.All, new object[]{enemyAttr.slow[0], enemyAttr.slow[1]});
                    }
                    else
                    {
                        // poison hit
                        if (special == 3)
                        {
                            this.networkView.RPC("applyPoison", RPCMode.All, new object[]{enemyAttr.poison[0], enemyAttr.poison[1]});
                        }
                    }
                }
            }
        }
    }

    public virtual void minionHit(MinionAttributes enemyAttr, float p)
    {
        if (Network.isServer && !Runtime.RuntimeServices.EqualityOperator(enemyAttr, null))
        {
            float damageReducedByArmor = this.minionAttr.armorPoints / (this.minionAttr.armorPoints + 50f);
            // p (the attacker's poison value) reduces the attacker's power by that percentage
            // before armor is subtracted. Example: shotPower 40, p 25, armor 50 gives 40 × 0.75 -
            // 40 × 0.5 = 10. Any result of zero or less becomes 1, so every melee hit does some
            // damage.
            float damage = enemyAttr.shotPower * ((100 - p) / 100) - enemyAttr.shotPower * damageReducedByArmor;
            if (!(damage > 0))
            {
                damage = 1;
            }
            this.networkView.RPC("applyDamage", RPCMode.All, new object[]{damage});
        }
    }
    
    [RPC]
    public virtual void updateMinionPosition(float posX, float posZ, int cw)
    {
        // Applied only on peers that receive the server's RPC. The minion is snapped only when it
        // drifts more than 5 units on x or z, so small differences are left to local movement and
        // avoid jitter.
        if (posX > this.transform.position.x + 5 || posX < this.transform.position.x - 5 || posZ > this.transform.position.z + 5 || posZ < this.transform.position.z - 5)
        {
            this.transform.position = new Vector3(posX, this.transform.position.y, posZ);
            UnityRuntimeServices.Invoke(this.minionMovement, "setCurrentWaypoint", new object[]{cw}, typeof(MonoBehaviour));
        }
    }
    
    [RPC]
    public virtual void applyDamage(float damage)
    {
        // Runs on every peer, including the server, through RPCMode.All. Life is clamped at 0, and
        // the server's Update treats 0 as dead.
        this.minionAttr.lifePoints = this.minionAttr.lifePoints - damage;
        if (!(this.minionAttr.lifePoints >= 0))
        {
            this.minionAttr.lifePoints = 0;
        }
    }

    [RPC]
    public virtual void applyArmorPiercing(float damage)
    {
        // Armor piercing lowers armor permanently for this minion copy, clamped at 0. That raises
        // damage from all later hits.
        this.minionAttr.armorPoints = this.minionAttr.armorPoints - damage;
        if (!(this.minionAttr.armorPoints >= 0))
        {
            this.minionAttr.armorPoints = 0;
        }
    }
    
    [RPC]
    public virtual void applySlowdown(float val, float t)
    {
        // A weaker slowdown never replaces a stronger active one. An equal or stronger one
        // overwrites the value and restarts the timer from the current fixed time.
        if (!(this.slowdown > val))
        {
            this.slowdownStart = Time.fixedTime;
            this.slowdown = val;
            this.slowdownTime = t;
        }
    }
    
    [RPC]
    public virtual void applyPoison(float val, float t)
    {
        // Same rule as slowdown: equal or stronger poison refreshes the value and duration, while
        // weaker poison is ignored until the current one expires in Update.
        if (!(this.poison > val))
        {
            this.poisonStart = Time.fixedTime;
            this.poison = val;
            this.poisonTime = t;
        }
    }

    [RPC]
    public virtual void successfulPass(int pId)
    {
        // Compares the passing minion's player id with this peer's local player, so each peer
        // credits the pass to its own or to the enemy tally.
        if (Runtime.RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(this.playerInfo, "playerId"), pId))
        {
            Runtime.RuntimeServices.SetProperty(this.playerInfo, "passesPlayer", Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(this.playerInfo, "passesPlayer"), 1));
        }
        else
        {
            Runtime.RuntimeServices.SetProperty(this.playerInfo, "passesEnemy", Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(this.playerInfo, "passesEnemy"), 1));
        }
    }
    
    [RPC]
    public virtual void minionKilled(float points)
    {
        // A minion from another player than the local one is a kill for the local player, who gets
        // the kill points. Losing one of your own only increments the enemy kill count.
        if (!Runtime.RuntimeServices.EqualityOperator(this.playerId, UnityRuntimeServices.GetProperty(this.playerInfo, "playerId")))
        {
            UnityRuntimeServices.Invoke(this.playerInfo, "addPoints", new object[]{points}, typeof(MonoBehaviour));
            Runtime.RuntimeServices.SetProperty(this.playerInfo, "minionsKilledPlayer", Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(this.playerInfo, "minionsKilledPlayer"), 1));
        }
        else
        {
            Runtime.RuntimeServices.SetProperty(this.playerInfo, "minionsKilledEnemy", Runtime.RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(this.playerInfo, "minionsKilledEnemy"), 1));
            // Enemy points are added only on the server, and then the new total is pushed to the
            // other peers.
            if (Network.isServer)
            {
                UnityRuntimeServices.Invoke(this.playerInfo, "addEnemyPoints", new object[]{points}, typeof(MonoBehaviour));
                this.networkView.RPC("synchronizePoints", RPCMode.Others, new object[]{UnityRuntimeServices.GetProperty(this.playerInfo, "enemyPoints")});
            }
        }
        // Only the server destroys the networked object; clients receive the destruction from the
        // server.
        if (Network.isServer)
        {
            Network.Destroy(this.gameObject);
        }
    }
    
    [RPC]
    public virtual void synchronizePoints(float points)
    {
        // The receiving peer stores the server's enemy point total as its own player total. The
        // server sends this total right after crediting a kill in minionKilled.
        Runtime.RuntimeServices.SetProperty(this.playerInfo, "playerPoints", points);
    }
    
    public virtual void OnPlayerDisconnected(NetworkPlayer player)
    {
        // When a peer disconnects, its buffered RPCs are removed and its networked objects are
        // destroyed, so they are not replayed or left behind.
        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);
    }
    
    public virtual void Main()
    {
    }
}
