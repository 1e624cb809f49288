// 좀비 던지기 코루틴 인자
public class ZombieThrowData
{
	/// <summary>
	/// Neither field is set here; whoever starts the coroutine fills both.
	/// </summary>
	public Zombie zombie;
	public Tile targetTile;
}
