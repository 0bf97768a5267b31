/*
 * On its first Update, sets or clears one named scene flag on the player, just once for each
 * instance.
 */
using UnityEngine;

public class SceneFlagSetterWB : WorldBehavior
{	
	//--------------------------------------------------------------------------
	// PROPERTIES
	//--------------------------------------------------------------------------
	
	public string sceneName;
	public string flagName;
	public bool setFlag;

	private bool _initialUpdate;

	//--------------------------------------------------------------------------
	// PRIVATE METHODS
	//--------------------------------------------------------------------------

	private void Update()
	{
		if(!_initialUpdate)
		{
			_initialUpdate = true;

			if(setFlag)
				Game.Session.Player.SetSceneFlag(sceneName, flagName);
			else
				Game.Session.Player.UnsetSceneFlag(sceneName, flagName);
		}
	}
}
