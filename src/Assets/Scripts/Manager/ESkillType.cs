/// <summary>
/// Skill kinds, each pinned to an explicit integer from 0 to 5.
/// </summary>
public enum ESkillType
{
	Skill_TowerDamage = 0,
	Skill_TowerCriticalHit = 1,
	Skill_AttackRange = 2,
	Skill_RepairWall = 3,
	Skill_ClearZombie = 4,
	Skill_All = 5,
}
