using System;
using UnityEngine.Events;

#region | Using References |

using UnityEngine;

#endregion

/// <summary>
/// Mission data.
/// </summary>
[Serializable]
public class MissionData
{
    #region Fields & Properties

    /// <summary>
    /// The stage index.
    /// </summary>
    int stageIndex = -1;

    /// <summary>
    /// The index.
    /// </summary>
    int index = -1;

    /// <summary>
    /// The value.
    /// </summary>
    int value = 0;

    /// <summary>
    /// The key.
    /// </summary>
    string key = string.Empty;

    /// <summary>
    /// The condition key.
    /// </summary>
    string conditionKey = string.Empty;

    /// <summary>
    /// The condition0.
    /// </summary>
    string condition0 = string.Empty;

    /// <summary>
    /// The condition1.
    /// </summary>
    string condition1 = string.Empty;

    /// <summary>
    /// The condition value.
    /// </summary>
    string conditionValue = string.Empty;

    /// <summary>
    /// The type of the condition.
    /// </summary>
    string conditionType = string.Empty;

    /// <summary>
    /// The reward key.
    /// </summary>
    string rewardKey = string.Empty;

    /// <summary>
    /// The name of the sprite.
    /// </summary>
    string spriteName = string.Empty;

    /// <summary>
    /// The description.
    /// </summary>
    string description = string.Empty;

    /// <summary>
    /// The reward description.
    /// </summary>
    string rewardDescription = string.Empty;

    /// <summary>
    /// The condition value int.
    /// </summary>
    int conditionValueInt = -65533;

    /// <summary>
    /// The condition value float.
    /// </summary>
    float conditionValueFloat = -65533f;

    /// <summary>
    /// The equal or greater then.
    /// </summary>
    public static string EQUAL_OR_GREATER_THEN = "equal_or_greater_than";

    /// <summary>
    /// The equal or less then.
    /// </summary>
    public static string EQUAL_OR_LESS_THEN = "equal_or_less_than";

    /// <summary>
    /// Gets the stage index.
    /// </summary>
    public int StageIndex
    {
        get { return stageIndex; }
    }

    /// <summary>
    /// Gets the index.
    /// </summary>
    public int Index
    {
        get { return index; }
    }

    /// <summary>
    /// Gets the key.
    /// </summary>
    public string Key
    {
        get
        {
            return GetKey();
        }
    }

    /// <summary>
    /// Gets the condition key.
    /// </summary>
    public string ConditionKey
    {
        get
        {
            return GetConditionKey();
        }
    }

    /// <summary>
    /// Gets the condition0.
    /// </summary>
    public string Condition0
    {
        get
        {
            return condition0;
        }
    }

    /// <summary>
    /// Gets the condition1.
    /// </summary>
    public string Condition1
    {
        get
        {
            return condition1;
        }
    }

    /// <summary>
    /// Gets the condition value string.
    /// </summary>
    public string ConditionValueString
    {
        get
        {
            return conditionValue;
        }
    }

    /// <summary>
    /// Gets the condition value int.
    /// </summary>
    public int ConditionValueInt
    {
        get
        {
            return GetConditionInt(ref conditionValueInt, conditionValue);
        }
    }

    /// <summary>
    /// Gets the condition value float.
    /// </summary>
    public float ConditionValueFloat
    {
        get
        {
            return GetConditionFloat(ref conditionValueFloat, conditionValue);
        }
    }

    /// <summary>
    /// Gets the type of the condition.
    /// </summary>
    public string ConditionType
    {
        get { return conditionType; }
    }

    /// <summary>
    /// Gets the value.
    /// </summary>
    public int Value
    {
        get { return value; }
    }

    /// <summary>
    /// Gets the reward key.
    /// </summary>
    public string RewardKey
    {
        get { return rewardKey; }
    }

    /// <summary>
    /// Gets the name of the sprite.
    /// </summary>
    public string SpriteName
    {
        get { return spriteName; }
    }

    /// <summary>
    /// Gets the description.
    /// </summary>
    public string Description
    {
        get { return description; }
    }

    /// <summary>
    /// Gets the reward description.
    /// </summary>
    public string RewardDescription
    {
        get { return rewardDescription; }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Gets the key.
    /// </summary>
    /// <returns>The key.</returns>
    string GetKey()
    {
        // Built once and cached. Stage 2, index 5 gives "2-5"; the defaults of -1 give "-1--1".
        if (string.IsNullOrEmpty(key))
        {
            key = string.Format("{0}-{1}", stageIndex, index);
        }

        return key;
    }

    /// <summary>
    /// Gets the condition key.
    /// </summary>
    /// <returns>The condition key.</returns>
    string GetConditionKey()
    {
        // An empty result is never cached, so with no conditions set this is rebuilt on every
        // call.
        if (string.IsNullOrEmpty(conditionKey))
        {
            if (!string.IsNullOrEmpty(condition0))
            {
                // Parts are appended to the cached field itself, so it must be empty when this
                // block starts.
                conditionKey += condition0;
            }

            if (!string.IsNullOrEmpty(condition1))
            {
                // With no condition0 the key starts with "_".
                conditionKey += "_" + condition1;
            }

            // Comparison conditions leave the value out of the key: "kill", "count", "10" gives
            // "kill_count_10", but "kill", "equal_or_greater_than", "10" gives
            // "kill_equal_or_greater_than". condition1 must not be null here when conditionValue
            // is set, or Equals throws.
            if (!string.IsNullOrEmpty(conditionValue) && !condition1.Equals(EQUAL_OR_GREATER_THEN) && !condition1.Equals(EQUAL_OR_LESS_THEN))
            {
                conditionKey += "_" + conditionValue;
            }
        }

        return conditionKey;
    }

    /// <summary>
    /// Gets the condition int.
    /// </summary>
    /// <returns>The condition int.</returns>
    /// <param name="conditionInt">Condition int.</param>
    /// <param name="condition">Condition.</param>
    static int GetConditionInt(ref int conditionInt, string condition)
    {
        // -65533 marks "not parsed yet". A real value of -65533 is parsed again on every call.
        if (conditionInt == -65533)
        {
            // Throws on a null or non-numeric string. The result is written back through ref into
            // the instance field.
            conditionInt = Int32.Parse(condition);
        }

        return conditionInt;
    }

    /// <summary>
    /// Gets the condition float.
    /// </summary>
    /// <returns>The condition float.</returns>
    /// <param name="conditionFloat">Condition float.</param>
    /// <param name="condition">Condition.</param>
    static float GetConditionFloat(ref float conditionFloat, string condition)
    {
        // Same sentinel rule as GetConditionInt, with an exact float comparison against -65533f.
        if (conditionFloat == -65533f)
        {
            // Single.Parse uses the current culture, so the decimal separator depends on the
            // device locale.
            conditionFloat = Single.Parse(condition);
        }

        return conditionFloat;
    }
    #endregion
}
