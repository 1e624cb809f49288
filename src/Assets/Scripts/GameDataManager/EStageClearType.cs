// 스테이지 클리어 조건 (값은 스테이지 데이터의 clearType)
public enum EStageClearType
{
    BuildTower = 0,
    ZombieWave = 1,
    Max = 2,
}
