/*
 * Wraps a floor switch for the tower puzzle. Each press toggles this object's saved state between
 * 0 and 1, fades its glow and light to match, and raises TowerSwitchDownEvent. A release raises
 * only TowerSwitchUpEvent. Once the tower-complete global flag holds any value of 0 or more, both
 * handlers do nothing, which freezes the puzzle. Listeners read the saved state after the down
 * event, so it is updated before that event is raised.
 */
using UnityEngine;
using DG.Tweening;

public class SolTowerFloorSwitchWB : WorldBehavior
{
// Constants
	public const string GLOBAL_FLAG_SOLS_TOWER_COMPLETE = "sols_tower_complete";

// Public
	public FloorSwitchWB floorSwitch;
	public WorldObject glow;
	public WorldObject light;
// Private
	Sequence _glowSequence;

// Events
	public event SolTowerFloorSwitchWBDelegate TowerSwitchDownEvent;
	public event SolTowerFloorSwitchWBDelegate TowerSwitchUpEvent;

// Start
	protected override void OnStart ()
	{
		floorSwitch.FloorSwitchDownEvent += OnFloorSwitchDown;
		floorSwitch.FloorSwitchUpEvent += OnFloorSwitchUp;

		// Instant at start, so the saved state shows without a fade.
		Refresh(true);
	}

// Floor Switch
	void OnFloorSwitchDown (FloorSwitchWB floorSwitch)
	{
		// The treasure chest sets this flag to 0 when solved, so any value of 0 or more means the
		// tower is finished.
		if (Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_SOLS_TOWER_COMPLETE) >= 0)
		{
			return;
		}

		// Update state
		if (worldObject.playerData.state == 0)
		{
			// A press toggles rather than sets, so pressing twice returns the switch to off.
			worldObject.playerData.UpdateState(1, transform.position);
		}
		else
		{
			worldObject.playerData.UpdateState(0, transform.position);
		}

		Refresh();

		if (TowerSwitchDownEvent != null)
		{
			TowerSwitchDownEvent(this);
		}
	}
	void OnFloorSwitchUp (FloorSwitchWB floorSwitch)
	{
		if (Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_SOLS_TOWER_COMPLETE) >= 0)
		{
			return;
		}
		
		if (TowerSwitchUpEvent != null)
		{
			TowerSwitchUpEvent(this);
		}
	}

// Refresh
	void Refresh (bool instant = false)
	{
		// Kills any running fade first so a quick re-press does not leave two tweens driving the
		// same alpha.
		_glowSequence.KillSequence();

		if (worldObject.playerData.state == 0)
		{
			if (!instant)
			{
				// Off fades both sprites to 0 over 0.375s, linearly.
				_glowSequence = DOTween.Sequence()
					.Insert(0f, glow.spriteRenderer.DOFade(0f, 0.375f).SetEase(Ease.Linear))
					.Insert(0f, light.spriteRenderer.DOFade(0f, 0.375f).SetEase(Ease.Linear));
				_glowSequence.Play();
			}
			else
			{
				glow.spriteRenderer.color = glow.spriteRenderer.color.ColorAlpha(0f);
				light.spriteRenderer.color = light.spriteRenderer.color.ColorAlpha(0f);
			}
		}
		else
		{
			if (!instant)
			{
				// On fades the glow to 0.75 and the light to 0.25 over 0.625s; the instant branch
				// sets the same end values.
				_glowSequence = DOTween.Sequence()
					.Insert(0f, glow.spriteRenderer.DOFade(0.75f, 0.625f).SetEase(Ease.OutSine))
					.Insert(0f, light.spriteRenderer.DOFade(0.25f, 0.625f).SetEase(Ease.OutSine));
				_glowSequence.Play();
			}
			else
			{
				glow.spriteRenderer.color = glow.spriteRenderer.color.ColorAlpha(0.75f);
				light.spriteRenderer.color = light.spriteRenderer.color.ColorAlpha(0.25f);
			}
		}
	}

// Destructor
	protected override void Destructor ()
	{
		_glowSequence.KillSequence();

		floorSwitch.FloorSwitchDownEvent -= OnFloorSwitchDown;
		floorSwitch.FloorSwitchUpEvent -= OnFloorSwitchUp;
	}

// Definitions
	public delegate void SolTowerFloorSwitchWBDelegate (SolTowerFloorSwitchWB towerSwitch);
}
