/*
 * Serializable record of one scene: its name, visit count, first and last visit timestamps, its
 * litter pieces and its set flags.
 */
using System.Collections.Generic;

[System.Serializable]
public class SceneSaveData
{
	public string sceneName;
	public int visitCount;
	public int firstVisitClockTimestamp;
	public int lastVisitClockTimestamp;
	public List<SceneLitterSaveData> litter = new List<SceneLitterSaveData>();
	public List<string> flags = new List<string>();
}
