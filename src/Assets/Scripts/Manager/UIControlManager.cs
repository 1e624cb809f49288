/*
 * Switches HUD panels on and off to suit the current game mode and tutorial stage, using SetActive
 * in each method. TutorialManager calls SetTutorialMode when the tutorial starts, then ShowCoinUI,
 * ShowWallHpUI and ShowSkillUI to reveal panels step by step, and finally ShowAll and
 * UpdateGameModeUI when the tutorial ends.
 */
using UnityEngine;

public class UIControlManager : SceneSingleton<UIControlManager>
{
	public GameObject topUI;
	public GameObject itemUI;
	public GameObject tutorialUI;
	public GameObject waveUI;
	public GameObject blitzTimeUI;
	public GameObject skillUI;
	public GameObject coinUI;
	public GameObject gameLifeUI;
	public GameObject currentMissionUI;
	public GameObject gameSpeedUI;
	public UISprite topUIButtonBundleBg;

	/// <summary>
	/// Optional: every method that touches it checks it for null, while the other panel fields are
	/// used without checks.
	/// </summary>
	public GameObject wallHpUI;

	void Start()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		
	}

	public void HideAll()
	{
		topUI.SetActive(false);
		itemUI.SetActive(false);			
		tutorialUI.SetActive(false);
		waveUI.SetActive(false);
		skillUI.SetActive(false);
		coinUI.SetActive(false);
		gameLifeUI.SetActive(false);
		currentMissionUI.SetActive(false);
		gameSpeedUI.SetActive(false);
		blitzTimeUI.SetActive(false);
		
		if (wallHpUI != null)
		{
			wallHpUI.SetActive(false);
		}
	}

	/// <summary>
	/// Shows every panel except the blitz timer and wall HP, which it hides; UpdateGameModeUI can
	/// then switch those per mode.
	/// </summary>
	public void ShowAll()
	{
		topUI.SetActive(true);
		itemUI.SetActive(true);			
		tutorialUI.SetActive(true);
		waveUI.SetActive(true);
		skillUI.SetActive(true);
		coinUI.SetActive(true);
		gameLifeUI.SetActive(true);
		currentMissionUI.SetActive(true);
		gameSpeedUI.SetActive(true);
		blitzTimeUI.SetActive(false);
		
		if (wallHpUI != null)
		{
			wallHpUI.SetActive(false);
		}
	}

	/// <summary>
	/// Sets the same panel states as HideAll.
	/// </summary>
	public void HideForGameOver()
	{
		topUI.SetActive(false);
		itemUI.SetActive(false);			
		tutorialUI.SetActive(false);
		waveUI.SetActive(false);
		skillUI.SetActive(false);
		coinUI.SetActive(false);
		gameLifeUI.SetActive(false);
		currentMissionUI.SetActive(false);
		gameSpeedUI.SetActive(false);
		blitzTimeUI.SetActive(false);
		
		if (wallHpUI != null)
		{
			wallHpUI.SetActive(false);
		}
	}

	public void ShowZombieWaveUI()
	{
		waveUI.SetActive(true);
		blitzTimeUI.SetActive(false);
	}

	public void HideZombieWaveUI()
	{
		waveUI.SetActive(false);
		blitzTimeUI.SetActive(false);
	}

	/// <summary>
	/// Stage_00 and Stage_01 start from their UpdateGameModeUI layout, then hide the skill, coin,
	/// wall HP and mission panels. Other modes set a fixed layout that leaves gameSpeedUI,
	/// blitzTimeUI and wallHpUI as they were.
	/// </summary>
	public void SetTutorialMode()
	{
		if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_00)
		{
			UpdateGameModeUI();
			
			tutorialUI.SetActive(true);
			skillUI.SetActive(false);
			coinUI.SetActive(false);
			if (wallHpUI != null)
			{
				wallHpUI.SetActive(false);
			}
			currentMissionUI.SetActive(false);
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
		{
			UpdateGameModeUI();
			
			tutorialUI.SetActive(true);
			skillUI.SetActive(false);
			coinUI.SetActive(false);
			if (wallHpUI != null)
			{
				wallHpUI.SetActive(false);
			}
			currentMissionUI.SetActive(false);
		}
		else
		{
			topUI.SetActive(true);
			itemUI.SetActive(false);			
			tutorialUI.SetActive(true);
			waveUI.SetActive(true);
			skillUI.SetActive(false);
			coinUI.SetActive(false);
			gameLifeUI.SetActive(true);
			currentMissionUI.SetActive(false);
		}
	}

	public void ShowCoinUI()
	{
		coinUI.SetActive(true);
	}

	public void ShowWallHpUI()
	{
		if (wallHpUI != null)
		{
			wallHpUI.SetActive(true);
		}
	}

	public void ShowSkillUI()
	{
		skillUI.SetActive(true);
	}

	/// <summary>
	/// The bundle background is 170 wide for no-ad purchasers and 210 otherwise.
	/// </summary>
	public void UpdateTopUIButtonBundleBg() {
		if (SceneSingleton<UserDataTrackingManager>.Instance.IsNoAdPurchasedUser()) {
			topUIButtonBundleBg.width = 170;
		}
		else {
			topUIButtonBundleBg.width = 210;
		}
	}

	/// <summary>
	/// Only Stage_00, Stage_01 and Blitz change anything; other modes keep the current panels.
	/// Blitz is tested separately after the stage chain, and in that branch wallHpUI is left
	/// unchanged.
	/// </summary>
	public void UpdateGameModeUI()
	{
		if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_00)
		{
			topUI.SetActive(true);
			itemUI.SetActive(true);			
			tutorialUI.SetActive(true);
			waveUI.SetActive(false);
			skillUI.SetActive(false);
			coinUI.SetActive(false);
			gameLifeUI.SetActive(false);
			currentMissionUI.SetActive(true);
			gameSpeedUI.SetActive(false);

			if (wallHpUI != null)
			{
				wallHpUI.SetActive(false);
			}
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
		{
			topUI.SetActive(true);
			itemUI.SetActive(true);			
			tutorialUI.SetActive(true);
			waveUI.SetActive(true);
			skillUI.SetActive(true);
			coinUI.SetActive(true);
			gameLifeUI.SetActive(false);
			currentMissionUI.SetActive(true);
			gameSpeedUI.SetActive(true);

			if (wallHpUI != null)
			{
				wallHpUI.SetActive(true);
			}
		}

		if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Blitz)
		{
			topUI.SetActive(true);
			itemUI.SetActive(true);			
			// Blitz also moves itemUI to a fixed local position, which no method here moves back.
			itemUI.transform.localPosition = new Vector3(68, -169, -4476);
			tutorialUI.SetActive(true);
			waveUI.SetActive(false);
			skillUI.SetActive(false);
			coinUI.SetActive(false);
			gameLifeUI.SetActive(false);
			currentMissionUI.SetActive(false);
			gameSpeedUI.SetActive(false);
			blitzTimeUI.SetActive(true);
		}
	}
}
