/*
 * Holds one tutorial step: dialogue, face type, action data and a start delay. It also holds the
 * indices of the steps that follow on start, on finish, or on the other finish branch. The getters
 * turn integer columns into a TutorialType and booleans.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialData
{
    private int index = -1;
    private string dialogue = string.Empty;
    private int type;
    private int faceType;
    private string actionData = string.Empty;
    private float startDelay;
    private int onStartedNextIndex;
    private int onFinishedNextIndex;
    private int onFinishedOtherNextIndex;
    private int makeBlock;
    private int freeSwife;
    /// <summary>
    /// Starts at 1, so UpdateGameHp is true unless the row sets another value.
    /// </summary>
    private int updateGameHp = 1;

    public int Index
    {
        get { return index; }
    }

    public TutorialType Type
    {
        get { return (TutorialType)type; }
    }

    public string Dialogue
    {
        get { return dialogue; }
    }

    public int FaceType
    {
        get { return faceType; }
    }

    public string ActionData
    {
        get { return actionData; }
    }

    public float StartDelay
    {
        get { return startDelay; }
    }

    public int OnStartedNextIndex
    {
        get { return onStartedNextIndex; }
    }

    public int OnFinishedNextIndex
    {
        get { return onFinishedNextIndex; }
    }

    public int OnFinishedOtherNextIndex
    {
        get { return onFinishedOtherNextIndex; }
    }

    /// <summary>
    /// Only exactly 1 gives true, so 2 gives false, unlike StageData where any nonzero counts.
    /// FreeSwife and UpdateGameHp follow the same rule.
    /// </summary>
    public bool MakeBlock
    {
        get { return makeBlock == 1 ? true : false; }
    }

    public bool FreeSwife
    {
        get { return freeSwife == 1 ? true : false; }
    }

    public bool UpdateGameHp
    {
        get { return updateGameHp == 1 ? true : false; }
    }
}
