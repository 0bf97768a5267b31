/*
 * Serializable state of one save slot: whether it has started, the clock minutes, the equipped
 * slot and the save scene, plus lists of warps, badges, inventory, item history, world objects,
 * scenes, global flags, completed cutscenes, completed dig zones and follower ids.
 */
using System.Collections.Generic;

[System.Serializable]
public class SaveFile
{
	public bool started = false;

	/// <summary>
	/// 360 minutes is 6 hours past midnight.
	/// </summary>
	public int clockMinutesElapsed = 360; // 6am
	public int equippedSlotIndex = -1;

	public string saveScene = string.Empty;

	public List<int> warpIndexes = new List<int>();
	public List<BadgeSaveData> badges = new List<BadgeSaveData>();
	public List<InventorySlotSaveData> inventory = new List<InventorySlotSaveData>();
	public List<ItemHistorySaveData> inventoryHistory = new List<ItemHistorySaveData>();
	public List<WorldObjectSaveData> worldObjects = new List<WorldObjectSaveData>();
	public List<SceneSaveData> scenes = new List<SceneSaveData>();
	public List<GlobalFlagSaveData> globalFlags = new List<GlobalFlagSaveData>();
	public List<string> cutscenesComplete = new List<string>();
	public List<string> digZonesComplete = new List<string>();
	public List<int> followCharacterIds = new List<int>();
}
