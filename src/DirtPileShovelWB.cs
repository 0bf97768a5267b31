/*
 * When the linked shovel collectable is collected, the dirt pile stops colliding, then flattens
 * and fades out.
 */
using DG.Tweening;
using UnityEngine;

public class DirtPileShovelWB : WorldBehavior {
	public WorldObject shadow = null;
	public BoxCollider2D boxCollider = null;
	public CollectableWB shovelCollectable = null;
	
	private Sequence _pileSequence = null;
	
	
	//====================================================================================================
	// Behaviors
	//====================================================================================================
	protected override void OnStart() {
		shovelCollectable.CollectEvent += OnCollect;
	}
	
	private void OnCollect(bool characterIsPlayer) {
		// A disabled collider no longer blocks or detects anything.
		boxCollider.isTrigger = true;
		boxCollider.enabled = false;
		
		_pileSequence = DOTween.Sequence();
		// After 0.15 s the pile squashes to 0.75 by 0.25 over 0.3 s; from 0.3 s the pile and its
		// shadow fade out over 0.15 s, so both are gone at 0.45 s.
		_pileSequence.Insert(0.15f, transform.DOScale(new Vector3(0.75f, 0.25f, 1.0f), 0.3f).SetEase(Ease.Linear));
		_pileSequence.Insert(0.30f, worldObject.spriteRenderer.DOFade(0.0f, 0.15f).SetEase(Ease.Linear));
		_pileSequence.Insert(0.30f, shadow.spriteRenderer.DOFade(0.0f, 0.15f).SetEase(Ease.Linear));
		_pileSequence.Play();
	}
	
	protected override void Destructor() {
		TweenUtils.KillSequence(_pileSequence, false);
		
		shovelCollectable.CollectEvent -= OnCollect;
	}
}
