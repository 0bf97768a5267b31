/*
 * Tile set asset made of groups of tile, hedge and depth sprites.
 */
using System.Collections.Generic;

public class TileSetDefinition : Definition
{
	public List<TileSetGroupSubDefinition> groups = new List<TileSetGroupSubDefinition>();
}
