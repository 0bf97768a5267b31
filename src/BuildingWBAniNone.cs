/*
 * Runs the enter and exit stages with no tweens, calling AnimationHalfComplete and then
 * AnimationComplete at once in one call chain.
 */
using UnityEngine;

public class BuildingWBAniNone : BuildingWBAni
{
	protected override void EnterAnimation()
	{
		this.EnterDoorOpened();
	}

	protected override void EnterDoorOpened()
	{
		this.AnimationHalfComplete();
		this.EnterDoorClosed();
	}

	private void EnterDoorClosed()
	{
		this.AnimationComplete();
	}

	protected override void ExitAnimation()
	{
		// Puts the character just below the building, where the animated exit also ends.
		this.character.transform.position = this.transform.position + Vector3.down * 0.25f;
		this.ExitDoorOpened();
	}

	protected override void ExitDoorOpened()
	{
		this.AnimationHalfComplete();
		this.ExitDoorClosed();
	}

	private void ExitDoorClosed()
	{
		this.AnimationComplete();
	}
}
