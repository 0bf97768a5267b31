/*
 * Builds and tints layered, tiled water. Rebuild replaces the SpriteMask child. Then, for each
 * WaterMapLayer, it creates a WaterLayerContainer under the mask and fills it with columns × rows
 * WaterTile objects centred on the map. On each clock minute tick, the world tint colour is copied
 * onto the shared material of the first tile found.
 */
using UnityEngine;
using System.Collections.Generic;


public class WaterMap : MonoBehaviour
{
	public int columns = 1;
	public int rows = 1;
	public Sprite tileSprite;
	public int tileXOffset;
	public int tileYOffset;

	public SpriteMask waterMask;
	public int maskColumns = 1;
	public int maskRows = 1;

	public List<WaterMapLayer> waterLayers = new List<WaterMapLayer>();
	public List<WaterLayerContainer> layerContainers = new List<WaterLayerContainer>();

	private WaterTile _sampleTile;
	private bool _initialUpdate;


	public void Rebuild()
	{
		tileXOffset = 1;
		tileYOffset = 1;

		// Destroy current water mask
		if (waterMask != null)
		{
			DestroyImmediate(waterMask.gameObject);
		}

		// Clear layer containers
		layerContainers.Clear();

		// Cache total number of tiles that are to be used
		int totalTiles = columns * rows;

		// Set offsets
		tileXOffset = Mathf.FloorToInt(tileSprite.textureRect.width / 100f);
		tileYOffset = Mathf.FloorToInt(tileSprite.textureRect.height / 100f);

		// Set up water mask
		waterMask = new GameObject("WaterMask", typeof(SpriteMask)).GetComponent<SpriteMask>();
		waterMask.transform.parent = transform;
		waterMask.transform.localPosition = Vector3.zero;
		waterMask.size = new Vector2(maskColumns , maskRows);

		// Build layers
		for (int i = 0; i < waterLayers.Count; i++)
		{
			// Build layer container
			WaterLayerContainer layerContainer = new GameObject("WaterLayer" + i , typeof(WaterLayerContainer)).GetComponent<WaterLayerContainer>();
			layerContainer.Build(this, i);
			layerContainer.transform.parent = waterMask.transform;
			layerContainer.transform.localPosition = Vector3.zero;
			layerContainers.Add(layerContainer);

			// Spawning water tiles
			for (int j = 0; j < totalTiles; j++)
			{
				// Spawn water tile
				WaterTile waterTile = new GameObject("WaterTile" + j , typeof(SpriteRenderer) , typeof(WaterTile)).GetComponent<WaterTile>();

				// Calculate x and y indexes for water tile
				int tileX = (j % columns) * tileXOffset;
				// Tiles fill row by row; with 3 columns, tile 4 lands at column 1, row 1, each
				// multiplied by the offsets.
				int tileY = Mathf.FloorToInt((float)j / (float)columns) * tileYOffset;

				waterTile.Build(this, i, layerContainer, tileX, tileY);

				// Shifts every tile left and down by half the grid size using integer division; 3
				// columns with offset 1 gives -3/2 = -1.
				waterTile.transform.localPosition += new Vector3(-(columns * tileXOffset) / 2, -(rows * tileYOffset) / 2, 0f);
			}
		}

	}


	public void ResortLayer(WaterMapLayer waterLayer)
	{
		// Returns silently when the layer isn't listed or has no container yet, as happens before
		// Rebuild runs.
		if (!waterLayers.Contains(waterLayer) || layerContainers.Count - 1 < waterLayers.IndexOf(waterLayer))
		{
			return;
		}

		WaterTile[] waterTiles = layerContainers[waterLayers.IndexOf(waterLayer)].transform.GetComponentsInChildren<WaterTile>();

		for (int i = 0; i < waterTiles.Length; i++)
		{
			waterTiles[i].Resort();
		}
	}


	void Start()
	{
		// Only this one tile's sharedMaterial is recoloured; changing a shared material affects
		// every renderer that uses it.
		_sampleTile = transform.GetComponentInChildren<WaterTile>();

		// Listen for clock
		Game.Session.Clock.MinuteTickEvent += OnClockMinuteTick;
		OnClockMinuteTick();
	}


	void Update()
	{
		// Refresh on fist update
		if (!_initialUpdate)
		{
			_initialUpdate = true;
			// Repeats the tint copy on the first Update, after the Start calls of other objects in
			// the scene have run.
			OnClockMinuteTick();
		}
	}


	void OnClockMinuteTick()
	{
		// Exit if no sample tile
		if (_sampleTile == null || _sampleTile.spriteRenderer.sharedMaterial == null)
		{
			return;
		}

		// Match color to daytime tint
		_sampleTile.spriteRenderer.sharedMaterial.SetColor("_Color", Game.Session.World.current.worldInfoDefinition.tintMaterial.GetColor("_Color"));
	}
	

	void OnDestroy()
	{
		// Detaches from the session clock so ticks stop reaching this component.
		Game.Session.Clock.MinuteTickEvent -= OnClockMinuteTick;
	}
}
