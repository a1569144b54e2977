/*
 * Plays the enemy side: on timers it sends pairs of minions along lanes and uses enemyPoints to
 * pick towers, tower upgrades or minion upgrades, choosing among weighted options with a random
 * roll. Update retries initialize every frame until the needed components and tagged markers are
 * found, then calls SpawnMinions and MakeTowers. SpawnMinions runs three independent timers built
 * on makeChoice and SendWave. MakeTowers pairs ChooseTower with BuildTower through marker indexes
 * into spawnMarkers. Choices feed back into later ones: makeChoice raises per-lane totals in
 * linesValues, and ChooseTower raises topStr, midStr and botStr, both lowering the weight of lanes
 * already served.
 */
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.Internal;
using UnityScript.Lang;

[Serializable]
public class AI : MonoBehaviour
{
	/// <summary>
	/// Intervals, in seconds, of the main, second and third minion timers; each is recomputed after
	/// every choice and is 5 when makeChoice returns no option.
	/// </summary>
	private float mainSpawn;

	private float secondSpawn;

	private float thirdSpawn;

	/// <summary>
	/// Time.fixedTime of each timer's last reset; 0 means the timer has not started, so the next
	/// SpawnMinions call only makes a first choice and starts the clock.
	/// </summary>
	private float lastMSpawn;

	private float lastSSpawn;

	private float lastTSpawn;

	/// <summary>
	/// Seconds between tower decisions: 3 for the first four decisions, then 10.
	/// </summary>
	private float towerSpawn;

	/// <summary>
	/// Time.fixedTime of the last tower decision; 0 means MakeTowers has not started its clock yet.
	/// </summary>
	private float lastTowerSpawn;

	/// <summary>
	/// The ConnectionHandler component; its difficulty and terrainType are read again each time
	/// they are needed.
	/// </summary>
	private object chObj;

	/// <summary>
	/// Component holding the enemyMinions and minions lists, indexed by the minion type numbers
	/// stored in MainChoices and secondChoices.
	/// </summary>
	private object minionTypes;

	/// <summary>
	/// Component whose towers list is indexed by the tower type numbers that ChooseTower returns
	/// for empty markers.
	/// </summary>
	private object towerTypes;

	/// <summary>
	/// Array of two-element entries [marker object, built tower or null] in the order given by
	/// OrderMarkersByName; ChooseTower returns indexes into this array and BuildTower fills the
	/// second slot.
	/// </summary>
	private object spawnMarkers;

	/// <summary>
	/// PlayerInfo component; its enemyPoints is the budget that every tower, upgrade and save
	/// option in ChooseTower is measured against.
	/// </summary>
	private object playerInfo;

	private object linesNo;

	/// <summary>
	/// Pairs of minion type numbers for waves of size 2; makeChoice returns a position in this
	/// list, so reordering it changes which pair a pending choice means.
	/// </summary>
	private object MainChoices;

	/// <summary>
	/// Pairs used by makeChoice for any choiceType other than 2 and by SendWave for waves of any
	/// size other than 2.
	/// </summary>
	private object secondChoices;

	/// <summary>
	/// Pending choices [pair index, lane] of the main, second and third timers; each is sent when
	/// its timer next expires and then replaced by a new choice.
	/// </summary>
	private object mch;

	private object sch;

	private object tch;

	/// <summary>
	/// One float[4] per lane: accumulated speed, life and power weights of the pairs sent there,
	/// then the count of enemy minions on that lane.
	/// </summary>
	private object linesValues;

	/// <summary>
	/// Tower strength already placed on each lane, raised by ChooseTower when it picks a tower; a
	/// larger value lowers the weight of new towers covering that lane.
	/// </summary>
	private float topStr;

	private float midStr;

	private float botStr;

	/// <summary>
	/// Number of tower decisions taken at the 3-second interval; it counts decisions that built
	/// nothing too and stops growing at 4.
	/// </summary>
	private int towerCounter;

	/// <summary>
	/// Extra seconds added to every minion timer interval after the first one, taken from the
	/// difficulty setting.
	/// </summary>
	private object spawnDelay;

	/// <summary>
	/// False until initialize succeeds; Update keeps calling initialize while this stays false.
	/// </summary>
	private bool initialized;

	public AI()
	{
		// Starting at 1 keeps the divisions by topStr, midStr and botStr in ChooseTower away from
		// zero; with 1, a lane's factor (50 + 1) / 1 is 51.
		topStr = 1f;
		midStr = 1f;
		botStr = 1f;
	}

	public virtual void Start()
	{
		// A false result is not final: Update calls initialize again on every frame until it
		// returns true.
		initialized = initialize();
	}

