/*
 * Makes an object drift and sway around its starting pose. Each frame, once the move or rotation
 * tween has finished, a new random target near the start is chosen, with a duration that grows
 * with the distance to cover.
 */
using DG.Tweening;
using UnityEngine;

public class WaterFloaterWB : WorldBehavior
{
	#region Fields

	private Vector3 _origPos;
	private float _origRot;
	private float _currentRot;

	// Tweeners
	private Tweener _moveTweener;
	private Tweener _rotateTweener;

	#endregion

	#region Logic

	protected override void OnStart()
	{
		_origPos = transform.position;
		// Adding 360 keeps angles in 360 to 720 degrees, so the ±45 targets stay positive. For
		// example, z = 10 becomes 370, and targets fall between 325 and 415.
		_currentRot = _origRot = transform.eulerAngles.z + 360f;
		transform.localEulerAngles = new Vector3(0f, 0f, _origRot);
	}

	private void Update()
	{
		// Shift position
		if (_moveTweener == null || !_moveTweener.IsPlaying())
		{
			// Picks a random direction at up to 0.2 units. The move takes 20 to 30 s per unit, so
			// 0.1 units takes 2 to 3 s.
			var offset = _origPos + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f).normalized * Random.Range(0f, 0.2f);
			_moveTweener = transform.DOMove(offset, Random.Range(20f, 30f) * Vector3.Distance(transform.position, offset)).SetEase(Ease.InOutSine);
		}

		// Shift rotation
		if (_rotateTweener == null || !_rotateTweener.IsPlaying())
		{
			var rot = _origRot + Random.Range(-45f, 45f);
			// Takes 0.1 to 0.2 s per degree of change, so a 30 degree swing lasts 3 to 6 s.
			_rotateTweener = transform.DOLocalRotate(new Vector3(0f, 0f, rot), Random.Range(0.1f, 0.2f) * Mathf.Abs(_currentRot - rot)).SetEase(Ease.InOutSine);
			_currentRot = rot;
		}
	}

	#endregion

	#region Destruction

	protected override void Destructor()
	{
		// Kill any tweens
		TweenUtils.KillTweener(_moveTweener);
		TweenUtils.KillTweener(_rotateTweener);
	}

	#endregion
}
