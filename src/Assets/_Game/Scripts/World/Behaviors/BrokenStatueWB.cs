/*
 * Shows a statue sprite picked by the saved state index, and moves it one step toward completion
 * each time the linked item recipient reports received items. Each step saves the new state, swaps
 * the sprite with a squash-and-stretch tween and plays two sounds. When the state reaches the last
 * sprite index, the scene flag is set, interaction is disabled and the solved cutscene starts.
 * OnStart subscribes to the recipient only while the flag is unset, and Destructor kills the tween
 * and unsubscribes.
 */
using UnityEngine;
using DG.Tweening;

public class BrokenStatueWB : WorldBehavior
{
	// Constants -------------------------------------
	private const string GRAB_ANIM_TRIGGER = "grab";

	// Public props --------------------------------------
	public ItemRecipientWB itemRecipient;
	public Sprite[] statueSprites;
	public float animFactor;
	public string sceneFlag;
	public Cutscene solvedCutscene;
	public AudioClipVolPit sfxPlace;

	// Private props ---------------------------------
	private Sequence _placeSequence;

	// Init -------------------------------------------
	protected override void OnStart()
	{
		// Sprite is synced to the saved state before any flag checks, so a reloaded scene shows
		// the right stage at once.
		this.Refresh();

		// Is there an item to show?
		if(!Game.Session.Logic.IsConditionListMet(this.itemRecipient.conditions))
		{
			// No item, so no alt interaction
			this.worldObject.altInteractionName = string.Empty;
		}

		// Done?
		if(Game.Session.Player.IsSceneFlagSet(null, this.sceneFlag))
		{
			this.canInteract = false;
		}
		else
		{
			this.itemRecipient.ItemsReceivedEvent += OnItemsReceived;
		}
	}

	// Refresh -------------------------------------------
	public void Refresh(bool animate=false)
	{
		// State is used directly as an index, so it must stay within 0..statueSprites.Length-1.
		this.worldObject.spriteRenderer.sprite = this.statueSprites[this.worldObject.playerData.state];

		if(animate)
		{
			TweenUtils.KillSequence(_placeSequence);
			
			_placeSequence = DOTween.Sequence();
			// Squash first: with animFactor 0.2 the scale goes to 1.2 wide by 0.9 tall times
			// origScale, then 0.95 by 1.1, then back to origScale, at 0.15s per step.
			_placeSequence.Insert(0f, this.transform.DOScale(Vector3.Scale(new Vector3(1f+animFactor, 1f-animFactor*0.5f, 1f), this.origScale), 0.15f).SetEase(Ease.OutSine));
			_placeSequence.Insert(0.15f, this.transform.DOScale(Vector3.Scale(new Vector3(1f-animFactor*0.25f, 1f+animFactor*0.5f, 1f), this.origScale), 0.15f).SetEase(Ease.InOutSine));
			_placeSequence.Insert(0.3f, this.transform.DOScale(Vector3.Scale(Vector3.one, this.origScale), 0.15f).SetEase(Ease.InSine));
			
			_placeSequence.Play();
		}	
	}

	private void OnItemsReceived()
	{
		// Deliveries that arrive after the puzzle is solved are ignored, so the state never passes
		// the last sprite.
		if(Game.Session.Player.IsSceneFlagSet(null, this.sceneFlag))
		{
			return;
		}

		// State is advanced before Refresh so the new stage's sprite is the one shown.
		this.worldObject.playerData.UpdateState(this.worldObject.playerData.state+1, this.transform.position);
		this.Refresh(true);

		// With 4 sprites the puzzle is solved when the state reaches 3.
		if(this.worldObject.playerData.state>=this.statueSprites.Length-1)
		{
			this.canInteract = false;
			Game.Session.Player.SetSceneFlag(null, this.sceneFlag);
			Game.Session.Cutscenes.StartCutscene(this.solvedCutscene);
		}
		
		Game.Session.Audio.Play(AudioCategory.SOUND, this.sfxPlace);
		Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxItemPlace);
	}

	protected override void Destructor()
	{
		TweenUtils.KillSequence(_placeSequence);
		// Removing a handler that was never added does nothing, so this is fine even when OnStart
		// skipped the subscription.
		itemRecipient.ItemsReceivedEvent -= OnItemsReceived;
	}
}
