/*
 * Holds one in-app purchase entry. Its fields are set by Unity serialization and read through
 * getters that have no setters.
 */
using System;
using UnityEngine;

[Serializable]
public class IapData
{
    [SerializeField]
    private int index;

    [SerializeField]
    private string sku;

    [SerializeField]
    private int reward;

    [SerializeField]
    private int value;

    [SerializeField]
    private int productType;

    /// <summary>
    /// Unlike the other fields, price is public, so code can assign it directly; Price returns this
    /// same field.
    /// </summary>
    [SerializeField]
    public string price;

    public int Index
    {
        get { return index; }
    }

    public string Sku
    {
        get { return sku; }
    }

    public int Reward
    {
        get { return reward; }
    }

    public int Value
    {
        get { return value; }
    }

    public int ProductType
    {
        get { return productType; }
    }

    public string Price
    {
        get { return price; }
    }
}
