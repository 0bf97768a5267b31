/*
 * A warp pad that is first activated, then pulses its glow and can carry a character to another
 * scene. Manual activation plays a bright glow burst with boosted particles before settling.
 * Auto-activation skips straight to the settled pulse. Interacting with a ready pad runs a
 * warp-out sequence: the character is frozen, lifted, spun faster and faster, and faded. The
 * player then travels to the destination scene; for other characters the pad resets and reopens.
 * CharacterWarpIn plays the reverse. Update performs the spinning, reading spin fields that the
 * sequences tween, and _character limits the pad to one warping character at a time.
 */
using DG.Tweening;
using UnityEngine;

public class WarpPadWB : WorldBehavior
{
	#region Constants

	/// <summary>
	/// Caps spin steps during warp-in only: 48 steps is twelve full turns. Warp-out spinning has no
	/// cap.
	/// </summary>
	private const int SPIN_LIMIT = 48;

	private const string ACTION_NAME_ACTIVATE_PAD = "activate_pad";
	private const string ACTION_NAME_DEACTIVATE_PAD = "deactivate_pad";

	#endregion

	#region Fields

	public SpriteRenderer glow;
	public ParticleEmitter2D ringEmitter;
	public ParticleEmitter2D ballEmitter;

	public bool autoActivate;

	/// <summary>
	/// An empty flag name means no requirement. Otherwise OnStart auto-activates only if the global
	/// flag reads &gt;= 0 and the scene flag is set.
	/// </summary>
	public string autoActivateGlobalFlag;
	public string autoActivateSceneFlag;

	public string destinationSceneName;
	public string destinationTargetName;

	public MusicEmitter musicEmitter;

	public AudioClipVolPit sfxActivate;
	public AudioClipVolPit sfxWarpOut;
	public AudioClipVolPit sfxWarpIn;

	public bool noActivateSound;

	/// <summary>
	/// Guards ActivatePad and DeactivatePad so each takes effect once per change of state.
	/// </summary>
	private bool _activated;

	private bool _autoActivation;

	/// <summary>
	/// True while a warp sequence runs, and _in tells warp-in from warp-out. If CharacterWarpIn
	/// runs before Start, _warping also makes OnStart activate the pad.
	/// </summary>
	private bool _warping;
	private bool _in;

	private Character _character;
	/// <summary>
	/// Update steps through these in order, wrapping the index after 3.
	/// </summary>
	private static readonly WorldDirection[] SPIN_DIRECTIONS = new[] { WorldDirection.NORTH, WorldDirection.WEST, WorldDirection.SOUTH, WorldDirection.EAST };

	/// <summary>
	/// Spin timing shared between Update and the DOTween setters that shrink or grow _spinDelay.
	/// </summary>
	private float _spinTimestamp;
	private float _spinDelay;
	private int _spinIndex;
	private int _spinCount;

	// Ring emitter
	private Vector2 _origRingEndScale;
	/// <summary>
	/// Original emitter settings cached in OnAwake so boosted values can be restored after
	/// activation or warp-out.
	/// </summary>
	private float _origRingDelay;
	private float _origRingLifetime;
	private float _origRingPreSim;

	// Ball emitter
	private float _origBallForce;
	private float _origBallDelay;
	private int _origBallMultiplier;
	private float _origBallPreSim;
			
	// Tweeners
	private Tweener _glowTweener;

	// Sequences
	private Sequence _warpSequence;

	#endregion

	#region Logic

	protected override void OnAwake()
	{
		// Cache original emitter values
		_origRingEndScale = ringEmitter.endScale;
		_origRingDelay = ringEmitter.particleDelay;
		_origRingLifetime = ringEmitter.particleLifetime;
		_origRingPreSim = ringEmitter.preSimulate;

		_origBallForce = ballEmitter.force;
		_origBallDelay = ballEmitter.particleDelay;
		_origBallMultiplier = ballEmitter.particleMultiplier;
		_origBallPreSim = ballEmitter.preSimulate;

		// Runs after the base Awake set canInteract to true, so the pad stays closed until
		// OnActivationComplete opens it.
		canInteract = false;
	}

