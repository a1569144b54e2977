/*
 * Builds the four minion types at Awake, each with base stats, automatic and manual upgrade steps,
 * a prefab and a texture, then fills a second list with copies for the opposing side. Indices must
 * line up: minion i takes prefabs[i] and textures[i], so both Inspector arrays need at least four
 * entries or Awake fails on the first missing one.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
public class MinionTypes : MonoBehaviour {
	/// <summary>
	/// Untyped UnityScript array, so each element is cast back to MinionAttributes when it is read.
	/// </summary>
	public Array minions = new Array();
	public Array enemyMinions = new Array();
	public Transform[] prefabs;
	public Texture[] textures;

	public virtual void Awake() {
		this.minions.Push(new MinionAttributes("Scout", 11.5f, 7.5f, 20f, 1.3f, 60f, 2f, 16f, false, 0, 2f));
		(this.minions[0] as MinionAttributes).setUpgradeValues(0.06f, 0.6f, 0.8f, 0.02f, 0.65f, 0.02f, -0.004f);
		(this.minions[0] as MinionAttributes).setManualUpgradeValues(1.5f, 10f, 5f, 0.2f, 10f, 0.2f, -0.5f);
		(this.minions[0] as MinionAttributes).setPrefab(this.prefabs[0]);
		(this.minions[0] as MinionAttributes).setTexture(this.textures[0]);

		this.minions.Push(new MinionAttributes("Grunt", 6f, 6f, 28f, 0.65f, 65f, 2.5f, 20f, false, 0, 3f));
		(this.minions[1] as MinionAttributes).setUpgradeValues(0.09f, 0.4f, 1f, 0.03f, 3.5f, 0.03f, -0.004f);
		(this.minions[1] as MinionAttributes).setManualUpgradeValues(1f, 12f, 7.5f, 0.25f, 20f, 0.4f, -0.75f);
		(this.minions[1] as MinionAttributes).setPrefab(this.prefabs[1]);
		(this.minions[1] as MinionAttributes).setTexture(this.textures[1]);

		this.minions.Push(new MinionAttributes("Panzer", 7f, 16f, 38f, 0.5f, 70f, 3f, 30f, false, 0, 4f));
		(this.minions[2] as MinionAttributes).setUpgradeValues(0.03f, 0.9f, 2.2f, 0.015f, 0.5f, 0.03f, -0.004f);
		(this.minions[2] as MinionAttributes).setManualUpgradeValues(1f, 25f, 30f, 0.2f, 20f, 0.5f, -0.25f);
		(this.minions[2] as MinionAttributes).setPrefab(this.prefabs[2]);
		(this.minions[2] as MinionAttributes).setTexture(this.textures[2]);

		// Mage is the only type created with true and a nonzero value in the ninth and tenth
		// arguments; the other three pass false and 0.
		this.minions.Push(new MinionAttributes("Mage", 7.5f, 4.5f, 30f, 0.9f, 40f, 3f, 26f, true, 25f, 4f));
		(this.minions[3] as MinionAttributes).setUpgradeValues(0.05f, 0.4f, 1.8f, 0.025f, 0.44f, 0.035f, -0.004f);
		(this.minions[3] as MinionAttributes).setManualUpgradeValues(1.2f, 5f, 25f, 0.1f, 15f, 0.4f, -0.25f);
		(this.minions[3] as MinionAttributes).setPrefab(this.prefabs[3]);
		(this.minions[3] as MinionAttributes).setTexture(this.textures[3]);

		// Enemy entries are made by getCopy in the same order, so enemyMinions[i] matches
		// minions[i].
		foreach (object item in this.minions) this.enemyMinions.Push((item as MinionAttributes).getCopy());
	}

	public virtual void Main() {}
}
