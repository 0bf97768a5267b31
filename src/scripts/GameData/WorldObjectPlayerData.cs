/*
 * Holds the saved state of one world object (a main state, a secondary state, the clock time of
 * the last update and a position) and converts it to and from a WorldObjectSaveData. Its id lives
 * only as PlayerManager's dictionary key and is passed to WriteData.
 */
using UnityEngine;

[ System.Serializable]
public class WorldObjectPlayerData {

  //================
  // Public Fields
  //================

  public int state;
  /// <summary>
  /// -1 is the value a new object has before any secondary state is set; UpdateState does not
  /// change it.
  /// </summary>
  public int secondaryState = -1;

  public int clockTimestamp;
  public Vector2 position;

  //==============================
  // Public Constructor Functions
  //==============================

  public WorldObjectPlayerData(WorldObjectSaveData worldObjectSaveData = null) {
    if(worldObjectSaveData != null) {
      ReadData(worldObjectSaveData);
    }
  }
  public void ReadData(WorldObjectSaveData worldObjectSaveData) {
    state = worldObjectSaveData.state;
    secondaryState = worldObjectSaveData.secondaryState;

    clockTimestamp = worldObjectSaveData.clockTimestamp;
    position = new Vector2(worldObjectSaveData.posX, worldObjectSaveData.posY);
  }
  public WorldObjectSaveData WriteData(string uId) {
    WorldObjectSaveData worldObjectSaveData = new WorldObjectSaveData();

    worldObjectSaveData.uId = uId;
    worldObjectSaveData.state = state;
    worldObjectSaveData.secondaryState = secondaryState;

    worldObjectSaveData.clockTimestamp = clockTimestamp;
    worldObjectSaveData.posX = position.x;
    worldObjectSaveData.posY = position.y;

    return worldObjectSaveData;
  }

  //============================
  // Public Methods: Update Info
  //============================

  public void UpdateState(int newState, Vector2 newPosition = default(Vector2)) {
    // The timestamp comes from the player's clock at the moment of the call. When no position is
    // given, position becomes the zero vector and any earlier value is lost.
    state = newState;
    clockTimestamp = Game.Session.Player.clockMinutesElapsed;
    position = newPosition;
  }
}
