/*
 * A target that other code can sprinkle. Sprinkle raises SprinkledEvent, passing this target so
 * one listener can tell several targets apart. OnStart moves the object onto the INTERACTIVE
 * layer.
 */
using UnityEngine;

public class SprinkleTargetWB : WorldBehavior
{
	//--------------------------------------------------------------------------
	// EVENTS
	//--------------------------------------------------------------------------
	
	public delegate void SprinkleTargetWBDelegate(SprinkleTargetWB sprinkleTarget);
	public event SprinkleTargetWBDelegate SprinkledEvent;
	
	//--------------------------------------------------------------------------
	// PROPERTIES
	//--------------------------------------------------------------------------
	
	public string targetTag;
	
	//--------------------------------------------------------------------------
	// SETUP
	//--------------------------------------------------------------------------

	protected override void OnStart()
	{
		gameObject.layer = GameLayer.INTERACTIVE;
	}
	
	//--------------------------------------------------------------------------
	// PUBLIC METHODS
	//--------------------------------------------------------------------------

	public void Sprinkle()
	{
		// With no subscribers, sprinkling has no effect.
		if(SprinkledEvent != null)
			SprinkledEvent(this);
	}
	
	//--------------------------------------------------------------------------
	// DESTRUCTOR
	//--------------------------------------------------------------------------

	protected override void Destructor()
	{

	}
}
