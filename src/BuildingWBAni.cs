/*
 * Drives the door animation for the BuildingWB on the same object, which it fetches in Awake and
 * whose current character it exposes to subclasses. Enter and Exit pick a virtual hook depending
 * on whether the door is open. Subclasses implement those hooks and report progress through
 * AnimationHalfComplete and AnimationComplete. Those two only set flags, and Update turns the
 * flags into events.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(BuildingWB))]
public class BuildingWBAni : MonoBehaviour {
	public delegate void BuildingWBAniDelegate();
	public event BuildingWBAniDelegate AnimationHalfCompleteEvent;
	public event BuildingWBAniDelegate AnimationCompleteEvent;

	protected BuildingWB building;
	protected Sequence sequence;

	public AudioClipVolPit		sfxDoorOpen;
	public AudioClipVolPit		sfxDoorClose;
	public SoundEmitter			emitterDoorOpen;
	public SoundEmitter			emitterDoorClose;

	private bool _isOpen;
	private bool _noAmbSound;

	private bool _animationHalfComplete;
	private bool _animationComplete;

	protected Character character {
		get { return building.character; }
	}

	public bool isOpen {
		get { return _isOpen; }
	}

	public bool noAmbSound {
		get { return _noAmbSound; }
		set { _noAmbSound = value; }
	}

	private void Awake() {
		building = GetComponent<BuildingWB>();
		OnAwake();
	}

	private void Start() {
		OnStart();
	}

	private void Update() {
		// If both flags are set when Update runs, the half-complete event fires before the
		// complete event in that same frame.
		if(_animationHalfComplete) {
			_animationHalfComplete = false;
			if(AnimationHalfCompleteEvent!=null) {
				AnimationHalfCompleteEvent();
			}
		}

		if(_animationComplete) {
			_animationComplete = false;
			if(AnimationCompleteEvent!=null) {
				AnimationCompleteEvent();
			}
		}

		OnUpdate();
	}


	/// <summary>
	/// Marks the door open, so a later Enter or Exit runs the door-opened hook instead of the full
	/// animation.
	/// </summary>
	protected void AnimationHalfComplete() {
		_isOpen = true;
		_animationHalfComplete = true;
	}

	/// <summary>
	/// Completion marks the door closed again, resetting the state that Enter and Exit branch on.
	/// </summary>
	protected void AnimationComplete() {
		_isOpen = false;
		_animationComplete = true;
	}
	
	public void Enter() {
		if(!_isOpen) {
			EnterAnimation();
		} else {
			EnterDoorOpened();
		}
	}

	public void Exit() {
		if(!_isOpen) {
			ExitAnimation();
		} else {
			ExitDoorOpened();
		}
	}

	private void OnDestroy() {
		TweenUtils.KillSequence(sequence, false, true);
		Destructor();
	}

	/// <summary>
	/// An assigned emitter takes precedence; otherwise the clip plays through the session audio as
	/// a sound.
	/// </summary>
	protected void PlayDoorOpenSound() {
		if(emitterDoorOpen!=null) {
			emitterDoorOpen.EmitSound();
		} else {
			Game.Session.Audio.Play(AudioCategory.SOUND, sfxDoorOpen);
		}
	}

	protected void PlayDoorCloseSound() {
		if(emitterDoorClose!=null) {
			emitterDoorClose.EmitSound();
		} else {
			Game.Session.Audio.Play(AudioCategory.SOUND, sfxDoorClose);
		}
	}


	protected virtual void OnAwake() {
	}

	protected virtual void OnStart() {
	}

	protected virtual void OnUpdate() {
	}

	protected virtual void EnterAnimation() {
	}

	protected virtual void EnterDoorOpened() {
	}

	protected virtual void ExitAnimation() {
	}

	protected virtual void ExitDoorOpened() {
	}

	protected virtual void Destructor() {
	}
}
