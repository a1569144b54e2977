/*
 * Keeps four parallel flag arrays, one slot per tower or minion button, plus a minionMode flag,
 * all stored as untyped objects. Awake builds the arrays at the configured sizes and writes true
 * into every slot. disableAll walks the same arrays writing false, then clears minionMode.
 * GameInfo reaches these members by name at run time: it calls disableAll and sets tutorial and
 * minionMode while it waits for the player to be ready. Renaming them would break those lookups
 * without a compile error.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Buttons : MonoBehaviour
{
    /// <summary>
    /// Sizes the three minion arrays; changing it after Awake leaves their lengths unchanged.
    /// </summary>
    public int numberOfMinions;
    
    public int numberOfTowers;
    
    /// <summary>
    /// Typed as object, so every access goes through the UnityScript runtime. Awake must run before
    /// disableAll, or these fields are still null.
    /// </summary>
    public object buttonTower;
    
    public object buttonMinion;
    
    public object buttonMinionSpawn;
    
    public object buttonMinionUpgrade;
    
    public object minionMode;
    
    public bool tutorial;
    
    public Buttons()
    {
        this.numberOfMinions = 4;
        this.numberOfTowers = 4;
    }
    
    public virtual void Awake()
    {
        this.buttonTower = new UnityScript.Lang.Array();
        // Setting length on a UnityScript Array grows it to that many slots; with the default of 4
        // this gives indices 0 to 3.
        RuntimeServices.SetProperty(this.buttonTower, "length", this.numberOfTowers);
        object i;
        System.Collections.IEnumerator towerIterator = UnityRuntimeServices.GetEnumerator(this.buttonTower);
        // The Update call after each MoveNext stores true into the slot just visited, so every
        // button starts enabled.
        for (; towerIterator.MoveNext(); UnityRuntimeServices.Update(towerIterator, true))
        {
            i = towerIterator.Current;
        }
        this.buttonMinion = new UnityScript.Lang.Array();
        RuntimeServices.SetProperty(this.buttonMinion, "length", this.numberOfMinions);
        object j;
        System.Collections.IEnumerator minionIterator = UnityRuntimeServices.GetEnumerator(this.buttonMinion);
        for (; minionIterator.MoveNext(); UnityRuntimeServices.Update(minionIterator, true))
        {
            j = minionIterator.Current;
        }
        this.buttonMinionSpawn = new UnityScript.Lang.Array();
        RuntimeServices.SetProperty(this.buttonMinionSpawn, "length", this.numberOfMinions);
        object k;
        System.Collections.IEnumerator spawnIterator = UnityRuntimeServices.GetEnumerator(this.buttonMinionSpawn);
        for (; spawnIterator.MoveNext(); UnityRuntimeServices.Update(spawnIterator, true))
        {
            k = spawnIterator.Current;
        }
        this.buttonMinionUpgrade = new UnityScript.Lang.Array();
        RuntimeServices.SetProperty(this.buttonMinionUpgrade, "length", this.numberOfMinions);
        object o;
        System.Collections.IEnumerator upgradeIterator = UnityRuntimeServices.GetEnumerator(this.buttonMinionUpgrade);
        for (; upgradeIterator.MoveNext(); UnityRuntimeServices.Update(upgradeIterator, true))
        {
            o = upgradeIterator.Current;
        }
        this.minionMode = true;
    }
    
    /// <summary>
    /// Mirrors Awake but writes false into every existing slot of all four arrays, keeping their
    /// lengths as Awake set them.
    /// </summary>
    public virtual void disableAll()
    {
        object i;
        System.Collections.IEnumerator towerIterator = UnityRuntimeServices.GetEnumerator(this.buttonTower);
        for (; towerIterator.MoveNext(); UnityRuntimeServices.Update(towerIterator, false))
        {
            i = towerIterator.Current;
        }
        object j;
        System.Collections.IEnumerator minionIterator = UnityRuntimeServices.GetEnumerator(this.buttonMinion);
        for (; minionIterator.MoveNext(); UnityRuntimeServices.Update(minionIterator, false))
        {
            j = minionIterator.Current;
        }
        object k;
        System.Collections.IEnumerator spawnIterator = UnityRuntimeServices.GetEnumerator(this.buttonMinionSpawn);
        for (; spawnIterator.MoveNext(); UnityRuntimeServices.Update(spawnIterator, false))
        {
            k = spawnIterator.Current;
        }
        object o;
        System.Collections.IEnumerator upgradeIterator = UnityRuntimeServices.GetEnumerator(this.buttonMinionUpgrade);
        for (; upgradeIterator.MoveNext(); UnityRuntimeServices.Update(upgradeIterator, false))
        {
            o = upgradeIterator.Current;
        }
        this.minionMode = false;
    }
    
    public void Main()
    { }
}
