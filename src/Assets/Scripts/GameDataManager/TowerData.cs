/*
 * Holds one tower type's combat stats and name; the integer flag becomes a boolean in its getter.
 * Tile reads AttackRange from this data to size both the attack check and the range circle.
 */
using System;
using UnityEngine;

[Serializable]
public class TowerData
{
    [SerializeField]
    private int index;

    [SerializeField]
    private int value;

    [SerializeField]
    private int canAttack;

    [SerializeField]
    private int damage;

    [SerializeField]
    private float attackSpeed;

    [SerializeField]
    private float attackRange;

    [SerializeField]
    private float splashRange;

    [SerializeField]
    private float frozenTime;

    [SerializeField]
    private float knuckBack;

    [SerializeField]
    private string name;

    public int Index
    {
        get { return index; }
    }

    public int Value
    {
        get { return value; }
    }

    /// <summary>
    /// Any nonzero canAttack gives true; only 0 turns attacking off.
    /// </summary>
    public bool CanAttck
    {
        get
        {
            if (canAttack == 0)
            {
                return false;
            }

            return true;
        }
    }

    public int Damage
    {
        get { return damage; }
    }

    public float AttackSpeed
    {
        get { return attackSpeed; }
    }

    /// <summary>
    /// This is the base range only. Tile multiplies it by PassiveData.ATTACK_RANGE and by 1.5 in
    /// Stage_01, e.g. 2 becomes 3 there with the default multiplier.
    /// </summary>
    public float AttackRange
    {
        get { return attackRange; }
    }

    public float SplahRange
    {
        get { return splashRange; }
    }

    public float FrozenTime
    {
        get { return frozenTime; }
    }

    public float KnuckBack
    {
        get { return knuckBack; }
    }

    public string Name
    {
        get { return name; }
    }
}
