/*
 * Drives a casket that opens once. In playerData, state 0 shows the closed lid and allows
 * interaction, and state 1 shows the two open lid halves with their colliders enabled. Interacting
 * marks the casket open and starts openCutscene. The registered open_tomb action plays the break
 * animation and the doll rising out, and swaps the lid visuals partway through.
 */
using UnityEngine;
using DG.Tweening;

public class TombCasketWB : WorldBehavior
{
	private const string ACTION_NAME_OPEN_TOMB = "open_tomb";



	public WorldObject lidClosed;
	public WorldObject lidOpenLeft;
	public WorldObject lidOpenRight;
	public Collider2D lidOpenColliderLeft;
	public Collider2D lidOpenColliderRight;
	public WorldObject doll;
	public ParticleEmitter2D smokeEmitter;
	public Cutscene openCutscene;
	public AudioClipVolPit sfxBreak;

	private Sequence _openSequence;



	protected override void OnStart()
	{
		actionList.Add(ACTION_NAME_OPEN_TOMB, OpenTomb);
		Refresh();
	}



	private void Refresh()
	{
		// States other than 0 and 1 leave the visuals as they are.
		switch(worldObject.playerData.state)
		{
			case 0:
				canInteract = true;
				lidClosed.spriteRenderer.color = lidClosed.spriteRenderer.color.ColorAlpha(1.0f);
				lidOpenLeft.spriteRenderer.color = lidOpenLeft.spriteRenderer.color.ColorAlpha(0.0f);
				lidOpenRight.spriteRenderer.color = lidOpenRight.spriteRenderer.color.ColorAlpha(0.0f);
				lidOpenColliderLeft.enabled = false;
				lidOpenColliderRight.enabled = false;
			break;
			case 1:
				canInteract = false;
				lidClosed.spriteRenderer.color = lidClosed.spriteRenderer.color.ColorAlpha(0.0f);
				lidOpenLeft.spriteRenderer.color = lidOpenLeft.spriteRenderer.color.ColorAlpha(1.0f);
				lidOpenRight.spriteRenderer.color = lidOpenRight.spriteRenderer.color.ColorAlpha(1.0f);
				// Each collider is enabled only while its open lid half is visible.
				lidOpenColliderLeft.enabled = true;
				lidOpenColliderRight.enabled = true;
			break;
		}
	}



	protected override void OnCharacterInteract(Character character)
	{
		if(worldObject.playerData.state > 0)
		{
			return;
		}


		// The state is saved as open before the cutscene runs, so a later Refresh shows the open
		// lid even if the animation never played.
		worldObject.playerData.UpdateState(1, transform.position);
		canInteract = false;
		character.FaceTowards(transform.position, true, true, -1.0f, -1.0f, false);
		Game.Session.Cutscenes.StartCutscene(openCutscene);
	}



	private void OpenTomb()
	{
		TweenUtils.KillSequence(_openSequence, false, true);
		// Timeline: break sound at 0.05 s, squash to 0.9×1.2 over 0.25–1.0 s, back to normal by
		// 1.25 s, smoke at 1.0 s, lid swap through Refresh at 1.175 s, then the doll fades in and
		// rises to local y 1 from 2.25 s with the collect sound, and fades out over 4.25–4.75 s.
		_openSequence = DOTween.Sequence().OnComplete(OpenAnimationComplete);
		_openSequence.Insert(0.25f, transform.DOScale(new Vector3(0.9f, 1.2f, 1.0f), 0.75f).SetEase(Ease.OutCubic));
		_openSequence.Insert(1.0f, transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack));
		_openSequence.Insert(2.25f, doll.spriteRenderer.DOFade(1.0f, 0.1f).SetEase(Ease.Linear));
		_openSequence.Insert(2.25f, doll.transform.DOLocalMoveY(1.0f, 1.0f, false).SetEase(Ease.OutSine));
		_openSequence.Insert(4.25f, doll.spriteRenderer.DOFade(0.0f, 0.5f).SetEase(Ease.Linear));
		_openSequence.InsertCallback(1.0f, InitSmokeEmitter);
		_openSequence.InsertCallback(1.175f, Refresh);
		_openSequence.InsertCallback(0.05f, PlayBreakSound);
		_openSequence.InsertCallback(2.25f, PlayItemCollectSound);
		// executingAction is cleared at 2.25 s, before the doll finishes, and OnComplete clears it
		// again at the end.
		_openSequence.InsertCallback(2.25f, OpenAnimationComplete);
		_openSequence.Play();
	}



	private void InitSmokeEmitter()
	{
		smokeEmitter.Init(false);
	}



	private void OpenAnimationComplete()
	{
		executingAction = false;
	}



	protected override void Destructor()
	{
		TweenUtils.KillSequence(_openSequence, false, true);
	}



	private void PlayBreakSound()
	{
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxBreak, false);
	}



	private void PlayItemCollectSound()
	{
		Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxItemCollect, false);
	}
}
