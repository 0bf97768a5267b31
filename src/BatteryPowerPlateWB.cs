/*
 * Colours a plate's glow by how many goal-zone balls sit on it, and gives it a looping powered
 * pulse once its saved state reaches 1. Zone enter and exit events and the start-up call all go
 * through Refresh, and HasCorrectBattery reports whether only the target ball is in the zone.
 */
using DG.Tweening;
using UnityEngine;

public class BatteryPowerPlateWB : WorldBehavior {
	public WorldObject plate = null;
	public WorldObject glow = null;
	public ParticleEmitter2D powerEmitter = null;
	public GoalZone goalZone = null;
	public Color colorDefault = Color.white;
	public Color colorConnection = Color.white;
	public Color colorError = Color.white;
	public Color colorPower = Color.white;
	public Color colorPowerPulse = Color.white;
	public GoalZoneBall targetGoalZoneBall = null;
	
	/// <summary>
	/// Guards against starting a second pulse tween on later refreshes while powered.
	/// </summary>
	private bool _powered = false;
	
	private Tweener _pulseTweener = null;
	
	
	//====================================================================================================
	// Behaviors
	//====================================================================================================
	protected override void OnStart() {
		goalZone.GoalZoneEnterEvent += OnGoalZoneEnter;
		goalZone.GoalZoneExitEvent += OnGoalZoneExit;
		
		Refresh(true);
	}
	
	public void Refresh(bool forced = false) {
		if (worldObject.playerData.state >= 1) {
			if (!_powered) {
				glow.spriteRenderer.color = colorPowerPulse;
				// Fades from colorPowerPulse to colorPower over 1 second and back, forever, until
				// Destructor kills it.
				_pulseTweener = glow.spriteRenderer.DOColor(colorPower, 1).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);
				
				// The forced start-up call skips the emitter, so a plate that loads already
				// powered makes no burst.
				if (!forced) {
					powerEmitter.Init(false);
				}
			}
			
			_powered = true;
		}
		else {
			if (goalZone.inBalls.Count >= 2) {
				glow.spriteRenderer.color = colorError;
			}
			else if (goalZone.inBalls.Count == 1) {
				glow.spriteRenderer.color = colorConnection;
			}
			else if (goalZone.inBalls.Count == 0) {
				glow.spriteRenderer.color = colorDefault;
			}
		}
	}
	
	private void OnGoalZoneEnter(GoalZone goalZone, GoalZoneBall goalZoneBall) {
		Refresh(false);
	}
	
	private void OnGoalZoneExit(GoalZone goalZone, GoalZoneBall goalZoneBall) {
		Refresh(false);
	}
	
	public bool HasCorrectBattery() {
		// False whenever the target ball is joined by any other ball.
		if (goalZone.inBalls.Count == 1 && goalZone.inBalls[0] == targetGoalZoneBall) {
			return true;
		}
		
		return false;
	}
	
	protected override void Destructor() {
		TweenUtils.KillTweener(_pulseTweener, false);
		
		goalZone.GoalZoneEnterEvent -= OnGoalZoneEnter;
		goalZone.GoalZoneExitEvent -= OnGoalZoneExit;
	}
}
