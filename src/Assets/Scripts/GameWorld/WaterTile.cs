/*
 * Sets up one water sprite. Build assigns the map's tile sprite, applies the layer's opacity and
 * sorts it. It then parents the sprite under its layer container, so the grid position is local to
 * that container.
 */
using UnityEngine;


public class WaterTile : MonoBehaviour
{
	public WaterMap waterMap;
	public int waterLayerIndex;

	public SpriteRenderer spriteRenderer;


	public void Build(WaterMap map, int layerIndex, WaterLayerContainer layerContainer, int tileX, int tileY)
	{
		waterMap = map;
		waterLayerIndex = layerIndex;

		// Set sprite renderer
		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.sprite = waterMap.tileSprite;
		spriteRenderer.color = ColorUtils.ColorAlpha(spriteRenderer.color, waterMap.waterLayers[waterLayerIndex].opacity);

		// Resort sprite renderer
		Resort();

		// Grab transform & parent
		transform.parent = layerContainer.transform;

		// Set position
		transform.localPosition = new Vector3(tileX * 1, tileY * 1, 0f);

	}


	public void Resort()
	{
		spriteRenderer.sortingLayerName = World.MAPS_SORTING_LAYER;
		// Sort order comes from the layer's tileSortIndex, so WaterMap.ResortLayer can reapply an
		// edited value to existing tiles.
		spriteRenderer.sortingOrder = waterMap.waterLayers[waterLayerIndex].tileSortIndex;
	}
	
}
