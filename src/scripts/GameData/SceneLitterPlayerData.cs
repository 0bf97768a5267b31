/*
 * Holds one piece of litter left in a scene (type, clock time, position and an optional item) and
 * converts it to and from its save record. The type is saved as its integer index, the position as
 * separate x and y values, and a missing item as item id -1.
 */
using UnityEngine;

[ System.Serializable]
public class SceneLitterPlayerData {

  //================
  // Public Fields
  //================

  public SceneLitterType type;
  public int clockTimestamp;
  public Vector2 position;

  public ItemDefinition itemDefinition;

  //==============================
  // Public Constructor Functions
  //==============================

  public SceneLitterPlayerData(SceneLitterSaveData sceneLitterSaveData = null) {
    if(sceneLitterSaveData != null) {
      ReadData(sceneLitterSaveData);
    }
  }
  /// <summary>
  /// The litter id is not read here; ScenePlayerData uses the saved id as this object's dictionary
  /// key.
  /// </summary>
  public void ReadData(SceneLitterSaveData sceneLitterSaveData) {
    type = (SceneLitterType)sceneLitterSaveData.typeIndex;
    clockTimestamp = sceneLitterSaveData.clockTimestamp;
    position = new Vector2(sceneLitterSaveData.posX, sceneLitterSaveData.posY);

    itemDefinition = (sceneLitterSaveData.itemId == -1) ? null : Game.Data.Items.Get(sceneLitterSaveData.itemId);
  }
  public SceneLitterSaveData WriteData(int litterId) {
    return new SceneLitterSaveData(){
      litterId = litterId,

      typeIndex = (int)type,
      clockTimestamp = clockTimestamp,
      posX = position.x,
      posY = position.y,

      itemId = (itemDefinition == null) ? -1 : itemDefinition.id
    };
  }
}
