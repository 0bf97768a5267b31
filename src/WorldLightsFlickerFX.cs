/*
 * Once flickerDelay has passed on Game.Session.Lifetime(), draws three random fractions and
 * offsets each lit light's alpha, scale and z rotation from its recorded originals. Because every
 * light uses the same fractions, they flicker in step. The timestamp then resets for the next
 * flicker.
 */
using UnityEngine;

public class WorldLightsFlickerFX: MonoBehaviour
{
	public WorldLightFX[] worldLights; // list of lights we're flicking
	public float flickerDelay; // between flicks

	private float _flickerTimestamp;

	private void Start()
	{
		_flickerTimestamp = Game.Session.Lifetime();
	}
	
	private void Update()
	{
		if (Game.Session.Lifetime() - _flickerTimestamp >= flickerDelay)
		{
			var flickerAlphaLerp = Random.Range(0f, 1f);
			var flickerScaleLerp = Random.Range(0f, 1f);
			var flickerRotationLerp = Random.Range(0f, 1f);

			for (var i = 0; i < worldLights.Length; i++)
			{
				// Lights that are off are skipped, so the day timer's lowered alpha is not
				// overwritten.
				if (!worldLights[i].lightOn)
				{
					continue;
				}

				// Alpha lands between origAlpha minus and plus flickerAlpha: 0.6 with 0.1 and a
				// fraction of 0.25 gives 0.55.
				worldLights[i].spriteRenderer.color = ColorUtils.ColorAlpha(worldLights[i].spriteRenderer.color, (worldLights[i].origAlpha + Mathf.Lerp(-worldLights[i].flickerAlpha, worldLights[i].flickerAlpha, flickerAlphaLerp)) * 1);
				// The scale factor runs from 1 - flickerScale to 1 + flickerScale, so a fraction
				// of 0.5 keeps the original scale.
				worldLights[i].transform.localScale = worldLights[i].origScale * Mathf.Lerp(1 - worldLights[i].flickerScale, 1 + worldLights[i].flickerScale, flickerScaleLerp);
				// Only z rotation jitters, always measured from the original angle, so it never
				// drifts.
				worldLights[i].transform.localEulerAngles = new Vector3(worldLights[i].transform.localEulerAngles.x, worldLights[i].transform.localEulerAngles.y, worldLights[i].origRotation.z + Mathf.Lerp(-worldLights[i].flickerRotation, worldLights[i].flickerRotation, flickerRotationLerp));
			}

			_flickerTimestamp = Game.Session.Lifetime();
		}
	}
}
