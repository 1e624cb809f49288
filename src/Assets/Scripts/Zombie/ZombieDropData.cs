// 떨어지는 좀비 코루틴 인자
public class ZombieDropData
{
	/// <summary>
	/// Neither field is set here; whoever starts the coroutine fills both.
	/// </summary>
	public DropZombie zombie;
	public Tile targetTile;
}
