public enum ESkillType
{
	Skill_TowerDamage = 0,
	Skill_TowerCriticalHit = 1,
	Skill_AttackRange = 2,
	Skill_RepairWall = 3,
	Skill_ClearZombie = 4,
	Skill_All = 5,

	// 같은 스킬(타워 공격력)의 다른 이름
	Skill_AttackDamage = Skill_TowerDamage,
	Skill_TowerUpgrade = Skill_TowerDamage,
}
