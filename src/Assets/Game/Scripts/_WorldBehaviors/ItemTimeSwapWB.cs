/*
 * Picks an item definition from the time of day, using swapInfos as ascending minute thresholds.
 */
using UnityEngine;

[System.Serializable]
public class ItemTimeSwapWBSwapInfo
{
	public ItemDefinition itemDefinition;
	public int clockMins;
}

public class ItemTimeSwapWB : WorldBehavior 
{
	public ItemTimeSwapWBSwapInfo[] swapInfos;

	protected override void OnStart() 
	{
	}

	public ItemDefinition GetCurrentItem ()
	{
		int tMins = Game.Session.Clock.DayMinutesElapsed (0);
		for (int i = 0; i < swapInfos.Length; i++)
		{
			// Returns the first entry whose threshold is at or past the current minute. With
			// thresholds 360 and 1080, minute 720 gives the second entry, and minute 1200 wraps
			// back to the first.
			if (tMins <= swapInfos[i].clockMins) return swapInfos[i].itemDefinition;
		}
		return swapInfos[0].itemDefinition;
	}

	protected override void Destructor () 
	{
	}
}
