/*
 * Holds one skill level row: level, price and effect value. Instances can be built directly with
 * the three-argument constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class SkillData
{
    [SerializeField]
    private int index;

    [SerializeField]
    private int level;

    [SerializeField]
    private int price;

    [SerializeField]
    private float value;

    public SkillData()
    {
    }

    /// <summary>
    /// Sets level, price and value; index keeps its default of 0.
    /// </summary>
    public SkillData(int _level, int _price, float _value)
    {
        level = _level;
        price = _price;
        value = _value;
    }

    public int Index
    {
        get { return index; }
    }

    public int Level
    {
        get { return level; }
    }

    public int Price
    {
        get { return price; }
    }

    public float Value
    {
        get { return value; }
    }

    /// <summary>
    /// Scales the stored fraction for display, e.g. a value of 0.15 gives 15.
    /// </summary>
    public float ValuePercent
    {
        get { return value * 100.0f; }
    }
}
