/*
 * Writes alpha into every listed renderer only on frames where it changed since the last write,
 * keeping each renderer's RGB.
 */
using UnityEngine;

public class SpriteGroupFX: MonoBehaviour
{
	public SpriteRenderer[] spriteRenderers; // sprite colors we are controlling
	public float defaultAlpha; // when we start
	
	private float _oldAlpha;

	private float _alpha;
	public float alpha { get{ return _alpha; } set{ _alpha = value; } }

	private Color _color;

	private void Start()
	{
		// -1 lies outside the 0 to 1 alpha range, so the Update call below writes defaultAlpha out
		// at once.
		_oldAlpha = -1;

		_alpha = defaultAlpha;
		Update();
	}

	private void Update()
	{
		if (_alpha != _oldAlpha)
		{
			for (var i = 0; i < spriteRenderers.Length; i++)
			{
				_color = spriteRenderers[i].color;
				_color.a = _alpha;
				spriteRenderers[i].color = _color;
			}

			_oldAlpha = _alpha;
		}
	}

	private void OnDestroy()
	{
	}
}
