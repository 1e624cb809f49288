/// <summary>
/// Normal is 0 and Hard is 1 in declaration order.
/// </summary>
public enum EZombieDifficulty
{
	Normal,
	Hard,
}
