/*
 * Lights a group of torches when the hotspot is entered and keeps that on or off state in
 * worldObject.playerData. In temporary mode, leaving the hotspot puts the torches out again.
 * OnStart applies the stored state silently, while enter and exit changes play a sound.
 */
using UnityEngine;

public class TorchHotspotLighterWB : WorldBehavior
{	
	//--------------------------------------------------------------------------
	// PROPERTIES
	//--------------------------------------------------------------------------
	
	public Hotspot hotspot;
	public TorchWB[] torches;
	public bool temporary;
	
	//--------------------------------------------------------------------------
	// PRIVATE METHODS
	//--------------------------------------------------------------------------
	
	protected override void OnStart()
	{
		ToggleTorches();
		
		hotspot.HotspotEnterEvent += OnHotspotEnter;
		hotspot.HotspotExitEvent += OnHotspotExit;
	}
	
	private void OnHotspotEnter(Hotspot hotspot)
	{
		// Re-entering while the torches are already on does nothing, so the lit sound doesn't
		// repeat.
		if(worldObject.playerData.state == LocalState.STATE_ON)
			return;

		// The state is updated first because ToggleTorches reads it to decide lit or unlit.
		worldObject.playerData.UpdateState(LocalState.STATE_ON, transform.position);

		ToggleTorches(true);
	}
	
	private void OnHotspotExit(Hotspot hotspot)
	{
		// Non-temporary torches stay lit once lit.
		if(!temporary || worldObject.playerData.state == LocalState.STATE_OFF)
			return;
		
		worldObject.playerData.UpdateState(LocalState.STATE_OFF, transform.position);
		
		ToggleTorches(true);
	}

	private void ToggleTorches(bool withSound = false)
	{
		bool makeLit = false;
		
		if(worldObject.playerData.state == LocalState.STATE_ON)
			makeLit = true;
		
		for(int i = 0; i < torches.Length; i++)
			torches[i].ToggleLights(makeLit);

		if(withSound)
		{
			if(makeLit)
				Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchLit);
			else
				Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchExtinguished);
		}
	}
	
	//--------------------------------------------------------------------------
	// DESTRUCTOR
	//--------------------------------------------------------------------------

	protected override void Destructor()
	{
		hotspot.HotspotEnterEvent -= OnHotspotEnter;
		hotspot.HotspotExitEvent -= OnHotspotExit;
	}
}
