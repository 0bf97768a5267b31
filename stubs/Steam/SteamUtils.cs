// Stand-in for the game's Steam achievements wrapper (Steamworks): records the achievements unlocked.
using System.Collections.Generic;

public static class SteamUtils
{
	// Stand-in only: the achievement names unlocked so far, in order.
	public static readonly List<string> unlockedAchievements = new List<string>();

	static SteamUtils() { UnityEngine.Engine.OnReset += unlockedAchievements.Clear; }

	public static void UnlockAchievement(string achievementName, bool storeStats)
	{
		if (!unlockedAchievements.Contains(achievementName)) unlockedAchievements.Add(achievementName);
	}
}
