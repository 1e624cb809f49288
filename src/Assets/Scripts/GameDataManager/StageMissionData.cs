/*
 * Holds a stage's missions as a list and as a string-keyed dictionary.
 */
using System.Collections.Generic;

[System.Serializable]
public class StageMissionData {
  public List<MissionData> missionDataList;
  public Dictionary<string, MissionData> missionDataDict;
}
