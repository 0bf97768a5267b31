/*
 * Drives an orb pedestal through playerData.state: 0 means empty, 1 means an orb is placed, and 2
 * shows the orb with interaction turned off. OnStart saves the display name and orb position, then
 * starts an endless hover tween. It then promotes state 0 to 1 for pedestals that start with an
 * orb and applies the state visuals through Refresh. Receiving an item while empty moves the
 * pedestal to state 1 and raises OrbChangedEvent. Blink pulses the inner sprite and the glow only
 * in state 1.
 */
using DG.Tweening;
using UnityEngine;

public class BlinkOrbPedestalWB : WorldBehavior {

	//----------------------------------------------
	// Attributes
	//----------------------------------------------
	
	public ItemRecipientWB itemRecipient;
	public WorldObject orb;
	public WorldObject orbInner;
	public WorldObject orbGlow;
	public ParticleEmitter2D orbEmitter;
	public bool hasOrbByDefault;
	public AudioClipVolPit sfxPlaceOrb;
	public SoundEmitter soundEmitterGlow;
	private Sequence _hoverSequence;
	private Sequence _blinkSequence;
	/// <summary>
	/// Saved so state 0 can restore the name after state 1 has replaced it with "Glass Orb".
	/// </summary>
	private string _origDisplayName;
	/// <summary>
	/// Base for the hover: the orb moves between this y and y + 0.125.
	/// </summary>
	private Vector3 _orbOrigPos;
	
	
	//----------------------------------------------
	// Core
	//----------------------------------------------

	public delegate void BlinkOrbPedestalWBDelegate(BlinkOrbPedestalWB blinkOrbPedestal);
	/// <summary>
	/// Raised only from OnItemsReceived, after the state has changed to 1.
	/// </summary>
	public event BlinkOrbPedestalWBDelegate OrbChangedEvent;

	protected override void OnStart() {
		_origDisplayName = worldObject.displayName;
		_orbOrigPos = orb.transform.localPosition;
		
		// Setup hover animation
		_hoverSequence = DOTween.Sequence().SetLoops(-1, LoopType.Restart);
		_hoverSequence.Insert(0.0f, orb.transform.DOLocalMoveY(_orbOrigPos.y + 0.125f, 2.0f).SetEase(Ease.InOutSine));
		_hoverSequence.Insert(2.0f, orb.transform.DOLocalMoveY(_orbOrigPos.y, 2.0f).SetEase(Ease.InOutSine));
		// Starts each pedestal at a random point in the 4 s loop, e.g. 3.0 s means it is halfway
		// down, so pedestals don't hover in step.
		_hoverSequence.Goto(Random.Range(0.0f, 4.0f), true);
		
		// Only promotes state 0, so a saved state 1 or 2 is kept.
		if (worldObject.playerData.state == 0 && hasOrbByDefault) worldObject.playerData.state = 1;
		Refresh();
		
		itemRecipient.ItemsReceivedEvent += OnItemsReceived;
	}
	
	/// <summary>
	/// animate only adds the particle burst when the state is 1.
	/// </summary>
	public void Refresh(bool animate=false) {
		switch (worldObject.playerData.state) {
			case 0:
				orb.spriteRenderer.color = orb.spriteRenderer.color.ColorAlpha(0);
				worldObject.displayName = _origDisplayName;
				break;
				
			case 1:
				orb.spriteRenderer.color = orb.spriteRenderer.color.ColorAlpha(1);
				if (animate) orbEmitter.Init(false);
				worldObject.displayName = "Glass Orb";
				worldObject.interactionName = null;
				worldObject.altInteractionName = null;
				break;
				
			case 2:
				orb.spriteRenderer.color = orb.spriteRenderer.color.ColorAlpha(1);
				// State 2 leaves the display and interaction names as they were and only turns off
				// interaction.
				canInteract = false;
				break;
		}
	}
	
	private void OnItemsReceived() {
		// Ignores deliveries to a pedestal that already holds an orb.
		if (worldObject.playerData.state != 0) return;
		
		worldObject.playerData.UpdateState(1);
		Refresh(true);
		if (OrbChangedEvent != null) OrbChangedEvent(this);
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxPlaceOrb, false);
	}
	
	
	//----------------------------------------------
	// Effects
	//----------------------------------------------
	
	public void Blink() {
		if (worldObject.playerData.state != 1) return;
		
		// Create sequence
		TweenUtils.KillSequence(_blinkSequence, false, true);
		_blinkSequence = DOTween.Sequence();
		_blinkSequence.Insert(0.0f, orbInner.spriteRenderer.DOFade(1, 0.5f).SetEase(Ease.OutSine));
		_blinkSequence.Insert(0.5f, orbInner.spriteRenderer.DOFade(0, 0.5f).SetEase(Ease.InSine));
		// Glow peaks at alpha 0.25 while the inner sprite reaches 1; each pulse lasts 1 s in
		// total.
		_blinkSequence.Insert(0.0f, orbGlow.spriteRenderer.DOFade(0.25f, 0.5f).SetEase(Ease.OutSine));
		_blinkSequence.Insert(0.5f, orbGlow.spriteRenderer.DOFade(0, 0.5f).SetEase(Ease.InSine));
		_blinkSequence.Play();
		
		soundEmitterGlow.EmitSound();
	}
	
	
	//----------------------------------------------
	// Destructor
	//----------------------------------------------
	
	protected override void Destructor() {
		// The hover loops forever, so it has to be killed here.
		TweenUtils.KillSequence(_hoverSequence, false, true);
		TweenUtils.KillSequence(_blinkSequence, false, true);
		
		itemRecipient.ItemsReceivedEvent -= OnItemsReceived;
	}
}
