/*
 * Holds lane count and each player's tower-zone x bounds; renames its object "Terrain" on Awake.
 */
using System;
using UnityEngine;

[Serializable]
public class TerrainInfo : MonoBehaviour {
	public int lines = 1;
	public int towersP1BoundX1;
	public int towersP1BoundX2 = 80;
	public int towersP2BoundX1 = 120;
	public int towersP2BoundX2 = 200;

	public virtual void Awake() {
		this.name = "Terrain";
	}

	public virtual void Main() {}
}
