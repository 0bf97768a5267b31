/*
 * Runs an archway puzzle that opens a shrine door. Walk-under events from each archway are
 * recorded only once the start flag is set, and the last N archway indices are compared with
 * archwayOrderGoal. A match sets the end flag, saves state 1 and starts the opening cutscene,
 * which can call OpenDoorAnimation through the registered action. On load, state 1 puts the door
 * straight into its open pose and leaves the collectable available.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class FoxShrineWB : WorldBehavior {
	const string ACTION_NAME_OPEN_DOOR = "open_door";

	public WorldObject door;
	public WorldObject doorInner;
	public List<WalkUnderArchwayWB> archways = new List<WalkUnderArchwayWB>();
	public CollectableWB collectable;
	public int[] archwayOrderGoal;
	public string startGlobalFlag;
	public string endGlobalFlag;
	public Cutscene openCutscene;

	List<int> _archwayOrder = new List<int>();

	Vector3 _doorOrigPos;
	Vector3 _doorOrigScale;

	Sequence _openSequence;

	public bool isSolved { get { return worldObject.playerData.state == 1; } }

	protected override void OnStart() {
		// The closed pose is stored before it can change, so the open pose is always measured from
		// it.
		_doorOrigPos = door.transform.localPosition;
		_doorOrigScale = door.transform.localScale;
		actionList.Add(ACTION_NAME_OPEN_DOOR, OpenDoorAnimation);

		if (!isSolved) {
			if (collectable != null) {
				collectable.canInteract = false;
			}
		}
		// Set the door opened
		else {
			// The 0.405 drop and 0.6 Y scale match the end values tweened in OpenDoorAnimation.
			door.transform.localPosition = _doorOrigPos + (Vector3.down * 0.405f);
			door.transform.localScale = new Vector3(_doorOrigScale.x, 0.6f, _doorOrigScale.z);
			// no more interaction
			canInteract = false;
		}

		foreach (WalkUnderArchwayWB archway in archways) {
			archway.WalkedUnderEvent += OnArchwayWalkedUnder;
		}
	}

	void OnArchwayWalkedUnder(WalkUnderArchwayWB walkUnderArchway) {
		// Walks before the start flag is set, or after solving, are ignored and leave the recorded
		// order empty.
		if (isSolved || Game.Session.Player.GetGlobalFlag(startGlobalFlag) == GameFlag.VALUE_NOT_SET) {
			return;
		}

		// register any change in archway order
		_archwayOrder.Add(archways.IndexOf(walkUnderArchway));

		// add only what we need
		while (_archwayOrder.Count > archwayOrderGoal.Length) {
			// The list acts as a sliding window of the most recent walks. With the goal {0,2,1},
			// walking 1, 0, 2, 1 trims the list to [0,2,1], which matches.
			_archwayOrder.RemoveAt(0);
		}

		// Compare current order
		bool isCorrect = true;
		// Until enough archways have been walked, the counts differ and the order can't match.
		if (_archwayOrder.Count != archwayOrderGoal.Length) {
			isCorrect = false;
		}
		else {
			for (int i = 0; i < _archwayOrder.Count; i++) {
				if (_archwayOrder[i] != archwayOrderGoal[i]) {
					isCorrect = false;
					break;
				}				
			}
		}

		// CORRECT ORDER!
		if (isCorrect || Game.Session.World.current.worldDebug.instantPuzzles) {
			// The end flag and state 1 are saved before the cutscene starts, so the puzzle stays
			// solved even if the cutscene is cut short.
			Game.Session.Player.SetGlobalFlag(endGlobalFlag, 0);
			worldObject.playerData.UpdateState(1, Vector2.zero);

			canInteract = false;

			if (collectable != null) {
				collectable.canInteract = true;
			}

			Game.Session.Cutscenes.StartCutscene(openCutscene);
		}
	}

	public void OpenDoorAnimation() {
		TweenUtils.KillSequence(_openSequence);
		_openSequence = DOTween.Sequence()
			.OnComplete(OpenDoorAnimationComplete);
		// All three tweens run 5 seconds from time 0, so the door sinks and squashes while its
		// inner part shakes.
		_openSequence.Insert(0.0f, door.transform.DOLocalMoveY(_doorOrigPos.y - 0.405f, 5.0f).SetEase(Ease.InOutSine));
		_openSequence.Insert(0.0f, door.transform.DOScaleY(0.6f, 5.0f).SetEase(Ease.InOutSine));
		_openSequence.Insert(0.0f, doorInner.transform.DOShakePosition(5.0f, 0.025f, 25, 100.0f, false, true).SetEase(Ease.Linear));
		
		_openSequence.Play();
	}

	void OpenDoorAnimationComplete() {
		executingAction = false;
	}

	protected override void Destructor() {
		TweenUtils.KillSequence(_openSequence);

		foreach (WalkUnderArchwayWB archway in archways) {
			// Handlers added in OnStart are removed here so the archways stop calling into this
			// object.
			archway.WalkedUnderEvent -= OnArchwayWalkedUnder;
		}
	}
}
