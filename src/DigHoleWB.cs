/*
 * Shows a dug hole on the WorldUnder2 sorting layer, popping it in unless it already existed, and
 * fading it out before destroying it when Vanish is called.
 */
using UnityEngine;
using DG.Tweening;

public class DigHoleWB : WorldBehavior
{
	public bool preexisting;

	private Vector3 _origScale;

	private Sequence _holeSequence;


	protected override void OnStart()
	{
		_origScale = transform.localScale;

		worldObject.spriteRenderer.sortingLayerName = "WorldUnder2";

		if (!preexisting)
		{
			// Apply pop-off effect
			transform.localScale = _origScale*0.1f;
			worldObject.spriteRenderer.color = ColorUtils.ColorAlpha(worldObject.spriteRenderer.color, 0);
			
			TweenUtils.KillSequence(_holeSequence);
			_holeSequence = DOTween.Sequence();

			_holeSequence
				.Insert(0, transform.DOScale(_origScale, 0.2f).SetEase(Ease.Linear))
				.Insert(0, worldObject.spriteRenderer.DOColor(ColorUtils.ColorAlpha(worldObject.spriteRenderer.color, worldObject.defaultAlpha), 0.2f).SetEase(Ease.Linear))
			;

			_holeSequence.Play();
		}
	}

	public void Vanish()
	{
		// Killing first means a Vanish during the pop-in replaces it; the object is destroyed once
		// the 0.5s fade finishes.
		TweenUtils.KillSequence(_holeSequence);
		_holeSequence = DOTween.Sequence().OnComplete(OnVanishComplete);

		// Apply vanish effect
		_holeSequence
			.Insert(0, worldObject.spriteRenderer.DOColor(ColorUtils.ColorAlpha(worldObject.spriteRenderer.color, 0), 0.5f).SetEase(Ease.Linear))
		;

		_holeSequence.Play();
	}

	private void OnVanishComplete()
	{ 
		Destroy(gameObject);
	}

	protected override void Destructor()
	{
		TweenUtils.KillSequence(_holeSequence);
	}
}
