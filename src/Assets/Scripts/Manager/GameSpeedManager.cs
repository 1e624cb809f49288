using UnityEngine;

/// <summary>
/// 게임 속도(Time.timeScale) 관리: 팝업 등에서 멈추고 되돌린다.
/// </summary>
public class GameSpeedManager : SceneSingleton<GameSpeedManager>
{
	private const float NORMAL_SPEED = 1.0f;
	private const float GAME_OVER_SPEED = 2.0f;
	// 멈춤: 0이 아닌 아주 작은 값. TransformBehaviour의 ignoreTimeScale 애니메이션과 "초 * Time.timeScale" 대기가 멈춤 중에도 실제 시간으로 돈다.
	private const float PAUSE_SPEED = 0.000001f;

	public bool isGameOverSpeed = false;

	private bool paused = false;
	private float speedBeforePause = NORMAL_SPEED;

	// 게임 속도 배율: 보통 1, 게임오버 가속 중에는 더 빠르다.
	public float TimeScale
	{
		get { return isGameOverSpeed ? GAME_OVER_SPEED : NORMAL_SPEED; }
	}

	public void Pause()
	{
		// Only the first Pause stores the speed to return to, so calling Pause twice does not save
		// the pause speed as the one to restore.
		if (!paused)
		{
			speedBeforePause = Time.timeScale;
			paused = true;
		}
		Time.timeScale = PAUSE_SPEED;
	}

	public void Resume()
	{
		if (!paused)
		{
			return;
		}
		paused = false;
		Time.timeScale = speedBeforePause;
	}

	/// <summary>
	/// Forgets any stored speed, so a later Resume does nothing until Pause is called again.
	/// </summary>
	public void Reset()
	{
		paused = false;
		isGameOverSpeed = false;
		Time.timeScale = NORMAL_SPEED;
	}
}
