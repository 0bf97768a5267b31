/*
 * Keeps a map's tiles in two parallel lists, keys and Tile components, which AddTile and
 * RemoveTile change together at the same index. Start turns the object's solid polygon colliders
 * into navigation obstacles when the current world has a navigation mesh. While animates is set,
 * Update writes alpha into every tile. RebuildDepth regenerates the edge decorations, and
 * VariateTiles swaps tiles for random variants.
 */
using UnityEngine;
using System.Collections.Generic;

using Vexe.Runtime.Extensions;

public class TileMap: MonoBehaviour
{
	public TileSetDefinition tileSetDefinition;

	/// <summary>
	/// Keys have the form "x,y" from GetTileKey, and entry i belongs to tiles[i]; lookups are
	/// linear list searches.
	/// </summary>
	public List<string> tileKeys = new List<string>();
	public List<Tile> tiles = new List<Tile>();

	public int tileSortIndex;
	public int depthTileSortIndex;
	public int innerDepthTileSortIndex;

	public bool isAbyss;

	// tile color alpha animation
	public bool animates;
	public float alpha = 1f;
	private Color tileColor = Color.white;

	private void Start()
	{
		if (Game.Session.World.current.polyNav != null)
		{
			// take all polycolliders in the object and use them for obstacles
			var polyColliders = GetComponents<PolygonCollider2D>();
			for (var i = 0; i < polyColliders.Length; i++)
			{
				// Trigger colliders and the world's own navigation collider are skipped; every
				// other collider gets its own obstacle with 0.2 extra offset.
				if (polyColliders[i].isTrigger || polyColliders[i] == Game.Session.World.current.polyNavCollider)
				{
					continue;
				}
				var polyObstacle = gameObject.AddComponent<PolyNavObstacle>();
				polyObstacle.shapeType = PolyNavObstacle.ShapeType.Polygon;
				polyObstacle.extraOffset = 0.2f;
				polyObstacle.SetCollider(polyColliders[i]);
			}
		}

		if (animates)
		{
			tileColor = Color.white;
		}
	}

	private void Update()
	{
		// alpha animating is an exception we can use and isn't wasteful because we constructed our own color
		if (animates)
		{
			// Every tile gets the same white colour with this alpha, so any other tile tint is
			// overwritten each frame.
			tileColor.a = alpha;
			for (var i = 0; i < tiles.Count; i++)
			{
				tiles[i].spriteRenderer.color = tileColor;
			}
		}
	}

	public void AddTile(string tileKey, TileMapTileInfo tileInfo)
	{
		// Removing first keeps keys unique: adding an existing key replaces the old tile.
		RemoveTile(tileKey);

		var tileObject = new GameObject("Tile" + tileKey, typeof(SpriteRenderer), typeof(Tile));
		var tile = tileObject.GetComponent<Tile>();
		tile.Build(this, tileInfo);

		tileKeys.Add(tileKey);
		tiles.Add(tile);
	}

	public void RemoveTile(string tileKey)
	{
		if (!tileKeys.Contains(tileKey))
		{
			return;
		}

		var index = tileKeys.IndexOf(tileKey);
		// Destroying the tile object also removes the depth and hedge objects parented under it.
		DestroyImmediate(tiles[index].gameObject);
		tiles.RemoveAt(index);
		tileKeys.RemoveAt(index);
	}

	public void ClearDepth()
	{
		// GetComponentsInChildren searches the whole hierarchy, so it reaches strips and hedges
		// nested under each tile.
		var depthTiles = transform.GetComponentsInChildren<DepthTile>();
		for (var i = 0; i < depthTiles.Length; i++)
		{
			DestroyImmediate(depthTiles[i].gameObject);
		}

		var hedgeTiles = transform.GetComponentsInChildren<HedgeTile>();
		for (var i = 0; i < hedgeTiles.Length; i++)
		{
			DestroyImmediate(hedgeTiles[i].gameObject);
		}
	}

	public void RebuildDepth()
	{
		ClearDepth();

		foreach (var tile in tiles)
		{
			// This relies on ClearDepth above, because Rebuild(true) adds new pieces without
			// removing existing ones.
			tile.Rebuild(true);
		}
	}

	public void VariateTiles(int groupIndex)
	{
		var tileGroup = tileSetDefinition.groups[groupIndex];
		for (var i = 0; i < tileGroup.tileVariants.Count; i++)
		{
			// Each entry is a comma-separated set of interchangeable indices; a matching tile gets
			// a random member clamped to its sprite range, so "2,5,9" with 6 sprites turns a pick
			// of 9 into 5.
			var variantChecks = StringUtils.ParseIntValue(tileGroup.tileVariants[i].Split(','), true).ToList();
			for (var j = 0; j < tiles.Count; j++)
			{
				if (tiles[j].tileInfo.setGroupIndex == groupIndex && variantChecks.Contains(tiles[j].tileInfo.groupTileIndex))
				{
					tiles[j].tileInfo.groupTileIndex = Mathf.Clamp(variantChecks[Random.Range(0, variantChecks.Count)], 0, tileGroup.tileSprites.Length - 1);
					// Rebuild(false) swaps the sprite only and leaves existing depth and hedge
					// pieces as they are.
					tiles[j].Rebuild(false);
				}
			}
		}
	}
}
