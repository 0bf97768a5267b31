/*
 * A torch whose lights, particle emitters and optional music emitter switch on and off together.
 * It starts from onByDefault and is forced off at start when its conditions fail. Calls made
 * before OnStart only record the requested state, and OnStart then applies it.
 */
using UnityEngine;

public class TorchWB : WorldBehavior
{	
	//--------------------------------------------------------------------------
	// PROPERTIES
	//--------------------------------------------------------------------------
	
	public WorldLightFX[] worldLights;
	public ParticleEmitter2D[] particleEmitters;
	public MusicEmitter musicEmitter;
	public float offAlphaScaler;
	public bool onByDefault;

	public bool lightsOn { get { return _lightsOn; } }

	private bool _started;
	private bool _lightsOn;

	//--------------------------------------------------------------------------
	// PRIVATE METHODS
	//--------------------------------------------------------------------------
	
	protected override void OnAwake()
	{
		// Set in OnAwake so the default holds for any ToggleLights call that comes before OnStart.
		_lightsOn = onByDefault;
	}
	
	protected override void OnStart()
	{
		if(!Game.Session.Logic.IsConditionListMet(conditions, orCheck))
			_lightsOn = false;
		
		_started = true;
		
		ToggleLights(_lightsOn);
	}
	
	public void ToggleLights(bool lights)
	{
		_lightsOn = lights;
		
		// Before start, only the flag changes, and OnStart passes the latest value on.
		if(!_started)
			return;
		
		for(int i = 0; i < worldLights.Length; i++)
		{
			worldLights[i].lightOn = _lightsOn;
			// Lit keeps the sprite's original alpha, and unlit scales it. For example, 0.8 × 0.25
			// = 0.2.
			worldLights[i].spriteRenderer.color = ColorUtils.ColorAlpha(worldLights[i].spriteRenderer.color, _lightsOn ? worldLights[i].origAlpha : worldLights[i].origAlpha * offAlphaScaler);
		}
		
		for(int i = 0; i < particleEmitters.Length; i++)
		{
			if(_lightsOn)
				particleEmitters[i].Init(false);
			else
				particleEmitters[i].Stop();
		}
		
		if(musicEmitter != null)
		{
			if(_lightsOn)
				musicEmitter.Activate(false);
			else
				musicEmitter.Deactivate();
		}
	}
	
	//--------------------------------------------------------------------------
	// DESTRUCTOR
	//--------------------------------------------------------------------------

	protected override void Destructor()
	{
		
	}
}
