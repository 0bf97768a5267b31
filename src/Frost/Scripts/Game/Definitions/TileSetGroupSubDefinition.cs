/*
 * One tile group: tile sprites with variant names, hedge sprites, depth sprites with a column
 * count, and special depth tiles paired with sprites.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TileSetGroupSubDefinition : SubDefinition
{
	public Sprite[] tileSprites;
	public List<string> tileVariants = new List<string>();
	public Sprite[] hedgeSprites;
	public bool innerDepth;
	public int depthColumns = 1;
	public Sprite[] depthSprites;
	public List<string> specialDepthTiles = new List<string>();
	public List<Sprite> specialDepthSprites = new List<Sprite>();
}
