using UnityEngine;

/// <summary>
/// Switches lights, particles, pulse groups and music on or off by time of day.
/// </summary>
public class WorldLightDayTimerFX: MonoBehaviour
{
	public WorldLightFX[] worldLights; // list of lights we're cycling on and off
	public ParticleEmitter2D[] particleEmitters; // particles we are activating/deactiving
	public FadePulseGroupFX[] fadePulseGroups; // sprites we're turning on/off
	public MusicEmitter musicEmitter;

	public int onTimeMins; // when we start the effects
	public int offTimeMins; // when we want them off

	public float offAlphaScaler; // scaler for once we turn off

	public float animDuration; // tween length when changing from on to off

	private bool _lightsOn;

	private void Awake()
	{
		_lightsOn = true;
	}

	private void Start()
	{
		Game.Session.Clock.MinuteTickEvent += OnClockMinuteTick;
		// Forced, so the real state applies even though Awake assumes lights are on.
		CheckLights(true);
	}

	private void OnClockMinuteTick()
	{
		CheckLights();
	}

	private void CheckLights(bool force = false)
	{
		var timeMins = Game.Session.Clock.DayMinutesElapsed();

		// turn lights back on (checking _lightsOn is vital to prevent multiple check storms)
		if ((!_lightsOn || force) && (timeMins < offTimeMins || timeMins >= onTimeMins))
		{
			ToggleLights(true, force);
		}
		// turn lights off on schedule
		else if ((_lightsOn || force) && (timeMins >= offTimeMins && timeMins < onTimeMins))
		{
			ToggleLights(false, force);
		}
	}

	private void ToggleLights(bool lights, bool force = false)
	{
		_lightsOn = lights;

		for(var i = 0; i < worldLights.Length; i++)
		{
			worldLights[i].lightOn = _lightsOn;
			// Off alpha is origAlpha times offAlphaScaler, e.g. 0.8 * 0.25 = 0.2.
			worldLights[i].spriteRenderer.color = ColorUtils.ColorAlpha(worldLights[i].spriteRenderer.color, _lightsOn ? worldLights[i].origAlpha : worldLights[i].origAlpha * offAlphaScaler);
		}

		for (var i = 0; i < particleEmitters.Length; i++)
		{
			if (_lightsOn)
			{
				// force is passed through to Init on the initial check.
				particleEmitters[i].Init(force);
			}
			else
			{
				particleEmitters[i].Stop();
			}
		}

		for (var i = 0; i < fadePulseGroups.Length; i++)
		{
			if (_lightsOn)
			{
				fadePulseGroups[i].Activate(animDuration);
			}
			else
			{
				fadePulseGroups[i].Deactivate(animDuration);
			}
		}

		if (musicEmitter != null)
		{
			if (_lightsOn)
			{
				musicEmitter.Activate(false);
			}
			else
			{
				musicEmitter.Deactivate();
			}
		}
	}

	private void OnDestroy()
	{
		// Unsubscribe, or the clock keeps calling a destroyed object.
		Game.Session.Clock.MinuteTickEvent -= OnClockMinuteTick;
	}
}
