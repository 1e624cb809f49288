/*
 * Saved progress for one mission: key, stage and mission indices, value, and completion.
 */
using System;
using UnityEngine;

[Serializable]
public class UserMissionData
{
    public string key = string.Empty;
    public int stageIndex;
    public int missionIndex;
    public int value;
    public bool complete;

    public UserMissionData()
    {
    }
}
