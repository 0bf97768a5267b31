/*
 * Builds one hedge sprite along an open edge of a Tile. Tile.Rebuild calls Build for each edge
 * with no neighbouring tile, and Build picks a random hedge sprite, then parents, rotates and
 * places it at that edge. It sorts last through Resort. Only south hedges that are not uncapped,
 * on a map that is not an abyss, sort by position in the World layer.
 */
using UnityEngine;

using Vexe.Runtime.Extensions;

public class HedgeTile: MonoBehaviour
{
	public Tile parentTile;

	public bool sortOver; // put in with main World stuff for better sorting

	public SpriteRenderer spriteRenderer;

	public void Build(Tile tile, TileSetGroupSubDefinition tileGroup, TileMapTileInfo tileInfo, WorldDirection direction, bool isAbyss)
	{
		parentTile = tile;
		// Any uncapped flag blocks World sorting, even when only another edge is uncapped.
		sortOver = (direction == WorldDirection.SOUTH && !tileInfo.uncapped && !isAbyss);

		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.material = Resources.Load("Materials/Sprites-Diffuse", typeof(Material)) as Material;

		spriteRenderer.sprite = tileGroup.hedgeSprites.Random();

		if (isAbyss)
		{
			// Abyss hedges are dimmed to 80% brightness with full alpha.
			spriteRenderer.color = new Color(0.8f, 0.8f, 0.8f, 1f);
		}

		transform.parent = parentTile.transform;

		switch (direction)
		{
			case WorldDirection.WEST:
				transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 90));
				transform.localPosition = new Vector3(0, 0, 0);
				break;
				
			case WorldDirection.EAST:
				transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 90));
				transform.localPosition = new Vector3(1, 0, 0);
				break;
				
			case WorldDirection.SOUTH:
				transform.localRotation = Quaternion.Euler(new Vector3(-90, 0, 0));
				transform.localPosition = new Vector3(0, 0, 0);
				break;
				
			case WorldDirection.NORTH:
				transform.localRotation = Quaternion.Euler(new Vector3(-90, 0, 0));
				transform.localPosition = new Vector3(0, 1, 0);
				break;
		}

		// Resort must run after placement, because the World sort order is computed from
		// transform.position.
		Resort();
	}

	public void Resort()
	{
		if (!sortOver)
		{
			spriteRenderer.sortingLayerName = "Maps";
			// Map-layer hedges draw one order above the tiles.
			spriteRenderer.sortingOrder = parentTile.tileMap.tileSortIndex + 1;
		}
		else
		{
			spriteRenderer.sortingLayerName = "World";
			spriteRenderer.sortingOrder = World.GetSortOrderByPos(transform.position);
		}
	}
}
