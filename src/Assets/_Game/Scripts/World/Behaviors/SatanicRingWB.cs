/*
 * Tints a ring and its glow between off and on looks, based on the balls inside its goal zone.
 * Ball enter and exit events each refresh the ring with a 0.5s tween and then raise
 * SatanicRingChangedEvent for listeners. HasCorrectCage compares the zone's balls with
 * targetGoalZoneBalls. In state 1 the look is fixed by whether targets exist, not by the zone's
 * contents.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;

public class SatanicRingWB : WorldBehavior 
{
	// Events --------------------------------------------
	public event SatanicRingWBDelegate SatanicRingChangedEvent;

	// Public props -------------------------------------
	public WorldObject ring;
	public WorldObject glow;
	public Color colorOff;
	public Color colorOn;
	public float glowAlpha;
	public GoalZone goalZone;
	/// <summary>
	/// An empty list means the ring expects its zone to stay empty.
	/// </summary>
	public List<GoalZoneBall> targetGoalZoneBalls = new List<GoalZoneBall>();

	// Private props ---------------------------------
	private Sequence _ringSequence;

	// Init ---------------------------------------------
	protected override void OnStart()
	{
		goalZone.GoalZoneEnterEvent += OnGoalZoneEnter;
		goalZone.GoalZoneExitEvent += OnGoalZoneExit;

		// The first refresh snaps with no tween, so the ring does not fade in on load.
		Refresh(false);
	}
	
	// Interface --------------------------------------
	public void Refresh(bool animate=true)
	{
		// Killed first so an older tween cannot overwrite the new colors.
		TweenUtils.KillSequence(_ringSequence);
			
		// State 1 ignores animate and the zone, and shows on exactly when targets exist.
		if(worldObject.playerData.state == 1)
		{
			if(this.targetGoalZoneBalls.Count==0)
			{
				this.ring.spriteRenderer.color = this.colorOff;
				this.glow.spriteRenderer.color = ColorUtils.ColorAlpha(this.glow.spriteRenderer.color, 0f);
			}
			else
			{
				this.ring.spriteRenderer.color = this.colorOn;
				this.glow.spriteRenderer.color = ColorUtils.ColorAlpha(this.glow.spriteRenderer.color, this.glowAlpha);
			}
		}
		else
		{
			if(animate)
			{
				_ringSequence = DOTween.Sequence();
				// Any ball in the zone lights the ring, whether it is a target or not.
				if(this.goalZone.inBalls.Count==0)
				{
					_ringSequence.Insert(0f, this.ring.spriteRenderer.DOColor(this.colorOff, 0.5f).SetEase(Ease.InOutSine));
					_ringSequence.Insert(0f, this.glow.spriteRenderer.DOFade(0f, 0.5f).SetEase(Ease.InOutSine));
				}
				else
				{
					_ringSequence.Insert(0f, this.ring.spriteRenderer.DOColor(this.colorOn, 0.5f).SetEase(Ease.InOutSine));
					_ringSequence.Insert(0f, this.glow.spriteRenderer.DOFade(glowAlpha, 0.5f).SetEase(Ease.InOutSine));
				}
				_ringSequence.Play();
			}
			else
			{
				// Same colors as the tweened branch, applied at once.
				if(this.goalZone.inBalls.Count==0)
				{
					this.ring.spriteRenderer.color = this.colorOff;
					this.glow.spriteRenderer.color = ColorUtils.ColorAlpha(this.glow.spriteRenderer.color, 0f);
				}
				else
				{
					this.ring.spriteRenderer.color = this.colorOn;
					this.glow.spriteRenderer.color = ColorUtils.ColorAlpha(this.glow.spriteRenderer.color, this.glowAlpha);
				}
			}
		}
	}

	/// <summary>
	/// True when exactly one ball is in the zone and it is a target, or when there are no targets
	/// and the zone is empty. With targets {A}, zone {A, B} gives false because the count is 2.
	/// </summary>
	public bool HasCorrectCage()
	{
		if(this.targetGoalZoneBalls.Count>0 && this.goalZone.inBalls.Count==1 && this.targetGoalZoneBalls.Contains(this.goalZone.inBalls[0]))
		{
			// We have a cage in
			return true;
		}
		else if(this.targetGoalZoneBalls.Count==0 && this.goalZone.inBalls.Count==0)
		{
			// We don't need a cage in
			return true;
		}

		return false;
	}

	protected override void Destructor()
	{
		TweenUtils.KillSequence(_ringSequence);
		goalZone.GoalZoneEnterEvent -= OnGoalZoneEnter;
		goalZone.GoalZoneExitEvent -= OnGoalZoneExit;
	}

	// Handlers -----------------------------------------
	private void OnGoalZoneEnter(GoalZone goalZone, GoalZoneBall goalZoneBall)
	{
		this.Refresh(true);
		// Raised after the refresh starts, so listeners see the zone's updated contents.
		if(this.SatanicRingChangedEvent!=null)
		{
			this.SatanicRingChangedEvent(this);
		}
	}

	private void OnGoalZoneExit(GoalZone goalZone, GoalZoneBall goalZoneBall)
	{
		this.Refresh(true);
		if(this.SatanicRingChangedEvent!=null)
		{
			this.SatanicRingChangedEvent(this);
		}
	}

	// Types --------------------------------------------
	public delegate void SatanicRingWBDelegate(SatanicRingWB satanicRing);
}
