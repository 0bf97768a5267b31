/*
 * Loops a TileMap's alpha up from minAlpha to maxAlpha and back down, each half taking half of
 * pulseDuration. It tweens TileMap.alpha, which the map writes to its tiles only while its
 * animates flag is set. The looping sequence is killed in OnDestroy.
 */
using UnityEngine;
using DG.Tweening;

public class FadePulseTileMapFX: MonoBehaviour
{
	public float pulseDuration; // length of the cycle
	public float minAlpha; // cycled minimum
	public float maxAlpha; // cycled maximum
	public Ease inEase;
	public Ease outEase;

	private TileMap _tileMap;

	private Sequence _pulseSequence;
	public Sequence pulseSequence { get { return _pulseSequence; } }

	private void Start()
	{
		_tileMap = GetComponent<TileMap>();

		_tileMap.alpha = minAlpha;

		_pulseSequence = DOTween.Sequence().SetLoops(-1, LoopType.Restart);
		_pulseSequence.Insert(0, DOTween.To(()=> _tileMap.alpha, x=> _tileMap.alpha = x, maxAlpha, pulseDuration * 0.5f).SetEase(inEase));
		_pulseSequence.Insert(pulseDuration * 0.5f, DOTween.To(()=> _tileMap.alpha, x=> _tileMap.alpha = x, minAlpha, pulseDuration * 0.5f).SetEase(outEase));
		_pulseSequence.Play();
	}

	private void OnDestroy()
	{
		TweenUtils.KillSequence(_pulseSequence);
	}
}
