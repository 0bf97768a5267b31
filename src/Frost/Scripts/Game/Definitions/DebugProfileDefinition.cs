/*
 * Debug profile asset holding music and sound volumes and preset save files.
 */
using System.Collections.Generic;

public class DebugProfileDefinition : Definition
{
	public float musicVol = 1f;
	public float soundVol = 1f;
	public List<DebugProfileSaveFileSubDefinition> saveFiles = new List<DebugProfileSaveFileSubDefinition>();
}
