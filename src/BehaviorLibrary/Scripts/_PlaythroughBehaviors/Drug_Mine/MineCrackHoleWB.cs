/*
 * Turns a crack in the mine into an open hole once the linked DigZone is dug. In state 0 the
 * object sits on the diggable physics layer and waits for the dig event; digging saves state 1 and
 * fades the hole and darkness in over 0.2 s, after which it moves to the default layer and becomes
 * interactable. A reload in state 1 applies those end values directly without animating.
 */
using DG.Tweening;
public class MineCrackHoleWB : WorldBehavior
{
	public WorldObject crack;
	public WorldObject hole;
	public WorldObject darkness;
	public DigZone digZone;
	
	private Sequence _holeSequence;
	
	
	// ----------------------------------------------
	// Init
	// ----------------------------------------------
	protected override void OnStart()
	{
		switch (worldObject.playerData.state)
		{
			// Inactive.
			case 0:
				// Only an undug crack listens for digging; a saved state 1 never subscribes.
				digZone.DigZoneDugEvent += OnDigZoneDug;
				gameObject.layer = World.DIGABLE_PHYS_LAYER;
				canInteract = false;
				break;
			
			// Active.
			case 1:
				crack.transform.localScale = new UnityEngine.Vector3(0.8f, 0.8f, 1f);
				hole.transform.localScale = UnityEngine.Vector3.one;
				hole.spriteRenderer.color = ColorUtils.ColorAlpha(hole.spriteRenderer.color, 1f);
				darkness.spriteRenderer.color = ColorUtils.ColorAlpha(darkness.spriteRenderer.color, 1f);
				gameObject.layer = World.DEFAULT_PHYS_LAYER;
				canInteract = true;
				break;
		}
	}
	
	private void OnDigZoneDug(DigZone digZone)
	{
		// Uses the event's DigZone parameter, which hides the field of the same name;
		// unsubscribing makes this run once.
		digZone.DigZoneDugEvent -= OnDigZoneDug;
		// Saved before the animation, so the hole stays open after a reload even if the tween
		// never finishes.
		worldObject.playerData.UpdateState(1, transform.position);
		
		TweenUtils.KillSequence(_holeSequence, false, true);
		
		_holeSequence = DOTween.Sequence().OnComplete(OnHoleAnimationComplete);
		// All four tweens start at 0 and last 0.2 s, reaching the same values that OnStart sets
		// for state 1.
		_holeSequence.Insert(0f, crack.transform.DOScale(new UnityEngine.Vector3(0.8f, 0.8f, 1f), 0.2f).SetEase(Ease.Linear));
		_holeSequence.Insert(0f, hole.transform.DOScale(1f, 0.2f).SetEase(Ease.Linear));
		_holeSequence.Insert(0f, hole.spriteRenderer.DOColor(ColorUtils.ColorAlpha(hole.spriteRenderer.color, 1f), 0.2f).SetEase(Ease.Linear));
		_holeSequence.Insert(0f, darkness.spriteRenderer.DOColor(ColorUtils.ColorAlpha(darkness.spriteRenderer.color, 1f), 0.2f).SetEase(Ease.Linear));
		_holeSequence.Play();
	}
	
	private void OnHoleAnimationComplete()
	{
		// Layer and interaction change only after the fade, so the hole cannot be used while it is
		// still appearing.
		gameObject.layer = World.DEFAULT_PHYS_LAYER;
		canInteract = true;
	}
	
	protected override void Destructor()
	{
		TweenUtils.KillSequence(_holeSequence, false, true);
		// Removing a handler that is not subscribed has no effect in C#, so this is correct in
		// either state.
		digZone.DigZoneDugEvent -= OnDigZoneDug;
	}
}
