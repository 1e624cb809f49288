// 튜토리얼 단계 종류 (값은 튜토리얼 데이터의 type)
public enum TutorialType
{
    Type_Dialogue = 0,
    Type_GuideButton = 1,
    Type_QuestionDialogue = 2,
    Type_MakeTower = 3,
    Type_Swife = 4,
    Type_ZombieWave = 5,
    Type_UseSkill = 6,
    Type_ZombieThrow = 7,
    Type_TutorialEnd = 8,
}
