/*
 * Declares the three terrain feature kinds, serializable for Unity's inspector.
 */
using UnityEngine;

[System.Serializable]
public enum FeatureType {
	Mountains,
	Hills,
	Plateaus,
}
