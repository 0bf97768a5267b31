/*
 * Keeps the game's SaveData in memory and moves it to and from a binary file in Unity's persistent
 * data path. The constructor looks for an existing file to read, trying the newest version first,
 * while writes go to the current-version file name. Init must run once before the rest: it loads
 * that file, or creates and writes a fresh SaveData, or, given a debug profile, builds temporary
 * SaveData that Save and Load then refuse to touch. SaveGame copies the player's state into the
 * slot chosen by activeSaveFileIndex and then writes the whole SaveData to disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

public class GamePersistence
{
    private const string SAVE_FILE_NAME = "TWSSaveData";
    private const  string SAVE_FILE_EXT = ".dat";
    /// <summary>
    /// Appended to SAVE_FILE_NAME to form the file name, so version 1 gives TWSSaveData1.dat. With
    /// a higher version the constructor can still read an older file, but it writes under the new
    /// name.
    /// </summary>
    private const int SAVE_FILE_VERSION = 1;

    public SaveData saveData;

    private bool _inited;
    private bool _debugMode;
    private string _loadFileName;
    private string _saveFileName;
    /// <summary>
    /// -1 means no slot is selected, so ActiveSaveFile returns null and WriteActiveSaveFile returns
    /// false until Init or the setter gives an index inside saveData.saveFiles.
    /// </summary>
    private int _activeSaveFileIndex;

    public GamePersistence()
    {
        _inited = false;
        _debugMode = false;
        _activeSaveFileIndex = -1;

        _loadFileName = null;
        // Counts down from the current version to 1, so the newest file that exists is the one
        // read. If none exists, _loadFileName stays null, and Init treats that as a first run.
        for (int saveFileVersion = SAVE_FILE_VERSION; saveFileVersion > 0; --saveFileVersion)
        {
            if (File.Exists(Application.persistentDataPath + "/" + SAVE_FILE_NAME + saveFileVersion + SAVE_FILE_EXT))
            {
                _loadFileName = Application.persistentDataPath + "/" + SAVE_FILE_NAME + saveFileVersion + SAVE_FILE_EXT;
                break;
            }
        }
        // Writes always target the current version's name, so data loaded from an older file is
        // saved to a new file rather than over the old one.
        _saveFileName = Application.persistentDataPath + "/" + SAVE_FILE_NAME + SAVE_FILE_VERSION + SAVE_FILE_EXT;
    }

    public int activeSaveFileIndex
    {
        get { return _activeSaveFileIndex; }
        set { _activeSaveFileIndex = value; }
    }

    public void Init(DebugProfileDefinition debugProfile)
    {
        // Later calls do nothing, so the first call alone decides between regular and debug data.
        if (_inited) { return; }

        // Set before Save, Load or LoadDebugProfile runs, because each of them returns at once
        // while _inited is false.
        _inited = true;

        if (debugProfile == null) { // regular save data
            if (_loadFileName == null)
            {
                // file does not exist - create the object and save it for the first time

                saveData = new SaveData();
                // Writes the default data straight away, so the next run finds a file and loads
                // it.
                Save();
            }
            else
            {
                Load();
            }

            _activeSaveFileIndex = 0;
        }
        else // debug profile - temporary save data
        {
            _debugMode = true;
            saveData = new SaveData();
            // _debugMode is set first because LoadDebugProfile returns early without it. From here
            // on Save and Load do nothing, so debug data never reaches disk.
            LoadDebugProfile(debugProfile);

            _activeSaveFileIndex = 0;
        }
    }

    public void SaveGame()
    {
        if (!_inited) { return; }

        // The player's state is copied in only when a slot is selected and a player exists; Save
        // runs in either case.
        if ((ActiveSaveFile() != null) && (Game.Session.Player != null))
        {
            WriteActiveSaveFile(Game.Session.Player.WriteSaveFile());
        }

        Save();
    }

    public void Save()
    {
        if (!_inited || _debugMode) { return; }

        BinaryFormatter bf = new BinaryFormatter();
        using (FileStream fs = File.OpenWrite(_saveFileName))
        {
            // BinaryFormatter writes the whole object graph, so SaveData and everything it holds
            // must be marked serializable.
            bf.Serialize(fs, saveData);
        }
    }

    private void Load()
    {
        if (!_inited || _debugMode) { return; }

        BinaryFormatter bf = new BinaryFormatter();
        using (FileStream fs = File.OpenRead(_loadFileName))
        {
            // A file that cannot be deserialized, or that holds something other than SaveData,
            // throws here, and Init does not catch it.
            saveData = (SaveData)bf.Deserialize(fs);
        }
    }

    private void LoadDebugProfile(DebugProfileDefinition debugProfile)
    {
        if (!_inited || !_debugMode) { return; }

        // we don't bother with profiles here

        saveData.musicVol = debugProfile.musicVol;
        saveData.soundVol = debugProfile.soundVol;

        // Debug slot i fills save slot i. A new SaveData must therefore already hold at least as
        // many saveFiles as the profile lists.
        for (int i = 0; i < debugProfile.saveFiles.Count; ++i)
        {
            DebugProfileSaveFileSubDefinition debugSaveFile = debugProfile.saveFiles[i];
            SaveFile saveFile = saveData.saveFiles[i];

            saveFile.started = true;

            // Day, hour and minute become one count of minutes from the clock's start. For
            // example, day 0, hour 1, min 5 gives MINUTES_PER_HOUR + 5.
            saveFile.clockMinutesElapsed = (debugSaveFile.day * ClockUtils.MINUTES_PER_DAY) + (debugSaveFile.hour * ClockUtils.MINUTES_PER_HOUR) + debugSaveFile.min;
            saveFile.equippedSlotIndex = debugSaveFile.equippedSlotIndex;

            saveFile.saveScene = debugSaveFile.saveScene;
            for (int j = 0; j < debugSaveFile.warpIndexes.Count; ++j)
            {
                saveFile.warpIndexes.Add(debugSaveFile.warpIndexes[j]);
            }
			for (int j = 0; j < debugSaveFile.earnedBadges.Count; ++j)
            {
                if (debugSaveFile.earnedBadges[j] == null) { continue; }

                BadgeSaveData newSaveBadge = new BadgeSaveData();

                newSaveBadge.badgeId = debugSaveFile.earnedBadges[j].id;
                newSaveBadge.badgeStatus = -1;
                newSaveBadge.fullyEarned = true;

                saveFile.badges.Add(newSaveBadge);
            }

            List<int> usedInventorySlotIndexes = new List<int>();
            // The position j in the debug list becomes the slot index, so entries without an
            // itemDefinition leave gaps instead of moving later items down.
            for (int j = 0; j < debugSaveFile.inventory.Count; ++j)
            {
                if ((debugSaveFile.inventory[j].itemDefinition == null) || (usedInventorySlotIndexes.Contains(j))) { continue; }

                InventorySlotSaveData newSaveInvSlot = new InventorySlotSaveData();

                newSaveInvSlot.slotIndex = j;
                newSaveInvSlot.itemId = debugSaveFile.inventory[j].itemDefinition.id;
                newSaveInvSlot.itemCount = debugSaveFile.inventory[j].itemCount;

                saveFile.inventory.Add(newSaveInvSlot);
                usedInventorySlotIndexes.Add(j);

                // Each stocked slot also adds one history entry, with its count recorded as the
                // total added.
                ItemHistorySaveData itemHistory = new ItemHistorySaveData();
                itemHistory.itemId = debugSaveFile.inventory[j].itemDefinition.id;
                itemHistory.totalAdded = debugSaveFile.inventory[j].itemCount;
                saveFile.inventoryHistory.Add(itemHistory);
            }

            for (int j = 0; j < debugSaveFile.worldObjects.Count; ++j)
            {
                DebugProfileSaveFileWorldObject curWorldObj = debugSaveFile.worldObjects[j];
                // World objects without a uId are dropped.
                if (StringUtils.IsEmpty(curWorldObj.uId)) { continue; }

                WorldObjectSaveData newSaveWorldObj = new WorldObjectSaveData();

                newSaveWorldObj.uId = curWorldObj.uId;
                newSaveWorldObj.state = curWorldObj.state;
                newSaveWorldObj.secondaryState = curWorldObj.secondaryState;
                newSaveWorldObj.clockTimestamp = curWorldObj.clockTimestamp;
                newSaveWorldObj.posX = curWorldObj.position.x;
                newSaveWorldObj.posY = curWorldObj.position.y;

                saveFile.worldObjects.Add(newSaveWorldObj);
            }

            for (int j = 0; j < debugSaveFile.scenes.Count; ++j)
            {
                DebugProfileSaveFileScene curScene = debugSaveFile.scenes[j];
                if (StringUtils.IsEmpty(curScene.sceneName)) { continue; }

                SceneSaveData newSaveScene = new SceneSaveData();

                newSaveScene.sceneName = curScene.sceneName;
                // Every listed scene is recorded as visited once.
                newSaveScene.visitCount = 1;
                for (int k = 0; k < curScene.flags.Count; ++k)
                {
                    newSaveScene.flags.Add(curScene.flags[k]);
                }

                saveFile.scenes.Add(newSaveScene);
            }

            for (int j = 0; j < debugSaveFile.globalFlags.Count; ++j)
            {
                if (StringUtils.IsEmpty(debugSaveFile.globalFlags[j].flagName)) { continue; }

                GlobalFlagSaveData newSaveFlag = new GlobalFlagSaveData();

                newSaveFlag.flagName = debugSaveFile.globalFlags[j].flagName;
                // Values below -1 are raised to -1; for example, -5 is stored as -1.
                newSaveFlag.flagValue = Mathf.Max(debugSaveFile.globalFlags[j].flagValue, -1);

                saveFile.globalFlags.Add(newSaveFlag);
            }

            for (int j = 0; j < debugSaveFile.cutscenesComplete.Count; ++j)
            {
                // Empty names are skipped, and a name repeated in the profile is stored once.
                if ((StringUtils.IsEmpty(debugSaveFile.cutscenesComplete[j])) || (saveFile.cutscenesComplete.Contains(debugSaveFile.cutscenesComplete[j]))) { continue; }

                saveFile.cutscenesComplete.Add(debugSaveFile.cutscenesComplete[j]);
            }

            for (int j = 0; j < debugSaveFile.digZonesComplete.Count; ++j)
            {
                if ((StringUtils.IsEmpty(debugSaveFile.digZonesComplete[j])) || (saveFile.digZonesComplete.Contains(debugSaveFile.digZonesComplete[j]))) { continue; }

                saveFile.digZonesComplete.Add(debugSaveFile.digZonesComplete[j]);
            }

            for (int j = 0; j < debugSaveFile.followCharacterDefinitions.Count; ++j)
            {
                // Null definitions are skipped, and each character id is added only once.
                if ((debugSaveFile.followCharacterDefinitions[j] != null) && (!saveFile.followCharacterIds.Contains(debugSaveFile.followCharacterDefinitions[j].id)))
                {
                    saveFile.followCharacterIds.Add(debugSaveFile.followCharacterDefinitions[j].id);
                }
            }
        }
    }

    public bool IsDebugMode()
    {
        return _debugMode;
    }

    public SaveFile ActiveSaveFile()
    {
        // The same bounds check as WriteActiveSaveFile. It gives null when there is no data, when
        // the index is -1, or when the index is past the last slot.
        if ((saveData != null) && (_activeSaveFileIndex >= 0) && (_activeSaveFileIndex < saveData.saveFiles.Count))
        {
            return saveData.saveFiles[_activeSaveFileIndex];
        }

        return null;
    }

    public bool WriteActiveSaveFile(SaveFile saveFile)
    {
        if ((saveData != null) && (_activeSaveFileIndex >= 0) && (_activeSaveFileIndex < saveData.saveFiles.Count))
        {
            // Replaces the slot's object outright. Nothing reaches disk until Save runs.
            saveData.saveFiles[_activeSaveFileIndex] = saveFile;

            return true;
        }

        return false;
    }

    public bool ResetActiveSaveFile()
    {
        // Puts an empty SaveFile in the active slot; returns false when no valid slot is selected.
        return WriteActiveSaveFile(new SaveFile());
    }
}
