/*
 * Holds one player's saved progress: clock, equipped slot, save scene, warps, badges, an
 * index-keyed inventory with per-item add/remove totals, world-object and per-scene state, global
 * flags, finished cutscenes and dig zones, and followers. ReadSaveFile rebuilds every collection
 * from a SaveFile after wiping it with Clear, and WriteSaveFile flattens the dictionaries back
 * into the SaveFile lists, with each *PlayerData type converting its own entry. Many lookups
 * create a default entry when none exists, so reading a scene, badge or world object can add data
 * that is later saved. Inventory changes only set a flag, and Update turns that flag into at most
 * one InventoryChangeEvent per call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[ System.Serializable]
public class PlayerManager {

  //========
  // Events
  //========

  // Delegates
  public delegate void PlayerManagerDelegate();
  public event PlayerManagerDelegate InventoryChangeEvent;


  //================
  // Public Fields
  //================

  public bool started = false;

  /// <summary>
  /// Minutes on the in-game clock; scene visits, litter and world-object updates copy it as their
  /// timestamp.
  /// </summary>
  public int clockMinutesElapsed = 0;
  /// <summary>
  /// Key into inventory of the equipped slot, or -1 when nothing is equipped; the swap and remove
  /// methods keep it pointing at the moved or emptied slot.
  /// </summary>
  public int equippedSlotIndex = -1;

  public string saveScene = string.Empty;

  public List<int> warpIndexes = new List<int>();

  public List<BadgePlayerData> badges = new List<BadgePlayerData>();

  /// <summary>
  /// Sparse map from slot index to slot contents, so gaps between indexes are allowed and new slots
  /// take the lowest free index.
  /// </summary>
  public Dictionary<int, InventorySlotPlayerData> inventory = new Dictionary<int, InventorySlotPlayerData>();
  /// <summary>
  /// Running totals of how many of each item were ever added and removed, kept even after the item
  /// leaves the inventory.
  /// </summary>
  public Dictionary<ItemDefinition, ItemHistoryPlayerData> inventoryHistory = new Dictionary<ItemDefinition, ItemHistoryPlayerData>();

  public Dictionary<string, WorldObjectPlayerData> worldObjects = new Dictionary<string, WorldObjectPlayerData>();

  public Dictionary<string, ScenePlayerData> scenes = new Dictionary<string, ScenePlayerData>();
  public Dictionary<string, int> globalFlags = new Dictionary<string, int>();

  public List<string> cutscenesComplete = new List<string>();
  public List<string> digZonesComplete = new List<string>();

  public List<CharacterDefinition> followCharacterDefinitions = new List<CharacterDefinition>();


  /// <summary>
  /// Set by every inventory add or remove and cleared by Update, so several changes in one frame
  /// raise the event only once.
  /// </summary>
  public bool _inventoryChanged = false;


  //================
  // Public Methods
  //================

  public void Update() {
    // The flag is reset before the event is raised, so a handler that changes the inventory again
    // sets it for the next Update rather than being lost.
    if(_inventoryChanged) {
      _inventoryChanged = false;
      if(InventoryChangeEvent != null) {
        InventoryChangeEvent();
      }
    }
  }


  //=============
  // Constructor
  //=============

  public PlayerManager() {
    // Clear sets the starting values, so a new instance matches a freshly started game.
    Clear();
  }


  //============================
  // Public Methods: Save Data
  //============================

  public void Clear() {
    started = false;

    clockMinutesElapsed = 360; // 6am
    equippedSlotIndex = -1;

    saveScene = string.Empty;

    warpIndexes.Clear();

    badges.Clear();

    inventory.Clear();
    inventoryHistory.Clear();

    worldObjects.Clear();

    scenes.Clear();
    globalFlags.Clear();

    cutscenesComplete.Clear();
    digZonesComplete.Clear();

    followCharacterDefinitions.Clear();
  }
  public void ReadSaveFile(SaveFile saveFile) {
    // Wiping first keeps data from an earlier session from mixing with the loaded file.
    Clear();

    started = saveFile.started;

    clockMinutesElapsed = saveFile.clockMinutesElapsed;
    equippedSlotIndex = saveFile.equippedSlotIndex;

    saveScene = saveFile.saveScene;

    for(int i = 0; i < saveFile.warpIndexes.Count; i++) {
      warpIndexes.Add(saveFile.warpIndexes[i]);
    }

    for(int i = 0; i < saveFile.badges.Count; i++) {
      badges.Add(new BadgePlayerData(saveFile.badges[i]));
    }

    for(int i = 0; i < saveFile.inventory.Count; i++) {
      // Dictionary.Add throws on a repeated key, so a save with two entries for one slot index,
      // scene, object id or flag name stops the load partway through.
      inventory.Add(saveFile.inventory[i].slotIndex, new InventorySlotPlayerData(saveFile.inventory[i]));
    }
    for(int i = 0; i < saveFile.inventoryHistory.Count; i++) {
      // Item history is saved by item id and turned back into ItemDefinition keys through the item
      // table.
      inventoryHistory.Add(Game.Data.Items.Get(saveFile.inventoryHistory[i].itemId), new ItemHistoryPlayerData(saveFile.inventoryHistory[i]));
    }

    for(int i = 0; i < saveFile.worldObjects.Count; i++) {
      worldObjects.Add(saveFile.worldObjects[i].uId, new WorldObjectPlayerData(saveFile.worldObjects[i]));
    }

    for(int i = 0; i < saveFile.scenes.Count; i++) {
      scenes.Add(saveFile.scenes[i].sceneName, new ScenePlayerData(saveFile.scenes[i]));
    }
    for(int i = 0; i < saveFile.globalFlags.Count; i++) {
      globalFlags.Add(saveFile.globalFlags[i].flagName, saveFile.globalFlags[i].flagValue);
    }
    for(int i = 0; i < saveFile.cutscenesComplete.Count; i++) {
      cutscenesComplete.Add(saveFile.cutscenesComplete[i]);
    }
    for(int i = 0; i < saveFile.digZonesComplete.Count; i++) {
      digZonesComplete.Add(saveFile.digZonesComplete[i]);
    }
    for(int i = 0; i < saveFile.followCharacterIds.Count; i++) {
      followCharacterDefinitions.Add(Game.Data.Characters.Get(saveFile.followCharacterIds[i]));
    }
  }
  public SaveFile WriteSaveFile() {
    SaveFile saveFile = new SaveFile();

    saveFile.started = started;

    saveFile.clockMinutesElapsed = clockMinutesElapsed;
    saveFile.equippedSlotIndex = equippedSlotIndex;

    saveFile.saveScene = saveScene;

    for(int i = 0; i < warpIndexes.Count; i++) {
      saveFile.warpIndexes.Add(warpIndexes[i]);
    }

    for(int i = 0; i < badges.Count; i++) {
      saveFile.badges.Add(badges[i].WriteData());
    }

    // Dictionary entries are written in enumeration order, so the order of these save lists is not
    // meaningful; the key is stored inside each record instead.
    foreach(int i in inventory.Keys) {
      saveFile.inventory.Add(inventory[i].WriteData(i));
    }
    foreach(ItemDefinition i in inventoryHistory.Keys) {
      saveFile.inventoryHistory.Add(inventoryHistory[i].WriteData(i));
    }

    foreach(string i in worldObjects.Keys) {
      saveFile.worldObjects.Add(worldObjects[i].WriteData(i));
    }

    foreach(string i in scenes.Keys) {
      saveFile.scenes.Add(scenes[i].WriteData(i));
    }
    foreach(string i in globalFlags.Keys) {
      GlobalFlagSaveData globalFlag = new GlobalFlagSaveData();
      globalFlag.flagName = i;
      globalFlag.flagValue = globalFlags[i];
      saveFile.globalFlags.Add(globalFlag);
    }
    for(int i = 0; i < cutscenesComplete.Count; i++) {
      saveFile.cutscenesComplete.Add(cutscenesComplete[i]);
    }
    for(int i = 0; i < digZonesComplete.Count; i++) {
      saveFile.digZonesComplete.Add(digZonesComplete[i]);
    }
    for(int i = 0; i < followCharacterDefinitions.Count; i++) {
      // Followers are saved by id and looked up again in ReadSaveFile.
      saveFile.followCharacterIds.Add(followCharacterDefinitions[i].id);
    }

    return saveFile;
  }


  //==========================
  // Public Methods: Badges
  //==========================

  public void EarnBadge(BadgeDefinition badgeDef, bool full, int status = 0) {
    // Asking without soft creates a placeholder entry when the badge has never been touched, so
    // any badge passed in ends up in the list.
    BadgePlayerData badgePlayerData = GetBadgePlayerData(badgeDef);
      // A fully earned badge is final: later calls, full or partial, leave it unchanged.
      if(badgePlayerData.fullyEarned) { return; }
    if(full) {
      // Full earning sets status to -1, the same value a placeholder starts with, so fullyEarned
      // rather than status tells the two apart.
      badgePlayerData.badgeStatus = -1;
      badgePlayerData.fullyEarned = true;

      // Move to end of list
      badges.Remove(badgePlayerData);
      // Keeping the list in earn order lets GetLastBadgePlayerData(true) return the most recently
      // completed badge by scanning from the end.
      badges.Add(badgePlayerData);

      Game.Session.Cutscenes.earnedBadge = true;

      // The Steam achievement is unlocked only on Steam builds and only for badges that name one.
      if(Game.Session.hook.isSteamBuild && !StringUtils.IsEmpty(badgeDef.achievementName)) {
        SteamUtils.UnlockAchievement(badgeDef.achievementName, true);
      }
    }
    else {
      // A partial earn just records the given progress status and may lower an earlier one.
      badgePlayerData.badgeStatus = status;
      badgePlayerData.fullyEarned = false;
    }
  }
  /// <summary>
  /// Matches on the definition with a linear scan; with soft false a missing badge is added with
  /// status -1 and not earned, with soft true null is returned and nothing changes.
  /// </summary>
  public BadgePlayerData GetBadgePlayerData(BadgeDefinition badgeDef, bool soft = false) {
    for(int i = 0; i < badges.Count; i++) {
      if(badges[i].badgeDefinition == badgeDef) {
        return badges[i];
      }
    }
    if(!soft) {
      BadgePlayerData badgePlayerData = new BadgePlayerData(null);
      badgePlayerData.badgeDefinition = badgeDef;
      badgePlayerData.badgeStatus = -1;
      badgePlayerData.fullyEarned = false;
      badges.Add(badgePlayerData);
      return badgePlayerData;
    }
    return null;
  }
  /// <summary>
  /// Scans from the end; with full false the last entry is returned even if it is only a
  /// placeholder created by a lookup.
  /// </summary>
  public BadgePlayerData GetLastBadgePlayerData(bool full) {
    for(int i = badges.Count - 1; i >= 0; i--) {
      if(!full || badges[i].fullyEarned) {
        return badges[i];
      }
    }
    return null;
  }
  public int GetBadgeCountOfType(BadgeType badgeType) {
    int badgeCount = 0;
    for(int i = 0; i < badges.Count; i++) {
      if(badges[i].fullyEarned && badges[i].badgeDefinition.badgeType == badgeType) {
        badgeCount++;
      }
    }
    return badgeCount;
  }
  public int GetTotalBadgeCount() {
    int badgeCount = 0;
    for(int i = 0; i < badges.Count; i++) {
      // Trophies are left out of the total, while GetBadgeCountOfType(BadgeType.TROPHY) can still
      // count them.
      if(badges[i].fullyEarned && badges[i].badgeDefinition.badgeType != BadgeType.TROPHY) {
        badgeCount++;
      }
    }
    return badgeCount;
  }


  //============================
  // Public Methods: Inventory
  //============================

  public void AddInventoryItem(ItemDefinition itemDef, int itemCount = 1, bool attemptEvolve = false) {
    // A null item or a count below 1 is ignored and does not mark the inventory changed.
    if(itemDef == null || itemCount < 1) { return; }

    int slotIndex = -1;
    int count = 0;
    // Evolving replaces an existing stack of the base item in place, preferring the slot targeted
    // for gifting, and keeps its count; the requested count is dropped, and the history records
    // the stack's existing count as added for the new item.
    if(attemptEvolve && itemDef.baseItem != null) {
      slotIndex = Game.Session.Inventory.GetTargetGiftSlotIndexWithItem(itemDef.baseItem);
      if(slotIndex == -1) {
        slotIndex = GetFirstSlotIndexWithItem(itemDef.baseItem);
      }
      if(slotIndex != -1) {
        inventory[slotIndex].itemDefinition = itemDef;
        count = inventory[slotIndex].itemCount;
        itemCount = 0;
      }
    }

    // Normal path: fill the first stack of this item that has room, otherwise open a new empty
    // slot at the lowest unused index.
    if(slotIndex == -1) {
      foreach(int positionIndex in inventory.Keys) {
        if(inventory[positionIndex].itemDefinition == itemDef && inventory[positionIndex].itemDefinition.stackable
          && inventory[positionIndex].itemCount < inventory[positionIndex].itemDefinition.stackLimit) {
          slotIndex = positionIndex;
          break;
        }
      }
      if(slotIndex == -1) {
        slotIndex = 0;
        // Example: with slots 0, 1 and 3 in use the new slot becomes 2.
        while(inventory.ContainsKey(slotIndex)) { slotIndex++; }
        InventorySlotPlayerData newSlot = new InventorySlotPlayerData();
        newSlot.itemDefinition = itemDef;
        newSlot.itemCount = 0;
        inventory.Add(slotIndex, newSlot);
      }

      if(inventory[slotIndex].itemDefinition.stackable) {
        // Only as many as fit are placed here. Example: stack limit 10, a stack holding 7, adding
        // 5 puts 3 here and leaves 2 for the recursive call, which finds no room and opens a new
        // slot with 2.
        count = Mathf.Min(itemCount, inventory[slotIndex].itemDefinition.stackLimit - inventory[slotIndex].itemCount);
      }
      else {
        // A non-stackable item takes one slot per unit, so adding 3 recurses until three slots are
        // created.
        count = 1;
      }
      itemCount -= count;
      inventory[slotIndex].itemCount += count;
    }

    if(!inventoryHistory.ContainsKey(itemDef)) {
      inventoryHistory.Add(itemDef, new ItemHistoryPlayerData());
    }
    inventoryHistory[itemDef].totalAdded += count;

    if(itemCount > 0) {
      // The leftover is added by recursion with evolving turned off, so only the first unit can
      // evolve a stack.
      AddInventoryItem(itemDef, itemCount, false);
    }

    _inventoryChanged = true;
  }
  public void RemoveInventoryItem(ItemDefinition itemDef, int itemCount = 1) {
    if(itemDef == null || itemCount < 1) { return; }
    // Prefers the slot chosen for gifting, then the first slot holding the item.
    int slotIndex = Game.Session.Inventory.GetTargetGiftSlotIndexWithItem(itemDef);
    if(slotIndex == -1) {
      slotIndex = GetFirstSlotIndexWithItem(itemDef);
    }
    if(slotIndex != -1) {
      RemoveInventoryItem(slotIndex, itemCount);
    }
  }
  public void RemoveInventoryItem(int slotIndex, int itemCount = 1) {
    if(!inventory.ContainsKey(slotIndex) || itemCount < 1) { return; }
    // Removing any amount from the equipped slot unequips it, even when some of the stack remains.
    if(slotIndex == equippedSlotIndex) {
      equippedSlotIndex = -1;
      Game.Session.playerAvatar.character.UnequipItem();
    }
    ItemDefinition itemDef = inventory[slotIndex].itemDefinition;
    // Removal is capped at what the slot holds, and the rest is taken from other slots through the
    // item overload below.
    int count = Mathf.Min(itemCount, inventory[slotIndex].itemCount);
    itemCount -= count;
    inventory[slotIndex].itemCount -= count;

    if(inventory[slotIndex].itemCount <= 0) {
      // An evolved item whose stack runs out turns back into one unit of its base item instead of
      // freeing the slot.
      if(itemDef.baseItem != null && itemDef.devolveOnRemove) {
        inventory[slotIndex].itemDefinition = itemDef.baseItem;
        inventory[slotIndex].itemCount = 1;
      }
      else {
        inventory.Remove(slotIndex);
      }
    }

    // History is booked under the item that was in the slot before any devolving.
    if(!inventoryHistory.ContainsKey(itemDef)) {
      inventoryHistory.Add(itemDef, new ItemHistoryPlayerData());
    }
    inventoryHistory[itemDef].totalRemoved += count;

    if(itemCount > 0) {
      // Example: removing 5 from a slot of 3 empties it and then removes the other 2 from the next
      // slot holding this item; if none is left the remainder is silently dropped.
      RemoveInventoryItem(itemDef, itemCount);
    }

    _inventoryChanged = true;
  }
  public void SwapInventorySlots(int fromIndex, int toIndex) {
    if(!inventory.ContainsKey(fromIndex) || fromIndex == toIndex) { return; }

    if(inventory.ContainsKey(toIndex)) {
      // Dropping onto a stack of the same stackable item merges as much as fits instead of
      // swapping. Example: limit 10, source 4, target 8 moves 2, leaving 10 and 2, and both slots
      // stay.
      if(inventory[toIndex].itemDefinition == inventory[fromIndex].itemDefinition && inventory[fromIndex].itemDefinition.stackable) {
        int count = Mathf.Min(inventory[fromIndex].itemCount,
          inventory[toIndex].itemDefinition.stackLimit - inventory[toIndex].itemCount);
        inventory[toIndex].itemCount += count;
        inventory[fromIndex].itemCount -= count;
        if(inventory[fromIndex].itemCount <= 0) {
          inventory.Remove(fromIndex);
          // The equipped index follows the items only when the source slot is used up by the
          // merge.
          if(equippedSlotIndex == fromIndex) { equippedSlotIndex = toIndex; }
        }
        return;
      }
      else {
        InventorySlotPlayerData toSlot = inventory[toIndex];
        inventory[toIndex] = inventory[fromIndex];
        inventory[fromIndex] = toSlot;
      }
    }
    else {
      // Moving to an empty index re-keys the same slot object rather than copying it.
      inventory.Add(toIndex, inventory[fromIndex]);
      inventory.Remove(fromIndex);
    }

    // After a swap or move the equipped index follows the slot it was on, so the same items stay
    // equipped.
    if(equippedSlotIndex == fromIndex) {
      equippedSlotIndex = toIndex;
    }
    else if(equippedSlotIndex == toIndex) {
      equippedSlotIndex = fromIndex;
    }
  }
  /// <summary>
  /// An itemCount of 0 or less matches any stack size; a positive value matches only a stack of
  /// exactly that size. The result is the first match in dictionary order, not necessarily the
  /// lowest index, or -1.
  /// </summary>
  public int GetFirstSlotIndexWithItem(ItemDefinition itemDef, int itemCount = 0) {
    foreach(int i in inventory.Keys) {
      if(inventory[i].itemDefinition == itemDef &&
        (itemCount <= 0 || inventory[i].itemCount == itemCount)) { return i; }
    }
    return -1;
  }
  /// <summary>
  /// Sums every stack of the item across all slots, so a split stack reports its full total.
  /// </summary>
  public int GetInventoryItemCount(ItemDefinition itemDef) {
    int count = 0;
    foreach(int i in inventory.Keys) {
      if(inventory[i].itemDefinition == itemDef) {
        count += inventory[i].itemCount;
      }
    }
    return count;
  }
  public InventorySlotPlayerData GetInventorySlotByIndex(int slotIndex) {
    if(inventory.ContainsKey(slotIndex)) {
      return inventory[slotIndex];
    }
    return null;
  }
  public List<InventorySlotPlayerData> GetInventorySlotsByIndexes(List<int> slotIndexes) {
    List<InventorySlotPlayerData> invSlots = new List<InventorySlotPlayerData>();
    for(int i = 0; i < slotIndexes.Count; i++) {
      // Missing indexes give null entries, so the result keeps one entry per requested index in
      // the same order.
      invSlots.Add(GetInventorySlotByIndex(slotIndexes[i]));
    } 
    return invSlots;
  }
  public List<ItemDefinition> GetInventoryItemsBySlotIndexes(List<int> slotIndexes) {
    List<ItemDefinition> itemDefs = new List<ItemDefinition>();
    List<InventorySlotPlayerData> invSlots = GetInventorySlotsByIndexes(slotIndexes);
    for(int i = 0; i < invSlots.Count; i++) {
      // Empty slots are skipped and each item appears once, in order of first appearance.
      if(invSlots[i] != null && !itemDefs.Contains(invSlots[i].itemDefinition)) {
        itemDefs.Add(invSlots[i].itemDefinition);
      }
    } 
    return itemDefs;
  }
  public bool HasGiftableInventoryItem() {
    foreach(int i in inventory.Keys) {
      if(inventory[i].itemDefinition.giftable) {
        return true;
      }
    }
    return false;
  }

  //================================
  // Public Methods: World Objects
  //================================

  public WorldObjectPlayerData GetWorldObjectPlayerDataByString(string uId) {
    if(worldObjects.ContainsKey(uId)) {
      return worldObjects[uId];
    }
    // An unknown id gets a new default record stored under it, so callers always get an object
    // they can update.
    return worldObjects[uId] = new WorldObjectPlayerData();
  }

  //===========================
  // Public Methods: Location
  //===========================

  public ScenePlayerData GetSceneByName(string sceneName = null) {
    // Null or empty means the scene currently loaded in the world.
    if(StringUtils.IsEmpty(sceneName)) {
      sceneName = Game.Session.World.GetCurrentSceneName();
    }
    // Every lookup, including the read-only checks below, creates a record for an unseen scene,
    // and that record is saved.
    if(!scenes.ContainsKey(sceneName)) {
      scenes.Add(sceneName, new ScenePlayerData());
    }
    return scenes[sceneName];
  }
  public ScenePlayerData VisitScene(string sceneName = null) {
    ScenePlayerData sceneData = GetSceneByName(sceneName);
    sceneData.visitCount += 1;
    // The first-visit time is set only when the count reaches 1; the last-visit time moves on
    // every visit.
    if(sceneData.visitCount <= 1) {
      sceneData.firstVisitClockTimestamp = clockMinutesElapsed;
    }
    sceneData.lastVisitClockTimestamp = clockMinutesElapsed;
    return sceneData;
  }
  public bool HasVisitedScene(string sceneName = null) {
    ScenePlayerData sceneData = GetSceneByName(sceneName);
    return (sceneData.visitCount >= 1);
  }

  /// <summary>
  /// Litter always goes into the current scene, under the lowest unused id there, which is returned
  /// so the caller can destroy it later.
  /// </summary>
  public int CreateSceneLitter(SceneLitterType type, Vector2 position, int definitionId) {
    ScenePlayerData sceneData = GetSceneByName();
    int i = 0;
    while(sceneData.litter.ContainsKey(i)) { i++; }
    SceneLitterPlayerData litterData = new SceneLitterPlayerData();
    litterData.type = type;
    litterData.clockTimestamp = clockMinutesElapsed;
    litterData.position = position;
    switch(type) {
      // Only collectable litter turns definitionId into an item; other types keep no item.
      case SceneLitterType.COLLECTABLE: {
        litterData.itemDefinition = Game.Data.Items.Get(definitionId);
      } break;
    }
    sceneData.litter.Add(i, litterData);
    return i;
  }
  public void DestroySceneLitter(int litterId) {
    // -1 is treated as no litter; unknown ids are ignored too.
    if(litterId == -1) { return; }
    ScenePlayerData sceneData = GetSceneByName();
    if(sceneData.litter.ContainsKey(litterId)) {
      sceneData.litter.Remove(litterId);
    }
  }

  //============================
  // Public Methods: Scene Flags
  //============================

  public void SetSceneFlag(string sceneName, string flagName) {
    ScenePlayerData scene = GetSceneByName(sceneName);
    // The flag list is kept free of duplicates, so it works as a set of names.
    if(!scene.flags.Contains(flagName)) {
      scene.flags.Add(flagName);
    }
  }
  public void UnsetSceneFlag(string sceneName, string flagName) {
    ScenePlayerData scene = GetSceneByName(sceneName);
    if(scene.flags.Contains(flagName)) {
      scene.flags.Remove(flagName);
    }
  }
  public bool IsSceneFlagSet(string sceneName, string flagName) {
    ScenePlayerData scene = GetSceneByName(sceneName);
    return scene.flags.Contains(flagName);
  }


  //===============================
  // Public Methods: Global Flags
  //===============================

  public void SetGlobalFlag(string flagName, int flagValue) {
    // A negative value deletes the flag instead of storing it, which matches GetGlobalFlag
    // returning -1 for an unset flag.
    if(flagValue >= 0) {
      if(globalFlags.ContainsKey(flagName)) {
        globalFlags[flagName] = flagValue;
      }
      else {
        globalFlags.Add(flagName, flagValue);
      }
    }
    else if(globalFlags.ContainsKey(flagName)) {
      globalFlags.Remove(flagName);
    }
  }
  public int GetGlobalFlag(string flagName) {
    if(globalFlags.ContainsKey(flagName)) {
      return globalFlags[flagName];
    }
    return -1;
  }


  //===============================
  // Public Methods: Miscellaneous
  //===============================

  public void CompleteCutscene(Cutscene cutscene) {
    // Cutscenes without a unique id are never recorded as complete.
    if(cutscene.uniqueId == null) { return; }
    if(!cutscenesComplete.Contains(cutscene.uniqueId.uId)) {
      cutscenesComplete.Add(cutscene.uniqueId.uId);
    }
  }
  public void CompleteDigZone(DigZone digZone) {
    // Each dig zone is stored once by its unique id string, which IsDigZoneComplete checks.
    if(!digZonesComplete.Contains(digZone.uniqueId.uId)) {
      digZonesComplete.Add(digZone.uniqueId.uId);
    }
  }
  public bool IsDigZoneComplete(DigZone digZone) {
    return digZonesComplete.Contains(digZone.uniqueId.uId);
  }
  public void AddFollowCharacter(CharacterDefinition characterDef) {
    if(!followCharacterDefinitions.Contains(characterDef)) {
      followCharacterDefinitions.Add(characterDef);
      // The follow sound plays only when the character is newly added.
      Game.Session.Audio.Play(AudioCategory.SOUND, characterDef.sfxFollow);
    }
  }
  public void RemoveFollowCharacter(CharacterDefinition characterDef, bool soft) {
    if(followCharacterDefinitions.Contains(characterDef)) {
      // A soft removal keeps characters marked cantDismiss; a hard one removes them regardless.
      if(!soft || !characterDef.cantDismiss) {
        followCharacterDefinitions.Remove(characterDef);
      }
    }
  }
  public void ClearFollowCharacters(bool soft = false) {
    if(soft) {
      for(int i = 0; i < followCharacterDefinitions.Count; i++) {
        if(!followCharacterDefinitions[i].cantDismiss) {
          followCharacterDefinitions.RemoveAt(i);
          // Stepping back after RemoveAt rechecks the element that slid into this position, so
          // adjacent dismissable followers are all removed.
          i--;
        }
      }
    }
    else {
      followCharacterDefinitions.Clear();
    }
  }
  public bool IsFollowCharacter(CharacterDefinition characterDef) {
    return followCharacterDefinitions.Contains(characterDef);
  }
}
