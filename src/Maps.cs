/*
 * Holds the world size of one tile and the sprite pixels per tile.
 */
using UnityEngine;

public class Maps: MonoBehaviour
{
	public const int TILE_SIZE = 1;
	public const int PIXELS_PER_TILE = 100;
}
