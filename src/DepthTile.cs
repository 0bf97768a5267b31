/*
 * Builds one depth-strip sprite that hangs off a Tile's edge. Tile creates one of these for each
 * depth row on each exposed edge and calls Build. Build picks a sprite from the tile group's depth
 * sheet, or from the special sheet when the edge is the tile's uncapped edge. It then sorts the
 * sprite through Resort and parents, rotates and places the object under the tile. Resort reads
 * the map's sort indices, so calling it again applies any changed indices.
 */
using UnityEngine;

using Vexe.Runtime.Extensions;

public class DepthTile: MonoBehaviour
{
	public Tile parentTile;
	/// <summary>
	/// Zero-based row in the depth sheet; it also moves the strip one more unit out in local z for
	/// each row.
	/// </summary>
	public int depthRow;

	public SpriteRenderer spriteRenderer;

	public void Build(Tile tile, TileSetGroupSubDefinition tileGroup, WorldDirection direction, int row)
	{
		parentTile = tile;
		depthRow = row;

		spriteRenderer = GetComponent<SpriteRenderer>();
		spriteRenderer.material = Resources.Load("Materials/Sprites-Diffuse", typeof(Material)) as Material;

		// -1 means no special sprite; it is set only when this edge is the tile's uncapped
		// direction and a special entry lists the tile's groupTileIndex.
		var specialDepthIndex = -1;
		if (tile.tileInfo.uncapped && direction == tile.tileInfo.uncappedDirection)
		{
			for (var i = 0; i < tileGroup.specialDepthTiles.Count; i++)
			{
				// Each specialDepthTiles entry is a comma-separated list of tile indices; empty
				// entries are skipped and the first entry containing this tile's index wins.
				if (!StringUtils.IsEmpty(tileGroup.specialDepthTiles[i]) && StringUtils.ParseIntValue(tileGroup.specialDepthTiles[i].Split(','), false).ToList().Contains(tile.tileInfo.groupTileIndex))
				{
					specialDepthIndex = i;
					break;
				}
			}
		}

		if (specialDepthIndex == -1)
		{
			int depthIndex;
			if (direction == WorldDirection.SOUTH)
			{
				// The row picks the sheet row and the normalized tileX picks the column; the clamp
				// keeps the index inside depthSprites, e.g. index 7 with 5 sprites becomes 4.
				depthIndex = Mathf.Clamp(depthRow * tileGroup.depthColumns + MathUtils.NormalizeInt(parentTile.tileInfo.tileX, tileGroup.depthColumns)  % tileGroup.depthColumns, 0, tileGroup.depthSprites.Length - 1);
			}
			else
			{
				// The other edges take the column from tileY instead of tileX.
				depthIndex = Mathf.Clamp(depthRow * tileGroup.depthColumns + MathUtils.NormalizeInt(parentTile.tileInfo.tileY, tileGroup.depthColumns) % tileGroup.depthColumns, 0, tileGroup.depthSprites.Length - 1);
			}
			
			spriteRenderer.sprite = tileGroup.depthSprites[depthIndex];
		}
		else
		{
			// This index is not clamped: entry 2 with depthColumns 4 on row 1 reads special sprite
			// 6.
			spriteRenderer.sprite = tileGroup.specialDepthSprites[specialDepthIndex + (depthRow * tileGroup.depthColumns)];

			if (direction == WorldDirection.EAST || direction == WorldDirection.WEST)
			{
				// The flip also shifts the strip to local y 1 in the placement switch below.
				spriteRenderer.flipX = true;
			}
		}

		Resort();

		transform.parent = parentTile.transform;

		switch(direction)
		{
			case WorldDirection.WEST:
				// Side strips stand along the tile's y axis, at local x 0 on the west edge and x 1
				// on the east edge.
				transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 90));
				transform.localPosition = new Vector3(0, spriteRenderer.flipX ? 1 : 0, 1 + depthRow);
				break;

			case WorldDirection.EAST:
				transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 90));
				transform.localPosition = new Vector3(1, spriteRenderer.flipX ? 1 : 0, 1 + depthRow);
				break;

			case WorldDirection.SOUTH:
				transform.localRotation = Quaternion.Euler(new Vector3(-90, 0, 0));
				// Local z is 1 + depthRow, so row 0 sits one unit out and each further row one
				// unit beyond it.
				transform.localPosition = new Vector3(0, 0, 1 + depthRow);
				break;

			case WorldDirection.NORTH:
				transform.localRotation = Quaternion.Euler(new Vector3(-90, 0, 0));
				transform.localPosition = new Vector3(0, 1, 1 + depthRow);
				break;
		}
	}

	public void Resort()
	{
		spriteRenderer.sortingLayerName = "Maps";
		// The tile's group is looked up through setGroupIndex, and inner-depth groups use the
		// map's separate inner sort index.
		if (parentTile.tileMap.tileSetDefinition.groups[parentTile.tileInfo.setGroupIndex].innerDepth)
		{
			spriteRenderer.sortingOrder = parentTile.tileMap.innerDepthTileSortIndex;
		}
		else
		{
			spriteRenderer.sortingOrder = parentTile.tileMap.depthTileSortIndex;
		}
	}
}
