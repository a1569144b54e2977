/*
 * Builds, once in Awake, the table of four tower definitions that other components read through
 * the public towers array. Each TowerAttributes is built from a name and four numbers. It then
 * gets the prefab and texture at the same index in the inspector-filled prefabs and textures
 * arrays, and nine setUpgradeValues entries numbered 0 to 8. The index in each cast must match the
 * order of the Push calls, because towers[i] is simply the i-th object pushed.
 */
using System;
using UnityEngine;

public class TowerTypes : MonoBehaviour
{
  /// <summary>
  /// Untyped UnityScript array, so every read needs a cast to TowerAttributes. After Awake, entries
  /// 0 to 3 hold the four towers in push order.
  /// </summary>
  public UnityScript.Lang.Array towers = new UnityScript.Lang.Array();

  /// <summary>
  /// Must hold at least four elements in the inspector, because Awake reads indices 0 to 3 and
  /// throws IndexOutOfRangeException with fewer. Element i is given to towers[i].
  /// </summary>
  public Transform[] prefabs;

  /// <summary>
  /// Paired with prefabs by index and also needs at least four elements.
  /// </summary>
  public Texture[] textures;

  public virtual void Awake()
  {
    // The second setUpgradeValues argument is -1 for entry 0 and otherwise the number of an
    // earlier entry. Entries 1 and 2 point to 0, 3 to 1, 4 to 2, 5 and 6 to 3, and 7 and 8 to 4,
    // so the nine entries link into a tree. All four towers repeat this same shape.
    towers.Push(new TowerAttributes("Balanced Tower", 60f, 0.8f, 20f, 15f));
    ((TowerAttributes)towers[0]).setPrefab(prefabs[0]);
    ((TowerAttributes)towers[0]).setTexture(textures[0]);
    ((TowerAttributes)towers[0]).setUpgradeValues(0, -1, 0.1f, 4f, 1f, 24f, 0, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[0]).setUpgradeValues(1, 0, 0.1f, 3f, 1f, 35f, 0, 0, new []{25f, 2f}, new float[2]);
    ((TowerAttributes)towers[0]).setUpgradeValues(2, 0, 0.2f, 4f, 2f, 35f, 0, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[0]).setUpgradeValues(3, 1, 0.2f, 3f, 1f, 50f, 0, 0, new []{10f, 1f}, new float[2]);
    ((TowerAttributes)towers[0]).setUpgradeValues(4, 2, 0.2f, 4f, 3f, 40f, 0, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[0]).setUpgradeValues(5, 3, 0.3f, 7f, 3f, 70f, 0, 0, new []{35f, 2f}, new float[2]);
    ((TowerAttributes)towers[0]).setUpgradeValues(6, 3, 0.5f, 11f, 6f, 70f, 0, 0, new []{15f, 0f}, new float[2]);
    ((TowerAttributes)towers[0]).setUpgradeValues(7, 4, 0.4f, 9f, 4f, 55f, 0, 0, new float[2], new []{40f, 3f});
    ((TowerAttributes)towers[0]).setUpgradeValues(8, 4, 0.6f, 18f, 6f, 55f, 0, 0, new float[2], new float[2]);
    // Second tower, at index 1. Here entries 1, 3, 5 and 6 fill the last pair instead, and entry 7
    // is the only one with a non-zero seventh argument.
    towers.Push(new TowerAttributes("Fast Tower", 40f, 1.3f, 13f, 12f));
    ((TowerAttributes)towers[1]).setPrefab(prefabs[1]);
    ((TowerAttributes)towers[1]).setTexture(textures[1]);
    ((TowerAttributes)towers[1]).setUpgradeValues(0, -1, 0.4f, 3f, 0.5f, 25f, 0, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[1]).setUpgradeValues(1, 0, 0.2f, 1f, 0.5f, 35f, 0, 0, new float[2], new []{20f, 3f});
    ((TowerAttributes)towers[1]).setUpgradeValues(2, 0, 0.3f, 3f, 2.5f, 35f, 0, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[1]).setUpgradeValues(3, 1, 0.4f, 4f, 1f, 35f, 0, 0, new float[2], new []{10f, 0f});
    ((TowerAttributes)towers[1]).setUpgradeValues(4, 2, 0.4f, 3f, 4f, 35f, 0, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[1]).setUpgradeValues(5, 3, 0.5f, 4f, 2f, 40f, 0, 0, new float[2], new []{40f, 2f});
    ((TowerAttributes)towers[1]).setUpgradeValues(6, 3, 0.4f, 6f, 5f, 40f, 0, 0, new float[2], new []{20f, 1f});
    ((TowerAttributes)towers[1]).setUpgradeValues(7, 4, 0.6f, 4f, 3f, 50f, 50f, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[1]).setUpgradeValues(8, 4, 0.8f, 6f, 6f, 50f, 0, 0, new float[2], new float[2]);
    // Third tower. The eighth argument is non-zero on entries 1, 3, 5 and 6, and only entry 7
    // passes a non-zero pair.
    towers.Push(new TowerAttributes("Long Range Tower", 70f, 0.65f, 20f, 22f));
    ((TowerAttributes)towers[2]).setPrefab(prefabs[2]);
    ((TowerAttributes)towers[2]).setTexture(textures[2]);
    ((TowerAttributes)towers[2]).setUpgradeValues(0, -1, 0.2f, 4f, 3f, 40f, 0, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[2]).setUpgradeValues(1, 0, 0.2f, 6f, 4f, 50f, 0, 2f, new float[2], new float[2]);
    ((TowerAttributes)towers[2]).setUpgradeValues(2, 0, 0.2f, 13f, 3f, 50f, 0, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[2]).setUpgradeValues(3, 1, 0.3f, 4f, 5f, 50f, 0, 1f, new float[2], new float[2]);
    ((TowerAttributes)towers[2]).setUpgradeValues(4, 2, 0.1f, 22f, 4f, 50f, 0, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[2]).setUpgradeValues(5, 3, 0.3f, 5f, 4f, 80f, 0, 7f, new float[2], new float[2]);
    ((TowerAttributes)towers[2]).setUpgradeValues(6, 3, 0.5f, 13f, 8f, 80f, 0, 3f, new float[2], new float[2]);
    ((TowerAttributes)towers[2]).setUpgradeValues(7, 4, 0.2f, 22f, 5f, 70f, 0, 0, new []{40f, 3f}, new float[2]);
    ((TowerAttributes)towers[2]).setUpgradeValues(8, 4, 0.5f, 40f, 8f, 70f, 0, 0, new float[2], new float[2]);
    // Fourth tower. The seventh argument is non-zero on entries 1, 3, 5 and 6, and the eighth on
    // entry 7.
    towers.Push(new TowerAttributes("Strong Tower", 80f, 0.4f, 40f, 15f));
    ((TowerAttributes)towers[3]).setPrefab(prefabs[3]);
    ((TowerAttributes)towers[3]).setTexture(textures[3]);
    ((TowerAttributes)towers[3]).setUpgradeValues(0, -1, 0.1f, 9f, 1f, 25f, 0, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[3]).setUpgradeValues(1, 0, 0.1f, 4f, 0.5f, 35f, 25f, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[3]).setUpgradeValues(2, 0, 0.3f, 9f, 1f, 35f, 0, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[3]).setUpgradeValues(3, 1, 0.2f, 9f, 0.5f, 35f, 15f, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[3]).setUpgradeValues(4, 2, 0.4f, 13f, 1f, 35f, 0, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[3]).setUpgradeValues(5, 3, 0.3f, 9f, 2f, 40f, 35f, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[3]).setUpgradeValues(6, 3, 0.5f, 13f, 5f, 40f, 10f, 0, new float[2], new float[2]);
    ((TowerAttributes)towers[3]).setUpgradeValues(7, 4, 0.2f, 13f, 3f, 60f, 0, 5f, new float[2], new float[2]);
    ((TowerAttributes)towers[3]).setUpgradeValues(8, 4, 0.4f, 30f, 4f, 60f, 0, 0, new float[2], new float[2]);
  }
}
