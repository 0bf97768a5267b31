/*
 * The flag names set for one scene in a debug save.
 */
using System.Collections.Generic;

[System.Serializable]
public class DebugProfileSaveFileScene
{
	public string sceneName;
	public List<string> flags = new List<string>();
}
