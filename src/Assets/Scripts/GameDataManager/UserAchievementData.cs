/*
 * Saved progress for one achievement category; the category constructor starts the value and
 * reward count at zero.
 */
using System;
using UnityEngine;

[Serializable]
public class UserAchievementData
{
    public string category;
    public int value;
    public int rewardCount;

    public UserAchievementData()
    {
    }

    public UserAchievementData(string category)
    {
        this.category = category;
        this.value = 0;
        this.rewardCount = 0;
    }
}
