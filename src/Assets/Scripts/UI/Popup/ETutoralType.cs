// 게임 중 안내 팝업(TutorialUI) 종류
public enum ETutoralType
{
	/// <summary>
	/// Members are numbered from zero in declaration order, so inserting one shifts every later
	/// value.
	/// </summary>
	GamePlay,
	ItemConstructor,
	ItemHammer,
	SkillDamageUpgrade,
	SkillCriticalHit,
	SkillAttakRange,
	SkillRepairWall,
	SkillClearZombie,
	StartZombieWave,
	StartZombieDrop,
	StartTruckWave,
}
