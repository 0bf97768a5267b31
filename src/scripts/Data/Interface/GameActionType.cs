/// <summary>
/// Kinds of game action, grouped by comment headers into core, save file, NPC, behaviour, world
/// object, world, flag, UI and sound sections, with NONE at ordinal 0.
/// </summary>
public enum GameActionType
{
  // CORE ---------------------------

  NONE,
  DIALOG_LINES,
  CUTSCENE_START,

  // SAVEFILE ---------------------------

  SET_SCENE_FLAG,
  ADD_INVENTORY_ITEM,
  REMOVE_INVENTORY_ITEM,

  // NPC ---------------------------

  CHARACTER_FOLLOW,
  CHARACTER_UNFOLLOW,
  NPC_FLAG,

  // BEHAVIOR ----------------------

  BEHAVIOR_TOGGLE,

  // WORLDOBJECT ----------------------

  SET_WORLD_OBJECT_STATE,

  // LOCAL OBJECT STATE ----------------------

  SET_LOCAL_STATE,

  // WORLD ----------------------

  LOAD_SCENE,

  // GLOBAL FLAGS ----------------------

  SET_GLOBAL_FLAG,
  /// <summary>
  /// Members after SET_GLOBAL_FLAG sit under no new header, and ordinals are implicit, so inserting
  /// a member above any point shifts every later value, including ones stored as integers.
  /// </summary>
  CHARACTER_ANIM_BOOL,
  CHARACTER_ANIM_TRIGGER,
  ACTIVATE_NPC,
  UNSET_SCENE_FLAG,
  REPOSITION_NPC,
  EARN_BADGE,
  SPAWN_WORLDOBJECT,
  REPOSITION_WORLDOBJECT,
  DESTROY_COLLECTABLE,

  // UI ---------------

  SET_HOT_STRING,

  // SOUND ------------

  PLAY_SFX,
  PLAY_SFX_VOLPIT
}
