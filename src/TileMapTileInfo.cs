using System;
using UnityEngine;

[Serializable]
public class TileMapTileInfo
{
	// the main tile part
	public int setGroupIndex = 0;
	public int groupTileIndex = 0;
	public int tileX = 0;
	public int tileY = 0;

	// uncapped options don't draw edge elements or collide with map bounds
	public bool uncapped;
	public bool uncappedAll; // overrides uncappedDirection
	public WorldDirection uncappedDirection;
	
	// allows for clean key comparisons between relative tiles
	public string GetTileKey(int xOffset = 0, int yOffset = 0)
	{
		// Key is "x,y"; tile (2,-1) with offset (1,0) gives "3,-1". Neighbours are looked up by
		// this string.
		return (tileX + xOffset).ToString() + "," + (tileY + yOffset).ToString();
	}
}
