/*
 * Shows one map cell as a sprite placed at its tile coordinates. TileMap.AddTile calls Build,
 * which renders the cell without edge pieces. Rebuild(true), which TileMap.RebuildDepth calls
 * after ClearDepth, also adds DepthTile strips and HedgeTile sprites on edges that face missing or
 * differently typed neighbours. Neighbours are found by string key through tileMap.tileKeys and
 * the matching index in tileMap.tiles, so both lists must stay aligned.
 */
using UnityEngine;

using Vexe.Runtime.Extensions;

public class Tile: MonoBehaviour
{
	public TileMap tileMap;
	public TileMapTileInfo tileInfo;

	public SpriteRenderer spriteRenderer;

	/// <summary>
	/// Outer-depth groups check west, east and south; the north edge gets no strip.
	/// </summary>
	private static readonly WorldDirection[] checkDepthDirections = new WorldDirection[] {WorldDirection.WEST, WorldDirection.EAST, WorldDirection.SOUTH};
	/// <summary>
	/// Inner-depth groups check north instead of south.
	/// </summary>
	private static readonly WorldDirection[] checkInnerDepthDirections = new WorldDirection[] { WorldDirection.WEST, WorldDirection.EAST, WorldDirection.NORTH };
	private static readonly WorldDirection[] checkHedgeDirections = new WorldDirection[] {WorldDirection.WEST, WorldDirection.EAST, WorldDirection.SOUTH, WorldDirection.NORTH};

	public void Build(TileMap map, TileMapTileInfo info)
	{
		tileMap = map;
		tileInfo = info;

		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.material = Resources.Load("Materials/Sprites-Diffuse", typeof(Material)) as Material;

		// Build never adds depth strips or hedges; only Rebuild(true) does.
		Rebuild(false);
	}

	public void Rebuild(bool buildDepth)
	{
		var tileGroup = tileMap.tileSetDefinition.groups[tileInfo.setGroupIndex];

		spriteRenderer.sprite = tileGroup.tileSprites[tileInfo.groupTileIndex];
		Resort();

		transform.parent = tileMap.transform;
		// With TILE_SIZE 1, tile (3,-2) sits at local (3,-2,0) under the map.
		transform.localPosition = new Vector3(tileInfo.tileX * Maps.TILE_SIZE, tileInfo.tileY * Maps.TILE_SIZE, 0);

		if (buildDepth)
		{
			if (tileGroup.depthSprites.Length > 0)
			{
				if (!tileGroup.innerDepth)
				{
					for (var i = 0; i < checkDepthDirections.Length; i++)
					{
						var vec = World.GetDirectionVector(checkDepthDirections[i]);
						// An outer strip is drawn where there is no neighbour, or where the
						// neighbour's group is inner-depth or has no depth sprites.
						if
						(
							!tileMap.tileKeys.Contains(tileInfo.GetTileKey((int)vec.x, (int)vec.y))
							||(
								tileMap.tileSetDefinition.groups[tileMap.tiles[tileMap.tileKeys.IndexOf(tileInfo.GetTileKey((int)vec.x, (int)vec.y))].tileInfo.setGroupIndex].innerDepth
								||
								tileMap.tileSetDefinition.groups[tileMap.tiles[tileMap.tileKeys.IndexOf(tileInfo.GetTileKey((int)vec.x, (int)vec.y))].tileInfo.setGroupIndex].depthSprites.Length == 0
							)
						)
						{
							BuildDirectionDepth(checkDepthDirections[i], tileGroup);
						}
					}
				}
				else
				{
					for (var i = 0; i < checkInnerDepthDirections.Length; i++)
					{
						var vec = World.GetDirectionVector(checkInnerDepthDirections[i]);
						// Inner strips are the converse: drawn only toward an existing neighbour
						// whose group is outer-depth and has depth sprites.
						if
						(
							tileMap.tileKeys.Contains(tileInfo.GetTileKey((int)vec.x, (int)vec.y))
							&&(
								!tileMap.tileSetDefinition.groups[tileMap.tiles[tileMap.tileKeys.IndexOf(tileInfo.GetTileKey((int)vec.x, (int)vec.y))].tileInfo.setGroupIndex].innerDepth
								&&
								tileMap.tileSetDefinition.groups[tileMap.tiles[tileMap.tileKeys.IndexOf(tileInfo.GetTileKey((int)vec.x, (int)vec.y))].tileInfo.setGroupIndex].depthSprites.Length > 0
							)
						)
						{
							BuildDirectionDepth(checkInnerDepthDirections[i], tileGroup);
						}
					}
				}
			}

			if (tileGroup.hedgeSprites.Length > 0)
			{
				for (var i = 0; i < checkHedgeDirections.Length; i++)
				{
					// Uncapped tiles skip hedges on every edge when uncappedAll is set, otherwise
					// only on uncappedDirection.
					if (tileInfo.uncapped && (tileInfo.uncappedAll || checkHedgeDirections[i] == tileInfo.uncappedDirection))
					{
						continue;
					}

					var vec = World.GetDirectionVector(checkHedgeDirections[i]);
					// Hedges go only where no tile exists at all, whatever the neighbour's group.
					if (!tileMap.tileKeys.Contains(tileInfo.GetTileKey((int)vec.x, (int)vec.y)))
					{
						BuildDirectionHedge(checkHedgeDirections[i], tileGroup, tileInfo);
					}
				}
			}
		}
	}

	private void BuildDirectionDepth(WorldDirection direction, TileSetGroupSubDefinition tileGroup)
	{
		// Only whole rows count: 10 sprites in 4 columns give 2 rows, so sprites 8 and 9 are never
		// used.
		var depthRows = Mathf.FloorToInt((float)tileGroup.depthSprites.Length / (float)tileGroup.depthColumns);
		for (var i = 0; i < depthRows; i++)
		{
			// DepthTile.Build parents each strip under this tile, which is where
			// TileMap.ClearDepth later finds it.
			var depthObject = new GameObject("DepthTile" + tileInfo.GetTileKey(0, 0), typeof(SpriteRenderer), typeof(DepthTile));
			var depthTile = depthObject.GetComponent<DepthTile>();
			depthTile.Build(this, tileGroup, direction, i);
		}
	}

	private void BuildDirectionHedge(WorldDirection direction, TileSetGroupSubDefinition tileGroup, TileMapTileInfo tileInfo)
	{
		var hedgeObject = new GameObject("HedgeTile" + tileInfo.GetTileKey(0, 0), typeof(SpriteRenderer), typeof(HedgeTile));
		var hedgeTile = hedgeObject.GetComponent<HedgeTile>();
		hedgeTile.Build(this, tileGroup, tileInfo, direction, tileMap.isAbyss);
	}

	public void Resort()
	{
		spriteRenderer.sortingLayerName = "Maps";
		// Tiles sort at tileSortIndex, and map-layer hedges sort one above it.
		spriteRenderer.sortingOrder = tileMap.tileSortIndex;
	}
}