	public virtual bool initialize()
	{
		// Both lookups run again on each retry, since initialize is repeated until it succeeds.
		playerInfo = GameObject.Find("Player").GetComponent("PlayerInfo");
		chObj = GameObject.Find("ConnectionHandler").GetComponent("ConnectionHandler");
		// Difficulty setting 0 maps to a delay of 20, setting 1 to 10, and any other setting to 0.
		// This value is added to spawn intervals.
		if (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(chObj, "difficulty"), 0))
		{
			spawnDelay = 20;
		}
		else
		{
			if (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(chObj, "difficulty"), 1))
			{
				spawnDelay = 10;
			}
			else
			{
				spawnDelay = 0;
			}
		}
		// Each types component may be absent at first; a missing one leaves its field null and
		// makes this call return false, so the next frame tries again.
		if (GameObject.Find("Minion Spawn") != null)
		{
			minionTypes = GameObject.Find("Minion Spawn").GetComponent("MinionTypes");
		}
		if (GameObject.Find("Tower Spawn") != null)
		{
			towerTypes = GameObject.Find("Tower Spawn").GetComponent("TowerTypes");
		}
		// Markers are looked up by the tag "Marker" followed by terrainType and ordered by name,
		// so a marker's index in spawnMarkers follows its name order.
		GameObject[] markers = OrderMarkersByName(RuntimeServices.InvokeBinaryOperator("op_Addition", "Marker", UnityRuntimeServices.GetProperty(chObj, "terrainType")));
		bool result;
		// Returning false leaves spawnMarkers, MainChoices and linesValues as they were, which is
		// why Update must not call SpawnMinions or MakeTowers until this succeeds.
		if (Extensions.get_length(markers) == 0 || RuntimeServices.EqualityOperator(minionTypes, null) || RuntimeServices.EqualityOperator(towerTypes, null))
		{
			result = false;
		}
		else
		{
			// A new array on every successful run; each marker is paired with a null tower slot,
			// meaning nothing is built on it yet.
			spawnMarkers = new UnityScript.Lang.Array();
			for (int i = 0; i < markers.Length; i = checked(i + 1))
			{
				GameObject marker = markers[i];
				object tower = null;
				UnityRuntimeServices.Invoke(spawnMarkers, "Push", new object[]
				{
					new object[]
					{
						marker,
						tower
					}
				}, typeof(MonoBehaviour));
			}
			// PrepareLines reads terrainType from chObj, so chObj has to be set first, as it is
			// above.
			PrepareChoices();
			PrepareLines();
			result = true;
		}
		return result;
	}

	public virtual void Update()
	{
		// Tower and minion logic only run after setup, because both depend on the tables that
		// initialize builds.
		if (initialized)
		{
			SpawnMinions();
			MakeTowers();
		}
		else
		{
			initialized = initialize();
		}
	}

	public virtual void MakeTowers()
	{
		// The first call only starts the clock. For example, if it runs at fixedTime 2, the first
		// ChooseTower happens on the first call after fixedTime passes 5. A fixedTime of exactly 0
		// leaves the clock unstarted until a later call.
		if (lastTowerSpawn == 0f)
		{
			lastTowerSpawn = Time.fixedTime;
			towerSpawn = 3f;
		}
		else if (lastTowerSpawn + towerSpawn < Time.fixedTime)
		{
			// ChooseTower may already have spent points on a minion upgrade even when it returns
			// -1 here.
			object[] choice = ChooseTower();
			// The first four decisions come 3 seconds apart and every later one waits 10 seconds.
			if (towerCounter < 4)
			{
				towerSpawn = 3f;
				towerCounter++;
			}
			else
			{
				towerSpawn = 10f;
			}
			// -1 marks a decision that builds nothing: no option was available, the save-points
			// option won, or a minion upgrade was already applied inside ChooseTower.
			if (!RuntimeServices.EqualityOperator(choice[1], -1))
			{
				BuildTower(RuntimeServices.UnboxInt32(choice[0]), RuntimeServices.UnboxInt32(choice[1]));
			}
			// Reset after every decision, built or not, so the next one is a full interval away.
			lastTowerSpawn = Time.fixedTime;
		}
	}

	public virtual void SpawnMinions()
	{
		// Main timer: waves of size 2 from MainChoices. Each cycle picks a choice, waits for its
		// interval, sends it, then picks the next one, so the pair sent is the one chosen one
		// interval earlier.
		if (lastMSpawn == 0f)
		{
			lastMSpawn = Time.fixedTime;
			mch = makeChoice(2);
			// makeChoice returns [-1, -1] when every lane is too crowded; the timer then checks
			// again after 5 seconds without sending anything.
			if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(this, "mch", new object[] { 0 }), -1))
			{
				mainSpawn = 5f;
			}
			else
			{
				// The interval is the slower createTime of the pair plus a delay. The first
				// interval uses +2; later ones add spawnDelay (20, 10 or 0). For example,
				// createTimes of 3 and 4 with spawnDelay 10 give 14 seconds.
				object firstTime = RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "MainChoices", new object[] { RuntimeServices.GetSlice(this, "mch", new object[] { 0 }) }), string.Empty, new object[] { 0 }) }), "createTime"), 2);
				object secondTime = RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "MainChoices", new object[] { RuntimeServices.GetSlice(this, "mch", new object[] { 0 }) }), string.Empty, new object[] { 1 }) }), "createTime"), 2);
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", firstTime, secondTime)))
				{
					mainSpawn = RuntimeServices.UnboxSingle(firstTime);
				}
				else
				{
					mainSpawn = RuntimeServices.UnboxSingle(secondTime);
				}
			}
		}
		else if (lastMSpawn + mainSpawn < Time.fixedTime)
		{
			// Skipped when the pending choice is -1, since that choice names no pair to send.
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThanOrEqual", RuntimeServices.GetSlice(this, "mch", new object[] { 0 }), 0)))
			{
				SendWave(RuntimeServices.UnboxInt32(RuntimeServices.GetSlice(this, "mch", new object[] { 0 })), RuntimeServices.UnboxInt32(RuntimeServices.GetSlice(this, "mch", new object[] { 1 })), 2);
			}
			// The choice stored here is what the next expiry of this timer sends.
			mch = makeChoice(2);
			if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(this, "mch", new object[] { 0 }), -1))
			{
				mainSpawn = 5f;
			}
			else
			{
				object firstTime = RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "MainChoices", new object[] { RuntimeServices.GetSlice(this, "mch", new object[] { 0 }) }), string.Empty, new object[] { 0 }) }), "createTime"), spawnDelay);
				object secondTime = RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "MainChoices", new object[] { RuntimeServices.GetSlice(this, "mch", new object[] { 0 }) }), string.Empty, new object[] { 1 }) }), "createTime"), spawnDelay);
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", firstTime, secondTime)))
				{
					mainSpawn = RuntimeServices.UnboxSingle(firstTime);
				}
				else
				{
					mainSpawn = RuntimeServices.UnboxSingle(secondTime);
				}
			}
			lastMSpawn = Time.fixedTime;
		}
		// Second timer: waves of size 1 from secondChoices. The first choice uses choiceType 1 and
		// later ones choiceType 3, which weighs attributes three times as much and allows at most
		// 4 minions on the lane instead of 6.
		if (lastSSpawn == 0f)
		{
			lastSSpawn = Time.fixedTime;
			sch = makeChoice(1);
			if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(this, "sch", new object[] { 0 }), -1))
			{
				secondSpawn = 5f;
			}
			else
			{
				object firstTime = RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "secondChoices", new object[] { RuntimeServices.GetSlice(this, "sch", new object[] { 0 }) }), string.Empty, new object[] { 0 }) }), "createTime"), 2);
				object secondTime = RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "secondChoices", new object[] { RuntimeServices.GetSlice(this, "sch", new object[] { 0 }) }), string.Empty, new object[] { 1 }) }), "createTime"), 2);
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", firstTime, secondTime)))
				{
					secondSpawn = RuntimeServices.UnboxSingle(firstTime);
				}
				else
				{
					secondSpawn = RuntimeServices.UnboxSingle(secondTime);
				}
			}
		}
		else if (lastSSpawn + secondSpawn < Time.fixedTime)
		{
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThanOrEqual", RuntimeServices.GetSlice(this, "sch", new object[] { 0 }), 0)))
			{
				SendWave(RuntimeServices.UnboxInt32(RuntimeServices.GetSlice(this, "sch", new object[] { 0 })), RuntimeServices.UnboxInt32(RuntimeServices.GetSlice(this, "sch", new object[] { 1 })), 1);
			}
			sch = makeChoice(3);
			if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(this, "sch", new object[] { 0 }), -1))
			{
				secondSpawn = 5f;
			}
			else
			{
				object firstTime = RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "secondChoices", new object[] { RuntimeServices.GetSlice(this, "sch", new object[] { 0 }) }), string.Empty, new object[] { 0 }) }), "createTime"), spawnDelay);
				object secondTime = RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "secondChoices", new object[] { RuntimeServices.GetSlice(this, "sch", new object[] { 0 }) }), string.Empty, new object[] { 1 }) }), "createTime"), spawnDelay);
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", firstTime, secondTime)))
				{
					secondSpawn = RuntimeServices.UnboxSingle(firstTime);
				}
				else
				{
					secondSpawn = RuntimeServices.UnboxSingle(secondTime);
				}
			}
			lastSSpawn = Time.fixedTime;
		}
		// Third timer: also size-1 waves from secondChoices, always with choiceType 1, running
		// beside the second timer with its own interval and pending choice.
		if (lastTSpawn == 0f)
		{
			lastTSpawn = Time.fixedTime;
			tch = makeChoice(1);
			if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(this, "tch", new object[] { 0 }), -1))
			{
				thirdSpawn = 5f;
			}
			else
			{
				object firstTime = RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "secondChoices", new object[] { RuntimeServices.GetSlice(this, "tch", new object[] { 0 }) }), string.Empty, new object[] { 0 }) }), "createTime"), 2);
				object secondTime = RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "secondChoices", new object[] { RuntimeServices.GetSlice(this, "tch", new object[] { 0 }) }), string.Empty, new object[] { 1 }) }), "createTime"), 2);
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", firstTime, secondTime)))
				{
					thirdSpawn = RuntimeServices.UnboxSingle(firstTime);
				}
				else
				{
					thirdSpawn = RuntimeServices.UnboxSingle(secondTime);
				}
			}
		}
		else if (lastTSpawn + thirdSpawn < Time.fixedTime)
		{
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThanOrEqual", RuntimeServices.GetSlice(this, "tch", new object[] { 0 }), 0)))
			{
				SendWave(RuntimeServices.UnboxInt32(RuntimeServices.GetSlice(this, "tch", new object[] { 0 })), RuntimeServices.UnboxInt32(RuntimeServices.GetSlice(this, "tch", new object[] { 1 })), 1);
			}
			tch = makeChoice(1);
			if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(this, "tch", new object[] { 0 }), -1))
			{
				thirdSpawn = 5f;
			}
			else
			{
				object firstTime = RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "secondChoices", new object[] { RuntimeServices.GetSlice(this, "tch", new object[] { 0 }) }), string.Empty, new object[] { 0 }) }), "createTime"), spawnDelay);
				object secondTime = RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "secondChoices", new object[] { RuntimeServices.GetSlice(this, "tch", new object[] { 0 }) }), string.Empty, new object[] { 1 }) }), "createTime"), spawnDelay);
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", firstTime, secondTime)))
				{
					thirdSpawn = RuntimeServices.UnboxSingle(firstTime);
				}
				else
				{
					thirdSpawn = RuntimeServices.UnboxSingle(secondTime);
				}
			}
			lastTSpawn = Time.fixedTime;
		}
		// When every total of a lane passes 1000, all three drop by 1000 together. Lowering them
		// raises the (v + 100) / v factors in makeChoice again; for example 1200 becomes 200 and
		// its factor goes from about 1.08 to 1.5.
		if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 0 }), string.Empty, new object[] { 0 }), 1000)) && RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 0 }), string.Empty, new object[] { 1 }), 1000)) && RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 0 }), string.Empty, new object[] { 2 }), 1000)))
		{
			RuntimeServices.SetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 0 }), string.Empty, new object[] { 0, RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 0 }), string.Empty, new object[] { 0 }), 1000) });
			RuntimeServices.SetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 0 }), string.Empty, new object[] { 1, RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 0 }), string.Empty, new object[] { 1 }), 1000) });
			RuntimeServices.SetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 0 }), string.Empty, new object[] { 2, RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 0 }), string.Empty, new object[] { 2 }), 1000) });
		}
		if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 1 }), string.Empty, new object[] { 0 }), 1000)) && RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 1 }), string.Empty, new object[] { 1 }), 1000)) && RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 1 }), string.Empty, new object[] { 2 }), 1000)))
		{
			RuntimeServices.SetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 1 }), string.Empty, new object[] { 0, RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 1 }), string.Empty, new object[] { 0 }), 1000) });
			RuntimeServices.SetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 1 }), string.Empty, new object[] { 1, RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 1 }), string.Empty, new object[] { 1 }), 1000) });
			RuntimeServices.SetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 1 }), string.Empty, new object[] { 2, RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 1 }), string.Empty, new object[] { 2 }), 1000) });
		}
		// Lane index 2 exists only when terrainType is above 2, because PrepareLines makes one
		// lane per terrainType value; the terrain test comes first and && stops before that index
		// is read.
		if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", UnityRuntimeServices.GetProperty(chObj, "terrainType"), 2)) && RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 2 }), string.Empty, new object[] { 0 }), 1000)) && RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 2 }), string.Empty, new object[] { 1 }), 1000)) && RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 2 }), string.Empty, new object[] { 2 }), 1000)))
		{
			RuntimeServices.SetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 2 }), string.Empty, new object[] { 0, RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 2 }), string.Empty, new object[] { 0 }), 1000) });
			RuntimeServices.SetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 2 }), string.Empty, new object[] { 1, RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 2 }), string.Empty, new object[] { 1 }), 1000) });
			RuntimeServices.SetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 2 }), string.Empty, new object[] { 2, RuntimeServices.InvokeBinaryOperator("op_Subtraction", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { 2 }), string.Empty, new object[] { 2 }), 1000) });
		}
	}

	/// <summary>
	/// Collects every available action as [weight, strength, marker index, number] and rolls one.
	/// Empty markers offer each affordable tower type, built towers offer their next upgrade
	/// levels, and options with a null marker index either save points (number 5) or upgrade the
	/// minion type with that number. Returns [marker index, number] for a tower action and [null,
	/// -1] for anything else.
	/// </summary>
	public virtual object[] ChooseTower()
	{
		UnityScript.Lang.Array options = new UnityScript.Lang.Array();
		int markerIndex = 0;
		IEnumerator markers = UnityRuntimeServices.GetEnumerator(spawnMarkers);
		while (markers.MoveNext())
		{
			object marker = markers.Current;
			// A null tower slot means the marker is empty, so each affordable tower type becomes a
			// candidate.
			if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(marker, string.Empty, new object[] { 1 }), null))
			{
				// Only the first four entries of the towers list are considered.
				for (int i = 0; i < 4; i = checked(i + 1))
				{
					object tower = RuntimeServices.GetSlice(towerTypes, "towers", new object[] { i });
					if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", UnityRuntimeServices.GetProperty(tower, "towerPrice"), UnityRuntimeServices.GetProperty(playerInfo, "enemyPoints"))))
					{
						// Strength is shotRange + shotPower × shotSpeed; for example range 10,
						// power 3 and speed 2 give 16.
						object strength = RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(tower, "shotRange"), RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(tower, "shotPower"), UnityRuntimeServices.GetProperty(tower, "shotSpeed")));
						object markerInfo = UnityRuntimeServices.Invoke(RuntimeServices.GetSlice(marker, string.Empty, new object[] { 0 }), "GetComponent", new object[]
						{
							"Marker"
						}, typeof(MonoBehaviour));
						UnityRuntimeServices.Update(markers, marker);
						// Each lane adds marker lane value × strength × (50 + laneStr) / laneStr,
						// and the sum is scaled by 0.1. The factor is 51 while a lane's strength
						// is 1 but only 2 once it reaches 50, so lanes that already have towers
						// draw fewer new ones.
						object weight = RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(markerInfo, "topl"), strength), 50f + topStr), topStr);
						weight = RuntimeServices.InvokeBinaryOperator("op_Addition", weight, RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(markerInfo, "midl"), strength), 50f + midStr), midStr));
						weight = RuntimeServices.InvokeBinaryOperator("op_Addition", weight, RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(markerInfo, "botl"), strength), 50f + botStr), botStr));
						weight = RuntimeServices.InvokeBinaryOperator("op_Multiply", weight, 0.1f);
						options.Push((object)new object[4] { weight, strength, markerIndex, i });
					}
				}
			}
			else
			{
				// An occupied marker offers upgrades instead; its tower's levelId selects which
				// upgradeLevels entries follow from the current level.
				object towerAttr = UnityRuntimeServices.GetProperty(RuntimeServices.Invoke(RuntimeServices.GetSlice(marker, string.Empty, new object[] { 1 }), "GetComponent", new object[]
				{
					"Tower"
				}), "towerAttr");
				UnityRuntimeServices.Update(markers, marker);
				UnityScript.Lang.Array levels = new UnityScript.Lang.Array();
				// Mapping: levelId -1 offers level 0; 0 offers 1 or 2; 1 offers 3; 2 offers 4; 3
				// offers 5 or 6; 4 offers 7 or 8. Any other levelId offers nothing, so that tower
				// drops out of the choice.
				if (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(towerAttr, "levelId"), -1))
				{
					levels.Push(0);
				}
				if (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(towerAttr, "levelId"), 0))
				{
					levels.Push(1);
					levels.Push(2);
				}
				if (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(towerAttr, "levelId"), 1))
				{
					levels.Push(3);
				}
				if (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(towerAttr, "levelId"), 2))
				{
					levels.Push(4);
				}
				if (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(towerAttr, "levelId"), 3))
				{
					levels.Push(5);
					levels.Push(6);
				}
				if (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(towerAttr, "levelId"), 4))
				{
					levels.Push(7);
					levels.Push(8);
				}
				IEnumerator levelEnumerator = UnityRuntimeServices.GetEnumerator(levels);
				while (levelEnumerator.MoveNext())
				{
					object level = levelEnumerator.Current;
					// Entry 5 of an upgrade level must not exceed enemyPoints, and its strength is
					// entry 4 + entry 3 × entry 2, the same form as for new towers.
					if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", RuntimeServices.GetSlice(RuntimeServices.GetSlice(towerAttr, "upgradeLevels", new object[] { level }), string.Empty, new object[] { 5 }), UnityRuntimeServices.GetProperty(playerInfo, "enemyPoints"))))
					{
						object strength = RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetSlice(RuntimeServices.GetSlice(towerAttr, "upgradeLevels", new object[] { level }), string.Empty, new object[] { 4 }), RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.GetSlice(RuntimeServices.GetSlice(towerAttr, "upgradeLevels", new object[] { level }), string.Empty, new object[] { 3 }), RuntimeServices.GetSlice(RuntimeServices.GetSlice(towerAttr, "upgradeLevels", new object[] { level }), string.Empty, new object[] { 2 })));
						UnityRuntimeServices.Update(levelEnumerator, level);
						object markerInfo = UnityRuntimeServices.Invoke(RuntimeServices.GetSlice(marker, string.Empty, new object[] { 0 }), "GetComponent", new object[]
						{
							"Marker"
						}, typeof(MonoBehaviour));
						UnityRuntimeServices.Update(markers, marker);
						object weight = RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(markerInfo, "topl"), strength), 50 + topStr), topStr);
						weight = RuntimeServices.InvokeBinaryOperator("op_Addition", weight, RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(markerInfo, "midl"), strength), 50 + midStr), midStr));
						weight = RuntimeServices.InvokeBinaryOperator("op_Addition", weight, RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.InvokeBinaryOperator("op_Multiply", RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(markerInfo, "botl"), strength), 50 + botStr), botStr));
						weight = RuntimeServices.InvokeBinaryOperator("op_Multiply", weight, 0.1f);
						// On difficulty setting 2 upgrade weights are squared, which favours heavy
						// options much more: weights 2 and 4 become 4 and 16. New-tower weights
						// are not squared.
						if (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(chObj, "difficulty"), 2))
						{
							weight = RuntimeServices.InvokeBinaryOperator("op_Multiply", weight, weight);
						}
						options.Push((object)new object[4] { weight, strength, markerIndex, level });
						UnityRuntimeServices.Update(levelEnumerator, level);
					}
				}
			}
			// Counted for every marker, empty or not, so markerIndex matches the marker's position
			// in spawnMarkers.
			markerIndex = checked(markerIndex + 1);
		}
		float total = 0f;
		// The "save points" option grows the further enemyPoints is below 150, so a poor AI tends
		// to do nothing. For example, with difficulty setting 0 and 100 points, the weight is
		// (150-100)*5 = 250, and it is squared on difficulty setting 2.
		object saveWeight = RuntimeServices.InvokeBinaryOperator("op_Subtraction", 150, UnityRuntimeServices.GetProperty(playerInfo, "enemyPoints"));
		if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", saveWeight, 0)))
		{
			saveWeight = RuntimeServices.InvokeBinaryOperator("op_Multiply", saveWeight, RuntimeServices.InvokeBinaryOperator("op_Subtraction", 5, UnityRuntimeServices.GetProperty(chObj, "difficulty")));
			if (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(chObj, "difficulty"), 2))
			{
				saveWeight = RuntimeServices.InvokeBinaryOperator("op_Multiply", saveWeight, saveWeight);
			}
			// A null marker index and number 5 mark this option; after the roll the number test (<
			// 5) keeps it from being treated as a minion upgrade, so choosing it does nothing.
			options.Push((object)new object[4] { saveWeight, 0, null, 5 });
		}
		// Each of the first four minion types whose upgradePrice is strictly below enemyPoints
		// becomes an option with a fixed weight: 5500 on difficulty setting 2, otherwise 75.
		for (int j = 0; j < 4; j = checked(j + 1))
		{
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", UnityRuntimeServices.GetProperty(playerInfo, "enemyPoints"), UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { j }), "upgradePrice"))))
			{
				object upgradeWeight;
				if (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(chObj, "difficulty"), 2))
				{
					upgradeWeight = 5500;
				}
				else
				{
					upgradeWeight = 75;
				}
				options.Push((object)new object[4] { upgradeWeight, 0, null, j });
			}
		}
		object[] result;
		// With no option at all, [null, -1] tells MakeTowers to build nothing.
		if (options.length == 0)
		{
			result = new object[2]
			{
				null,
				-1
			};
		}
		else
		{
			// Weights are summed, then each is turned into a running bound: weight / total plus
			// the previous bound. For example weights 2, 1 and 1 give bounds 0.5, 0.75 and 1.
			IEnumerator optionEnumerator = UnityRuntimeServices.GetEnumerator(options);
			while (optionEnumerator.MoveNext())
			{
				UnityScript.Lang.Array option = (UnityScript.Lang.Array)RuntimeServices.Coerce(optionEnumerator.Current, typeof(UnityScript.Lang.Array));
				total = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", total, option[0]));
				UnityRuntimeServices.Update(optionEnumerator, option);
			}
			RuntimeServices.SetSlice(options[0], string.Empty, new object[] { 0, RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.GetSlice(options[0], string.Empty, new object[] { 0 }), total) });
			for (int k = 1; k < options.length; k = checked(k + 1))
			{
				RuntimeServices.SetSlice(options[k], string.Empty, new object[] { 0, RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.GetSlice(options[k], string.Empty, new object[] { 0 }), total), RuntimeServices.GetSlice(options[checked(k - 1)], string.Empty, new object[] { 0 })) });
			}
			// With those bounds, a roll of 0.6 lies above 0.5 and at most 0.75, so the loop picks
			// index 1; a roll of 0.3 matches no pair of bounds and keeps index 0.
			float roll = UnityEngine.Random.Range(0f, 1f);
			int chosen = 0;
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", roll, RuntimeServices.GetSlice(options[0], string.Empty, new object[] { 0 }))))
			{
				chosen = 0;
			}
			for (int l = 0; l < checked(options.length - 1); l = checked(l + 1))
			{
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", roll, RuntimeServices.GetSlice(options[l], string.Empty, new object[] { 0 }))) && RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", roll, RuntimeServices.GetSlice(options[checked(l + 1)], string.Empty, new object[] { 0 }))))
				{
					chosen = l + 1;
				}
			}
			// A null marker index means a save or minion-upgrade option; only numbers below 5
			// upgrade a minion type, and its upgradePrice is then taken from enemyPoints here,
			// read after manualUpgrade runs, rather than in BuildTower.
			if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 2 }), null))
			{
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 3 }), 5)))
				{
					UnityRuntimeServices.Invoke(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 3 }) }), "manualUpgrade", new object[0], typeof(MonoBehaviour));
					RuntimeServices.SetProperty(playerInfo, "enemyPoints", RuntimeServices.InvokeBinaryOperator("op_Subtraction", UnityRuntimeServices.GetProperty(playerInfo, "enemyPoints"), UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 3 }) }), "upgradePrice")));
				}
				result = new object[2]
				{
					null,
					-1
				};
			}
			else
			{
				// The chosen marker's lane values × the option's strength are added to each lane
				// strength before anything is built, lowering future weights for the lanes this
				// tower covers.
				object chosenMarker = UnityRuntimeServices.Invoke(RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "spawnMarkers", new object[] { RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 2 }) }), string.Empty, new object[] { 0 }), "GetComponent", new object[]
				{
					"Marker"
				}, typeof(MonoBehaviour));
				topStr = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", topStr, RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(chosenMarker, "topl"), RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 1 }))));
				midStr = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", midStr, RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(chosenMarker, "midl"), RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 1 }))));
				botStr = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", botStr, RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(chosenMarker, "botl"), RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 1 }))));
				// The number is a tower type for an empty marker and an upgrade level for a built
				// one; BuildTower tells them apart by the marker's tower slot.
				result = new object[2]
				{
					RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 2 }),
					RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 3 })
				};
			}
		}
		return result;
	}

	/// <summary>
	/// Scores every (lane, pair) combination, with pairs from MainChoices for choiceType 2 and
	/// secondChoices otherwise, and returns [pair index, lane], or [-1, -1] when no lane has room.
	/// choiceType scales the three attribute weights and sets the crowding limit. When a roll is
	/// made, the chosen option's weights are added to its lane's totals, so later choices lean
	/// towards other lanes.
	/// </summary>
	public virtual object[] makeChoice(int choiceType)
	{
		// Refreshes slot 3 of each lane with the current enemy minion count before the crowding
		// tests below.
		countMinionsOnLanes();
		UnityScript.Lang.Array options = new UnityScript.Lang.Array();
		object speedWeight = null;
		object lifeWeight = null;
		object powerWeight = null;
		int choiceIndex = 0;
		int lineIndex = 0;
		object choices = ((choiceType != 2) ? secondChoices : MainChoices);
		IEnumerator lineEnumerator = UnityRuntimeServices.GetEnumerator(linesValues);
		while (lineEnumerator.MoveNext())
		{
			UnityScript.Lang.Array lineValues = (UnityScript.Lang.Array)RuntimeServices.Coerce(lineEnumerator.Current, typeof(UnityScript.Lang.Array));
			IEnumerator choiceEnumerator = UnityRuntimeServices.GetEnumerator(choices);
			while (choiceEnumerator.MoveNext())
			{
				UnityScript.Lang.Array pair = (UnityScript.Lang.Array)RuntimeServices.Coerce(choiceEnumerator.Current, typeof(UnityScript.Lang.Array));
				// For example, choiceType 2 with minionSpeed values 3 and 4 gives a speed weight
				// of 0.2 × 7 = 1.4.
				speedWeight = RuntimeServices.InvokeBinaryOperator("op_Multiply", choiceType * 0.1f, RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { pair[0] }), "minionSpeed"), UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { pair[1] }), "minionSpeed")));
				UnityRuntimeServices.Update(choiceEnumerator, pair);
				// Life weight sums armorPoints and lifePoints of both minions at a tenth of the
				// scale of the other two weights: 0.01 × choiceType.
				lifeWeight = RuntimeServices.InvokeBinaryOperator("op_Multiply", choiceType * 0.01f, RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { pair[0] }), "armorPoints"), UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { pair[0] }), "lifePoints")), UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { pair[1] }), "armorPoints")), UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { pair[1] }), "lifePoints")));
				UnityRuntimeServices.Update(choiceEnumerator, pair);
				// Power weight is shotPower × shotSpeed for each minion, summed, times 0.1 ×
				// choiceType.
				powerWeight = RuntimeServices.InvokeBinaryOperator("op_Multiply", choiceType * 0.1f, RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { pair[0] }), "shotPower"), UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { pair[0] }), "shotSpeed")), RuntimeServices.InvokeBinaryOperator("op_Multiply", UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { pair[1] }), "shotPower"), UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "enemyMinions", new object[] { pair[1] }), "shotSpeed"))));
				UnityRuntimeServices.Update(choiceEnumerator, pair);
				// Each weight is multiplied by (v + 100) / v for the lane's matching total v, so
				// lanes that have received little of that attribute score high: v = 1 gives 101
				// and v = 100 gives 2.
				object speedScore = RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.InvokeBinaryOperator("op_Multiply", speedWeight, RuntimeServices.InvokeBinaryOperator("op_Addition", lineValues[0], 100f)), lineValues[0]);
				UnityRuntimeServices.Update(lineEnumerator, lineValues);
				object lifeScore = RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.InvokeBinaryOperator("op_Multiply", lifeWeight, RuntimeServices.InvokeBinaryOperator("op_Addition", lineValues[1], 100f)), lineValues[1]);
				UnityRuntimeServices.Update(lineEnumerator, lineValues);
				object powerScore = RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.InvokeBinaryOperator("op_Multiply", powerWeight, RuntimeServices.InvokeBinaryOperator("op_Addition", lineValues[2], 100f)), lineValues[2]);
				UnityRuntimeServices.Update(lineEnumerator, lineValues);
				// The 0.01 scale is applied evenly to every option, so it only shrinks the weights
				// before they are summed into the total.
				object score = RuntimeServices.InvokeBinaryOperator("op_Multiply", 0.01f, RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Addition", speedScore, lifeScore), powerScore));
				// Crowding limits on the lane's minion count: at most 6 for choiceType 2 and 1,
				// and at most 4 for any other type, such as 3.
				if (choiceType == 2)
				{
					if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", RuntimeServices.InvokeBinaryOperator("op_Addition", lineValues[3], 4), 10f)))
					{
						options.Push((object)new object[6] { score, choiceIndex, lineIndex, speedWeight, lifeWeight, powerWeight });
					}
				}
				else if (choiceType == 1)
				{
					if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", RuntimeServices.InvokeBinaryOperator("op_Addition", lineValues[3], 2), 8f)))
					{
						options.Push((object)new object[6] { score, choiceIndex, lineIndex, speedWeight, lifeWeight, powerWeight });
					}
				}
				else if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", RuntimeServices.InvokeBinaryOperator("op_Addition", lineValues[3], 2), 6f)))
				{
					options.Push((object)new object[6] { score, choiceIndex, lineIndex, speedWeight, lifeWeight, powerWeight });
				}
				choiceIndex = checked(choiceIndex + 1);
			}
			// choiceIndex restarts for each lane, so it is the pair's position in its list, while
			// lineIndex is the lane's position in linesValues.
			choiceIndex = 0;
			lineIndex = checked(lineIndex + 1);
		}
		float total = 0f;
		object[] result;
		// No lane passed its crowding limit.
		if (options.length == 0)
		{
			result = new object[2]
			{
				-1,
				-1
			};
		}
		else if (options.length == 1)
		{
			// A single option is returned as it is, with no roll.
			result = new object[2]
			{
				RuntimeServices.GetSlice(options[0], string.Empty, new object[] { 1 }),
				RuntimeServices.GetSlice(options[0], string.Empty, new object[] { 2 })
			};
		}
		else
		{
			IEnumerator optionEnumerator = UnityRuntimeServices.GetEnumerator(options);
			while (optionEnumerator.MoveNext())
			{
				UnityScript.Lang.Array option = (UnityScript.Lang.Array)RuntimeServices.Coerce(optionEnumerator.Current, typeof(UnityScript.Lang.Array));
				total = RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Addition", total, option[0]));
				UnityRuntimeServices.Update(optionEnumerator, option);
			}
			// Same running-bound scheme as in ChooseTower, so the last bound comes to 1 up to
			// float rounding.
			RuntimeServices.SetSlice(options[0], string.Empty, new object[] { 0, RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.GetSlice(options[0], string.Empty, new object[] { 0 }), total) });
			for (int i = 1; i < options.length; i = checked(i + 1))
			{
				RuntimeServices.SetSlice(options[i], string.Empty, new object[] { 0, RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.InvokeBinaryOperator("op_Division", RuntimeServices.GetSlice(options[i], string.Empty, new object[] { 0 }), total), RuntimeServices.GetSlice(options[checked(i - 1)], string.Empty, new object[] { 0 })) });
			}
			float roll = UnityEngine.Random.Range(0f, 1f);
			int chosen = 0;
			if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", roll, RuntimeServices.GetSlice(options[0], string.Empty, new object[] { 0 }))))
			{
				chosen = 0;
			}
			// The roll is checked against each pair of neighbouring cumulative bounds, and the
			// option at the upper bound of the matching pair is chosen.
			for (int j = 0; j < checked(options.length - 1); j = checked(j + 1))
			{
				if (RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_GreaterThan", roll, RuntimeServices.GetSlice(options[j], string.Empty, new object[] { 0 }))) && RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThanOrEqual", roll, RuntimeServices.GetSlice(options[checked(j + 1)], string.Empty, new object[] { 0 }))))
				{
					chosen = j + 1;
				}
			}
			// The chosen option's speed, life and power weights are added to its lane's three
			// totals, lowering that lane's (v + 100) / v factors for later calls.
			RuntimeServices.SetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 2 }) }), string.Empty, new object[] { 0, RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 2 }) }), string.Empty, new object[] { 0 }), RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 3 })) });
			RuntimeServices.SetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 2 }) }), string.Empty, new object[] { 1, RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 2 }) }), string.Empty, new object[] { 1 }), RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 4 })) });
			RuntimeServices.SetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 2 }) }), string.Empty, new object[] { 2, RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "linesValues", new object[] { RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 2 }) }), string.Empty, new object[] { 2 }), RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 5 })) });
			object[] choice = new object[2]
			{
				RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 1 }),
				RuntimeServices.GetSlice(options[chosen], string.Empty, new object[] { 2 })
			};
			// On terrainType 2 the lane at position 1 is returned as lane 2; countMinionsOnLanes
			// likewise counts lineNo 2 into position 1 on that terrain.
			if (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(chObj, "terrainType"), 2) && RuntimeServices.EqualityOperator(choice[1], 1))
			{
				choice[1] = RuntimeServices.InvokeBinaryOperator("op_Addition", choice[1], 1);
			}
			result = choice;
		}
		return result;
	}

	/// <summary>
	/// Carries out a ChooseTower result: mark indexes spawnMarkers, and action is a tower type when
	/// the marker is empty or an upgrade level when it holds a tower.
	/// </summary>
	public virtual void BuildTower(int mark, int action)
	{
		if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "spawnMarkers", new object[] { mark }), string.Empty, new object[] { 1 }), null))
		{
			// The new tower is created through Network.Instantiate at the marker's position with
			// no rotation, in group 0.
			object position = UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "spawnMarkers", new object[] { mark }), string.Empty, new object[] { 0 }), "transform"), "position");
			object towerType = RuntimeServices.GetSlice(towerTypes, "towers", new object[] { action });
			object towerPrefab = UnityRuntimeServices.GetProperty(towerType, "towerPrefab");
			object tower = Network.Instantiate((UnityEngine.Object)RuntimeServices.Coerce(towerPrefab, typeof(UnityEngine.Object)), (Vector3)position, Quaternion.identity, 0);
			UnityRuntimeServices.Invoke(RuntimeServices.Invoke(tower, "GetComponent", new object[]
			{
				"Tower"
			}), "initializeTrainingTower", new object[]
			{
				action
			}, typeof(MonoBehaviour));
			// Storing the tower makes later ChooseTower calls treat this marker as occupied and
			// offer upgrades instead.
			RuntimeServices.SetSlice(RuntimeServices.GetSlice(this, "spawnMarkers", new object[] { mark }), string.Empty, new object[] { 1, tower });
		}
		else
		{
			object towerAttr = UnityRuntimeServices.GetProperty(RuntimeServices.Invoke(RuntimeServices.GetSlice(RuntimeServices.GetSlice(this, "spawnMarkers", new object[] { mark }), string.Empty, new object[] { 1 }), "GetComponent", new object[] { "Tower" }), "towerAttr");
			// currLevelPrice is read after upgradeToLevelId, so the amount taken is whatever that
			// property holds once the upgrade is applied; it is passed negated to addEnemyPoints,
			// and the enemy upgrade count then goes up by one.
			UnityRuntimeServices.Invoke(towerAttr, "upgradeToLevelId", new object[]
			{
				action
			}, typeof(MonoBehaviour));
			UnityRuntimeServices.Invoke(playerInfo, "addEnemyPoints", new object[]
			{
				RuntimeServices.InvokeUnaryOperator("op_UnaryNegation", UnityRuntimeServices.GetProperty(towerAttr, "currLevelPrice"))
			}, typeof(MonoBehaviour));
			RuntimeServices.SetProperty(playerInfo, "towersUpgradesEnemy", RuntimeServices.InvokeBinaryOperator("op_Addition", UnityRuntimeServices.GetProperty(playerInfo, "towersUpgradesEnemy"), 1));
		}
	}

	/// <summary>
	/// Spawns 2 × waveSize minions for the pair at index choice, from MainChoices when waveSize is
	/// 2 and secondChoices otherwise, each given its type number and line through
	/// initializeTrainingMinion. Prefabs come from minionTypes.minions, while timers and weights
	/// read enemyMinions.
	/// </summary>
	public virtual void SendWave(int choice, int line, int waveSize)
	{
		object pair = ((waveSize != 2) ? RuntimeServices.GetSlice(this, "secondChoices", new object[] { choice }) : RuntimeServices.GetSlice(this, "MainChoices", new object[] { choice }));
		// When the second type number is 3, the two types alternate: A, B, A, B for a wave of 2.
		// Otherwise all of the first type come before all of the second: A, A, B, B. With waveSize
		// 1 both orders give A, B.
		if (RuntimeServices.EqualityOperator(RuntimeServices.GetSlice(pair, string.Empty, new object[] { 1 }), 3))
		{
			for (int i = 0; i < waveSize; i = checked(i + 1))
			{
				object prefab = UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "minions", new object[] { RuntimeServices.GetSlice(pair, string.Empty, new object[] { 0 }) }), "minionPrefab");
				// Minions are created at the origin with no rotation; only
				// initializeTrainingMinion receives the line.
				object minion = Network.Instantiate((UnityEngine.Object)RuntimeServices.Coerce(prefab, typeof(UnityEngine.Object)), Vector3.zero, Quaternion.identity, 0);
				UnityRuntimeServices.Invoke(RuntimeServices.Invoke(minion, "GetComponent", new object[]
				{
					"Minion"
				}), "initializeTrainingMinion", new object[]
				{
					RuntimeServices.GetSlice(pair, string.Empty, new object[] { 0 }),
					line
				}, typeof(MonoBehaviour));
				prefab = UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "minions", new object[] { RuntimeServices.GetSlice(pair, string.Empty, new object[] { 1 }) }), "minionPrefab");
				minion = Network.Instantiate((UnityEngine.Object)RuntimeServices.Coerce(prefab, typeof(UnityEngine.Object)), Vector3.zero, Quaternion.identity, 0);
				UnityRuntimeServices.Invoke(RuntimeServices.Invoke(minion, "GetComponent", new object[]
				{
					"Minion"
				}), "initializeTrainingMinion", new object[]
				{
					RuntimeServices.GetSlice(pair, string.Empty, new object[] { 1 }),
					line
				}, typeof(MonoBehaviour));
			}
			return;
		}
		for (int j = 0; j < waveSize; j = checked(j + 1))
		{
			object prefab = UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "minions", new object[] { RuntimeServices.GetSlice(pair, string.Empty, new object[] { 0 }) }), "minionPrefab");
			object minion = Network.Instantiate((UnityEngine.Object)RuntimeServices.Coerce(prefab, typeof(UnityEngine.Object)), Vector3.zero, Quaternion.identity, 0);
			UnityRuntimeServices.Invoke(RuntimeServices.Invoke(minion, "GetComponent", new object[]
			{
				"Minion"
			}), "initializeTrainingMinion", new object[]
			{
				RuntimeServices.GetSlice(pair, string.Empty, new object[] { 0 }),
				line
			}, typeof(MonoBehaviour));
		}
		for (int k = 0; k < waveSize; k = checked(k + 1))
		{
			object prefab = UnityRuntimeServices.GetProperty(RuntimeServices.GetSlice(minionTypes, "minions", new object[] { RuntimeServices.GetSlice(pair, string.Empty, new object[] { 1 }) }), "minionPrefab");
			object minion = Network.Instantiate((UnityEngine.Object)RuntimeServices.Coerce(prefab, typeof(UnityEngine.Object)), Vector3.zero, Quaternion.identity, 0);
			UnityRuntimeServices.Invoke(RuntimeServices.Invoke(minion, "GetComponent", new object[]
			{
				"Minion"
			}), "initializeTrainingMinion", new object[]
			{
				RuntimeServices.GetSlice(pair, string.Empty, new object[] { 1 }),
				line
			}, typeof(MonoBehaviour));
		}
	}

	/// <summary>
	/// Fills MainChoices and secondChoices with fixed pairs of minion type numbers. Positions
	/// matter: makeChoice returns and SendWave reads an index into these lists, and SpawnMinions
	/// reads the createTime of both numbers of the pair at that index.
	/// </summary>
	public virtual void PrepareChoices()
	{
		MainChoices = new UnityScript.Lang.Array();
		object choice = (new int[2] { 0, 0 });
		UnityRuntimeServices.Invoke(MainChoices, "Push", new object[]
		{
			choice
		}, typeof(MonoBehaviour));
		choice = new int[2]
		{
			2,
			3
		};
		UnityRuntimeServices.Invoke(MainChoices, "Push", new object[]
		{
			choice
		}, typeof(MonoBehaviour));
		choice = new int[2]
		{
			2,
			2
		};
		UnityRuntimeServices.Invoke(MainChoices, "Push", new object[]
		{
			choice
		}, typeof(MonoBehaviour));
		choice = new int[2]
		{
			1,
			1
		};
		UnityRuntimeServices.Invoke(MainChoices, "Push", new object[]
		{
			choice
		}, typeof(MonoBehaviour));
		choice = new int[2]
		{
			1,
			3
		};
		UnityRuntimeServices.Invoke(MainChoices, "Push", new object[]
		{
			choice
		}, typeof(MonoBehaviour));
		choice = new int[2]
		{
			2,
			0
		};
		UnityRuntimeServices.Invoke(MainChoices, "Push", new object[]
		{
			choice
		}, typeof(MonoBehaviour));
		choice = new int[2]
		{
			1,
			0
		};
		UnityRuntimeServices.Invoke(MainChoices, "Push", new object[]
		{
			choice
		}, typeof(MonoBehaviour));
		choice = new int[2]
		{
			2,
			1
		};
		UnityRuntimeServices.Invoke(MainChoices, "Push", new object[]
		{
			choice
		}, typeof(MonoBehaviour));
		secondChoices = new UnityScript.Lang.Array();
		choice = new int[2]
		{
			0,
			0
		};
		UnityRuntimeServices.Invoke(secondChoices, "Push", new object[]
		{
			choice
		}, typeof(MonoBehaviour));
		choice = new int[2]
		{
			2,
			3
		};
		UnityRuntimeServices.Invoke(secondChoices, "Push", new object[]
		{
			choice
		}, typeof(MonoBehaviour));
		choice = new int[2]
		{
			1,
			1
		};
		UnityRuntimeServices.Invoke(secondChoices, "Push", new object[]
		{
			choice
		}, typeof(MonoBehaviour));
		choice = new int[2]
		{
			1,
			0
		};
		UnityRuntimeServices.Invoke(secondChoices, "Push", new object[]
		{
			choice
		}, typeof(MonoBehaviour));
		choice = new int[2]
		{
			2,
			0
		};
		UnityRuntimeServices.Invoke(secondChoices, "Push", new object[]
		{
			choice
		}, typeof(MonoBehaviour));
		choice = new int[2]
		{
			1,
			3
		};
		UnityRuntimeServices.Invoke(secondChoices, "Push", new object[]
		{
			choice
		}, typeof(MonoBehaviour));
		choice = new int[2]
		{
			2,
			2
		};
		UnityRuntimeServices.Invoke(secondChoices, "Push", new object[]
		{
			choice
		}, typeof(MonoBehaviour));
	}

	/// <summary>
	/// Creates one lane entry for each number below terrainType, each starting with speed, life and
	/// power totals of 1 and a minion count of 0; the 1s keep the divisions in makeChoice defined.
	/// For example terrainType 3 gives three lanes.
	/// </summary>
	public virtual void PrepareLines()
	{
		linesValues = new UnityScript.Lang.Array();
		for (int lineIndex = 0; RuntimeServices.ToBool(RuntimeServices.InvokeBinaryOperator("op_LessThan", lineIndex, UnityRuntimeServices.GetProperty(chObj, "terrainType"))); lineIndex = checked(lineIndex + 1))
		{
			object values = (new float[4] { 1f, 1f, 1f, 0f });
			UnityRuntimeServices.Invoke(linesValues, "Push", new object[]
			{
				values
			}, typeof(MonoBehaviour));
		}
	}

	/// <summary>
	/// Recounts minions tagged Minion whose playerId is 2 into slot 3 of each lane.
	/// </summary>
	public virtual void countMinionsOnLanes()
	{
		// Counts start from 0 on every call, so they reflect the scene at that moment rather than
		// a running total.
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(linesValues);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			RuntimeServices.SetSlice(current, string.Empty, new object[] { 3, 0f });
			UnityRuntimeServices.Update(enumerator, current);
		}
		GameObject[] minions = GameObject.FindGameObjectsWithTag("Minion");
		for (int i = 0; i < minions.Length; i = checked(i + 1))
		{
			object minion = minions[i].GetComponent("Minion");
			if (!RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(minion, "playerId"), 2))
			{
				continue;
			}
			// lineNo 0 goes to position 0. On terrainType 3, lineNo 1 and 2 map to positions 1 and
			// 2; on other terrain lineNo 2 goes to position 1 and lineNo 1 is not counted.
			object lineNo = UnityRuntimeServices.GetProperty(minion, "lineNo");
			if (RuntimeServices.EqualityOperator(lineNo, 0))
			{
				RuntimeServices.SetSlice(RuntimeServices.GetSlice(linesValues, string.Empty, new object[] { 0 }), string.Empty, new object[] { 3, RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetSlice(RuntimeServices.GetSlice(linesValues, string.Empty, new object[] { 0 }), string.Empty, new object[] { 3 }), 1f) });
			}
			else if (RuntimeServices.EqualityOperator(lineNo, 1))
			{
				if (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(chObj, "terrainType"), 3))
				{
					RuntimeServices.SetSlice(RuntimeServices.GetSlice(linesValues, string.Empty, new object[] { 1 }), string.Empty, new object[] { 3, RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetSlice(RuntimeServices.GetSlice(linesValues, string.Empty, new object[] { 1 }), string.Empty, new object[] { 3 }), 1f) });
				}
			}
			else if (RuntimeServices.EqualityOperator(lineNo, 2))
			{
				if (RuntimeServices.EqualityOperator(UnityRuntimeServices.GetProperty(chObj, "terrainType"), 3))
				{
					RuntimeServices.SetSlice(RuntimeServices.GetSlice(linesValues, string.Empty, new object[] { 2 }), string.Empty, new object[] { 3, RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetSlice(RuntimeServices.GetSlice(linesValues, string.Empty, new object[] { 2 }), string.Empty, new object[] { 3 }), 1f) });
				}
				else
				{
					RuntimeServices.SetSlice(RuntimeServices.GetSlice(linesValues, string.Empty, new object[] { 1 }), string.Empty, new object[] { 3, RuntimeServices.InvokeBinaryOperator("op_Addition", RuntimeServices.GetSlice(RuntimeServices.GetSlice(linesValues, string.Empty, new object[] { 1 }), string.Empty, new object[] { 3 }), 1f) });
				}
			}
		}
	}

	/// <summary>
	/// Returns the objects with the given tag ordered by name; objects sharing a name keep the
	/// order FindGameObjectsWithTag gave them. No match returns an empty array, which makes
	/// initialize return false.
	/// </summary>
	public virtual GameObject[] OrderMarkersByName(object tag)
	{
		UnityScript.Lang.Array names = new UnityScript.Lang.Array();
		UnityScript.Lang.Array ordered = new UnityScript.Lang.Array();
		GameObject[] markers = GameObject.FindGameObjectsWithTag((string)RuntimeServices.Coerce(tag, typeof(string)));
		for (int i = 0; i < markers.Length; i = checked(i + 1))
		{
			GameObject marker = markers[i];
			names.Push(marker.name);
		}
		// After sorting, equal names sit next to each other, which the skip of repeated names
		// below relies on.
		names.Sort();
		string previous = null;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(names);
		while (enumerator.MoveNext())
		{
			string text = (string)RuntimeServices.Coerce(enumerator.Current, typeof(string));
			// A name shared by several markers comes once here: its pass already takes them all.
			if (text == previous)
			{
				continue;
			}
			previous = text;
			for (int j = 0; j < markers.Length; j = checked(j + 1))
			{
				GameObject marker = markers[j];
				if (marker.name == text)
				{
					ordered.Push(marker);
				}
			}
		}
		return (GameObject[])ordered.ToBuiltin(typeof(GameObject));
	}

	public virtual void Main()
	{
	}
}
