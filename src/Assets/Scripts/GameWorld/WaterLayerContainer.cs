using UnityEngine;
using DG.Tweening;


/// <summary>
/// Parent for one layer's tiles. When the layer is set to SCROLL, it moves all of its tiles
/// together in an endless loop.
/// </summary>
public class WaterLayerContainer : MonoBehaviour
{
	public WaterMap waterMap;
	public int waterLayerIndex;
	private Tweener _waterTweener;

	/// <summary>
	/// Must run before Start, because Start reads waterMap.waterLayers at waterLayerIndex.
	/// WaterMap.Rebuild calls this right after creating the object.
	/// </summary>
	public void Build(WaterMap map, int layerIndex)
	{
		waterMap = map;
		waterLayerIndex = layerIndex;
	}
	

	// Use this for initialization
	void Start()
	{	
		WaterMapLayer layerDef = waterMap.waterLayers[waterLayerIndex];
		switch (layerDef.animationType)
		{
			case WaterAnimationType.NONE:

				break;

			// The target is scrollX tile widths and scrollY tile heights away. Each restart of the
			// endless loop therefore lands on an identical tile pattern.
			case WaterAnimationType.SCROLL:
				// Add scroll offset so tiles start in varied position
				transform.localPosition += new Vector3(layerDef.scrollOffset.x, layerDef.scrollOffset.y, 0f);
			
				// Animate layer scroll
				_waterTweener = transform.DOLocalMove(transform.localPosition + new Vector3(layerDef.scrollX * waterMap.tileXOffset, layerDef.scrollY * waterMap.tileYOffset, 0f), layerDef.scrollDuration).SetEase(Ease.Linear).SetLoops(-1);
				break;
		}



	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

	/// <summary>
	/// The looping tween never completes on its own, so it is killed together with this object.
	/// </summary>
	void OnDestroy()
	{
		TweenUtils.KillTweener(_waterTweener);
	}
}
