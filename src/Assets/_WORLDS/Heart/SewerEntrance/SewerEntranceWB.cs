/*
 * Runs a sewer cover that is closed in saved state 0 and slid open in state 1. Colliders and
 * interaction follow the state. The "open_cover" action saves state 1, makes openColliders solid
 * and enables interaction at once. It then plays a flip-and-slide tween with the cover drawn on
 * the WorldOver layer until completion moves it to WorldUnder and clears executingAction. The
 * first Update call sets a fixed tilt once if the cover is already open.
 */
using UnityEngine;
using DG.Tweening;

public class SewerEntranceWB : WorldBehavior
{
	//. Const
	private const string ACTION_NAME_OPEN_COVER = "open_cover";
	private const float COVER_OPEN_X_POS = 0.835f;
	private const float COVER_OPEN_SHADOW_ALPHA = 0.45f;

	//. Public
	public WorldObject cover;
	public WorldObject coverShadow;
	public UnityEngine.Collider2D[] openColliders;

	public AudioClipVolPit sfxOpen;

	//. Private
	private bool _updateChecked;
	private DG.Tweening.Sequence _openSequence;

	//=============================================================================================
	//.
	//=============================================================================================
	protected override void OnStart()
	{
		actionList.Add(ACTION_NAME_OPEN_COVER, OpenCover);

		switch(worldObject.playerData.state)
		{
			case 0:
				canInteract = false;
				for (var j = 0; j < openColliders.Length; j++)
				{
					// While closed, these colliders are triggers and do not block movement.
					// OpenCover makes them solid.
					openColliders[j].isTrigger = true;
				}				
				break;
			case 1:
				canInteract = true;
				// Jumps straight to the open X position and shadow alpha that the tween would
				// reach, keeping the current Y.
				cover.transform.localPosition = new Vector3(COVER_OPEN_X_POS, cover.transform.localPosition.y, 0f);
				coverShadow.spriteRenderer.color = ColorUtils.ColorAlpha(coverShadow.spriteRenderer.color, COVER_OPEN_SHADOW_ALPHA);
				break;
		}
	}

	//=============================================================================================
	//.
	//=============================================================================================
	private void Update()
	{
		// The flag makes the rest of this method run on the first Update call only.
		if (_updateChecked) return;
		_updateChecked = true;

		if (worldObject.playerData.state != 0)
		{
			// Sets a world-space rotation of -10 degrees about Y. This matches where the opening
			// spin of -730 degrees comes to rest.
			cover.transform.eulerAngles = new Vector3(0f, -10f, 0f);
		}
	}

	//=============================================================================================
	//.
	//=============================================================================================
	private void OpenCover()
	{
		// Once the cover is open, the action does nothing.
		if (worldObject.playerData.state != 0) return;

		worldObject.playerData.UpdateState(1, transform.position);
		canInteract = true;
		for (var j = 0; j < openColliders.Length; j++)
		{
			openColliders[j].isTrigger = false;
		}

		TweenUtils.KillSequence(_openSequence);
		
		// The cover and its shadow are drawn over the world while the cover is in the air.
		// Completion returns them to WorldUnder.
		cover.spriteRenderer.sortingLayerName = "WorldOver";
		coverShadow.spriteRenderer.sortingLayerName = "WorldOver";
		
		_openSequence = DG.Tweening.DOTween.Sequence().OnComplete(OpenCoverAnimationComplete);
		// The cover lifts to z -1 by 0.3s. It spins -730 degrees about Y (two turns plus 10
		// degrees) while sliding to the open X until 1.1s. It drops back to z 0 with a bounce from
		// 0.9s to 1.1s. The shadow reaches its alpha at 0.6s.
		_openSequence.Insert(0.1f, cover.transform.DOLocalMoveZ(-1f, 0.2f).SetEase(DG.Tweening.Ease.OutSine));
		_openSequence.Insert(0.9f, cover.transform.DOLocalMoveZ(0f, 0.2f).SetEase(DG.Tweening.Ease.OutBounce));
		_openSequence.Insert(0.1f, cover.transform.DOLocalRotate(new Vector3(0f, -730f, 0f), 1f, DG.Tweening.RotateMode.LocalAxisAdd).SetEase(DG.Tweening.Ease.OutSine));
		_openSequence.Insert(0.1f, cover.transform.DOLocalMoveX(COVER_OPEN_X_POS, 1f).SetEase(DG.Tweening.Ease.InSine));
		_openSequence.Insert(0.1f, coverShadow.spriteRenderer.DOFade(SewerEntranceWB.COVER_OPEN_SHADOW_ALPHA, 0.5f).SetEase(DG.Tweening.Ease.Linear));
		_openSequence.Play();
		
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxOpen);
	}

	//=============================================================================================
	//.
	//=============================================================================================
	private void OpenCoverAnimationComplete()
	{
		cover.spriteRenderer.sortingLayerName = "WorldUnder";
		coverShadow.spriteRenderer.sortingLayerName = "WorldUnder";
		
		executingAction = false;
	}

	//.	Clean Up	=========================================================================


	//------------------
	protected override void Destructor()
	{
		TweenUtils.KillSequence(_openSequence);
	}
}