	protected override void OnStart()
	{
		actionList.Add(ACTION_NAME_ACTIVATE_PAD, ActivatePadAction);
		actionList.Add(ACTION_NAME_DEACTIVATE_PAD, DeactivatePadAction);

		// Auto-activate logic
		if ((autoActivate &&
			(StringUtils.IsEmpty(autoActivateGlobalFlag) || Game.Session.Player.GetGlobalFlag(autoActivateGlobalFlag) >= 0) &&
			(StringUtils.IsEmpty(autoActivateSceneFlag) || Game.Session.Player.IsSceneFlagSet(null, autoActivateSceneFlag))) ||
			_warping)
			ActivatePad(true);
	}

	private void Update()
	{
		if (!_warping || _warpSequence == null)
			return;

		// IN is controlled by warp logic
		if ((!_in && _warpSequence.Elapsed(true) > 2.5f) || (_in && _spinCount < SPIN_LIMIT))
		{
			// Warp-out only starts spinning once the sequence passes 2.5 s and then keeps going.
			// Warp-in spins from the start until SPIN_LIMIT. One step is taken when _spinDelay
			// seconds have passed, and at most one per frame. A delay of 0.25 s gives 4 steps a
			// second, and 0.0375 s gives about 27.
			if (Game.Session.Lifetime(true) - _spinTimestamp >= _spinDelay)
			{
				_spinTimestamp = Game.Session.Lifetime(true);

				_character.SetDirection(SPIN_DIRECTIONS[_spinIndex], true);
				_spinIndex++;

				if (_spinIndex > 3)
					_spinIndex = 0;

				_spinCount++;
			}
		}
	}

	#region Action Handlers

	private void ActivatePadAction()
	{
		// Passes playSound as false, but the sound check is an OR: it still plays unless
		// noActivateSound is set.
		ActivatePad(false, false);
	}

	private void DeactivatePadAction()
	{
		DeactivatePad();
	}

	#endregion

	public void ActivatePad(bool auto = false, bool playSound = true)
	{
		// Repeat calls are ignored until DeactivatePad runs.
		if (_activated)
			return;

		_activated = true;
		_autoActivation = auto;

		if (!_autoActivation)
		{
			TweenUtils.KillTweener(_glowTweener);
			// Manual path: the glow fades to full over 1 s while the emitters are boosted (ring
			// end scale ×2.25, lifetime ÷1.5, ball force ×3), then OnActivationComplete settles
			// them.
			_glowTweener = glow.DOFade(1f, 1f).SetEase(Ease.OutSine).OnComplete(OnActivationComplete);

			ringEmitter.endScale = _origRingEndScale * 2.25f;
			ringEmitter.particleLifetime = _origRingLifetime / 1.5f;
			
			ballEmitter.force = _origBallForce * 3f;
			ballEmitter.particleDelay = 1f;
			ballEmitter.particleMultiplier = 20;
			ballEmitter.preSimulate = 1f;

			if (!noActivateSound || playSound)
				Game.Session.Audio.Play(AudioCategory.SOUND, sfxActivate);
		}
		else
		{
			// Auto path: no burst. The glow is set to full at once and completion runs
			// immediately.
			glow.color = ColorUtils.ColorAlpha(glow.color, 1f);
			OnActivationComplete();
		}

		// Re-initialised after their settings change above.
		ringEmitter.Init();
		ballEmitter.Init();

		musicEmitter.active = true;
	}

	private void OnActivationComplete()
	{
		TweenUtils.KillTweener(_glowTweener);
		// Loops forever as a yoyo between 1 and 0.375 alpha until killed. Warp-out later speeds it
		// up through timeScale.
		_glowTweener = glow.DOFade(0.375f, 1f).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

		// Only the manual path boosted the emitters, so only it restores them.
		if (!_autoActivation)
		{
			ringEmitter.endScale = _origRingEndScale;
			ringEmitter.particleLifetime = _origRingLifetime;

			ballEmitter.force = _origBallForce;
			ballEmitter.particleDelay = _origBallDelay;
			ballEmitter.particleMultiplier = _origBallMultiplier;
			ballEmitter.preSimulate = _origBallPreSim;
		}
		
		// Interactable if no global flag is configured or if a full destination is set. A pad with
		// a global flag but no destination stays closed.
		if (StringUtils.IsEmpty(autoActivateGlobalFlag) || (!StringUtils.IsEmpty(destinationSceneName) && !StringUtils.IsEmpty(destinationTargetName)))
			canInteract = true;

		// Clears the flag that ExecuteAction set. On the auto path this runs even without an
		// action.
		executingAction = false;
	}

