/*
 * Serializable per-layer settings: sort order, scroll animation, start offset and opacity.
 */
using UnityEngine;


[System.Serializable]
public class WaterMapLayer
{
	public int tileSortIndex;
	public WaterAnimationType animationType;
	public int scrollX;
	public int scrollY;
	public float scrollDuration;
	public Vector2 scrollOffset;
	public float opacity = 1f;
}
