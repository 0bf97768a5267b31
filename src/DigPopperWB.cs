/*
 * Knocks an object off its spot when PopOff is called: it hops away from the given character in an
 * arc while tilting and fading, its shadow is left on the ground and faded out, and both are
 * destroyed when the sequence completes.
 */
using UnityEngine;
using DG.Tweening;

public class DigPopperWB : WorldBehavior
{
	public WorldObject shadow;

	private Sequence _popOffSequence;


	public void PopOff(Character character)
	{
		if (!worldObject.canInteract) return;

		canInteract = false;

		if (shadow != null)
		{
			// Detached so the shadow stays on the ground while the object hops.
			shadow.DetachFromParent();
		}

		worldObject.sortOrderLocked = true;

		// Direction is away from the character: a character at x=5 with the object at x=3 gives
		// dir -1, so it flies left and tilts by +10 to +30 degrees.
		int dir = 1;
		if (character.transform.position.x > transform.position.x) dir = -1;

		// The offset is in the object's local space: 0.5 to 1 units sideways and 1 up.
		Vector3 endPos = transform.position + transform.TransformVector(new Vector3(Random.Range(0.5f, 1f)*dir, 1, 0));
		Vector3 endRot = new Vector3(transform.localRotation.eulerAngles.x, transform.localRotation.eulerAngles.y, Random.Range(-10f, -30f)*dir);

		TweenUtils.KillSequence(_popOffSequence);
		// Y and Z rise with OutSine for 0.375s, then fall back to the starting values read when
		// the sequence is built, while X moves linearly for the full 0.75s; the fade runs from
		// 0.35s to 0.7s.
		_popOffSequence = DOTween.Sequence().OnComplete(OnPopOffComplete);

		// Apply pop-off effect
		_popOffSequence
			.Insert(0, transform.DOMoveX(endPos.x, 0.75f).SetEase(Ease.Linear))
			.Insert(0, transform.DOMoveY(endPos.y, 0.375f).SetEase(Ease.OutSine))
			.Insert(0.375f, transform.DOMoveY(transform.position.y, 0.375f).SetEase(Ease.InSine))
			.Insert(0, transform.DOMoveZ(endPos.z, 0.375f).SetEase(Ease.OutSine))
			.Insert(0.375f, transform.DOMoveZ(transform.position.z, 0.375f).SetEase(Ease.InSine))
			.Insert(0, transform.DOLocalRotate(endRot, 0.75f, RotateMode.Fast).SetEase(Ease.Linear))
			.Insert(0.35f, worldObject.spriteRenderer.DOColor(ColorUtils.ColorAlpha(worldObject.spriteRenderer.color, 0), 0.35f).SetEase(Ease.Linear))
		;

		if (shadow != null)
		{
			_popOffSequence.Insert(0, shadow.spriteRenderer.DOColor(ColorUtils.ColorAlpha(shadow.spriteRenderer.color, 0), 0.25f).SetEase(Ease.Linear));
		}

		_popOffSequence.Play();
	}

	private void OnPopOffComplete()
	{ 
		if (shadow != null) Destroy(shadow.gameObject);
		Destroy(gameObject);
	}

	protected override void Destructor()
	{
		TweenUtils.KillSequence(_popOffSequence);
	}
}
