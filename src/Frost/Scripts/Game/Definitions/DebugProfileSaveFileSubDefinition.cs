/*
 * Contents of one preset save file in a debug profile: clock time, equipped slot, save scene,
 * warps, badges, inventory, world object states, scene and global flags, completed cutscenes and
 * dig zones, and followers.
 */
using System.Collections.Generic;

[System.Serializable]
public class DebugProfileSaveFileSubDefinition : SubDefinition
{
	public int day;
	/// <summary>
	/// The clock starts at hour 6 unless this is changed.
	/// </summary>
	public int hour = 6;
	public int min;
	/// <summary>
	/// Defaults to -1, which is below any list index.
	/// </summary>
	public int equippedSlotIndex = -1;
	public string saveScene;
	public List<int> warpIndexes = new List<int>();
	public List<BadgeDefinition> earnedBadges = new List<BadgeDefinition>();
	public List<DebugProfileSaveFileInventorySlot> inventory = new List<DebugProfileSaveFileInventorySlot>();
	public List<DebugProfileSaveFileWorldObject> worldObjects = new List<DebugProfileSaveFileWorldObject>();
	public List<DebugProfileSaveFileScene> scenes = new List<DebugProfileSaveFileScene>();
	public List<DebugProfileSaveFileGlobalFlag> globalFlags = new List<DebugProfileSaveFileGlobalFlag>();
	public List<string> cutscenesComplete = new List<string>();
	public List<string> digZonesComplete = new List<string>();
	public List<CharacterDefinition> followCharacterDefinitions = new List<CharacterDefinition>();
}
