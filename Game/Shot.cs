/*
 * Moves a projectile toward its target in FixedUpdate and applies the hit on arrival. One of the
 * three initializers must be called first; until then FixedUpdate does nothing. Type 0 chases the
 * target's rigidbody position each step, while types 1 and 2 aim at a point fixed at
 * initialization. Within one unit it calls minionHit or towerHit on the target's Minion component,
 * the splash type also spawning an explosion and hitting the second target, then the shot destroys
 * itself.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Shot : MonoBehaviour {
	object shotType;
	object shotSpeed;
	object targetObj;
	object targetObj2;
	object minionAttr;
	object poison;
	object towerAttr;
	object towerTarget;
	object special;
	public Transform explosion;
	bool initialize;

	public Shot() {}

	public virtual void initializeShotMinion(GameObject go, MinionAttributes ma, float p) {
		this.targetObj = go;
		this.minionAttr = ma;
		this.poison = p;
		this.initialize = true;
		this.shotSpeed = 5f;
		this.shotType = 0;
	}

	public virtual void initializeShotTower(GameObject go, TowerAttributes ta, float s) {
		this.targetObj = go;
		this.towerTarget = UnityRuntimeServices.GetProperty((this.targetObj as GameObject).GetComponent("Minion"), "towerShotPosition");
		this.towerAttr = ta;
		this.special = s;
		this.initialize = true;
		this.shotSpeed = 10f;
		this.shotType = 1;
	}

	public virtual void initializeSplashShotTower(GameObject go1, GameObject go2, TowerAttributes ta) {
		this.targetObj = go1;
		this.targetObj2 = go2;
		object target1 = UnityRuntimeServices.GetProperty((this.targetObj as GameObject).GetComponent("Minion"), "towerShotPosition");
		object target2 = UnityRuntimeServices.GetProperty((this.targetObj2 as GameObject).GetComponent("Minion"), "towerShotPosition");
		// Aims at the midpoint of the two targets in x and z, keeping the first target's height:
		// (2,1,4) and (6,3,8) give (4,1,6).
		this.towerTarget = new Vector3((RuntimeServices.UnboxSingle(UnityRuntimeServices.GetProperty(target1, "x")) + RuntimeServices.UnboxSingle(UnityRuntimeServices.GetProperty(target2, "x"))) / 2, RuntimeServices.UnboxSingle(UnityRuntimeServices.GetProperty(target1, "y")), (RuntimeServices.UnboxSingle(UnityRuntimeServices.GetProperty(target1, "z")) + RuntimeServices.UnboxSingle(UnityRuntimeServices.GetProperty(target2, "z"))) / 2);
		this.towerAttr = ta;
		this.initialize = true;
		this.shotSpeed = 10f;
		this.shotType = 2;
	}

	public virtual void FixedUpdate() {
		if (this.initialize) {
			object target = null;
			if (RuntimeServices.EqualityOperator(this.shotType, 0)) {
				// If the target object is gone, target stays null; the following check exits on
				// the null targetObj before target is unboxed.
				if (!RuntimeServices.EqualityOperator(this.targetObj, null)) target = UnityRuntimeServices.GetProperty(UnityRuntimeServices.GetProperty(this.targetObj, "rigidbody"), "position");
			} else target = this.towerTarget;
			// The shot is removed on arrival or when the first target is gone; a vanished target
			// means no hit is applied to it.
			if (RuntimeServices.EqualityOperator(this.targetObj, null) || Vector3.Distance(this.transform.position, (Vector3) target) < 1) {
				if (!RuntimeServices.EqualityOperator(this.targetObj, null) && Vector3.Distance(this.transform.position, (Vector3) target) < 1) {
					if (RuntimeServices.EqualityOperator(this.shotType, 0)) UnityRuntimeServices.Invoke((this.targetObj as GameObject).GetComponent("Minion"), "minionHit", new object[] {this.minionAttr, this.poison}, typeof(MonoBehaviour));
					else if (RuntimeServices.EqualityOperator(this.shotType, 1)) UnityRuntimeServices.Invoke((this.targetObj as GameObject).GetComponent("Minion"), "towerHit", new object[] {this.towerAttr, this.special}, typeof(MonoBehaviour));
					else if (RuntimeServices.EqualityOperator(this.shotType, 2)) {
						Instantiate(this.explosion, (Vector3) target, Quaternion.identity);
						// The primary splash target gets special -1 and the secondary 0, whereas a
						// single tower shot passes its stored value.
						UnityRuntimeServices.Invoke((this.targetObj as GameObject).GetComponent("Minion"), "towerHit", new object[] {this.towerAttr, -1}, typeof(MonoBehaviour));
						if (!RuntimeServices.EqualityOperator(this.targetObj2, null)) UnityRuntimeServices.Invoke((this.targetObj2 as GameObject).GetComponent("Minion"), "towerHit", new object[] {this.towerAttr, 0}, typeof(MonoBehaviour));
					}
				}
				Destroy(this.gameObject);
			} else {
				// Lerp covers a fraction of the remaining gap each step, so the shot slows as it
				// nears: speed 10 and a 0.02 step close 20% per step.
				this.transform.position = Vector3.Lerp(this.transform.position, (Vector3) target, Time.deltaTime * RuntimeServices.UnboxSingle(this.shotSpeed));
			}
		}
	}

	public virtual void Main() {}
}
