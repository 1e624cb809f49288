// 게임 상태
public enum EGameStatus
{
	Idle,
	Animating,
	GameOver,
}
