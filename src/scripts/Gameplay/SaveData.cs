/*
 * Serializable settings for music and sound volume, window mode and resolution index, plus the
 * save slots, which start as one new SaveFile.
 */
using System.Collections.Generic;

[System.Serializable]
public class SaveData
{
	public float musicVol = 1f;
	public float soundVol = 1f;
	public int windowMode = 0;
	public int resolutionIndex = 0;

	public List<SaveFile> saveFiles = new List<SaveFile>() { new SaveFile() };
}
