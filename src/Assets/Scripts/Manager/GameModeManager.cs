/*
 * Lists the game modes and keeps the current one in a singleton.
 */
using UnityEngine;

public enum EGameMode
{
    Invaild = -1,
    Stage_00 = 0,
    Stage_01 = 1,
    Stage_02 = 2,
    Stage_03 = 3,
    Stage_04 = 4,
    Count = 5,
    /// <summary>
    /// Follows Count, so Blitz is 6, Tutorial 7 and Stage_Tutorial 8.
    /// </summary>
    Blitz,
    Tutorial,
    Stage_Tutorial,
}

public class GameModeManager : Singleton<GameModeManager>
{
    public EGameMode CurrentGameMode { get; set; }
}
