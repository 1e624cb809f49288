/*
 * Holds one stage's settings, such as title, clear type, clear value and maximum tower value. The
 * getters turn the integer columns into an enum and a flag.
 */
using System;
using UnityEngine;

[Serializable]
public class StageData
{
    [SerializeField]
    private int stageIndex;

    [SerializeField]
    private string title;

    [SerializeField]
    private string clearTargetDesc;

    [SerializeField]
    private int clearType;

    [SerializeField]
    private int clearValue;

    [SerializeField]
    private int clearTargetEnable;

    [SerializeField]
    private int maxTowerValue;

    public int StageIndex
    {
        get { return stageIndex; }
    }

    public string Title
    {
        get { return title; }
    }

    public string ClearTargetDesc
    {
        get { return clearTargetDesc; }
    }

    /// <summary>
    /// The stored number is cast directly, so it must equal the value of an EStageClearType member.
    /// </summary>
    public EStageClearType ClearType
    {
        get { return (EStageClearType)clearType; }
    }

    public int ClearValue
    {
        get { return clearValue; }
    }

    public bool IsEnableClearTarget
    {
        // Any nonzero value counts as enabled, e.g. 2 gives true; only 0 gives false.
        get { return clearTargetEnable == 0 ? false : true; }
    }

    public int MaxTowerValue
    {
        get { return maxTowerValue; }
    }
}
