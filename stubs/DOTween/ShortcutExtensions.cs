// Stand-in for DOTween's shortcut extensions (ShortcutExtensions, ShortcutExtensions43, ShortcutExtensions46): the ones the game calls.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static readonly System.Random random = new System.Random(1);

		internal static Tweener On(this Tweener tween, UnityEngine.Object target) { tween.target = target; return tween; }

		/// <summary>
		/// The snapping argument is ignored here and in the other shortcuts that take it, so values
		/// are never rounded, unlike DOTween, which snaps them to whole numbers when it is true.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
			=> DOTween.To(() => target.position, v => target.position = v, endValue, duration).On(target);
		public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
			=> DOTween.To(() => target.position.x, x => { var p = target.position; p.x = x; target.position = p; }, endValue, duration).On(target);
		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
			=> DOTween.To(() => target.position.y, y => { var p = target.position; p.y = y; target.position = p; }, endValue, duration).On(target);
		public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
			=> DOTween.To(() => target.position.z, z => { var p = target.position; p.z = z; target.position = p; }, endValue, duration).On(target);
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
			=> DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration).On(target);
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
			=> DOTween.To(() => target.localPosition.x, x => { var p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration).On(target);
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
			=> DOTween.To(() => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration).On(target);
		public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
			=> DOTween.To(() => target.localPosition.z, z => { var p = target.localPosition; p.z = z; target.localPosition = p; }, endValue, duration).On(target);
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
			=> DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration).On(target);
		public static Tweener DOScale(this Transform target, float endValue, float duration) => target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		public static Tweener DOScaleX(this Transform target, float endValue, float duration)
			=> DOTween.To(() => target.localScale.x, x => { var s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration).On(target);
		public static Tweener DOScaleY(this Transform target, float endValue, float duration)
			=> DOTween.To(() => target.localScale.y, y => { var s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration).On(target);
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
			=> DOTween.Rotate(() => target.localRotation, q => target.localRotation = q, endValue, duration, new Plugins.Options.QuaternionOptions { rotateMode = mode }).On(target);
		/// <summary>
		/// Vibrato and randomness are ignored in this stub, and each frame takes a fresh random
		/// offset from a fixed-seed generator; DOTween instead builds a path of shake points whose
		/// count comes from vibrato and whose directions vary by randomness.
		/// </summary>
		public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
			=> Shake(() => target.localPosition, v => target.localPosition = v, duration, strength, fadeOut).On(target);
		public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
			=> Shake(() => target.localScale, v => target.localScale = v, duration, strength, fadeOut).On(target);
		public static Tweener DOPitch(this AudioSource target, float endValue, float duration)
			=> DOTween.To(() => target.pitch, p => target.pitch = p, endValue, duration).On(target);

		// Shakes x and y around the start value by up to `strength` (fading out if asked), back on the start value at the end.
		static Tweener Shake(Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, float duration, float strength, bool fadeOut)
			=> new Tweener(duration, () =>
			{
				Vector3 s = getter();
				return k =>
				{
					double angle = random.NextDouble() * 2 * Math.PI;
					float r = k >= 1f ? 0f : strength * (fadeOut ? 1f - k : 1f) * (float)random.NextDouble();
					setter(s + new Vector3((float)Math.Cos(angle) * r, (float)Math.Sin(angle) * r, 0f));
				};
			});
	}

	public static class ShortcutExtensions43
	{
		public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
			=> DOTween.To(() => target.color, c => target.color = c, endValue, duration).On(target);
		public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
			=> DOTween.To(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration).On(target);
	}

	public static class ShortcutExtensions46
	{
		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
			=> DOTween.To(() => target.alpha, a => target.alpha = a, endValue, duration).On(target);
		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
			=> DOTween.To(() => target.color, c => target.color = c, endValue, duration).On(target);
		public static Tweener DOFade(this Graphic target, float endValue, float duration)
			=> DOTween.To(() => target.color.a, a => { var c = target.color; c.a = a; target.color = c; }, endValue, duration).On(target);
		public static Tweener DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false)
			=> DOTween.To(() => target.anchoredPosition3D, v => target.anchoredPosition3D = v, endValue, duration).On(target);
		public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
			=> DOTween.To(() => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration).On(target);
		public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
			=> DOTween.To(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration).On(target);
	}
}
