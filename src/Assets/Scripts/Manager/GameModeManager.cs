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
    Blitz,
    Tutorial,
    Stage_Tutorial,
    // 첫 스테이지(Stage_00)의 다른 이름들: 좀비 웨이브가 없는 스테이지
    None = Stage_00,
    Initial = Stage_00,
    Normal = Stage_00,
    Plaza = Stage_00,
}

public class GameModeManager : Singleton<GameModeManager>
{
    public EGameMode CurrentGameMode { get; set; }
}
