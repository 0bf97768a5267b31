/*
 * Holds one scene's visit count, first and last visit clock times, litter keyed by id and a list
 * of flag names, and converts them to and from a SceneSaveData. The scene name is not stored on
 * the object: PlayerManager keeps it as the dictionary key and passes it back to WriteData. Litter
 * ids are saved inside each litter record and used again as keys on load.
 */
using System.Collections.Generic;
using UnityEngine;

[ System.Serializable]
public class ScenePlayerData {

  //================
  // Public Fields
  //================

  public int visitCount;
  public int firstVisitClockTimestamp;
  public int lastVisitClockTimestamp;

  public Dictionary<int, SceneLitterPlayerData> litter = new Dictionary<int, SceneLitterPlayerData>();
  public List<string> flags = new List<string>();

  //==============================
  // Public Constructor Functions
  //==============================

  public ScenePlayerData(SceneSaveData sceneSaveData = null) {
    if(sceneSaveData != null) {
      ReadData(sceneSaveData);
    }
  }
  public void ReadData(SceneSaveData sceneSaveData) {
    visitCount = sceneSaveData.visitCount;
    firstVisitClockTimestamp = sceneSaveData.firstVisitClockTimestamp;
    lastVisitClockTimestamp = sceneSaveData.lastVisitClockTimestamp;

    // Clearing first makes a repeated ReadData replace the contents instead of adding to them; a
    // repeated litter id in the save throws from Dictionary.Add.
    litter.Clear();
    for(int i = 0; i < sceneSaveData.litter.Count; i++) {
      litter.Add(sceneSaveData.litter[i].litterId, new SceneLitterPlayerData(sceneSaveData.litter[i]));
    }
    flags.Clear();
    for(int i = 0; i < sceneSaveData.flags.Count; i++) {
      flags.Add(sceneSaveData.flags[i]);
    }
  }
  public SceneSaveData WriteData(string sceneName) {
    SceneSaveData sceneSaveData = new SceneSaveData();

    sceneSaveData.sceneName = sceneName;
    sceneSaveData.visitCount = visitCount;
    sceneSaveData.firstVisitClockTimestamp = firstVisitClockTimestamp;
    sceneSaveData.lastVisitClockTimestamp = lastVisitClockTimestamp;

    foreach(int i in litter.Keys) {
      sceneSaveData.litter.Add(litter[i].WriteData(i));
    }
    for(int i = 0; i < flags.Count; i++) {
      sceneSaveData.flags.Add(flags[i]);
    }

    return sceneSaveData;
  }
}
