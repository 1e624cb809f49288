/// <summary>
/// Three display states of a passive skill icon: locked, unlocked, enabled.
/// </summary>
public enum EPassiveSkillIconState
{
	Locked,
	Unlocked,
	Enabled,
}
