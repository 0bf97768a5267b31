using UnityEngine;
using DG.Tweening;

/// <summary>
/// Fades the renderers up to maxAlpha, then pulses between maxAlpha and minAlpha until Deactivate
/// fades them to 0.
/// </summary>
public class FadePulseGroupFX: MonoBehaviour
{
	public SpriteRenderer[] spriteRenderers; // sprite colors we're applying the fx to

	public float pulseDuration; // length of the cycle (set to 0 for instant updates)
	public float minAlpha; // cycled minimum
	public float maxAlpha; // cycled maximum

	public bool autoActivate; // start running on the next start call

	private bool _active;

	private Sequence _pulseSequence;

	private void Start()
	{
		if (autoActivate)
		{
			Activate();
		}
	}

	public void Activate(float duration = 0)
	{
		// exit if we're active already
		if (_active)
		{
			return;
		}

		TweenUtils.KillSequence(_pulseSequence);

		// Zero or less falls back to half the pulse; pulseDuration 2 gives a 1 second fade-in.
		if (duration <= 0)
		{
			duration = pulseDuration * 0.5f;
		}

		// Completing the fade-in starts the looping pulse.
		_pulseSequence = DOTween.Sequence().OnComplete(OnActivateAnimationComplete);
		for (var i = 0; i < spriteRenderers.Length; i++)
		{
			_pulseSequence.Insert(0, ShortcutExtensions43.DOFade(spriteRenderers[i], maxAlpha, duration).SetEase(Ease.OutSine));
		}
		_pulseSequence.Play();

		_active = true;
	}

	private void OnActivateAnimationComplete()
	{
		TweenUtils.KillSequence(_pulseSequence);

		// Yoyo on a half-length tween makes one max-min-max cycle take pulseDuration.
		_pulseSequence = DOTween.Sequence().SetLoops(-1, LoopType.Yoyo);
		for (var i = 0; i < spriteRenderers.Length; i++)
		{
			_pulseSequence.Insert(0, ShortcutExtensions43.DOFade(spriteRenderers[i], minAlpha, pulseDuration * 0.5f).SetEase(Ease.InOutSine));
		}
		_pulseSequence.Play();
	}

	public void Deactivate(float duration = 0)
	{
		// exit if we're not active
		if (!_active)
		{
			return;
		}

		// Kills the fade-in or loop before fading out.
		TweenUtils.KillSequence(_pulseSequence);

		if (duration <= 0)
		{
			duration = pulseDuration * 0.5f;
		}

		_pulseSequence = DOTween.Sequence();
		for (var i = 0; i < spriteRenderers.Length; i++)
		{
			_pulseSequence.Insert(0, ShortcutExtensions43.DOFade(spriteRenderers[i], 0, duration).SetEase(Ease.InSine));
		}
		_pulseSequence.Play();

		// The flag drops at once, so Activate can restart during the fade-out.
		_active = false;
	}

	private void OnDestroy()
	{
		TweenUtils.KillSequence(_pulseSequence);
	}
}
