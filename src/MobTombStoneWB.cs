/*
 * Runs a tombstone that opens when a dialog's option choices match a set order. CheckPassword runs
 * the success or failure cutscene branch, and OpenTombAnimation saves state 1 and slides the stone
 * from Y 3.75 up to 5.11. On load, state 1 puts the stone straight into its open pose with the
 * stairs and waypoint shown.
 */
using UnityEngine;
using DG.Tweening;

public class MobTombStoneWB : WorldBehavior {
	const string SCENE_FLAG_MOB_TOMB_OPENED = "mob_tomb_opened";
	const string ACTION_NAME_CHECK_PASSWORD = "check_password";
	const string ACTION_NAME_OPEN_TOMB = "open_tomb";

	public Waypoint waypoint;
	public WorldObject groundStairs;
	public WorldObject dragDirt;
	public ParticleEmitter2D dustEmitter;

	public int[] dialogSelectionOrder;
	public Cutscene failureCutscene;
	public Cutscene successCutscene;

	public AudioClipVolPit sfxSlideOpen;

	Sequence _openSequence;

	public bool isSolved { get { return worldObject.playerData.state == 1; } }

	protected override void OnStart() {
		actionList.Add(ACTION_NAME_CHECK_PASSWORD, CheckPassword);	
		actionList.Add(ACTION_NAME_OPEN_TOMB, OpenTombAnimation);

		if (!isSolved) {
			canInteract = true;
			waypoint.gameObject.SetActive(false);
			groundStairs.gameObject.SetActive(false);
			dragDirt.gameObject.SetActive(false);

			// 3.75 is the closed Y, the same value the drag dirt starts from when the tomb opens.
			transform.position = new Vector3(transform.position.x, 3.75f, 0);
		}
		else {
			canInteract = false;
			transform.position = new Vector3(transform.position.x, 5.11f, 0);
		}
	}

	void CheckPassword() {
		bool isCorrect = true;

		// Every selection must match in count and order. With dialogSelectionOrder {2,0,1}, the
		// choices 2, 0, 1 pass, while 2, 0 fail on count alone.
		if (Game.Session.Cutscenes.optionSelections.Count != dialogSelectionOrder.Length) {
			isCorrect = false;
		}
		else {
			for (int i = 0; i < Game.Session.Cutscenes.optionSelections.Count; i++) {
				if (Game.Session.Cutscenes.optionSelections[i] != dialogSelectionOrder[i]) {
					isCorrect = false;
					break;
				}				
			}
		}

		if (isCorrect) {
			Game.Session.Cutscenes.StartBranch(successCutscene);
		}
		else {  
			Game.Session.Cutscenes.StartBranch(failureCutscene);
		}

		// Unlike the tweened actions, this one ends at once, after the branch has been started.
		executingAction = false;
	}

	void OpenTombAnimation() {
		// Set the current state to opened, NOT as "Interacted" (interacted is the WorldObject version)
		TweenUtils.KillSequence(_openSequence);
		// Saves the scene flag and state 1 before any tween runs, so the tomb counts as open even
		// if the animation is interrupted.
		Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_MOB_TOMB_OPENED);
		worldObject.playerData.UpdateState(1, transform.position);

		canInteract = false;

		waypoint.gameObject.SetActive(true);
		groundStairs.gameObject.SetActive(true);
		dragDirt.gameObject.SetActive(true);	
		
		// The dirt starts at the stone's closed height with zero Y scale, then grows as the stone
		// slides up.
		dragDirt.transform.position = new Vector3(dragDirt.transform.position.x, 3.75f, 0);
		dragDirt.transform.localScale = new Vector3(1.0f, 0.0f, 1.0f);

		dustEmitter.Init(false);

		_openSequence = DOTween.Sequence()
			.OnComplete(OpenHoleAnimationComplete);
		_openSequence.Insert(0.0f, transform.DOLocalMoveY(5.11f, 5.0f).SetEase(Ease.InOutSine));
		// Stone and dirt run over the same 5 seconds with the same ease, so they move together.
		_openSequence.Insert(0.0f, dragDirt.transform.DOLocalMoveY(4.521f, 5.0f).SetEase(Ease.InOutSine));
		_openSequence.Insert(0.0f, dragDirt.transform.DOScaleY(1.0f, 5.0f).SetEase(Ease.InOutSine));
		// The dust stops at 4.5 seconds, half a second before the slide ends, so it can settle by
		// the end.
		_openSequence.InsertCallback(4.5f, StopDustEmitter);

		_openSequence.Play();
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxSlideOpen);
	}

	public void StopDustEmitter() {
		dustEmitter.Stop();
	}

	void OpenHoleAnimationComplete() {
		executingAction = false;
	}

	protected override void Destructor() {
		// Kills the slide so its callbacks, including StopDustEmitter, won't run after teardown.
		TweenUtils.KillSequence(_openSequence);
	}
}
