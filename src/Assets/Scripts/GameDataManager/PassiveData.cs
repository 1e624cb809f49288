/*
 * Holds passive-effect rows as instances, and keeps the passive modifiers currently in force in
 * static fields. The static values are shared by all code; Tile, for example, multiplies each
 * tower's attack range by ATTACK_RANGE on every frame. ResetValues copies the *_DEFAULT fields
 * back into the live fields. ToString dumps the live values for logging. Instance members describe
 * a single row only, and ConditionKey joins that row's two conditions.
 */
using System;
using UnityEngine;

[Serializable]
public class PassiveData
{
    /// <summary>
    /// Per-row fields have no setters here; they are only read through the getters below.
    /// </summary>
    private int index;
    private string group = string.Empty;
    private string key = string.Empty;
    private string type = string.Empty;
    private string condition1 = string.Empty;
    private string condition2 = string.Empty;
    private float value;
    /// <summary>
    /// Live modifiers are mutable statics shared by every reader, not per instance, so a change is
    /// seen everywhere at once.
    /// </summary>
    public static int START_COIN = 0;
    public static bool SLOW_ENABLED = false;
    public static float SLOW_TIME = 0.1f;
    public static float SLOW_Rate = 0.95f;
    public static bool SPLASH_ENABLED = false;
    public static float SPLASH_RAGNE = 0.05f;
    /// <summary>
    /// Starts at 5 while ZOMBIE_CAGE_HP_DEFAULT is 3, so the value read before the first
    /// ResetValues call differs from the value after it.
    /// </summary>
    public static int ZOMBIE_CAGE_HP = 5;
    public static int GOLD_ZOMBIE_CHANCE = 16;
    public static int GOLD_ZOMBIE_COIN = 1;
    public static float ATTACK_SPEED = 1.0f;
    public static float ATTACK_RANGE = 1.0f;
    public static float CRITICAL_CHANCE = 10.0f;
    public static int COMBO_COIN = 0;

    /// <summary>
    /// ResetValues reads these values; changing one alters what a reset restores, not the current
    /// live value.
    /// </summary>
    public static float SLOW_TIME_DEFAULT = 0.1f;
    public static float SLOW_RATE_DEFAULT = 0.95f;
    public static float SPLASH_RANGE_DEFAULT = 0.05f;

    public static float ATTACK_RANGE_DEFAULT = 1.0f;
    public static float ATTACK_SPEED_DEFAULT = 1.0f;
    public static int ZOMBIE_CAGE_HP_DEFAULT = 3;
    public static int GOLD_ZOMBIE_CHANCE_DEFAULT = 16;
    public static int GOLD_ZOMBIE_COIN_DEFAULT = 1;
    public static float CRITICAL_CHANCE_DEFAULT = 10.0f;
    public static int START_COIN_DEFAULT = 0;
    public static int COMBO_COIN_DEFAULT = 0;

    /// <summary>
    /// Restores all thirteen live statics. The two enabled flags are set to false directly, since
    /// they have no default field.
    /// </summary>
    public static void ResetValues()
    {
        START_COIN = START_COIN_DEFAULT;
        SLOW_ENABLED = false;
        SLOW_TIME = SLOW_TIME_DEFAULT;
        SLOW_Rate = SLOW_RATE_DEFAULT;
        SPLASH_ENABLED = false;
        SPLASH_RAGNE = SPLASH_RANGE_DEFAULT;
        ATTACK_RANGE = ATTACK_RANGE_DEFAULT;
        ATTACK_SPEED = ATTACK_SPEED_DEFAULT;
        COMBO_COIN = COMBO_COIN_DEFAULT;
        CRITICAL_CHANCE = CRITICAL_CHANCE_DEFAULT;
        ZOMBIE_CAGE_HP = ZOMBIE_CAGE_HP_DEFAULT;
        GOLD_ZOMBIE_CHANCE = GOLD_ZOMBIE_CHANCE_DEFAULT;
        GOLD_ZOMBIE_COIN = GOLD_ZOMBIE_COIN_DEFAULT;
    }

    /// <summary>
    /// Static, and hides the inherited ToString. It writes one tab-separated name and value per
    /// line from the live statics, not from this row's fields.
    /// </summary>
    public new static string ToString()
    {
        string str = "------PassiveData------";
        str += "\nSTART_COIN\t" + START_COIN;
        str += "\nSLOW_ENABLED\t" + SLOW_ENABLED;
        str += "\nSLOW_TIME\t" + SLOW_TIME;
        str += "\nSLOW_Rate\t" + SLOW_Rate;
        str += "\nSPLASH_ENABLED\t" + SPLASH_ENABLED;
        str += "\nSPLASH_RAGNE\t" + SPLASH_RAGNE;
        str += "\nZOMBIE_CAGE_HP\t" + ZOMBIE_CAGE_HP;
        str += "\nGOLD_ZOMBIE_CHANCE\t" + GOLD_ZOMBIE_CHANCE;
        str += "\nGOLD_ZOMBIE_COIN\t" + GOLD_ZOMBIE_COIN;
        str += "\nATTACK_SPEED\t" + ATTACK_SPEED;
        str += "\nATTACK_RANGE\t" + ATTACK_RANGE;
        str += "\nCRITICAL_CHANCE\t" + CRITICAL_CHANCE;
        str += "\nCOMBO_COIN\t" + COMBO_COIN;
        return str;
    }

    public int Index
    {
        get
        {
            return index;
        }
    }

    public string Group
    {
        get
        {
            return group;
        }
    }

    public string Key
    {
        get
        {
            return key;
        }
    }

    public string Type
    {
        get
        {
            return type;
        }
    }

    public string Condition1
    {
        get
        {
            return condition1;
        }
    }

    public string Condition2
    {
        get
        {
            return condition2;
        }
    }

    public float Value
    {
        get
        {
            return value;
        }
    }

    public string ConditionKey
    {
        get
        {
            return GetConditionKey();
        }
    }

    /// <summary>
    /// Joins condition1 and condition2 with an underscore only when both are non-empty, e.g. "a"
    /// and "b" give "a_b". If either one is empty, the result is empty.
    /// </summary>
    private string GetConditionKey()
    {
        if (!string.IsNullOrEmpty(condition1) && !string.IsNullOrEmpty(condition2))
        {
            return string.Format("{0}_{1}", condition1, condition2);
        }

        return string.Empty;
    }
}