	public void DeactivatePad()
	{
		if (!_activated)
			return;

		_activated = false;
		_autoActivation = false;

		// Fade out
		TweenUtils.KillTweener(_glowTweener);
		_glowTweener = glow.DOFade(0f, 1f).SetEase(Ease.InSine);
		
		// Stop emitters
		ringEmitter.Stop();
		ballEmitter.Stop();

		canInteract = false;

		musicEmitter.active = false;

		executingAction = false;
	}

	protected override void OnCharacterInteract(Character character)
	{
		// Pads without both destination names do nothing on interact.
		if (StringUtils.IsEmpty(destinationSceneName) || StringUtils.IsEmpty(destinationTargetName))
			return;

		CharacterWarpOut(character);
	}

	private void CharacterWarpOut(Character character)
	{
		// Only one character can warp through the pad at a time; _character is cleared in the
		// completion handlers.
		if (_character != null)
			return;

		canInteract = false;
		_warping = true;
		_in = false;

		_character = character;
		_character.FreezeMovement();
		_character.SetVerticalDirection(WorldDirection.SOUTH);
		_character.SetHorizontalDirection(WorldDirection.EAST);
		_character.sortOrderLocked = true;
		if (_character == Game.Session.playerAvatar.character)
			_character.circleCollider.isTrigger = true;

		// Emitters are intensified for the warp and restored in OnWarpOutComplete, unless the
		// player travels away.
		ringEmitter.endScale = _origRingEndScale * 1.375f;
		ringEmitter.particleDelay = 0.75f;
		
		ballEmitter.force = _origBallForce * 3f;
		ballEmitter.particleDelay = 0.0025f;

		// Applies the new particle delays right away instead of after the current spawn wait.
		ringEmitter.RefreshSpawnDelay(true);
		ballEmitter.RefreshSpawnDelay(true);

		_spinTimestamp = Game.Session.Lifetime(true);
		_spinDelay = 0.25f;
		_spinIndex = 0;
		_spinCount = 0;

		TweenUtils.KillSequence(_warpSequence);
		_warpSequence = DOTween.Sequence().OnComplete(OnWarpOutComplete);
		// Speeds the glow pulse to 3× over 2 s. This needs _glowTweener, so the pad must have been
		// activated.
		_warpSequence.Insert(0f, DOTween.To(() => _glowTweener.timeScale, x => _glowTweener.timeScale = x, 3f, 2f).SetEase(Ease.Linear));
		// Rises 2.5 units along the character's local up over 6 s, accelerating. That sets the
		// sequence length at 6 s for other characters.
		_warpSequence.Insert(0f, _character.transform.DOMove(_character.transform.position + _character.transform.TransformVector(Vector3.up * 2.5f), 6f).SetEase(Ease.InCubic));
		// From 2.5 s, when Update starts spinning, the step delay shrinks from 0.25 to 0.0375 s
		// over 2 s.
		_warpSequence.Insert(2.5f, DOTween.To(() => _spinDelay, x => _spinDelay = x, 0.0375f, 2f).SetEase(Ease.Linear));
		// The character fades out from 3.5 to 5.5 s.
		_warpSequence.Insert(3.5f, DOTween.To(() => _character.alpha, x => _character.alpha = x, 0f, 2f).SetEase(Ease.Linear));
		if (_character == Game.Session.playerAvatar.character)
		{
			_warpSequence.Insert(3.5f, Game.Session.gameCanvas.altHighOverlay.DOFade(1f, 2.5f).SetEase(Ease.InSine));
			// Holds the overlay at full from 6 to 7 s, stretching the player's sequence to 7 s so
			// travel starts one second after the rise ends.
			_warpSequence.Insert(6f, Game.Session.gameCanvas.altHighOverlay.DOFade(1f, 1f).SetEase(Ease.Linear));
		}
		
		_warpSequence.InsertCallback(2f, PlayWarpOutSound);

		_warpSequence.Play();
	}

	private void OnWarpOutComplete()
	{
		_warping = false;
		_in = false;
		
		_character.sortOrderLocked = false;
		// The player leaves for the destination scene. For anyone else the pad restores its glow
		// speed and emitters and reopens.
		if (_character == Game.Session.playerAvatar.character)
		{
			// Warp the player out
			Game.Session.World.TravelToScene(destinationSceneName, destinationTargetName, true, false);
		}
		else
		{
			// Re-enable this pad
			_glowTweener.timeScale = 1f;
			ringEmitter.endScale = _origRingEndScale;
			ringEmitter.particleDelay = _origRingDelay;
			
			ballEmitter.force = _origBallForce;
			ballEmitter.particleDelay = _origBallDelay;

			// Frees the pad for the next warp.
			_character = null;

			canInteract = true;
		}
	}

