/*
 * Holds one achievement row: a shared ID, a value and per-store IDs. AchievementStoreID picks the
 * store ID that fits the current device.
 */
using System;
using UnityEngine;

[Serializable]
public class RawAchievementData
{
    private int index;
    private string id;
    private int value;
    private string id_apple;
    private string id_google;
    private string id_amazon;

    public int Index
    {
        get { return index; }
    }

    public string AchievementID
    {
        get { return id; }
    }

    public string AchievementStoreID
    {
        get { return GetStoreID(); }
    }

    public int Value
    {
        get { return value; }
    }

    /// <summary>
    /// Amazon devices get id_amazon; every other device gets id_google.
    /// </summary>
    private string GetStoreID()
    {
        if (Utility.IsAmazonDevice)
        {
            return id_amazon;
        }
        else
        {
            return id_google;
        }
    }
}
