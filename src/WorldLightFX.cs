/*
 * Wraps a light sprite and records its starting alpha, scale and rotation in Awake.
 * WorldLightsFlickerFX jitters the light around these values, and WorldLightDayTimerFX scales
 * origAlpha down when lights go off. Both read lightOn. The three flicker fields are ranges that
 * WorldLightsFlickerFX reads.
 */
using UnityEngine;

public class WorldLightFX: MonoBehaviour
{
	public bool overLayer; // put sprite on top of map
	public float flickerAlpha; // per frame flicker
	public float flickerScale; // per frame flicker
	public float flickerRotation; // per frame flicker
	public bool offByDefault; // can light turned off

	private SpriteRenderer _spriteRenderer;
	public SpriteRenderer spriteRenderer { get { return _spriteRenderer; } }

	private bool _lightOn;	// light currently on
	public bool lightOn { get { return _lightOn; } set { _lightOn = value; } }

	private float _origAlpha;
	public float origAlpha { get { return _origAlpha; } }

	private Vector3 _origScale;
	public Vector3 origScale { get { return _origScale; } }

	private Vector3 _origRotation;
	public Vector3 origRotation { get { return _origRotation; } }

	private void Awake()
	{
		_spriteRenderer = GetComponent<SpriteRenderer>();

		// Awake runs before any Start, so these values are set before other components' Start
		// reads them.
		_lightOn = !offByDefault;

		_origAlpha = _spriteRenderer.color.a;
		_origScale = transform.localScale;
		_origRotation = transform.localEulerAngles;
	}

	private void Start()
	{
		if (overLayer)
		{
			_spriteRenderer.sortingLayerName = "WorldOver";
		}

		if (!_lightOn)
		{
			// An off-by-default light is hidden with zero alpha, while _origAlpha keeps its
			// authored alpha for turning it back on.
			_spriteRenderer.color = ColorUtils.ColorAlpha(_spriteRenderer.color, 0);
		}
	}

	public void Recolor(Color color, bool turnOn)
	{
		_spriteRenderer.color = color;
		// Resetting the baseline makes flicker and the day cycle work from the new colour's alpha.
		_origAlpha = color.a;

		_lightOn = turnOn;
	}

	public void TurnOff()
	{
		_lightOn = false;
		// _origAlpha is kept, so the light can later be restored to its previous brightness.
		_spriteRenderer.color = ColorUtils.ColorAlpha(_spriteRenderer.color, 0);
	}
}
