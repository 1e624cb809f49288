/*
 * Drives one map-screen card for a single game mode. Start attaches a stage-feature prefab to
 * stageFeaturePlate for Stage_00 to Stage_04. SetUnlockStage records the lock state, toggles the
 * lock, play and score objects, then calls UpdateUI, which fills in sprites, the title, high
 * scores, the max-tower block and the unlock-condition text. CenterAction shows or hides the
 * detail objects and fades the card by how far PositionY is from the scroll panel's center.
 * StartUnlockAnimation and OnClickPlayButton run the unlock fade, the shine loop and the lock
 * shake, and report to MapSceneManager.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Map button of each game type(EGameMode)
/// </summary>
public class MapModeButton : MonoBehaviour
{
	/// <summary>
	/// Selects the stage prefab, the sprite names, the ScoreManager lookups and, through its
	/// integer value, the StageData and mission lists used below.
	/// </summary>
	[SerializeField] public EGameMode gameMode;
	
	public UISprite spriteBase;
	public UISprite spriteBaseShine;
	public UILabel labelModeTitle;
	public UISprite spriteTownBg;
	public GameObject scoreObject;
	public UILabel labelMaxScore;
	public UILabel labelMaxWaveTitle;
	public UILabel labelMaxWave;
	public GameObject maxTowerPlate;
	public GameObject stageFeaturePlate;
	public GameObject titleObject;
	public GameObject playObject;
	public GameObject lockObject;
	public GameObject unlockConditionObject;
	public UILabel unlockConditionDescLabel;
	public GameObject updateDateObject;
	public UILabel updateDateDescLabel;
	public UISprite lockSprite;	// Alert
	/// <summary>
	/// Written by SetUnlockStage and StartUnlockAnimation. Read by CenterAction, UpdateUI and
	/// OnClickPlayButton to choose between lock visuals and the play button.
	/// </summary>
	private bool isUnlock = false;	// Check unlocked state
	/// <summary>
	/// Filled by UpdateUI and used there as the key into Block.BlockPrefabDict. While it is above
	/// zero, the play object stays hidden and the block is shown instead.
	/// </summary>
	private int maxTowerScore = 0;

	// Mission progress
	public TotalMissionProgressObjectForMap totalMissionProgressObject;
	
	
	// Drag and Scale //
	public UIPanel scrollPanel;
	private UIWidget widget;
	/// <summary>
	/// Half of the map manager's button height. CenterAction treats the card as centered while the
	/// absolute PositionY is at most this value.
	/// </summary>
	private float clipY;
	// Drag and Scale //
	


	#region MonoBehaviour method
	// Use this for initialization
	void Start ()
    {
		// The height is read from MapSceneManager, so that scene singleton must exist by Start.
		// For example, a height of 200 gives clipY 100.
		clipY = SceneSingleton<MapSceneManager>.Instance.mapModeButtonHeight / 2;
		
		// For any mode outside the five listed, this stays null and no feature prefab is attached.
		GameObject stageFeature = null;
		if (gameMode == EGameMode.Stage_00)
		{
			stageFeature = Resources.Load<GameObject>(@"Prefabs/StageFeature/StageFeature_stage_00");
		}
		else if (gameMode == EGameMode.Stage_01)
		{
			stageFeature = Resources.Load<GameObject>(@"Prefabs/StageFeature/StageFeature_stage_01");
		}
		else if (gameMode == EGameMode.Stage_02)
		{
			stageFeature = Resources.Load<GameObject>(@"Prefabs/StageFeature/StageFeature_stage_02");
		}
		else if (gameMode == EGameMode.Stage_03)
		{
			stageFeature = Resources.Load<GameObject>(@"Prefabs/StageFeature/StageFeature_stage_03");
		}
		else if (gameMode == EGameMode.Stage_04)
		{
			stageFeature = Resources.Load<GameObject>(@"Prefabs/StageFeature/StageFeature_stage_04");
		}
		
		if (stageFeature != null && stageFeaturePlate != null)
		{
			// Instantiates the loaded prefab as a child of the plate. The plate is required as
			// well as the prefab.
			NGUITools.AddChild(stageFeaturePlate, stageFeature);
		}
		
		// Cached for the alpha fade in CenterAction.
		widget = gameObject.GetComponent<UIWidget>();
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}
	#endregion // MonoBehaviour method


	#region Drag and Scale
	/// <summary>
	/// Does nothing without a scroll panel. A centered card gets the same lock/unlock visuals as
	/// SetUnlockStage, plus the max-tower rule that hides the play button.
	/// </summary>
	void CenterAction()	// 버튼 가운데 나왔을 때 플레이버튼 생성
	{
		if (scrollPanel != null)
		{	
			float posY = PositionY;
			float cmpY = Mathf.Abs(posY);

			if (cmpY > clipY)	// 가운데 있지 않을 때 사라지는애들
			{
				titleObject.SetActive(false);
				unlockConditionObject.SetActive(false);
				scoreObject.SetActive(false);
				stageFeaturePlate.SetActive(false);
				maxTowerPlate.SetActive(false);
			}
			else // 가운데 있을때 나타나는애들
			{
				titleObject.SetActive(true);
				// 언락 되면 락오브젝트 꺼지고 > 맥스타워 점수에 따라 플레이 버튼 켜짐
				if (isUnlock == true)
				{
					lockObject.SetActive(false);
					unlockConditionObject.SetActive(false);
					if (maxTowerScore > 0)
					{
						playObject.SetActive(false);
					}
					else
					{
						playObject.SetActive(true);
					}
					
					scoreObject.SetActive(true);
				}
				// 잠금 되어있으면 플레이 버튼이랑 스코어 끄고 락오브젝트 켜기
				else
				{
					lockObject.SetActive(true);
					unlockConditionObject.SetActive(true);

					playObject.SetActive(false);
					scoreObject.SetActive(false);
				}
				
				// 가운데 있을때 나타나는애들
				titleObject.SetActive(true);
				maxTowerPlate.SetActive(true);
				stageFeaturePlate.SetActive(true);
			}
			
			
			// Fade grows with closeness to center, plus a 0.3 floor, capped at 1. With height 200:
			// cmpY 50 gives 150/200 + 0.3 = 1.05, shown as 1; cmpY 200 gives 0.3. Because of Abs,
			// cmpY 300 gives 0.5 + 0.3 = 0.8.
			float alpha = Mathf.Abs((SceneSingleton<MapSceneManager>.Instance.mapModeButtonHeight - cmpY) / SceneSingleton<MapSceneManager>.Instance.mapModeButtonHeight) + 0.3f;
			widget.alpha = Mathf.Min(alpha, 1);
		}
	}
	
	/// <summary>
	/// isUnlock must be set before UpdateUI runs, because UpdateUI branches on it. Here the play
	/// button is shown whenever the stage is unlocked; UpdateUI then hides it again if a max tower
	/// score exists.
	/// </summary>
	public void SetUnlockStage(bool _isUnlock)	// Unlock씬에서 나타날 때나 처음 시작할때
	{
		isUnlock = _isUnlock;

		if (isUnlock == true)
		{
			lockObject.SetActive(false);
			unlockConditionObject.SetActive(false);
			
			playObject.SetActive(true);
			scoreObject.SetActive(true);
		}
		else
		{
			lockObject.SetActive(true);
			unlockConditionObject.SetActive(true);

			playObject.SetActive(false);
			scoreObject.SetActive(false);
		}
		
		// The update-date panel is always hidden here, whatever the mode.
		updateDateObject.SetActive(false);

		titleObject.SetActive(true);
		maxTowerPlate.SetActive(true);
		stageFeaturePlate.SetActive(true);
		
		UpdateUI();
	}
	
	/// <summary>
	/// Looks up StageData by the mode's integer value and localizes its Title for each of the five
	/// modes. Any other mode leaves the sprites and title unchanged but still updates the scores.
	/// </summary>
	public void UpdateUI()
	{
		StageData stageData = Singleton<GameDataManager>.Instance.GetStageData((int)gameMode);

		if (gameMode == EGameMode.Stage_00)
		{
			spriteBase.spriteName = "2048_stage_05_01";
			spriteBaseShine.spriteName = "2048_stage_05_01";
			labelModeTitle.text = Localization.Get(stageData.Title);
			spriteTownBg.spriteName = "2048_wordmap_minimap00";
		}
		else if (gameMode == EGameMode.Stage_01)
		{
			spriteBase.spriteName = "2048_stage_01_01";
			spriteBaseShine.spriteName = "2048_stage_01_02";
			labelModeTitle.text = Localization.Get(stageData.Title);
			spriteTownBg.spriteName = "2048_wordmap_minimap01";
        }
		else if (gameMode == EGameMode.Stage_02)
		{
			spriteBase.spriteName = "2048_stage_02_01";
			spriteBaseShine.spriteName = "2048_stage_02_02";
			labelModeTitle.text = Localization.Get(stageData.Title);
			spriteTownBg.spriteName = "2048_wordmap_minimap02";
		}
		else if (gameMode == EGameMode.Stage_03)
		{			
			spriteBase.spriteName = "2048_stage_03_01";
			spriteBaseShine.spriteName = "2048_stage_03_02";
			labelModeTitle.text = Localization.Get(stageData.Title);
			spriteTownBg.spriteName = "2048_wordmap_minimap03";
			
			// Only Stage_03 and Stage_04 also clear the update-date label.
			updateDateObject.SetActive(false);
			updateDateDescLabel.text = string.Empty;
		}
		else if (gameMode == EGameMode.Stage_04)
		{			
			spriteBase.spriteName = "2048_stage_04_01";
			spriteBaseShine.spriteName = "2048_stage_04_02";
			labelModeTitle.text = Localization.Get(stageData.Title);
			spriteTownBg.spriteName = "2048_wordmap_minimap04";
			

			updateDateObject.SetActive(false);
			updateDateDescLabel.text = string.Empty;
		}

		// Check max tower
		maxTowerScore = ScoreManager.GetMaxTowerScore(gameMode);
		// Scores use the N0 format, with group separators and no decimals. For example, 12345
		// shows as "12,345" under a culture that uses commas.
		int highScore = ScoreManager.GetHighScore(gameMode);
		int highWaveScore = ScoreManager.GetMaxWaveScore(gameMode);
		int highTurnScore = ScoreManager.GetMaxTurnScore(gameMode);
		labelMaxScore.text = string.Format("{0:N0}", highScore);
		
		// Stage_00 reports turns; every other mode reports zombie waves.
		if (gameMode == EGameMode.Stage_00)
		{
			labelMaxWaveTitle.text = Localization.Get("turns");
			labelMaxWave.text = string.Format("{0:N0}", highTurnScore);
		}
		else
		{
			labelMaxWaveTitle.text = Localization.Get("zombie_wave");
			labelMaxWave.text = string.Format("{0:N0}", highWaveScore);
		}
		
		
		if (isUnlock == true)
		{			
			if (maxTowerScore > 0)
			{
				// A pooled block of the prefab matching the max score is parented under the plate
				// with a reset local transform, and its plate mesh is hidden. If pooling returns
				// null, the method returns early and skips both the play-button toggle and the
				// mission update.
				GameObject blockObject = Block.BlockPrefabDict[maxTowerScore];
				
				Block maxBlock = GameObjectPool.Instantiate<Block>(blockObject);
				if (maxBlock == null) return;  
				maxBlock.transform.parent = maxTowerPlate.transform;
				maxBlock.transform.localScale = Vector3.one;
				maxBlock.transform.localPosition = Vector3.zero;
				maxBlock.transform.localRotation = Quaternion.Euler(0, 0, 0);
				maxBlock.plateMeshRender.gameObject.SetActive(false);
				
				playObject.SetActive(false);
			}
			else
			{
				playObject.SetActive(true);	
			}
			
			// Update mission graph.
			if (totalMissionProgressObject != null)
			{				
				totalMissionProgressObject.UpdateProgress(gameMode);
			}
		}
		else
		{
            // Locked Stage_00 and Stage_02 get no condition text. For the rest, the unlocking mode
            // is chosen as follows: Stage_01 is unlocked by Stage_02's missions, Stage_03 by
            // Stage_01's, and any other mode by the mode whose integer value is one lower.
            if (gameMode != EGameMode.Stage_00 && gameMode != EGameMode.Stage_02)
            {
                EGameMode unlockMode;

                if (gameMode == EGameMode.Stage_01)
                {
                    unlockMode = EGameMode.Stage_02;
                }
                else if (gameMode == EGameMode.Stage_03)
                {
                    unlockMode = EGameMode.Stage_01;
                }
                else
                {
                    unlockMode = (EGameMode)((int)gameMode - 1);
                }

                StageData otherStageData = Singleton<GameDataManager>.Instance.GetStageData((int)unlockMode);

                string conditionDesc = Localization.Get("unlock_condition_desc");
                // The {stage} placeholder becomes the localized title of the unlocking stage.
                conditionDesc = conditionDesc.Replace("{stage}", Localization.Get(otherStageData.Title));

                var list = Singleton<MissionManager>.Instance.GetAllMissionDataList(unlockMode);

                if (list != null)
                {
                    foreach (MissionData mission in list)
                    {
                        // Takes the first mission whose RewardKey contains "unlock_stage" and
                        // shows its zero-based Index plus one. For example, Index 4 displays 5. If
                        // no mission matches, {number} stays in the text.
                        if (mission.RewardKey.Contains("unlock_stage"))
                        {
                            conditionDesc = conditionDesc.Replace("{number}", (mission.Index + 1).ToString());
                            break;
                        }
                    }

                    unlockConditionDescLabel.text = conditionDesc;
                }
                else // Coming soon
                {
                    // A null mission list for the unlocking mode shows the coming-soon text
                    // instead of a condition.
                    unlockConditionDescLabel.text = Localization.Get("coming_soon");
                }
            }
		}
	}
	
	/// <summary>
	/// Marks the stage unlocked at once, so a click during the animation already starts the game.
	/// The fade coroutine is restarted by name so it does not run twice.
	/// </summary>
	public void StartUnlockAnimation()	// 연출할 때
	{
		isUnlock = true;
		
		StopCoroutine("PlayUnlockShineAnimationCoroutine");
		StopCoroutine("PlayUnlockAnimationCoroutine");
		StartCoroutine("PlayUnlockAnimationCoroutine");
	}

	/// <summary>
	/// Fades the lock out and the base sprite in together over 0.5 s. WaitForSecondsRealtime
	/// ignores Time.timeScale. The coroutine then starts the shine loop, shows play and score,
	/// refreshes mission progress and tells MapSceneManager the unlock animation finished.
	/// </summary>
	IEnumerator PlayUnlockAnimationCoroutine()
	{
		TransformBehaviour tB = TransformBehaviour.GetTransformBehaviour(lockObject.gameObject);
		tB.PlayAnimation(tB.alphaFunc, new TransformData<float>(1, 0, 0.5f));

		TransformBehaviour tB2 = TransformBehaviour.GetTransformBehaviour(spriteBase.gameObject);
		tB2.PlayAnimation(tB2.alphaFunc, new TransformData<float>(0, 1, 0.5f));
		 
		yield return new WaitForSecondsRealtime(0.5f);
		StartCoroutine(PlayUnlockShineAnimationCoroutine());

		playObject.SetActive(true);
		scoreObject.SetActive(true);
		unlockConditionObject.SetActive(false);

		// Update mission graph.
		if (totalMissionProgressObject != null)
		{
			totalMissionProgressObject.UpdateProgress(gameMode);
		}

		SceneSingleton<MapSceneManager>.Instance.OnUnlockAnimationEnded(gameMode);
	}

	
	/// <summary>
	/// Pulses the shine sprite's alpha between 0.3 and 1, 0.5 s each way, with no exit condition.
	/// It runs until its coroutines are stopped or the object is disabled.
	/// </summary>
	IEnumerator PlayUnlockShineAnimationCoroutine()
	{
		float spendTime = 0.5f;
		TransformBehaviour tB2;

		while (true)
		{
			tB2 = TransformBehaviour.GetTransformBehaviour(spriteBaseShine.gameObject);
			tB2.PlayAnimation(tB2.alphaFunc, new TransformData<float>(0.3f, 1, spendTime));
			yield return new WaitForSecondsRealtime(spendTime);

			tB2.PlayAnimation(tB2.alphaFunc, new TransformData<float>(1, 0.3f, spendTime));
			yield return new WaitForSecondsRealtime(spendTime);
		}
	}
	
	/// <summary>
	/// Shakes the lock sprite between -5 and 5 degrees, 0.1 s per half-swing. passTime grows by 0.2
	/// per cycle, so the loop runs about five cycles before the rotation is reset to zero. Nothing
	/// happens if the sprite has no TransformBehaviour.
	/// </summary>
	IEnumerator AlertAnimationCoroutine()
	{
		TransformBehaviour tB = TransformBehaviour.GetTransformBehaviour(lockSprite.gameObject);
		
		if (tB != null)
		{
			float spendTime = 0.1f;
			
			float amountTime = 1;
			float passTime = 0;
			
			while (amountTime > passTime)
			{				
				tB.PlayAnimation(tB.localRotateFunc, new TransformData<float>(-5, 5, spendTime));
				yield return new WaitForSecondsRealtime(spendTime);

				tB.PlayAnimation(tB.localRotateFunc, new TransformData<float>(5, -5, spendTime));
				yield return new WaitForSecondsRealtime(spendTime);
				
				passTime += spendTime * 2;
			}
			
			tB.transform.localRotation = Quaternion.Euler(0, 0, 0);
		}
	}

	/// <summary>
	/// In tutorial mode, a pending GuideButton tutorial whose ActionData names a different stage
	/// raises an invalid-input alert and aborts the click before the sound plays. Other GuideButton
	/// tutorials are completed. Then an unlocked card starts the game and a locked one replays the
	/// lock shake.
	/// </summary>
	public void OnClickPlayButton()
	{
		// Check tutorial spot
		if (SceneSingleton<MapSceneTutorialManager>.Instance.tutorialMode == true)
		{
			if (SceneSingleton<MapSceneTutorialManager>.Instance.GetProcessingTutorialDataList().Count > 0)
			{
				var tutorialDataList = SceneSingleton<MapSceneTutorialManager>.Instance.GetProcessingTutorialDataList();

				foreach (var tutorial in tutorialDataList)
				{
					if (tutorial.Type == TutorialType.Type_GuideButton)
					{
						if ((tutorial.ActionData.Equals("stage_00") == true && gameMode != EGameMode.Stage_00) ||
							(tutorial.ActionData.Equals("stage_01") == true && gameMode != EGameMode.Stage_01) ||
							(tutorial.ActionData.Equals("stage_02") == true && gameMode != EGameMode.Stage_02) ||
							(tutorial.ActionData.Equals("stage_03") == true && gameMode != EGameMode.Stage_03) ||
							(tutorial.ActionData.Equals("stage_04") == true && gameMode != EGameMode.Stage_04))
						{
							SceneSingleton<MapSceneTutorialManager>.Instance.AlertInvalidInput(tutorial);
							return;
						}
						
						SceneSingleton<MapSceneTutorialManager>.Instance.CompleteCurrentTutorial(tutorial);
					}
				}
			}
		}
		
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		
		if (isUnlock == true)
		{
			SceneSingleton<MapSceneManager>.Instance.StartGame(gameMode);
		}
		else
		{
			StopCoroutine("AlertAnimationCoroutine");
			StartCoroutine("AlertAnimationCoroutine");
		}
	}
	// Other
	public float PositionY
	{
		get
		{
			if (scrollPanel != null)
			{
				// The card's local y offset from the panel's clip center, which is what
				// CenterAction measures. Without a scroll panel it is 0, which counts as centered.
				return transform.localPosition.y - scrollPanel.clipOffset.y;
			}
			else
			{
				return 0;
			}
		}
	}
	#endregion // Drag and Scale
}