	/// <summary>
	/// Reverse of warp-out: the character starts 2.5 units above the spawn point, invisible and
	/// spinning fast, and is lowered onto it over 6 s.
	/// </summary>
	public void CharacterWarpIn(Character character)
	{
		if (_character != null)
			return;

		canInteract = false;
		_warping = true;
		_in = true;

		_character = character;
		_character.FreezeMovement();
		_character.SetVerticalDirection(WorldDirection.SOUTH);
		_character.SetHorizontalDirection(WorldDirection.EAST, true);
		// Sort order comes from the spawn point, not the raised start, and is locked so the
		// character draws where it will land.
		_character.sortOrder = World.GetSortOrderByPos(GetSpawnPosition());
		_character.sortOrderLocked = true;
		if (_character == Game.Session.playerAvatar.character)
			_character.circleCollider.isTrigger = true;

		_character.transform.position = GetSpawnPosition() + _character.transform.TransformVector(Vector3.up * 2.5f);
		_character.alpha = 0f;

		_spinTimestamp = Game.Session.Lifetime(true);
		_spinDelay = 0.0375f;
		_spinIndex = 0;
		_spinCount = 0;

		TweenUtils.KillSequence(_warpSequence);
		_warpSequence = DOTween.Sequence().OnComplete(OnWarpInComplete);
		_warpSequence.Insert(0f, _character.transform.DOMove(GetSpawnPosition(), 6f).SetEase(Ease.OutCubic));
		// Spinning slows from 0.0375 to 0.25 s per step between 1.5 and 3.5 s; Update stops after
		// SPIN_LIMIT steps.
		_warpSequence.Insert(1.5f, DOTween.To(() => _spinDelay, x => _spinDelay = x, 0.25f, 2f).SetEase(Ease.Linear));
		// The character fades in from 0.5 to 2.5 s.
		_warpSequence.Insert(0.5f, DOTween.To(() => _character.alpha, x => _character.alpha = x, 1f, 2f).SetEase(Ease.Linear));
		// For the player the screen overlay fades from full to clear over 2.5 s.
		if (_character == Game.Session.playerAvatar.character)
			_warpSequence.Insert(0f, Game.Session.gameCanvas.altHighOverlay.DOFade(0f, 2.5f).SetEase(Ease.OutSine));

		_warpSequence.InsertCallback(0.5f, PlayWarpInSound);

		_warpSequence.Play();
	}

	private void OnWarpInComplete()
	{
		_warping = false;
		_in = false;

		// Snaps to exact final values in case the tweens stopped short.
		_character.transform.position = GetSpawnPosition();
		_character.alpha = 1f;

		if (_character == Game.Session.playerAvatar.character)
			_character.circleCollider.isTrigger = false;
		
		_character.sortOrderLocked = false;
		_character.UnfreezeMovement();

		worldObject.PutCharacterInTrigger(_character);
		// The pad stays open only when it auto-activates with no global flag and has a full
		// destination; otherwise it shuts down.
		_character = null;

		// Loop auto-activation?
		if (autoActivate && StringUtils.IsEmpty(autoActivateGlobalFlag) && !StringUtils.IsEmpty(destinationSceneName) && !StringUtils.IsEmpty(destinationTargetName))
			canInteract = true;
		else
			DeactivatePad();
	}

	/// <summary>
	/// The secondary position is shifted by (-0.5, -0.25) from the pad.
	/// </summary>
	public Vector3 GetSpawnPosition(bool secondary = false)
	{
		var spawnPos = transform.position;

		if (secondary)
			spawnPos += new Vector3(-0.5f, -0.25f, 0f);

		return spawnPos;
	}

	#endregion

	#region Sound Effects

	private void PlayWarpOutSound()
	{
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxWarpOut);
	}

	private void PlayWarpInSound()
	{
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxWarpIn);
	}

	#endregion

	#region Destruction

	/// <summary>
	/// Stops the looping glow and any warp in progress so no callbacks reach a destroyed object.
	/// </summary>
	protected override void Destructor()
	{
		TweenUtils.KillTweener(_glowTweener);
		TweenUtils.KillSequence(_warpSequence);
	}

	#endregion
}
