/*
 * On Awake, reads terrainType from the ConnectionHandler object and instantiates the one-, two- or
 * three-lane terrain prefab at the origin for values 1, 2 or 3, before any component's Start runs.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class TerrainSpawn : MonoBehaviour {
	public Transform terrain1Line;
	public Transform terrain2Lines;
	public Transform terrain3Lines;

	public virtual void Awake() {
		object terrainType = UnityRuntimeServices.GetProperty(GameObject.Find("ConnectionHandler").GetComponent("ConnectionHandler"), "terrainType");
		// Any other terrainType value spawns no terrain.
		if (RuntimeServices.EqualityOperator(terrainType, 1)) Instantiate(this.terrain1Line, Vector3.zero, Quaternion.identity);
		else if (RuntimeServices.EqualityOperator(terrainType, 2)) Instantiate(this.terrain2Lines, Vector3.zero, Quaternion.identity);
		else if (RuntimeServices.EqualityOperator(terrainType, 3)) Instantiate(this.terrain3Lines, Vector3.zero, Quaternion.identity);
	}

	public virtual void Main() {}
}
