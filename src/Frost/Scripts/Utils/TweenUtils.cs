/*
 * DOTween helpers that stop a sequence or tweener, optionally running it to its end first.
 */
using DG.Tweening;

public static class TweenUtils
{
	public static void KillSequence(this Sequence sequence, bool complete = false, bool withCallbacks = true)
	{
		KillTween(sequence, complete, withCallbacks);
	}

	public static void KillTweener(Tweener tweener, bool complete = false, bool withCallbacks = true)
	{
		KillTween(tweener, complete, withCallbacks);
	}

	private static void KillTween(Tween tween, bool complete, bool withCallbacks)
	{
		// Null or already killed tweens return at once, so calling this again does nothing.
		if (tween == null || !tween.IsActive()) { return; }
		if (complete) { tween.Complete(withCallbacks); }
		// Completing can kill a tween set to auto-kill, so it is checked again before Kill.
		if (tween.IsActive()) { tween.Kill(); }
	}
}
