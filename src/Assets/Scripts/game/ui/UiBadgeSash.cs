/*
 * Unrolls vertically from scale 0 to 1 and rolls back to 0, with each tween inserted at the given
 * delay into a DOTween sequence that the caller owns.
 */
using DG.Tweening;
using UnityEngine;

public class UiBadgeSash : MonoBehaviour
{
	public Sprite emptySprite;
	public Sprite badgeShadowSprite;
	public Sprite hintBadgeSprite;

	private void Start()
	{
		// Rolled up until the badge screen opens
		transform.localScale = new Vector3(1f, 0f, 1f);
	}

	public void OpenAnim(Sequence sequence, float delay)
	{
		sequence.Insert(delay, transform.DOScaleY(1f, 0.375f).SetEase(Ease.OutBack));
	}

	public void CloseAnim(Sequence sequence, float delay)
	{
		sequence.Insert(delay, transform.DOScaleY(0f, 0.25f).SetEase(Ease.InSine));
	}
}
