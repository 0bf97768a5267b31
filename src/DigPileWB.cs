/*
 * Animates a dirt pile: it always pops in at start, and Vanish fades and flattens it before
 * destroying the object.
 */
using UnityEngine;
using DG.Tweening;

public class DigPileWB : WorldBehavior
{
	public DigHoleWB digHolePrefab;
	public ParticleEmitter2D digEmitterPrefab;

	private Vector3 _origScale;

	private Sequence _pileSequence;


	protected override void OnStart()
	{
		_origScale = transform.localScale;

		// Apply pop-off effect
		transform.localScale = _origScale*0.25f;
		worldObject.spriteRenderer.color = ColorUtils.ColorAlpha(worldObject.spriteRenderer.color, 0);

		TweenUtils.KillSequence(_pileSequence);
		_pileSequence = DOTween.Sequence();

		_pileSequence
			.Insert(0, transform.DOScale(_origScale, 0.1f).SetEase(Ease.Linear))
			.Insert(0, worldObject.spriteRenderer.DOColor(ColorUtils.ColorAlpha(worldObject.spriteRenderer.color, worldObject.defaultAlpha), 0.1f).SetEase(Ease.Linear))
		;

		_pileSequence.Play();
	}

	public void Vanish()
	{
		TweenUtils.KillSequence(_pileSequence);
		// The pop-in is killed first; then, after a 0.05s delay, the pile fades and squashes over
		// 0.2s to 75% width and 25% height, so it sinks flat before being destroyed.
		_pileSequence = DOTween.Sequence().OnComplete(OnVanishComplete);

		// Apply vanish effect
		_pileSequence
			.Insert(0.05f, worldObject.spriteRenderer.DOColor(ColorUtils.ColorAlpha(worldObject.spriteRenderer.color, 0), 0.2f).SetEase(Ease.Linear))
			.Insert(0.05f, transform.DOScale(new Vector3(_origScale.x*0.75f, _origScale.y*0.25f, _origScale.z), 0.2f).SetEase(Ease.Linear))
		;

		_pileSequence.Play();
	}

	private void OnVanishComplete()
	{ 
		Destroy(gameObject);
	}

	protected override void Destructor()
	{
		TweenUtils.KillSequence(_pileSequence);
	}
}
