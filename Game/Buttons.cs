using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// Holds one slot array per button group, sized from the counts, plus a flag that GameInfo reads
/// and writes by name at run time.
/// </summary>
[Serializable]
public class Buttons : MonoBehaviour
{
    public int numberOfMinions;
    
    public int numberOfTowers;
    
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
        // Each group is a UnityScript Array given its length, so the slot count follows the public
        // counts set in the Inspector; a count of zero leaves the group empty.
        this.buttonTower = new UnityScript.Lang.Array();
        RuntimeServices.SetProperty(this.buttonTower, "length", this.numberOfTowers);
        object i;
        System.Collections.IEnumerator iterator = UnityRuntimeServices.GetEnumerator(this.buttonTower);
        bool flag = false;
        // The loop reads each slot and hands a true flag back to UnityRuntimeServices.Update; the
        // arrays are freshly sized here, so their slots are empty.
        for (; iterator.MoveNext(); flag = true , UnityRuntimeServices.Update(iterator, flag))
        {
            i = iterator.Current;
        }
        this.buttonMinion = new UnityScript.Lang.Array();
        RuntimeServices.SetProperty(this.buttonMinion, "length", this.numberOfMinions);
        object j;
        System.Collections.IEnumerator iterator18 = UnityRuntimeServices.GetEnumerator(this.buttonMinion);
        bool flag19 = false;
        for (; iterator18.MoveNext(); flag19 = true , UnityRuntimeServices.Update(iterator18, flag19))
        {
            j = iterator18.Current;
        }
        this.buttonMinionSpawn = new UnityScript.Lang.Array();
        RuntimeServices.SetProperty(this.buttonMinionSpawn, "length", this.numberOfMinions);
        object k;
        System.Collections.IEnumerator iterator28 = UnityRuntimeServices.GetEnumerator(this.buttonMinionSpawn);
        bool flag29 = false;
        for (; iterator28.MoveNext(); flag29 = true , UnityRuntimeServices.Update(iterator28, flag29))
        {
            k = iterator28.Current;
        }
        this.buttonMinionUpgrade = new UnityScript.Lang.Array();
        RuntimeServices.SetProperty(this.buttonMinionUpgrade, "length", this.numberOfMinions);
        object o;
        System.Collections.IEnumerator iterator40 = UnityRuntimeServices.GetEnumerator(this.buttonMinionUpgrade);
        bool flag41 = false;
        for (; iterator40.MoveNext(); flag41 = true , UnityRuntimeServices.Update(iterator40, flag41))
        {
            o = iterator40.Current;
        }
        // Starts with minion mode on; GameInfo turns it off through disableAll while a level 5
        // player is not ready.
        this.minionMode = true;
    }
    
    /// <summary>
    /// Same walk as in Awake but passing false, then clears minionMode; GameInfo calls it by name,
    /// so renaming it breaks that call without a compile error.
    /// </summary>
    public virtual void disableAll()
    {
        object i;
        // Relies on Awake having built the arrays; a call before Awake enumerates a null field.
        System.Collections.IEnumerator iterator = UnityRuntimeServices.GetEnumerator(this.buttonTower);
        bool flag = false;
        for (; iterator.MoveNext(); flag = false , UnityRuntimeServices.Update(iterator, flag))
        {
            i = iterator.Current;
        }
        object j;
        System.Collections.IEnumerator iterator16 = UnityRuntimeServices.GetEnumerator(this.buttonMinion);
        bool flag17 = false;
        for (; iterator16.MoveNext(); flag17 = false , UnityRuntimeServices.Update(iterator16, flag17))
        {
            j = iterator16.Current;
        }
        object k;
        System.Collections.IEnumerator iterator26 = UnityRuntimeServices.GetEnumerator(this.buttonMinionSpawn);
        bool flag27 = false;
        for (; iterator26.MoveNext(); flag27 = false , UnityRuntimeServices.Update(iterator26, flag27))
        {
            k = iterator26.Current;
        }
        object o;
        System.Collections.IEnumerator iterator37 = UnityRuntimeServices.GetEnumerator(this.buttonMinionUpgrade);
        bool flag38 = false;
        for (; iterator37.MoveNext(); flag38 = false , UnityRuntimeServices.Update(iterator37, flag38))
        {
            o = iterator37.Current;
        }
        this.minionMode = false;
    }
    
    public void Main()
    { }
}
