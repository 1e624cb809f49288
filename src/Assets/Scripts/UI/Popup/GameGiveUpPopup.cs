/*
 * Confirms giving up the current game. On Start it shows one gauge: the wall HP gauge in Stage_01
 * or the zombie-cage life gauge in every other mode. OK closes the popup and ends the game through
 * GameManager.GameOver, while Cancel only closes it.
 */
using UnityEngine;

public class GameGiveUpPopup : MonoBehaviour 
{
	public GameLifeUI gameLifeUI;
	public WallHpUI wallHpUI;

	void Awake()
	{

	}
	
	void OnDestroy () 
	{

	}
	
	// Use this for initialization
	void Start() 
	{
		// Stage_01 measures the current wall HP against Config.WALL_HP_COUNT. Every other mode
		// measures the zombies in the cage against PassiveData.ZOMBIE_CAGE_HP, and each gauge is
		// set only if its reference is assigned.
		if(Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
		{
			if(gameLifeUI != null)
			{
				gameLifeUI.gameObject.SetActive(false);
			}

			if(wallHpUI != null)
			{
				wallHpUI.gameObject.SetActive(true);
				wallHpUI.Set(Config.WALL_HP_COUNT, SceneSingleton<GameManager>.Instance.GetCurWallHp());
			}
		}
		else
		{
			if(gameLifeUI != null)
			{
				gameLifeUI.gameObject.SetActive(true);
				gameLifeUI.Set(PassiveData.ZOMBIE_CAGE_HP, SceneSingleton<ZombieManager>.Instance.GetZombieCountInCage());
			}

			if(wallHpUI != null)
			{
				wallHpUI.gameObject.SetActive(false);
			}
		}
	}
	
	public void OnOkButtonClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		SceneSingleton<PopupManager>.Instance.ClosedPopup(this.gameObject);
		DestroyObject(this.gameObject);

		// GameOver runs after the popup has unregistered from PopupManager and been marked for
		// destruction.
		SceneSingleton<GameManager>.Instance.GameOver();
	}
	
	public void OnCancelButtonClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

		SceneSingleton<PopupManager>.Instance.ClosedPopup(this.gameObject);
		DestroyObject(this.gameObject);
	}
}
