/*
 * Runs one play session of a block-merging board game in a Unity scene. StartGame resets the
 * scene's managers, then either restores a saved game on launch or seeds two random blocks, and
 * starts the startup-popup, zombie-wave-timer and Blitz-timer coroutines. A swipe passes through
 * OnUserInputEvent to TileManager.MoveNMergeBlock; when the block manager posts that all moves
 * ended, On_BlockManager_AllBlockMoveEnded checks the stage clear, adds a random block and,
 * outside Stage_01, throws a caged zombie onto an empty tile through ThrowZombieCoroutine. Popup
 * answers and ad results come back as NotificationCenter messages and are routed by their TYPE or
 * zone strings. gameStatus gates input, with Animating blocking it, and a list of up to 50 undo
 * snapshots is shared by ConstructTower, DestroyTower, the zombie throw and Undo.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Other code, and several calls inside this class, reach it through
/// SceneSingleton&lt;GameManager&gt;.Instance rather than through a direct reference.
/// </summary>
public class GameManager : SceneSingleton<GameManager>
{
	public Camera mainCamera;
	/// <summary>
	/// Optional. When it is unassigned, PlayEndingCinema skips the cinema and posts a failed
	/// game-over popup at once, and the input and focus checks that look at it treat it as not
	/// playing.
	/// </summary>
	public EndingCinema endingCinema;

	/// <summary>
	/// Set true once MakeDailyBonusPopup has shown a bonus. Only Init clears it, so restarts inside
	/// the same scene load never offer a second bonus, while the PlayerPrefs day check covers later
	/// launches.
	/// </summary>
	[SerializeField] private bool isAcceptDailyBonusAtCurrentLaunch;

	// 현재 진행중인 웨이브 인덱스
	[SerializeField] private int waveIndex;

	// 현재 진행중인 골드좀비 웨이브 인덱스
	[SerializeField] private int goldZombieWaveIndex;

	// 좀비웨이브 호출 회수
	private int waveCallCount;

	// 현재 웨이브에서 경과한 턴 회수
	[SerializeField] private int turnCount;

	// 수동 발생 적립 시간
	private int waveTime;

	// 현재의 ZombiwWaveData
	[SerializeField] private ZombieWaveData curZombieWaveData;
	// 진행상황 표시캔버스
	public ZombieWaveCanvas zombieWaveCanvas;

	// 잔고 표시캔버스
	public GameLifeUI gameLifeUI;
	// 현재 잔고
	private int curLife;

	// HP표시캔버스
	public WallHpUI wallHpUI;
	// 현재 성벽 체력
	private int curWallHp;

	// 되돌리기 리스트
	[SerializeField] private List<Dictionary<string, object>> archiveList;

	public GameObject removeAdButtonObject;
	public int noAdPurchasedUser;																// 광고 제거 버튼 유저
	public bool isNotifyGameOverAlert;														// 게임 오버 경고 메시지 노티 여부
	public bool isNotifyAutoAlignAlert;														// 자동 정렬 경고 메시지 노티 여부
	public bool alreadyShowAutoAlignAds;													// 자동 정렬 광고시청 여부

	public TutorialUI tutorialUi;															// 튜토리얼 UI

	public StageTargetUI stageTargetUi;                                                        // 스테이지 모드 목표 UI

	// 총 턴 횟수
	private int totalTurns;

	private DateTime gameStartTime;															// 게임 시작 시간
	private TimeSpan gameDuration;															// 게임을 진행한 시간

	/// <summary>
	/// Set true only when the TowerContinueVideo ad finishes; StartGame clears it, and
	/// IsAdStartGame exposes it to other code.
	/// </summary>
	private bool adStartGame;																// 이어하기 광고를 봐서 게임을 시작했는지 여부

	// 카메라 원래 시야 각도
	private float originalCameraSize;

	private Quaternion originalCameraRotation;

	// 워 트럭 애니메이터
	public Animator warTruckAnimator;

	// 시작 포지션
	public GameObject attackStartPoint;

	// 게임 상태
	public EGameStatus gameStatus;

	/// <summary>
	/// Optional trail prefab; when it is null, ThrowZombieCoroutine throws the zombie without a
	/// trail.
	/// </summary>
	public GameObject zombieThrowTrail;

	/// <summary>
	/// Seconds allowed in Blitz mode. It starts at Config.BLITZ_MODE_TIME on each StartGame and
	/// only grows afterwards, through AddBlitzExtraTime.
	/// </summary>
	int blitzTotalTime;																		// Blitz 모드 총 진행 시간
	/// <summary>
	/// Counted up by one per second in BlitzTimerCoroutine once the first move is done; the game
	/// ends when it reaches blitzTotalTime.
	/// </summary>
	int blitzConsumeTime;																	// Blitz 모드 경과 시간
	public BlitzTimeUI blitzTimer;															// Blitz 모드의 UI 타이머

	/// <summary>
	/// Both timer coroutines idle frame by frame until this is true. The first AllBlockMoveEnded
	/// notification sets it, and so does confirming the before-game-over alert; StartGame clears
	/// it.
	/// </summary>
	public bool finishedFirstMove;															// 경고 메시지 보여주기 처리를 위해 한번이라도 움직임이 발생했는지 확인

	/// <summary>
	/// Filled in Init from the current game mode. A null value, or one whose clear target is
	/// disabled, turns off the stage clear check after moves.
	/// </summary>
	public StageData stageData;																// 진행중인 스테이지 데이터

	/// <summary>
	/// Set after a stage clear fires, so later moves in the same game don't report the clear again
	/// and play can go on; StartGame resets it.
	/// </summary>
	public bool isSuccessContiueGame;														// 이어하기를 진행한 상태인지 확인용


	#region Unity Method

	void Awake()
	{
		// Caps rendering at 30 frames per second, which is also the rate of the coroutines that
		// step once per frame.
		Application.targetFrameRate = 30;	//시스템자원 사용 절약 int.MaxValue;
		noAdPurchasedUser = -1;
		
		// 엔딩장면 off
		if (endingCinema)
		{
			endingCinema.gameObject.SetActive(false);
		}
		
		// The three observers are added here in Awake, before Start runs Init and StartGame. If no
		// NotificationCenter exists none are added, and the after-move handling, popup answers and
		// ad results never reach this class.
		var center = SceneSingleton<NotificationCenter>.Instance;
		if (center != null)
		{ 
            center.AddObserver(On_BlockManager_AllBlockMoveEnded, Message.BlockManager_AllBlockMoveEnded); 
            center.AddObserver(On_Closed_GameAlert_Popup, Message.Closed_GameAlert_Popup);
			center.AddObserver(On_AdsManager_Ads_WatchFinished, Message.AdsManager_Ads_WatchFinished);
		}	
	}
	
	/// <summary>
	/// Init must run first: it creates archiveList, subscribes the input handler and loads
	/// stageData, all of which StartGame relies on. StartGame(true) is the only call that may
	/// restore a saved game.
	/// </summary>
	void Start () 
	{
		// 게임 초기화
		Init();

		// 게임시작
		StartGame(true);
	}

	void Update()
	{
	}

	void OnDestroy()
	{
		// Removes the input subscription made in Init so the input controller keeps no handler
		// pointing at a destroyed manager.
		if (SceneSingleton<UserInputController>.Instance != null)
			SceneSingleton<UserInputController>.Instance.eventDeleage -= OnUserInputEvent;
	}

	void OnApplicationPause(bool pauseStatus)
	{
		Debug.Log("OnApplicationPause ::" + pauseStatus);

		// 테스트 모드에서는 무시한다.
		if (Config.IS_TEST_MODE)
		{
			return;
		}

		// Only the resume event (pauseStatus false) is handled; going into pause does nothing
		// here.
		if (pauseStatus == false)
		{
			// A pause caused by showing an ad sets this flag, and resuming from it only clears the
			// flag, so returning from an ad never queues another pause ad.
			if (AdsManager.Instance.isOutOfFocusForAds)
			{
				AdsManager.Instance.isOutOfFocusForAds = false;
			}
			else
			{
				// 광고가 활성화 되있고(adEnabled) 
				// 구매자가 아니고(IsNoAdPurchasedUser()) 
				// 최소 시간을 넘겻는지 확인하고(IsExceedMinAdTime) 
				if (AdsManager.Instance.adEnabled 
					&& !SceneSingleton<UserDataTrackingManager>.Instance.IsNoAdPurchasedUser()
					&& AdsManager.Instance.IsExceedMinAdTime()
				)
				{
					// 광고가 없을때만, 다른 요인으로 예약된 광고가 있을 수 있다(IsReady)
					if (!AdsManager.Instance.IsReady("PauseVideo"))
					{
						// 광고 미리 요청(LoadAd)
						AdsManager.Instance.LoadAd("PauseVideo");
					}
				}
			}
		}
	}

	public void OnApplicationFocus(bool focused)
	{
		// On losing focus the board is saved so a relaunch can restore it through StartGame(true).
		// Nothing is saved while the ending cinema is active or in tutorial mode.
		if (!focused)
		{
			if (endingCinema != null && endingCinema.gameObject.activeSelf)
			{
				return;
			}

			if (SceneSingleton<GameArchiveManager>.Instance != null
				&& SceneSingleton<TutorialManager>.Instance.tutorialMode == false
				)
			{
				SceneSingleton<GameArchiveManager>.Instance.SaveArchiveData();
			}
		}
	}

	#endregion	// Unity Method

	#region Game Method

	/// <summary>
	/// 게임 시작/재시작 처리
	/// </summary>
	/// <param name="whenAppLaunch"></param>
	void StartGame(bool whenAppLaunch)
	{
        // Every manager is reset before any archive restore below, so restored blocks, score,
        // zombies and skills are written into empty state rather than added to the previous
        // game's. The mission reset receives whenAppLaunch so it can tell a launch from a restart.
        if (SceneSingleton<UIControlManager>.Instance != null)
        {
            SceneSingleton<UIControlManager>.Instance.ShowAll();
            SceneSingleton<UIControlManager>.Instance.UpdateGameModeUI();
        }

        SceneSingleton<TileManager>.Instance.Reset();
		SceneSingleton<BlockManager>.Instance.Reset();
		
		SceneSingleton<ScoreManager>.Instance.Reset();
		SceneSingleton<ItemManager>.Instance.Reset();

		SceneSingleton<GameSpeedManager>.Instance.Reset();
		SceneSingleton<CameraEffectController>.Instance.Reset();

		SceneSingleton<TutorialManager>.Instance.Reset();
		AdsManager.Instance.Reset();
		SceneSingleton<ZombieManager>.Instance.Reset();

		// 미션 초기화
		Singleton<MissionManager>.Instance.Reset(whenAppLaunch);
		SceneSingleton<MissionUIManager>.Instance.Reset();

		if (SceneSingleton<NpcManager>.Instance != null)
		{
			SceneSingleton<NpcManager>.Instance.Reset();
		}

		// Stage_00 keeps none of the wave, life, wall HP or skill state. Stage_01 starts its wall
		// HP at the maximum; every other mode takes the current cage zombie count as its life and
		// resets the gold wave marker.
		if (Singleton<GameModeManager>.Instance.CurrentGameMode != EGameMode.Stage_00)
		{
			// Wall HP표기 초기화
			if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
			{
				curWallHp = Config.WALL_HP_COUNT;
				ResetMaxWallHp();
			}
			else
			{
				// 현재 Cage에 있는 좀비 수로 설정
				curLife = SceneSingleton<ZombieManager>.Instance.GetZombieCountInCage();
				// 최대 잔고 표기 초기화
				ResetMaxGameLife();

				// With goldZombieWaveIndex equal to waveIndex at 0, LoadNextZombieWaveData skips a
				// gold wave at index 0, so its gold check can first pass at a later multiple.
				goldZombieWaveIndex = 0;
			}

			// 현재 몇번째 다음 좀비 웨이브 진행중인지 0으로 초기화
			waveIndex = 0;
			// 이전 좀비 웨이브 이후 이동시킨 턴 회수 초기화
			turnCount = 0;
			// 좀비웨이브 시간 초기화
			waveTime = 0;


			//실전스킬 초기화
			SceneSingleton<SkillManager>.Instance.Reset();
		}

		SceneSingleton<CoinManager>.Instance.Reset();

		// Idle lets OnUserInputEvent accept input again after an Animating or GameOver state from
		// the previous game.
		gameStatus = EGameStatus.Idle;

		isNotifyGameOverAlert = false;
		isNotifyAutoAlignAlert = false;
		alreadyShowAutoAlignAds = false;

		// Zeroed here and overwritten by the saved value when a game is restored below.
		totalTurns = 0;
		waveCallCount = 0;
		adStartGame = false;

		// 게임 진행 시간초기화
		gameStartTime = DateTime.Now;

		// Blitz 타이머 초기화
		blitzTotalTime = Config.BLITZ_MODE_TIME;
		blitzConsumeTime = 0;

		// 첫 움직임 발생 여부 초기화
		finishedFirstMove = false;

		// 이어하기 진행 여부
		isSuccessContiueGame = false;

		// Decides later whether new blocks are seeded and which startup popups
		// PopupAutoCreateCoroutine queues.
		var isRestoreArchiveData = false;
		// Only the first start of a scene load outside the tutorial may restore; ReStartGame
		// passes false, so a restart always begins with a fresh board.
		if (whenAppLaunch && SceneSingleton<TutorialManager>.Instance.tutorialMode == false)
		{
			GameArchiveData archiveData = SceneSingleton<GameArchiveManager>.Instance.LoadArchiveData();
			// A null archive means nothing was saved, and the game falls through to the new-game
			// path below.
			if (archiveData != null)
			{
				// 총 턴 횟수 복원
				totalTurns = archiveData.totalTurns;

				// Stage_00 and Blitz have no zombie waves, so only their board, score and hammer
				// count are restored.
				if (Singleton<GameModeManager>.Instance.CurrentGameMode != EGameMode.Stage_00 && Singleton<GameModeManager>.Instance.CurrentGameMode != EGameMode.Blitz)
				{
					// ZombieWaveIndex 복원
					waveIndex = archiveData.waveIndex;
					goldZombieWaveIndex = archiveData.goldZombieWaveIndex;
					// The wave is looked up by the saved index and the current mode. The branch
					// below uses time-based counting when Times is positive and turn-based
					// counting otherwise.
					curZombieWaveData = Singleton<GameDataManager>.Instance.GetZombieWaveData(Singleton<GameModeManager>.Instance.CurrentGameMode, waveIndex);
					if (curZombieWaveData.Times > 0)
					{
						// 일정 시간대 적립 모드
						waveTime = archiveData.waveTime;
						// A negative saved waveTime is clamped to 0 before it is shown.
						if (waveTime < 0)
						{
							waveTime = 0;
						}

						zombieWaveCanvas.SetTime(curZombieWaveData, curZombieWaveData.Index, curZombieWaveData.Times, waveTime);
					}
					else
					{
						// 일정 턴 진행 모드

						// 복원되는 웨이브의 turn회수를 뺴고, 지나간 웨이브의 턴 회수 추출
						var restoredTurnCount = totalTurns;
						// 지나간 웨이브 수 만큼 반복
						for (var i = 0; i < archiveData.waveIndex; i++)
						{
							// Turns spent in the current wave are derived rather than saved: the
							// Turns of every finished wave are subtracted from the total. Example:
							// totalTurns 25, waves 0 and 1 needing 10 and 8 turns, saved waveIndex
							// 2, so turnCount becomes 25 - 10 - 8 = 7.
							ZombieWaveData data = Singleton<GameDataManager>.Instance.GetZombieWaveData(Singleton<GameModeManager>.Instance.CurrentGameMode, i);

							restoredTurnCount -= data.Turns;
						}

						// Clamps to 0 when the finished waves' Turns add up to more than
						// totalTurns, so the canvas never shows a negative count.
						if (restoredTurnCount < 0)
						{
							restoredTurnCount = 0;
						}
						
						// TurnCount 복원
						turnCount = restoredTurnCount;
						
						zombieWaveCanvas.Set(curZombieWaveData, curZombieWaveData.Index, curZombieWaveData.Turns, turnCount);
					}
					// For a restored game the reward condition follows the restored wave's own
					// Index, while a new game passes 0.
					zombieWaveCanvas.UpdateRewardCondition(curZombieWaveData.Index);
					
					
					// Wall Hp 복원
					if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
					{
						// The saved wall HP is capped at Config.WALL_HP_COUNT, so a larger saved
						// value can't exceed the maximum that wallHpUI shows.
						curWallHp = Math.Min(archiveData.wallHp, Config.WALL_HP_COUNT);
						wallHpUI.Set(Config.WALL_HP_COUNT, curWallHp);
					}
					else
					{
						gameLifeUI.Set(PassiveData.ZOMBIE_CAGE_HP, SceneSingleton<ZombieManager>.Instance.GetZombieCountInCage());
					}

					SceneSingleton<ZombieManager>.Instance.RestoreArchiveData(archiveData.zombieArchiveData);
					// Refreshed again after the cage zombies are restored, so the life display
					// reflects the restored cage count.
					gameLifeUI.Set(PassiveData.ZOMBIE_CAGE_HP, SceneSingleton<ZombieManager>.Instance.GetZombieCountInCage());
					Debug.Log("设置金币"+archiveData.coin);
					SceneSingleton<SkillManager>.Instance.RestoreArchiveData(archiveData.skillStatusData);
				}
				

				// Block 들 위치 복원
				SceneSingleton<TileManager>.Instance.RestoreArchiveData(archiveData.blockArchiveData);

				// 현재 점수 복원
				SceneSingleton<ScoreManager>.Instance.AddScore(archiveData.score);

				//현재 해머 복원
				SceneSingleton<ItemManager>.Instance.AddItem(EItemType.Item_Hammer, archiveData.hammer, true);
				// Item buttons are refreshed because the hammer count just changed.
				SceneSingleton<ItemManager>.Instance.UpdateItemButtonStatus();

				isRestoreArchiveData = true;
				// Marks the auto-align ad offer as already used for a restored game.
				alreadyShowAutoAlignAds = true;

				// 패시브 스킬 체크
				Singleton<MissionManager>.Instance.CheckPassive();
			}
		}

		if (isRestoreArchiveData == false)
		{
			if (SceneSingleton<TutorialManager>.Instance.tutorialMode)
			{
				// The tutorial gets an empty wave data object instead of table data; its waves
				// come in later through MakeZombieWaveForTutorial.
				curZombieWaveData = new ZombieWaveData();

				// 튜토리얼 시작
				SceneSingleton<TutorialManager>.Instance.StartTutorial();
			}
			else
			{
				// New game in a wave mode: loads the wave at waveIndex, which was reset to 0
				// above, and shows it as time-based when Times is positive, otherwise as
				// turn-based.
				if (Singleton<GameModeManager>.Instance.CurrentGameMode != EGameMode.Stage_00 && Singleton<GameModeManager>.Instance.CurrentGameMode != EGameMode.Blitz)
				{
					curZombieWaveData = Singleton<GameDataManager>.Instance.GetZombieWaveData(Singleton<GameModeManager>.Instance.CurrentGameMode, waveIndex);
					if (curZombieWaveData.Times > 0)
					{
						zombieWaveCanvas.SetTime(curZombieWaveData, curZombieWaveData.Index, curZombieWaveData.Times, waveTime);
					}
					else
					{
						zombieWaveCanvas.Set(curZombieWaveData, curZombieWaveData.Index, curZombieWaveData.Turns, turnCount);
					}
					zombieWaveCanvas.UpdateRewardCondition(0);
				}

				if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Blitz)
				{
					// Blitz shows its full time at the start, with 0 seconds used.
					blitzTimer.SetTime(blitzTotalTime, blitzConsumeTime);
				}

				// 초기 타일 랜덤 생성
				for (var i = 0; i < 2; i++)
				{
					// Called twice, so a new game opens with two random blocks; a call that finds
					// no empty tile just logs and returns false.
					MakeNewBlockOnEmptyTile();
				}

				// 게임 시작 통계
				SceneSingleton<UserDataTrackingManager>.Instance.PlayCount();
			}
		}
		// Undo history is dropped on every start, so Undo can never bring back a board from the
		// previous game.
		archiveList.Clear();

		SceneSingleton<ItemManager>.Instance.UpdateItemButtonStatus();

		// Outside the tutorial the startup popups and the timers run. The wave and Blitz timers
		// are stopped by name before starting, so a restart doesn't leave two copies counting the
		// same seconds; stopping by name works only because they are started by their string
		// names.
		if (SceneSingleton<TutorialManager>.Instance.tutorialMode == false)
		{
			// 팝업 자동 생성 함수 호출
			StartCoroutine("PopupAutoCreateCoroutine", isRestoreArchiveData);

			// 좀비 웨이브 타이머 코루틴
			StopCoroutine("ZombieWaveTimerCoroutine");
			StartCoroutine("ZombieWaveTimerCoroutine");

			if( Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Blitz)
			{
				// Blitz Timer 코루틴
				StopCoroutine("BlitzTimerCoroutine");
				StartCoroutine("BlitzTimerCoroutine");
			}
		}
	}

	public void ReStartGame()
	{
		// 엔딩장면 Off
		if (endingCinema)
		{
			endingCinema.gameObject.SetActive(false);
		}

		// whenAppLaunch is false, so no saved game is restored and missions are reset as for a
		// restart.
		StartGame(false);
	}

	/// <summary>
	/// 게임 오버 처리
	/// </summary>
	public void GameOver()
	{
		// 이미 게임 오버가 된 상태인 경우.
		if (gameStatus == EGameStatus.GameOver)
		{
			return;
		}

		// The guard above makes repeated calls harmless; BlitzTimerCoroutine and UpdateWallHp can
		// call this again after the game has ended. Once the status flips, scores are saved, the
		// play time and game speed are updated, the ending is shown and GameManager_GameOver is
		// posted last.
		gameStatus = EGameStatus.GameOver;
		SceneSingleton<ScoreManager>.Instance.SaveMaxTurnScore();
		SceneSingleton<ScoreManager>.Instance.SaveHighScore();
		SceneSingleton<ScoreManager>.Instance.SaveMaxTowerScore();

		// 게임 진행 시간 갱신
		SceneSingleton<GameManager>.Instance.UpdateGameDuration();

		// 게임 속도 원상 복구
		SceneSingleton<GameSpeedManager>.Instance.Reset();

		gameLifeUI.StopDangerAnimation();
		GameSceneSound.Instance.PlaySound(EGameSceneSound.GameOverFail);

		// Without an ending cinema this posts a failed game-over popup at once.
		SceneSingleton<GameManager>.Instance.PlayEndingCinema();

		SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.GameManager_GameOver);
	}

	/// <summary>
	/// Runs once per scene load, from Start; StartGame may run many times after it.
	/// </summary>
	private void Init()
	{
		// 배경음 플레이
		BgmSoundManager.Instance.PlayBGMWithType(BgmSoundManager.EBgm.NormalGame);

		// 터치 이벤트 리스너 등록
		SceneSingleton<UserInputController>.Instance.eventDeleage += OnUserInputEvent;

		// 되돌리기 리스트 생성 및 초기화
		archiveList = new List<Dictionary<string, object>>();
		isAcceptDailyBonusAtCurrentLaunch = false;

		// StageData 입력후 관련 처리
		stageData = Singleton<GameDataManager>.Instance.GetStageData((int)Singleton<GameModeManager>.Instance.CurrentGameMode);
	}

	/// <summary>
	/// 특정 타일에 블록을 생성한다.
	/// </summary>
	/// <param name="row"></param>
	/// <param name="col"></param>
	/// <param name="value"></param>
	/// <returns></returns>
	public bool MakeBlockOnTile(int row, int col, int value)
	{
		// 타일이 있는지 여부 체크 후 생성
		Tile targetTile = SceneSingleton<TileManager>.Instance.GetTile(new Vector2(row, col));
		// Row and column are packed into a Vector2 as the tile key. Returns false when no tile has
		// that key or the block can't be created; in the second case the tile keeps its old block,
		// because removal happens only after creation succeeds.
		if (targetTile == null)
		{
			Debug.Log("Not Exist that Tile!!");
			return false;
		}

		Debug.Log(targetTile.name);

		Block targetBlock = SceneSingleton<BlockManager>.Instance.CreateBlock(value);
		if (targetBlock == null)
		{
			Debug.Log("Fail to create block");
			return false;
		}

		// 기존에 블록이 있으면 삭제
		if (targetTile.CurrentBlock != null)
		{
			// The old block goes back through GameObjectPool before the tile is emptied and given
			// the new one.
			GameObjectPool.Destroy(targetTile.CurrentBlock.gameObject);
		}
		targetTile.MakeEmpty();


		targetBlock.transform.localPosition = targetTile.transform.localPosition;
		targetTile.SetBlock(targetBlock);

		return true;
	}
	
	/// <summary>
	/// Places a block of the given value on an empty tile chosen by TileManager, and reports the
	/// value and each halving of it to the passive missions under build_tower.
	/// </summary>
	public bool MakeRewardBlockOnEmptyTile(int value)
	{
		// 비어있는 타일이 있는지 체크 후 생성
		Tile emptyTile = SceneSingleton<TileManager>.Instance.GetEmptyTile();
		if (emptyTile == null)
		{
			Debug.Log("Not Exist Empty Tile!!");
			return false;
		}
		Debug.Log(emptyTile.name);

		Block emptyTowerBlock = SceneSingleton<BlockManager>.Instance.CreateBlock(value);
		if (emptyTowerBlock == null)
		{
			Debug.Log("Fail to create Random block");
			return false;
		}
		// The loop halves the created block's value while it stays above 1. Example: 16 reports
		// the keys 16, 8, 4 and 2, and 12 reports 12, 6 and 3; a value of 1 or less reports none.
		for (var currentValue = emptyTowerBlock.Value; 
		     currentValue > 1; 
		     currentValue /= 2)
		{
			Singleton<MissionManager>.Instance.AddPassiveConditionKey("build_tower", currentValue.ToString());
		}


		emptyTowerBlock.transform.localPosition = emptyTile.transform.localPosition;
		emptyTile.SetBlock(emptyTowerBlock);
		return true;
	}

	/// <summary>
	/// 비어있는 타일들 중에 랜덤한 타일에 블록을 생성한다.
	/// </summary>
	/// <returns></returns>
	private bool MakeNewBlockOnEmptyTile()
	{
		// 비어있는 타일이 있는지 체크 후 생성
		Tile emptyTile = SceneSingleton<TileManager>.Instance.GetEmptyTile();
		// Used for the two opening blocks and for the block added after every move. Returns false
		// when the board has no empty tile or the random block can't be created; the tile is
		// filled only when both succeed.
		if (emptyTile == null)
		{
			Debug.Log("Not Exist Empty Tile!!");
			return false;
		}

		Block newBlock = SceneSingleton<BlockManager>.Instance.CreateRandomBlock();
		if (newBlock == null)
		{
			Debug.Log("Fail to create Random block");
			return false;
		}

		newBlock.transform.localPosition = emptyTile.transform.localPosition;
		emptyTile.SetBlock(newBlock);

		return true;
	}

	/// <summary>
	/// Does nothing when the board is full or the cage has no zombie. Otherwise it only starts the
	/// throw; the block lands later, in ThrowZombieCoroutine.
	/// </summary>
	private void MakeZombieBlockOnEmptyTile()
	{
		// 비어있는 타일이 있는지 체크 후 생성
		Tile emptyTile = SceneSingleton<TileManager>.Instance.GetEmptyTile();
		if (emptyTile == null)
		{
			Debug.Log("Not Exist Empty Tile!!");
			return;
		}
		Zombie targetZombie = SceneSingleton<ZombieManager>.Instance.GetZombieInCage();
		if (targetZombie == null)
		{
			// 옥상에 좀비가 없다. 연출 프로세스 없이 종료
			return;
		}
		Debug.Log(emptyTile.name);

		// 좀비 던지기 모션 시작
		gameStatus = EGameStatus.Animating;
		// With gameStatus now Animating, OnUserInputEvent ignores all input until
		// ThrowZombieCoroutine sets Idle again after the landing.
		warTruckAnimator.Play("Throw");
		ZombieThrowData throwData = new ZombieThrowData();
		throwData.zombie = targetZombie;
		throwData.targetTile = emptyTile;

		// Started by name with the throw data as its single argument, which the coroutine casts
		// back to ZombieThrowData.
		StartCoroutine("ThrowZombieCoroutine", throwData);
		// The life display is refreshed from the cage count right away, before the zombie lands.
		SceneSingleton<GameManager>.Instance.UpdateGameLife(SceneSingleton<ZombieManager>.Instance.GetZombieCountInCage());	
	}

	/// <summary>
	///  튜토리얼용으로 강제 좀비 블록 생성 (리턴은 생성된 좀비의 값)
	/// </summary>
	/// <param name="row"></param>
	/// <param name="col"></param>
	/// <returns></returns>
	public int MakeZombieBlockForTutorial(int row, int col)
	{
		// targetTile이 비어있는지 체크 후 생성
		Tile emptyTile = SceneSingleton<TileManager>.Instance.GetTile(new Vector2(row, col));
		// Unlike MakeZombieBlockOnEmptyTile, the target tile is forced: any block already on it is
		// returned to the pool and the tile emptied. Returns the thrown zombie's value, or 0 when
		// the cage has no zombie, in which case the tile is left as it was.
		Zombie targetZombie = SceneSingleton<ZombieManager>.Instance.GetZombieInCageForTutorial();

		if (targetZombie == null)
		{
			// 옥상에 좀비가 없다. 연출 프로세스 없이 종료
			return 0;
		}		

		if (emptyTile.CurrentBlock != null)
		{
			GameObjectPool.Destroy(emptyTile.CurrentBlock.gameObject);
		}
		emptyTile.MakeEmpty();
		

		// 좀비 던지기 모션 시작
		gameStatus = EGameStatus.Animating;
		warTruckAnimator.Play("Throw");
		ZombieThrowData throwData = new ZombieThrowData();
		throwData.zombie = targetZombie;
		throwData.targetTile = emptyTile;

		StartCoroutine("ThrowZombieCoroutine", throwData);
		SceneSingleton<GameManager>.Instance.UpdateGameLife(SceneSingleton<ZombieManager>.Instance.GetZombieCountInCage());

		return targetZombie.Value;
	}

	/// <summary>
	/// Pushes one undo snapshot holding the tile manager's block list under the key block.
	/// ConstructTower and DestroyTower call it before they change the board.
	/// </summary>
	public void MakeTileArchiveData()
	{
		List<int> archiveData = SceneSingleton<TileManager>.Instance.SaveArchiveData();

		Dictionary<string, object> container = new Dictionary<string, object>();
		container.Add("block", archiveData);

		archiveList.Add(container);

		// 되돌리기 최대 횟수 이상이면 미리 리스트 컨테이너에 추가되어 있는 데이터 삭제
		if (archiveList.Count > 50)
		{
			// Keeps at most 50 snapshots by dropping the oldest. Example: after the 51st push,
			// Count - 50 is 1, so only index 0 is removed.
			archiveList.RemoveRange(0, archiveList.Count - 50);
		}
	}

	/// <summary>
	/// Tags the newest snapshot with the index of a zombie taken from the cage, so Undo can put it
	/// back; ThrowZombieCoroutine calls this after the landing.
	/// </summary>
	public void AddToCageZombieChangeToLastArchiveData(Zombie cageZombie)
	{
		if (archiveList == null || archiveList.Count == 0)
		{
			return;
		}

		Dictionary<string, object> container = archiveList[archiveList.Count - 1];

		if (container == null)
		{
			return;
		}

		// Only the first tag on a snapshot is kept; another zombie thrown before the next snapshot
		// doesn't replace it.
		if (!container.ContainsKey("zombieInCageChange"))
		{
			container.Add("zombieInCageChange", cageZombie.Index);
		}
	}

	public bool CanUndo()
	{
		// False before Init creates the list and whenever every snapshot has been used up.
		return !(archiveList == null || archiveList.Count == 0);
	}

	/// <summary>
	/// Restores the newest snapshot and then removes it, so repeated calls step back one snapshot
	/// at a time until the list is empty.
	/// </summary>
	public void Undo()
	{
		if (CanUndo() == false)
		{
			return;
		}

		Dictionary<string, object> container = archiveList[archiveList.Count - 1];
		// The cast matches the List<int> stored by MakeTileArchiveData.
		List<int> archiveData = (List<int>)container["block"];
		SceneSingleton<TileManager>.Instance.RestoreArchiveData(archiveData);

		// A zombie tag on the snapshot also puts that zombie back into the cage.
		if (container.ContainsKey("zombieInCageChange"))
		{
			int zombieIndex = (int)container["zombieInCageChange"];
			SceneSingleton<ZombieManager>.Instance.RestoreZombieInCageArchiveData(zombieIndex);
		}

		archiveList.RemoveAt(archiveList.Count - 1);
	}

	/// <summary>
	/// Replaces the block on a tile with one of double its value; for example, a block of 8 becomes
	/// 16. Returns false for an empty tile, a block already at the block manager's maximum value, a
	/// negative value or a failed creation.
	/// </summary>
	public bool ConstructTower(Tile targetTile)
	{
		Block originalTower = targetTile.CurrentBlock;
		if (originalTower == null)
		{
			return false;
		}
		
		int curTowerValue = originalTower.Value;
		// 최대 건물 체크
		if (curTowerValue == SceneSingleton<BlockManager>.Instance.GetMaxBlockValue())
		{
			return false;
		}
		
		// 타일 유효값 체크
		if(curTowerValue < 0)
		{
			return false;
		}

		// 건물 생성

		// 기존에 타일이 생성되어 있으면 삭제
		Block constructTower = SceneSingleton<BlockManager>.Instance.CreateBlock(curTowerValue * 2);
		if (constructTower == null)
		{
			Debug.LogError("Fail to create Random block");
			return false;
		}

		// The snapshot is taken only after the new block exists, so a failed creation leaves undo
		// history untouched. It is taken before the old block is destroyed, so Undo restores the
		// board as it was before the upgrade.
		SceneSingleton<GameManager>.Instance.MakeTileArchiveData();
		GameObjectPool.Destroy(originalTower.gameObject);

		constructTower.transform.localPosition = targetTile.transform.localPosition;
		targetTile.SetBlock(constructTower);
		SceneSingleton<CameraEffectController>.Instance.ZoomInTarget(constructTower.gameObject);

		return true;
	}

	public bool DestroyTower(Tile targetTile)
	{
		// Returns false without a snapshot when the tile is empty; otherwise a snapshot is pushed
		// before the block is removed.
		Block originalTower = targetTile.CurrentBlock;
		if (originalTower == null)
		{
			return false;
		}

		SceneSingleton<GameManager>.Instance.MakeTileArchiveData();
		GameObjectPool.Destroy(originalTower.gameObject);
		targetTile.MakeEmpty();

		return true;
	}

	/// <summary>
	/// Blitz 모드 총 진행 시간 추가
	/// </summary>
	public void AddBlitzExtraTime(int extraTime)
	{
		// Only the total grows and used time is kept, so the remaining time rises by extraTime.
		// Example: 60 total with 50 used, plus 15, leaves 25 seconds.
		blitzTotalTime += extraTime;
	}

	public void SetNoAdPurchasedUser()
	{
		removeAdButtonObject.SetActive(false);
	}

	public void ShowGameOverAlertPopup()
	{
		// Sets isNotifyGameOverAlert before posting. While the flag is set, LoadNextZombieWaveData
		// halves the next time-based wave, and the next finished move starts the item manager's
		// remain check before clearing the flag.
		isNotifyGameOverAlert = true;

		// Dictionary 생성
		Dictionary<string, object> container = new Dictionary<string, object>();
		// Every alert popup carries a callbackParamKey of TYPE and a callbackParamValue.
		// On_Closed_GameAlert_Popup reads that value back from userInfo under TYPE to route the OK
		// or CANCEL answer, so a new alert type needs a matching branch there.
		container.Add("callbackParamKey", "TYPE");
		container.Add("callbackParamValue", "ALERT_BEFORE_GAMEOVER");
		container.Add("title", Localization.Get("alert", true));
		
		// Stage_01 gets its own before-game-over message.
		if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
		{
			container.Add("message", Localization.Get("practice_mode_before_gameover_alert_message", true));
		}
		else
		{
			container.Add("message", Localization.Get("before_gameover_alert_message", true));
		}

		// 팝업 요청
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameAlert_Popup, container);
	}

	public void ShowRestartAlertPopup()
	{
		// Dictionary 생성
		Dictionary<string, object> container = new Dictionary<string, object>();
		container.Add("callbackParamKey", "TYPE");
		container.Add("callbackParamValue", "ALERT_BEFORE_RESTART");
		container.Add("title", Localization.Get("alert", true));
		container.Add("message", Localization.Get("before_restart_alert_message", true));

		// 팝업 요청
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameAlert_Popup, container);
	}

	public void ShowRewardAdsAlertPopup()
	{
		Dictionary<string, object> container = new Dictionary<string, object>();
		container.Add("callbackParamKey", "TYPE");
		container.Add("callbackParamValue", "ALERT_REWARD_ADS");
		container.Add("title", Localization.Get("reward", true));
		container.Add("message", Localization.Get("reward_ads_alert_message", true));

		// 팝업 요청
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameAlert_Popup, container);

		// The tracking event is sent after the popup request, with the object-tap source.
		SceneSingleton<EventTrackingManager>.Instance.EventRewardAdItemReward("plane touch");
	}

	public void ShowReviewRequestPopup()
	{
		Dictionary<string, object> container = new Dictionary<string, object>();
		container.Add("callbackParamKey", "TYPE");
		container.Add("callbackParamValue", "ALERT_REVIEW_REQUEST");
		container.Add("title", Localization.Get("review_popup_button", true));
		container.Add("message", Localization.Get("review_popup_title", true));

		// 팝업 요청
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameAlert_Popup, container);
	}

	public void ShowLastZombieWaveAlertPopup()
	{
		Dictionary<string, object> container = new Dictionary<string, object>();
		container.Add("callbackParamKey", "TYPE");
		container.Add("callbackParamValue", "ALERT_LAST_ZOMBIE_WAVE");
		container.Add("title", Localization.Get("alert", true));
		container.Add("message", Localization.Get("last_zombie_wave_alert_message", true));

		// 팝업 요청
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameAlert_Popup, container);
	}

	public void ShowTutorialMoreChanceAlertPopup()
	{
		Dictionary<string, object> container = new Dictionary<string, object>();
		container.Add("callbackParamKey", "TYPE");
		// 팝업 종류 구분값 설정
		container.Add("callbackParamValue", "ALERT_TUTORIAL_MORE_CHANCE");
		container.Add("title", Localization.Get("alert", true));
		container.Add("message", Localization.Get("tutorial_more_chance_alert_message", true));

		// 팝업 요청
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameAlert_Popup, container);
	}

	public void ShowTowerContinueAdsAlertPopup()
	{
		SceneSingleton<EventTrackingManager>.Instance.EventRewardAdTowerReward("popup");

		var messageDescription = Localization.Get("tower_continue_ads_alert_message", true);

		Dictionary<string, object> container = new Dictionary<string, object>();
		container.Add("callbackParamKey", "TYPE");
		container.Add("callbackParamValue", "ALERT_TOWER_CONTINUE_ADS");
		container.Add("title", Localization.Get("special_reward", true));
		container.Add("message", messageDescription);


		// 팝업 요청
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameAlert_Popup, container);
	}

	public void ShowRewardResultPopup(EItemType itemType, int count)
	{
		Dictionary<string, object> container = new Dictionary<string, object>();
		container.Add("item_type", itemType);
		container.Add("item_value", count);

		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_AdReward_Popup, container);
	}

	public void ShowNoAdsAlertPopup()
	{
		Dictionary<string, object> container = new Dictionary<string, object>();
		container.Add("callbackParamKey", "TYPE");					// 필수 파라매터는, callbackParamKey,
		container.Add("callbackParamValue", "ALERT_NO_ADS");			// callbackParamValue 로 고정.
		container.Add("title", Localization.Get("alert", true));
		container.Add("message", Localization.Get("no_ads_alert_message", true));

		// 팝업 요청
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameAlert_Popup, container);
	}

	public void ShowAutoAlignAdsAlertPopup()
	{
		// Sets isNotifyAutoAlignAlert, which, like the game-over flag, halves the next time-based
		// wave and is cleared after the next finished move.
		isNotifyAutoAlignAlert = true;

		Dictionary<string, object> container = new Dictionary<string, object>();
		container.Add("callbackParamKey", "TYPE");					// 필수 파라매터는, callbackParamKey,
		container.Add("callbackParamValue", "ALERT_AUTO_ALIGN_ADS");		// callbackParamValue 로 고정.
		container.Add("title", Localization.Get("special_reward", true));		// UI에 표시할 제목
		container.Add("message", Localization.Get("auto_align_ads_alert_message", true));

		// 팝업 요청
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameAlert_Popup, container);

		SceneSingleton<EventTrackingManager>.Instance.EventRewardAdSortReward("popup");
	}

	public void ShowAutoAlignAlertPopup()
	{
		Dictionary<string, object> container = new Dictionary<string, object>();
		container.Add("callbackParamKey", "TYPE");					// 필수 파라매터는, callbackParamKey,
		container.Add("callbackParamValue", "ALERT_AUTO_ALIGN");			// callbackParamValue 로 고정.
		
		container.Add("title", Localization.Get("auto_align_title", true));
		container.Add("message", Localization.Get("auto_align_description", true));

		// 팝업 요청
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameAlert_Popup, container);

		// The last argument is the base-2 logarithm of the largest block value minus one. Example:
		// a largest block of 64 gives log2 64 = 6, so 5 is sent.
		SceneSingleton<EventTrackingManager>.Instance.EventFreeAlign(GetTotalTurns(), (int)Mathf.Log(SceneSingleton<BlockManager>.Instance.GetMaxBlockValue(), 2) - 1);
	}

	public void ShowGoMainAlertPopup()
	{
		Dictionary<string, object> container = new Dictionary<string, object>();
		container.Add("callbackParamKey", "TYPE");					// 필수 파라매터는, callbackParamKey,
		container.Add("callbackParamValue", "ALERT_BEFORE_GO_MAIN");		// callbackParamValue 로 고정.
		container.Add("title", Localization.Get("alert", true));
		container.Add("message", Localization.Get("before_go_main_alert_message", true));

		// 팝업 요청
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameAlert_Popup, container);
	}

	public void ShowTutorialUI(ETutoralType tutorialType)
	{
		// tutorialUi is optional; without it no tutorial UI is shown.
		if (tutorialUi == null)
		{
			return;
		}

		tutorialUi.SetTutorialType(tutorialType);
	}

	public void ShowStageTargetUI()
	{
		if (stageTargetUi == null)
		{
			return;
		}

		// Looks the stage data up again for the current mode rather than using the stageData
		// field; the target UI is filled only when that stage has a clear target enabled.
		StageData stageData = Singleton<GameDataManager>.Instance.GetStageData((int)Singleton<GameModeManager>.Instance.CurrentGameMode);

		if (stageData != null && stageData.IsEnableClearTarget)
		{
			stageTargetUi.SetTargetData(stageData);
		}

	}

	public void ShowDailyBonusPopup(EItemType itemType, int count)
	{
		Dictionary<string, object> container = new Dictionary<string, object>();
		container.Add("itemType", itemType);
		container.Add("amount", count);

		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_DailyBonus_Popup, container);
	}

	public void ShowGameGiveUpPopup()
	{
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GiveUp_Popup);
	}

	public void ShowStageUnlockPopup(EGameMode unlockGameMode)
	{
		Dictionary<string, object> container = new Dictionary<string, object>();
		container.Add("gameMode", unlockGameMode);

		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_Stage_Unlock_Popup, container);
	}

	/// <summary>
	/// 총 턴 횟수
	/// </summary>
	/// <returns></returns>
	public int GetTotalTurns()
	{
		return totalTurns;
	}

	/// <summary>
	/// 좀비 웨이브 호출 시간
	/// </summary>
	/// <returns></returns>
	public int GetWaveTime()
	{
		return waveTime;
	}

	/// <summary>
	/// 게임 시간
	/// </summary>
	/// <returns></returns>
	public string GetGameDuration()
	{
		// Formats the duration stored by UpdateGameDuration, so the text is only as fresh as the
		// last call to it. Example: 3725 seconds gives 01h 02m 05s and 90 seconds gives 01m 30s;
		// exactly 60 seconds is not more than one minute, so it gives 00s.
		if (gameDuration.TotalHours > 1)
		{
			// Hours come from TotalHours cast to int, so durations past a day keep counting, for
			// example 26h.
			return string.Format("{0:D2}h {1:D2}m {2:D2}s", (int)gameDuration.TotalHours, gameDuration.Minutes, gameDuration.Seconds);
		}
		else if (gameDuration.TotalMinutes > 1)
		{
			return string.Format("{0:D2}m {1:D2}s", gameDuration.Minutes, gameDuration.Seconds);
		}

		return string.Format("{0:D2}s", gameDuration.Seconds);
	}

	/// <summary>
	/// 현재 웨이브 인덱스
	/// </summary>
	/// <returns></returns>
	public int GetWaveIndex()
	{
		return waveIndex;
	}
	
	/// <summary>
	/// 골드좀비 웨이브 인덱스
	/// </summary>
	/// <returns></returns>
	public int GetGoldZombieWaveIndex()
	{
		return goldZombieWaveIndex;
	}

	/// <summary>
	/// 좀비 웨이브 호출 회수
	/// </summary>
	/// <returns></returns>
	public int GetWaveCallCount()
	{
		return waveCallCount;
	}

	/// <summary>
	/// 현재 Wall HP
	/// </summary>
	/// <returns></returns>
	public int GetCurWallHp()
	{
		return curWallHp;
	}

	/// <summary>
	/// 이어하기 광고후 게임 시작의 경우에 체크
	/// </summary>
	/// <returns></returns>
	public bool IsAdStartGame()
	{
		return adStartGame;
	}

	/// <summary>
	/// 게임 진행 시간체크 (게임 오버시 최대 티어기록 저장 및 Hscore를 체크하기전에 호출해야 한다.)
	/// </summary>
	public void UpdateGameDuration()
	{
		// Measures wall-clock time since StartGame, so time the app spent paused is counted too.
		gameDuration = DateTime.Now.Subtract(gameStartTime);
	}

	public void PlayEndingCinema()
	{
		if (endingCinema)
		{
			endingCinema.gameObject.SetActive(true);
		}
		else
		{
			// 엔딩장면 재생불가 실패로 처리
			var container = new Dictionary<string, object>();
			container.Add("result", "fail");
			SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameOver_Popup, container);
		}
	}

	public bool MakeTutorialPopup()
	{
		// Shows the tower tutorial popup once per install: the PlayerPrefs key is written the
		// first time, and every later call returns false.
		if (PlayerPrefs.HasKey("tutorial_popup_show") == false)
		{
			SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_TowerTutorial_Popup);
			PlayerPrefs.SetInt("tutorial_popup_show", 1);
			PlayerPrefs.Save();

			return true;
		}

		return false;
	}

	public bool MakeDailyBonusPopup()
	{
		// Returns true only when a bonus popup was opened, which tells PopupAutoCreateCoroutine to
		// wait for it.
		if (isAcceptDailyBonusAtCurrentLaunch)
		{
			return false;
		}

		// 데이리 보너스 열기
		if (PlayerPrefs.HasKey("last_daily_bonus_day") == true)
		{
			// Compares the saved day of the year with today's; a match means the bonus was already
			// given today.
			if (PlayerPrefs.GetInt("last_daily_bonus_day") == DateTime.Now.DayOfYear)
			{
				return false;
			}
		}

		// Integer Random.Range excludes the upper bound, so count is 1 or 2 and the item type
		// index is 0 to 3, cast straight to EItemType.
		int count = UnityEngine.Random.Range(1, 3);
		int randResource = UnityEngine.Random.Range(0, 4);
		ShowDailyBonusPopup((EItemType)randResource, count);
		// Today's day is saved right when the popup is requested, before the player has closed it.
		PlayerPrefs.SetInt("last_daily_bonus_day", DateTime.Now.DayOfYear);
		PlayerPrefs.Save();

		isAcceptDailyBonusAtCurrentLaunch = true;

		return true;
	}

	public bool MakeTowerContinuePopup()
	{
		// Offers the tower-continue ad only when the best tower score kept by ScoreManager is at
		// least 256.
		if (SceneSingleton<ScoreManager>.Instance.GetMaxTowerScore() >= 256)
		{
			ShowTowerContinueAdsAlertPopup();
			return true;
		}
		return false;
	}

	public bool MakeReviewPopup()
	{
		if (CheckReviewPopupCondition())
		{
			ShowReviewRequestPopup();
			return true;
		}
		return false;
	}

	public bool ShowCurrentMissionUI()
	{
		// The result decides whether PopupAutoCreateCoroutine waits for a popup before its next
		// check.
		return SceneSingleton<MissionUIManager>.Instance.ShowCurrentMissionUI(true);
	}

	public void StartCurZombieWaveNLoadNext()
	{
		// Both wave counters are reset to 0 first, so turn and time counting begins again for the
		// next wave.
		turnCount = 0;
		waveTime = 0;

		// Precondition: curZombieWaveData is non-null here. Types 0 and 2 both start a normal
		// wave, 1 a drop and 3 an outer wave; any other type starts nothing, but the counters are
		// still reset and the max wave score is still saved.
		ZombieWaveData currentZombieWaveData = GetCurrentZombieWaveData();
		if (currentZombieWaveData.Type == 0)	// 좀비 웨이브
		{
			SceneSingleton<ZombieManager>.Instance.StartZombieWave();
		}
		else if (currentZombieWaveData.Type == 1)	// 아이템 드랍 (사라짐)
		{
			SceneSingleton<ZombieManager>.Instance.StartZombieDrop();
		}
		else if (currentZombieWaveData.Type == 2)
		{
			SceneSingleton<ZombieManager>.Instance.StartZombieWave();
		}
		else if (currentZombieWaveData.Type == 3)
		{
			SceneSingleton<ZombieManager>.Instance.StartOuterZombieWave();
		}

		SceneSingleton<ScoreManager>.Instance.SaveMaxWaveScore();
	}

	public void LoadNextZombieWaveData()
	{
		ZombieWaveData nextZombieWaveData;
		
		// Outside Stage_01 a gold zombie wave is inserted whenever waveIndex is a multiple of
		// PassiveData.GOLD_ZOMBIE_CHANCE; goldZombieWaveIndex remembers where one was inserted,
		// and waveIndex doesn't advance on that call. Example with a chance of 5: at waveIndex 10
		// and gold index 5 the gold wave is used and the gold index becomes 10; the next call
		// finds them equal and moves to wave 11. A chance of 0 or less turns gold waves off.
		if (Singleton<GameModeManager>.Instance.CurrentGameMode != EGameMode.Stage_01 && PassiveData.GOLD_ZOMBIE_CHANCE > 0 && waveIndex % PassiveData.GOLD_ZOMBIE_CHANCE == 0 && goldZombieWaveIndex != waveIndex)
		{
			goldZombieWaveIndex = waveIndex;
			
			nextZombieWaveData = Singleton<GameDataManager>.Instance.GetGoldZombieWaveData();
		}
		else
		{
			waveIndex++;

			nextZombieWaveData = Singleton<GameDataManager>.Instance.GetZombieWaveData(Singleton<GameModeManager>.Instance.CurrentGameMode, waveIndex);
		}

		// 다음 ZombieWaveData 체크해서
		if (nextZombieWaveData != null)
		{
			// 현재의 좀비 웨이브데이터 교체
			curZombieWaveData = nextZombieWaveData;
			
			// Reached only when a next wave exists; when there is none, curZombieWaveData stays as
			// it was while waveIndex has already moved on.
			zombieWaveCanvas.UpdateRewardCondition(waveIndex);

			if (nextZombieWaveData.Times > 0)
			{
				// RealTimes is what ZombieWaveTimerCoroutine counts up to. While a game-over or
				// auto-align alert is pending it is half of Times with integer division, so 15
				// becomes 7.
				if (isNotifyGameOverAlert || isNotifyAutoAlignAlert)
				{
					nextZombieWaveData.RealTimes = nextZombieWaveData.Times / 2;
				}
				else
				{
					nextZombieWaveData.RealTimes = nextZombieWaveData.Times;
				}
			}
		}
	}

	public ZombieWaveData GetCurrentZombieWaveData()
	{
		return curZombieWaveData;
	}

	public void MakeZombieWaveForTutorial(ZombieWaveData tutorialZombieWaveData)
	{
		// The data is replaced even while a wave is running; only the start is skipped then, so
		// the new data waits for the next trigger.
		curZombieWaveData = tutorialZombieWaveData;

		// 아직 이전 Zombie Wave 진행중이면 패스
		if (SceneSingleton<ZombieManager>.Instance.doingZombieWave)
		{
			return;
		}

		StartCurZombieWaveNLoadNext();
	}

	public void ResetMaxGameLife()
	{
		// The tutorial shows its life against Config.GAME_LIFE_COUNT, other play against
		// PassiveData.ZOMBIE_CAGE_HP.
		if (SceneSingleton<TutorialManager>.Instance.tutorialMode)
		{
			gameLifeUI.Set(Config.GAME_LIFE_COUNT, SceneSingleton<ZombieManager>.Instance.GetZombieCountInCage());
		}
		else
		{
			gameLifeUI.Set(PassiveData.ZOMBIE_CAGE_HP, SceneSingleton<ZombieManager>.Instance.GetZombieCountInCage());
		}
	}

	public void ResetMaxWallHp()
	{
		wallHpUI.Set(Config.WALL_HP_COUNT, Config.WALL_HP_COUNT);
	}

	public void UpdateGameLife(int curLife)
	{
		// The value is stored, then capped at the mode's maximum before it is shown. Example
		// outside the tutorial with a cage maximum of 10: passing 12 stores and shows 10.
		this.curLife = curLife;
		if (SceneSingleton<TutorialManager>.Instance.tutorialMode)
		{
			if (this.curLife > Config.GAME_LIFE_COUNT)
			{
				this.curLife = Config.GAME_LIFE_COUNT;
			}

			gameLifeUI.Set(Config.GAME_LIFE_COUNT, this.curLife);
		}
		else
		{
			if (this.curLife > PassiveData.ZOMBIE_CAGE_HP)
			{
				this.curLife = PassiveData.ZOMBIE_CAGE_HP;
			}
			gameLifeUI.Set(PassiveData.ZOMBIE_CAGE_HP, this.curLife);
		}
	}

	public void UpdateWallHp(int value)
	{
		// In tutorial mode HP changes are skipped entirely unless the tutorial's updateGameHp is
		// set.
		if (SceneSingleton<TutorialManager>.Instance.tutorialMode
			&& SceneSingleton<TutorialManager>.Instance.updateGameHp == false)
		{
			return;
		}

		// Adds value and clamps the result to 0..Config.WALL_HP_COUNT. In the tutorial HP never
		// drops below 20, so the tutorial wall can't reach 0 and end the game. Example in the
		// tutorial: 25 plus -10 gives 15, raised to 20.
		curWallHp += value;
		if (curWallHp > Config.WALL_HP_COUNT)
		{
			curWallHp = Config.WALL_HP_COUNT;
		}
		if (curWallHp < 0)
		{
			curWallHp = 0;
		}

		if(SceneSingleton<TutorialManager>.Instance.tutorialMode)
		{
			if(curWallHp < 20)
				curWallHp = 20;
		}
		
		wallHpUI.Set(Config.WALL_HP_COUNT, curWallHp);

		// GameOver is called on every update that leaves HP at 0; its own status guard stops the
		// repeats.
		if (curWallHp == 0)
		{
			SceneSingleton<GameManager>.Instance.GameOver();
		}
	}
	
	public bool CheckReviewPopupCondition()
	{
		// True when no review was recorded and the play count is a positive multiple of
		// Config.REVIEW_CONDITION_COUNT. Example with a count of 5: plays 5, 10 and 15 qualify,
		// and 0 never does.
		if (	    
			(PlayerPrefs.HasKey("already_write_review") == false || PlayerPrefs.GetInt("already_write_review") != 1)
			&& (SceneSingleton<UserDataTrackingManager>.Instance.GetPlayCount() > 0 && SceneSingleton<UserDataTrackingManager>.Instance.GetPlayCount() % Config.REVIEW_CONDITION_COUNT == 0)
		    )
		{
			return true;
		}
		
		return false;
	}

	public void MoveMapScene()
	{
		// The static target scene name is set before the Loading scene is loaded asynchronously.
		LoadingSceneManager.nextSceneName = "Map";

		StartCoroutine(LoadSceneAsyncCoroutine());
	}

	#endregion	// Game Method

	#region Event

	/// <summary>
	/// Handles taps and swipe ends from UserInputController. For Touched, vecDirection is a screen
	/// position used for raycasting; for DragEnded it is a swipe direction. All input is dropped
	/// while animating, while a popup is open or while the ending cinema plays.
	/// </summary>
	public void OnUserInputEvent(UserInputController.EDragStatus status, Vector3 vecDirection)
	{
		// 애니메이션 상태에서는 동작 안함
		if (gameStatus == EGameStatus.Animating)
		{
			return;
		}

		// 팝업이 뜬 상태에서는 동작 안함
		if (SceneSingleton<PopupManager>.Instance.currentPopup != null)
		{
			return;
		}

		// 엔딩장면 재생중에는 동작 안함
		if (endingCinema != null && endingCinema.gameObject.activeSelf)
		{
			return;
		}

		if (status == UserInputController.EDragStatus.Touched)
		{
			// 타워 선택 모드이면,
			if (SceneSingleton<ItemManager>.Instance.IsTowerSelectItemMode())
			{
				// In tower select mode a tap on a non-empty tile applies the selected item: the
				// constructor upgrades the tower and the hammer removes it. Taps on empty tiles or
				// on nothing fall through to the DragEnded check, which ignores a Touched status.
				RaycastHit hit;
				Ray ray = Camera.main.ScreenPointToRay(vecDirection);

				// Rays reach up to 1000 units, and the hit object must carry a Tile component.
				if (Physics.Raycast(ray, out hit, 1000f))
				{
					// 타일클릭시 효과
					Tile targetTile = hit.transform.gameObject.GetComponent<Tile>();
					if (targetTile != null && targetTile.IsEmpty() == false)
					{
						Debug.Log("Hit Tile !!-> " + targetTile);
						if (SceneSingleton<ItemManager>.Instance.GetItemTypeForTowerSelectMode() == EItemType.Item_Constructor)
						{
							// 사용하기
							if (ConstructTower(targetTile))
							{
								GameSceneSound.Instance.PlaySound(EGameSceneSound.ItemConstructor);
								// After ConstructTower succeeds the tile holds the new block, so
								// the mission receives the doubled value.
								Singleton<MissionManager>.Instance.Check("use_constructer", targetTile.CurrentBlock.Value.ToString(), string.Empty);

								// The item use is completed only when the upgrade succeeded; a
								// failed upgrade returns without it.
								SceneSingleton<ItemManager>.Instance.CompleteUseItemAtSelectedMode(SceneSingleton<ItemManager>.Instance.GetItemTypeForTowerSelectMode());
							}
							return;
						}
						else if (SceneSingleton<ItemManager>.Instance.GetItemTypeForTowerSelectMode() == EItemType.Item_Hammer)
						{
							// 작살낸 블락 저장
							Block deletedBlock = targetTile.CurrentBlock;

							// 사용하기
							if (DestroyTower(targetTile))
							{
								GameSceneSound.Instance.PlaySound(EGameSceneSound.ItemConstructor);

								// Hammering resets a game-over speed-up, the same way a finished
								// move does.
								if (SceneSingleton<GameSpeedManager>.Instance.isGameOverSpeed)
								{
									SceneSingleton<GameSpeedManager>.Instance.Reset();
								}

								// deletedBlock was captured before DestroyTower, because the tile
								// has been emptied by now. Blocks with a negative value are
								// reported a second time with EQUAL_OR_LESS_THEN.
								Singleton<MissionManager>.Instance.Check("use_hammer", deletedBlock.Value.ToString(), string.Empty);

								if (deletedBlock.Value < 0)
								{
									Singleton<MissionManager>.Instance.Check("use_hammer", MissionData.EQUAL_OR_LESS_THEN, deletedBlock.Value);
								}

								SceneSingleton<ItemManager>.Instance.CompleteUseItemAtSelectedMode(SceneSingleton<ItemManager>.Instance.GetItemTypeForTowerSelectMode());
							}
							return;
						}
					}
				}
			}
			else
			{
				// 리워드광고 오브젝트 터치
				RaycastHit hit;
				// Outside tower select mode a tap only checks for the reward ad object, which
				// opens the reward ad alert.
				Ray ray = Camera.main.ScreenPointToRay(vecDirection);

				if (Physics.Raycast(ray, out hit, 1000f))
				{
					RewardAdsObject rewardAdsObject = hit.transform.gameObject.GetComponent<RewardAdsObject>();
					if (rewardAdsObject != null)
					{
						Debug.Log("Hit RewardAdsObject !!-> " + rewardAdsObject);

						ShowRewardAdsAlertPopup();
						return;
					}
				}
			}
		}

		if (status == UserInputController.EDragStatus.DragEnded)
		{
			// 팝업이 떳는지 체크
			if (SceneSingleton<PopupManager>.Instance.currentPopup != null)
			{
				return;
			}

			// 타워 선택 모드에서는 스와이프 무시
            if (SceneSingleton<ItemManager>.Instance.IsTowerSelectItemMode())
			{
				return;
			}
            

			// The direction comes from the quadrant of the swipe vector, not from its larger axis.
			// Examples: (0.9, 0.1) is Right, (-0.1, 0.9) is Top, (-0.9, 0.1) is also Top, (0.3,
			// -0.8) is Bottom, and (0, 0) is Bottom.
			MoveDirection moveDirection = MoveDirection.Unknown;

            // 모바일 입력에 대한 값을 얻는다.
            if (vecDirection.x >= 0 && vecDirection.y > 0)
		    {
			    moveDirection = MoveDirection.Right;
		    }
		    else if (vecDirection.x < 0 && vecDirection.y > 0)
		    {
			    moveDirection = MoveDirection.Top;
		    }
		    else if (vecDirection.x < 0 && vecDirection.y <= 0)
		    {
			    moveDirection = MoveDirection.Left;
		    }
		    else if (vecDirection.x >= 0 && vecDirection.y <= 0)
		    {
			    moveDirection = MoveDirection.Bottom;
		    }

			// In the tutorial a swipe is checked against every running swipe step: a wrong
			// direction raises an alert and is dropped, and a right one hides the block value. The
			// swipe goes ahead only when some step matched or freeSwife is set.
			if (SceneSingleton<TutorialManager>.Instance.tutorialMode)
			{
				bool tutorialChecked = false;
				// 진행중인 튜토리얼이 스와이프 체크
				if (SceneSingleton<TutorialManager>.Instance.GetProcessingTutorialDataList().Count > 0)
				{
					foreach (var tutorialData in SceneSingleton<TutorialManager>.Instance.GetProcessingTutorialDataList())
					{
						if (tutorialData.Type == TutorialType.Type_Swife)
						{
							// 잘못된 입력인 경우 경고
							if ((tutorialData.ActionData.Equals("right") && moveDirection != MoveDirection.Right)
							|| (tutorialData.ActionData.Equals("left") && moveDirection != MoveDirection.Left)
							|| (tutorialData.ActionData.Equals("up") && moveDirection != MoveDirection.Top)
							|| (tutorialData.ActionData.Equals("down") && moveDirection != MoveDirection.Bottom)
							)
							{
								SceneSingleton<TutorialManager>.Instance.AlertInvalidInput(tutorialData);
								return;
							}
							else
							{
								tutorialChecked = true;
								SceneSingleton<UIDamageEffectPanel>.Instance.HideBlockValue();
							}
						}
					}
				}

				// tutorial 진행중에는 진행중인 튜토리얼에서 처리하지 않는 동작 수행으로 처리하지 않는다.
				if (tutorialChecked == false
					&& SceneSingleton<TutorialManager>.Instance.freeSwife == false
					)
				{
					return;
				}
			}
			
			// Turns are counted only when the tile manager reports that blocks moved or merged.
			if (SceneSingleton<TileManager>.Instance.MoveNMergeBlock(moveDirection))
			{
				// 이동처리
				turnCount++;
				totalTurns++;
				
				// Turn-based waves only: when Times is 0 and Turns is positive, the wave starts
				// once turnCount reaches Turns, which also resets turnCount to 0. Example: with
				// Turns 8, the eighth move starts the wave and the canvas then shows 0 of 8.
				if (curZombieWaveData != null && curZombieWaveData.Times == 0 && curZombieWaveData.Turns > 0)
				{
					// 일정 횟수마다 좀비 웨이브 진행 처리
					if (turnCount >= curZombieWaveData.Turns)
					{
						StartCurZombieWaveNLoadNext();
					}
					zombieWaveCanvas.Set(curZombieWaveData, waveIndex, curZombieWaveData.Turns, turnCount);
				}
			}
			else
			{
				Debug.Log(" Not Exist Block Move");
			}
		}
	}

	/// <summary>
	/// Runs after the block manager finishes a move. The stage clear check comes first and returns,
	/// so a clearing move gets neither a new block nor a zombie; otherwise tutorial steps finish, a
	/// random block is added, low blocks are cleared or damaged, alert flags are consumed, a zombie
	/// is thrown outside Stage_01 and item buttons are refreshed.
	/// </summary>
	private void On_BlockManager_AllBlockMoveEnded(Notification notification)
	{
	    if (!finishedFirstMove)
	    {
	        finishedFirstMove = true;	
	    }
	    
		// 블락 이동했다는 효과음 출력
		GameSceneSound.Instance.PlaySound(EGameSceneSound.BlockMove);

		// 게임 스피드 설정이 원복되지 않았을 때를 대비하여 체크.
		if (SceneSingleton<GameSpeedManager>.Instance.isGameOverSpeed)
		{
			SceneSingleton<GameSpeedManager>.Instance.Reset();
		}

		// Stage 모드, 클리어 조건 체크
		if (
			// 스테이지 데이터 체크
			stageData != null
			// 클리어 조건 체크 활성화가 되어있고
			&& stageData.IsEnableClearTarget
			// 이어하기 체크가 안됐고.
			&& isSuccessContiueGame == false
			// 도달 타겟 체크이고
			&& stageData.ClearType == EStageClearType.Max
			// 도달수치에 도달했을때
			&& SceneSingleton<TileManager>.Instance.CheckGameSuccessCondition()
			)
		{
			// 게임 성공 처리
			
			// 게임 진행 시간 갱신
			UpdateGameDuration();

			// 카메라 뷰배치용 최종 팀색 타일 확보.
			Tile finalTower = SceneSingleton<TileManager>.Instance.GetFinalTowerTile();
			// GetFinalTowerTile must return a tile here; the camera zooms to it and stops.
			SceneSingleton<CameraEffectController>.Instance.ZoomInTargetAndStop(finalTower.gameObject);

            GameSceneSound.Instance.PlaySound(EGameSceneSound.GameOverSuccess);

			Singleton<AchievementExManager>.Instance.ReportAchievementClearStage((int)Singleton<GameModeManager>.Instance.CurrentGameMode);
			
			// 최고 점수 처리
			SceneSingleton<ScoreManager>.Instance.SaveHighScore();
			SceneSingleton<ScoreManager>.Instance.SaveMaxTurnScore();

			var container = new Dictionary<string, object>();
			container.Add("result", "success");
			// A win uses the same Create_GameOver_Popup message as a loss; the result entry tells
			// them apart.
			SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameOver_Popup, container);
			
			// 중복 클리어 체크 방지.
			isSuccessContiueGame = true;
			return;
		}
    
        
        
		// In the tutorial, every running swipe step is reported finished once the move has ended.
		if (SceneSingleton<TutorialManager>.Instance.tutorialMode && SceneSingleton<TutorialManager>.Instance.GetProcessingTutorialDataList().Count > 0)
		{
			foreach (var tutorialData in SceneSingleton<TutorialManager>.Instance.GetProcessingTutorialDataList())
			{
				if (tutorialData.Type == TutorialType.Type_Swife)
				{
					var param = new Dictionary<string, object>();
					param.Add("tutorialData", tutorialData);

					SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.TutorialManager_Tutorial_Finished, param);
				}
			}
		}

		// 이미 새로 생성된 타일이 있을 수 있기 때문에.. (튜토리얼 등등.)
		if (!SceneSingleton<TutorialManager>.Instance.tutorialMode ||
		    (SceneSingleton<TutorialManager>.Instance.tutorialMode && SceneSingleton<TutorialManager>.Instance.makeBlock))
        {
            // 블락들 합쳐지는게 다 끝나면 빈타일 중 하나에 랜덤 블록 생성
            if (!MakeNewBlockOnEmptyTile())
            {
                // With no empty tile the handler stops here, so no low blocks are processed, no
                // zombie is thrown and the alert flags stay set for the next move.
                Debug.LogError("There is no tile to make block !!");
                return;
            }
        }

		// 블락이 다 만들어진 다음 사라져야 할 블락은 사라지고 데미지 효과를 받아야할 블락은 HB 처리
		SceneSingleton<TileManager>.Instance.ClearOrDecreaseHpDestoryBuildingLowBlocks();

		// 블록이 한번 이동으로 게임오버 경고 표시가 가능한 상태였다면 아행동 체크 처리.
		if (isNotifyGameOverAlert)
		{
			// Runs only on the first finished move after the game-over alert, because the flag is
			// cleared just below.
			SceneSingleton<ItemManager>.Instance.StartCheckRemainCoroutine();
		}

		// 오토얼라인, 게임오버 경고를 처리한 경우만 패스..
		// 경고 후 움직임을 일으키지 못한 항목에 대해서는 여전히 보이도록 처리.
		if (isNotifyGameOverAlert)
		{
			isNotifyGameOverAlert = false;
		}

		if (isNotifyAutoAlignAlert)
		{
			isNotifyAutoAlignAlert = false;
		}

		// Stage_01 이외의 게임모드에서는 좀비를 보드에 던진다.

		if (Singleton<GameModeManager>.Instance.CurrentGameMode != EGameMode.Stage_01)
		{
			// Stage_01 never receives thrown zombies.
			MakeZombieBlockOnEmptyTile();
		}

		// 대시보드 버튼 활성화 상태 확인함
		SceneSingleton<ItemManager>.Instance.UpdateItemButtonStatus();
	}

	private void On_Closed_GameAlert_Popup(Notification notification)
	{
		// Every closed alert must carry action in userInfo, read as OK or CANCEL; alerts without a
		// TYPE entry are ignored.
		var action = (string)notification.userInfo["action"];
		if (notification.userInfo.Contains("TYPE") == true)
		{
			string paramValue = (string) notification.userInfo["TYPE"];
			if (paramValue.Equals("ALERT_BEFORE_GAMEOVER"))
			{
				if (action.Equals("OK"))
				{
					// 비동작 체크시 최종 한발 기회를 준다.
					if (!finishedFirstMove)
					{
						// Confirming the alert counts as a first move, so the wave and Blitz
						// timers start even if the player never swiped.
						finishedFirstMove = true;
					}
				}
			}
			else if (paramValue.Equals("ALERT_BEFORE_RESTART"))
			{
				if (action.Equals("OK"))
				{
					// Tower select mode is closed before the restart.
					if (SceneSingleton<ItemManager>.Instance.IsTowerSelectItemMode())
					{
						SceneSingleton<ItemManager>.Instance.SetTowerSelectUI(EItemType.Item_Unknown, false);
					}

					// The retry is logged with turns, wave, tower upgrades, hammer uses and coins
					// before any state is reset.
					SceneSingleton<EventTrackingManager>.Instance.EventRetry(totalTurns, SceneSingleton<GameManager>.Instance.GetWaveIndex(), SceneSingleton<SkillManager>.Instance.upgradeTowerCount, SceneSingleton<ItemManager>.Instance.hammerUseCount, SceneSingleton<CoinManager>.Instance.Coin);
					
					
					// A retry ad is preloaded only when ads are on, the user hasn't bought ad
					// removal, test mode is off and the minimum time since the last ad has passed;
					// the restart then happens at once without waiting for it.
					if (AdsManager.Instance.adEnabled
						&& !SceneSingleton<UserDataTrackingManager>.Instance.IsNoAdPurchasedUser()
						&& !Config.IS_TEST_MODE
						&& AdsManager.Instance.IsExceedMinAdTime())
					{
						if (!AdsManager.Instance.IsReady("RetryVideo"))
						{
							// 광고를 불러들임.
							AdsManager.Instance.LoadAd("RetryVideo");
						}
					}

					ReStartGame();
				}
				else if (action.Equals("CANCEL"))
				{
					// 아무것도 하지 않음
				}
			}
			else if (paramValue.Equals("ALERT_BEFORE_GO_MAIN"))
			{
				if (action.Equals("OK"))
				{
					if (SceneSingleton<ItemManager>.Instance.IsTowerSelectItemMode())
					{
						SceneSingleton<ItemManager>.Instance.SetTowerSelectUI(EItemType.Item_Unknown, false);
					}

					MoveMapScene();
				}
				else if (action.Equals("CANCEL"))
				{
					// 아무것도 하지 않음
				}
			}
			else if (paramValue.Equals("ALERT_REWARD_ADS"))
			{
				if (action.Equals("OK"))
				{
					SceneSingleton<EventTrackingManager>.Instance.EventRewardAdItemReward("yes");

					// 광고를 불러들임
					if (!AdsManager.Instance.IsReady("ItemRewardVideo"))
					{
						// When the ad isn't ready, the RequestFinished observer is added before
						// LoadAd so the load result reaches On_AdsManager_Ads_RequestFinished,
						// which hides the loading panel and removes the observer. When it is
						// already ready nothing more happens here.
						var center = SceneSingleton<NotificationCenter>.Instance;
						if (center != null)
						{
							center.AddObserver(On_AdsManager_Ads_RequestFinished, Message.AdsManager_Ads_RequestFinished);

							SceneSingleton<LoadingUIPannel>.Instance.Show();
							AdsManager.Instance.LoadAd("ItemRewardVideo");
						}
						else
						{
							// Without a notification center the load result can't be received, so
							// the no-ads alert is shown and the reward object is hidden and
							// rescheduled.
							SceneSingleton<EventTrackingManager>.Instance.EventNoAds("itemreward");
							ShowNoAdsAlertPopup();
							
							AdsManager.Instance.HideRewardAdsObject();
							AdsManager.Instance.StartRewardAdsAppearTimer();
						}
					}
				}
				else if (action.Equals("CANCEL"))
				{
					SceneSingleton<EventTrackingManager>.Instance.EventRewardAdItemReward("no");

					// Declining also hides the reward object and restarts its appear timer.
					AdsManager.Instance.HideRewardAdsObject();
					AdsManager.Instance.StartRewardAdsAppearTimer();
				}
			}
			else if (paramValue.Equals("ALERT_TOWER_CONTINUE_ADS"))
			{
				if (action.Equals("OK"))
				{
					SceneSingleton<EventTrackingManager>.Instance.EventRewardAdTowerReward("yes");
					// 광고를 불러들임
					if (!AdsManager.Instance.IsReady("TowerContinueVideo"))
					{
						var center = SceneSingleton<NotificationCenter>.Instance;
						if (center != null)
						{
							center.AddObserver(On_AdsManager_Ads_RequestFinished, Message.AdsManager_Ads_RequestFinished);
				
							SceneSingleton<LoadingUIPannel>.Instance.Show();
							AdsManager.Instance.LoadAd("TowerContinueVideo");
						}
						else
						{
							SceneSingleton<EventTrackingManager>.Instance.EventNoAds("towerreward");
							ShowNoAdsAlertPopup();
						}
					}
				}
				else if (action.Equals("CANCEL"))
				{
					SceneSingleton<EventTrackingManager>.Instance.EventRewardAdTowerReward("no");
					// 아무것도 하지 않음으로 처리
				}
			}
			else if (paramValue.Equals("ALERT_LAST_ZOMBIE_WAVE"))
			{
				if (action.Equals("OK"))
				{
				}
				else if (action.Equals("CANCEL"))
				{
					// 아무것도 하지 않음으로 처리
				}
			}
			else if (paramValue.Equals("ALERT_REVIEW_REQUEST"))
			{
				if (action.Equals("OK"))
				{
					SceneSingleton<EventTrackingManager>.Instance.EventReview("ok");
					// 리뷰작성으로 이동
					PlayerPrefs.SetInt("already_write_review", 1);
					PlayerPrefs.Save();

					// The review is marked as written before the store page opens, so
					// CheckReviewPopupCondition stays false from now on; the device check only
					// picks which store link is opened.
					if (Utility.IsAmazonDevice)
					{
						Application.OpenURL("amzn://apps/android?p=com.pribezo.dead2048");
					}
					else
					{
						Application.OpenURL("market://details?id=com.pribezo.dead2048");
					}
				}
				else if (action.Equals("CANCEL"))
				{
					SceneSingleton<EventTrackingManager>.Instance.EventReview("no");
					// 아무 처리 없음
				}
			}
			else if (paramValue.Equals("ALERT_TUTORIAL_MORE_CHANCE"))
			{
				if (action.Equals("OK"))
				{
					// Both the tutorial extra-chance alert and the auto-align alert below clear
					// the board's low blocks on OK.
					SceneSingleton<TileManager>.Instance.ClearAllLowBlocks();
				}
			}
			else if (paramValue.Equals("ALERT_AUTO_ALIGN_ADS"))
			{
				if (action.Equals("OK"))
				{
					SceneSingleton<EventTrackingManager>.Instance.EventRewardAdSortReward("yes");
					if (!AdsManager.Instance.IsReady("AutoAlignVideo"))
					{
						var center = SceneSingleton<NotificationCenter>.Instance;
						if (center != null)
						{
							center.AddObserver(On_AdsManager_Ads_RequestFinished, Message.AdsManager_Ads_RequestFinished);
				
							SceneSingleton<LoadingUIPannel>.Instance.Show();
							AdsManager.Instance.LoadAd("AutoAlignVideo");
						}
						else
						{
							SceneSingleton<EventTrackingManager>.Instance.EventNoAds("sortreward");
							ShowNoAdsAlertPopup();
						}
					}
					else
					{
						// An auto-align ad that is already loaded only marks the offer as shown;
						// nothing is loaded again here.
						alreadyShowAutoAlignAds = true;
					}
				}
				else if (action.Equals("CANCEL"))
				{
					SceneSingleton<EventTrackingManager>.Instance.EventRewardAdSortReward("no");
					// Declining the auto-align ad leads straight on to the game-over alert.
					ShowGameOverAlertPopup();
				}
			}
			else if (paramValue.Equals("ALERT_AUTO_ALIGN"))
			{
				if (action.Equals("OK"))
				{
					SceneSingleton<TileManager>.Instance.ClearAllLowBlocks();
				}
			}
		}
	}

	private void On_AdsManager_Ads_WatchFinished(Notification notification)
	{
		// Game speed is resumed for every ad result, before the zone is checked.
		SceneSingleton<GameSpeedManager>.Instance.Resume();

		var result = (EAdsResult)notification.userInfo["result"];
		string zoneId = (string)notification.userInfo["zoneId"];
		Dictionary<string, int> watchCountDict = (Dictionary<string, int>)notification.userInfo["watchCountDict"];
		
		if (result == EAdsResult.Finished && zoneId == "ItemRewardVideo")
		{
			var count = 1;

			// 이후 보상 판별.
			EItemType rewardItemType;
			// Range(0, 100) gives 0 to 99, split into bands: 0-14 Constructor, 15-34 Cleaner,
			// 35-84 Undo and 85-99 Vaccine. Example: a roll of 40 gives Undo. The reward count is
			// 1 in every case.
			var rewardSeed = UnityEngine.Random.Range(0, 100);
			if (rewardSeed < 15)
			{
				// 확률: 15%
				rewardItemType = EItemType.Item_Constructor;
			}
			else if (rewardSeed < 35)
			{
				// 확률: 20%
				rewardItemType = EItemType.Item_Cleaner;
			}
			else if (rewardSeed < 85)
			{
				// 확률: 50%
				rewardItemType = EItemType.Item_Undo;
			}
			else
			{
				// 확률: 15%
				rewardItemType = EItemType.Item_Vaccine;
			}

			ShowRewardResultPopup(rewardItemType, count);

			AdsManager.Instance.HideRewardAdsObject();
			AdsManager.Instance.StartRewardAdsAppearTimer();
		}
		else if (result == EAdsResult.Finished && zoneId == "AutoAlignVideo")
		{
			SceneSingleton<TileManager>.Instance.AutoAlignBlock();
		}
		else if (result == EAdsResult.Finished && zoneId == "TowerContinueVideo")
		{
			// Marks this game as continued from the tower reward ad, which IsAdStartGame reports.
			adStartGame = true;

			SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Create_TowerContinueReward_Popup);
		}
		else if (zoneId == "RetryVideo"
		         || zoneId == "GameOverVideo"
		         || zoneId == "PauseVideo"
		         )
		{
			// 시청 도중 포기(skipped) 또는, 시청이 끝까지 완료된 경우, 시작시간 갱신처리
			if (result == EAdsResult.Skipped || result == EAdsResult.Finished)
			{
				// For these zones skipping counts like finishing: either one updates the last ad
				// show time.
				AdsManager.Instance.UpdateLastAdsShowTime();
			}
		}
	}
	
	/// <summary>
	/// One-shot handler added just before each reward ad load. Whichever zone reports, it hides the
	/// loading panel and removes itself at the end, so the next load must add it again.
	/// </summary>
	private void On_AdsManager_Ads_RequestFinished(Notification notification)
	{
		EAdsReadyState state = (EAdsReadyState)notification.userInfo["state"];
		string zoneId = (string)notification.userInfo["zoneId"];

		SceneSingleton<LoadingUIPannel>.Instance.Hide();

		if (zoneId == "TowerContinueVideo")
		{
			// A Ready state that AdsManager still doesn't report as ready is handled like NotReady
			// and shows the no-ads alert.
			if (state == EAdsReadyState.NotReady)
			{
				SceneSingleton<EventTrackingManager>.Instance.EventNoAds("towerreward");
				ShowNoAdsAlertPopup();
			}
			else if (state == EAdsReadyState.Ready && AdsManager.Instance.IsReady("TowerContinueVideo") == false)
			{
				SceneSingleton<EventTrackingManager>.Instance.EventNoAds("towerreward");
				ShowNoAdsAlertPopup();
			}
		}
		else if (zoneId == "AutoAlignVideo")
		{
			if (state == EAdsReadyState.NotReady)
			{
				SceneSingleton<EventTrackingManager>.Instance.EventNoAds("sortreward");
				ShowNoAdsAlertPopup();
			}
			else if(state == EAdsReadyState.Ready)
			{
				// A loaded auto-align ad only marks the offer as shown here.
				if (AdsManager.Instance.IsReady("AutoAlignVideo"))
				{
					alreadyShowAutoAlignAds = true;
				}
				else
				{
					SceneSingleton<EventTrackingManager>.Instance.EventNoAds("sortreward");
					ShowNoAdsAlertPopup();
				}
			}

		}
		else if (zoneId == "ItemRewardVideo")
		{
			if (state == EAdsReadyState.NotReady)
			{
				SceneSingleton<EventTrackingManager>.Instance.EventNoAds("itemreward");
				
				ShowNoAdsAlertPopup();

				AdsManager.Instance.HideRewardAdsObject();
				AdsManager.Instance.StartRewardAdsAppearTimer();
			}
			else if (state == EAdsReadyState.Ready && AdsManager.Instance.IsReady("ItemRewardVideo") == false)
			{
				SceneSingleton<EventTrackingManager>.Instance.EventNoAds("itemreward");
				ShowNoAdsAlertPopup();

				AdsManager.Instance.HideRewardAdsObject();
				AdsManager.Instance.StartRewardAdsAppearTimer();
			}
		}

		SceneSingleton<NotificationCenter>.Instance.RemoveObserver(On_AdsManager_Ads_RequestFinished);
	}
	#endregion

	#region UI Event

	public void OnStartGameButtonClicked()
	{
		ReStartGame();
	}

	/// <summary>
	/// The max tower score is saved before asking, so it is kept whether the player confirms or
	/// cancels; the restart itself happens in On_Closed_GameAlert_Popup on OK.
	/// </summary>
	public void OnReStartGameButtonClicked()
	{
		SceneSingleton<ScoreManager>.Instance.SaveMaxTowerScore();
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		
		// ================================
		// 경고 메시지 처리
		// ================================
		ShowRestartAlertPopup();
	}

	public void OnOptionButtonClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		// 옵션화면
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_Option_Popup);
	}

	public void OnStoreButtonClicked()
	{
		// 상점화면
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_Store_Popup);
	}

	/// <summary>
	/// A manual wave call is ignored while a wave is running; otherwise it counts in waveCallCount
	/// and starts the current wave at once, which resets the turn and time counters.
	/// </summary>
	public void OnZombieWaveButtonClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

		// 아직 이전 Zombie Wave 진행중이면 패스
		if (SceneSingleton<ZombieManager>.Instance.doingZombieWave)
		{
			return;
		}

		waveCallCount++;
		StartCurZombieWaveNLoadNext(); // 호출 수동 호출.
	}

	public void OnCurrentMissionButtonClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

		SceneSingleton<MissionUIManager>.Instance.ShowCurrentMissionUI(false);
	}

	public void OnBackKeyClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

		// 옵션화면
		OnOptionButtonClicked();
	}

	#endregion	// Event

	#region Coroutine

	/// <summary>
	/// Zooms the camera from the normal orthographic size down to 1.5 over 3 seconds while turning
	/// it toward the final tower, then waits 1 second, saves the high score and max turn score, and
	/// posts the success popup.
	/// </summary>
	IEnumerator SuccessCameraMoveCoroutine(object obj)
	{
		Tile finalTower = (Tile)obj;
		float normalOrthographicSize = CameraEffectController.maxOrthographicSize;
		float endOrthographicSize = 1.5f;

		float cameraMoveTime = 3f;
		float deltaTime = 0f;

		Vector3 lastTargetDir = finalTower.transform.position - mainCamera.transform.position;
		float operatingAngle = Vector3.Angle(mainCamera.transform.position, finalTower.transform.position);

		// Turn rate in radians per second: the angle between the camera and tower position
		// vectors, divided by the move time, times 0.1. Example: 30 degrees gives 0.5236 / 3 *
		// 0.1, about 0.0175 per second, so the loop turns only part of the way and the end
		// rotation is set after it.
		float step = operatingAngle * Mathf.Deg2Rad / cameraMoveTime * 0.1f;
		
		while (deltaTime < cameraMoveTime)
		{
			float s = step * Time.deltaTime;
			
			// The Lerp fraction deltaTime / 3 runs from 0 to just under 1; the exact end size is
			// set after the loop.
			mainCamera.orthographicSize = Mathf.Lerp(normalOrthographicSize, endOrthographicSize, deltaTime / cameraMoveTime );
			// 마지막 타겟의 방향 벡터
			Vector3 targetDir = finalTower.transform.position - mainCamera.transform.position;

			// RotateTowards : 회전중, 이동중 목표위치가 변경되어도 유효한 메서드.
			Vector3 newDir = Vector3.RotateTowards(mainCamera.transform.forward, targetDir, s, 0.0f);

			mainCamera.transform.rotation = Quaternion.LookRotation(newDir);
			deltaTime += Time.deltaTime;
			yield return null;
		}

		mainCamera.orthographicSize = endOrthographicSize;
		// The final rotation looks along the direction measured before the loop, so any tower
		// movement during the move is ignored.
		mainCamera.transform.rotation = Quaternion.LookRotation(lastTargetDir);

		yield return new WaitForSeconds(1f);

		SceneSingleton<ScoreManager>.Instance.SaveHighScore();
		SceneSingleton<ScoreManager>.Instance.SaveMaxTurnScore();

		// 엔딩 페이드인 출력 전에 처리해야 하는 처리 수행
		var container = new Dictionary<string, object>();
		
		container.Add("result", "success");
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_GameOver_Popup, container);
	}

	/// <summary>
	/// Counts seconds for time-based waves. It waits frame by frame until the first move, then
	/// loops once per second; wave data with RealTimes of 0 or less is skipped.
	/// </summary>
	private IEnumerator ZombieWaveTimerCoroutine()
	{
		while (true)
		{
            if (!finishedFirstMove)
            {
                yield return null;
                continue;
            }
            
			if (curZombieWaveData != null && curZombieWaveData.RealTimes > 0)
			{
				// Example with RealTimes 30: after 30 counted seconds the canvas shows 30 of 30
				// and the wave starts, which resets waveTime to 0; the tick below may then count
				// the first second of the next wave in the same pass.
				if (waveTime >= curZombieWaveData.RealTimes)
				{
					waveTime = curZombieWaveData.RealTimes;
					zombieWaveCanvas.SetTime(curZombieWaveData, waveIndex, curZombieWaveData.RealTimes, waveTime);

					// 클리어 타이머가 넘어가서 웨이브를 시작
					StartCurZombieWaveNLoadNext();
				}

				// A second is counted only when no wave zombies are left or spawning, no popup is
				// open, the game isn't over and the largest block has reached
				// Config.WAVE_START_MIN_TOWER_VALUE.
				if (
					// 웨이브 좀비가 남아있지 않고
					SceneSingleton<ZombieManager>.Instance.IsExistZombiesOnWave() == false
					// 웨이브 좀비가 생성중이 아니어야 하고
					&& SceneSingleton<ZombieManager>.Instance.doingZombieWave == false
					// 팝업이 없고
					&& SceneSingleton<PopupManager>.Instance.currentPopup == null
					// 게임이 종료중이 아니고
					&& gameStatus != EGameStatus.GameOver
					// 보드에 배치된 블록중 최대 블록 값이 특정 값 이상이면.
					&& SceneSingleton<BlockManager>.Instance.GetMaxBlockValue() >= Config.WAVE_START_MIN_TOWER_VALUE
					)
				{
					zombieWaveCanvas.StopWaveWarningAnimation();
					zombieWaveCanvas.SetTime(curZombieWaveData, waveIndex, curZombieWaveData.RealTimes, waveTime);
					// The canvas shows the value before the increment, while the posted remainTime
					// uses the value after it: at waveTime 29 of 30 the canvas reads 29 and
					// remainTime is 0.
					waveTime++;

					var container = new Dictionary<string, object>();
					container.Add("remainTime", curZombieWaveData.RealTimes - waveTime);
					SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.GameManager_UpdateTimer, container);
				}
			}

			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Moves a zombie from attackStartPoint to the target tile in 0.5 seconds, then replaces it
	/// with a block of the zombie's value on that tile. The truck and zombie face the throw
	/// direction, and the optional trail follows the same path.
	/// </summary>
	public IEnumerator ThrowZombieCoroutine(object obj)
	{
		ZombieThrowData zombieThrowData = (ZombieThrowData)obj;

		zombieThrowData.zombie.Idle();

		zombieThrowData.zombie.transform.position = attackStartPoint.transform.position;
		Vector3 throwDir = zombieThrowData.targetTile.gameObject.transform.position - zombieThrowData.zombie.gameObject.transform.position;
		zombieThrowData.zombie.gameObject.transform.forward = throwDir.normalized;
		warTruckAnimator.gameObject.transform.forward = throwDir.normalized;

		SoundManager.PlayGameSceneSound(EGameSceneSound.WarTruckThrow);
		
		// 출발점 -> 도착점 이동
		TransformData<Vector3> parabolaData = TransformData<Vector3>.Init(zombieThrowData.zombie.gameObject.transform.position, zombieThrowData.targetTile.gameObject.transform.position, 0.5f);
		// Two animations run together: moveWorldFunc carries the zombie along the line to the
		// tile, and moveWorldRelativeFunc adds an upward offset from zero toward 3 units with the
		// Bounce method, giving the arc.
		zombieThrowData.zombie.PlayAnimation<Vector3>(zombieThrowData.zombie.moveWorldFunc,parabolaData);
		
		// 자체 업데이트 포지션 이동
        zombieThrowData.zombie.PlayAnimation<Vector3>(zombieThrowData.zombie.moveWorldRelativeFunc,
				new TransformData<Vector3>(Vector3.zero, Vector3.up * 3,
					0.5f, TransformMethod.Bounce));
		// 던지기 궤적 효과
		if (zombieThrowTrail != null)
		{
			TransformBehaviour
				throwTrail = TransformBehaviour.GetTransformBehaviour(GameObjectPool.Instantiate(zombieThrowTrail));
			
			throwTrail.PlayAnimation<Vector3>(zombieThrowData.zombie.moveWorldFunc, parabolaData);
			throwTrail.PlayAnimation<Vector3>(zombieThrowData.zombie.moveWorldRelativeFunc,
				new TransformData<Vector3>(Vector3.zero, Vector3.up * 3,
					0.5f, TransformMethod.Bounce));
		}

		// The wait matches the 0.5-second animations, so the block appears as the zombie lands.
		yield return new WaitForSeconds(0.5f);

		
		var param = new Dictionary<string, object>();
		param.Add("zombie", zombieThrowData.zombie);
		SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.GameManager_Zombie_Throw_End, param);


		// 좀비 던질 때 카메라 줌 아웃 해제
		if (string.IsNullOrEmpty(zombieThrowData.zombie.ZombieData.Option) == false
		    && zombieThrowData.zombie.ZombieData.Option.Contains("zoom_throw"))
		{
			// For zombies whose option contains zoom_throw, the camera stops following the zombie
			// and zooms out.
			SceneSingleton<CameraEffectController>.Instance.RemoveFollow(zombieThrowData.zombie.gameObject);
			SceneSingleton<CameraEffectController>.Instance.ZoomOut();
		}

		// The new block takes the zombie's value.
		Block targetBlock = SceneSingleton<BlockManager>.Instance.CreateBlock(zombieThrowData.zombie.Value);



		targetBlock.transform.localPosition = zombieThrowData.targetTile.transform.localPosition;
		zombieThrowData.targetTile.SetBlock(targetBlock);

		SceneSingleton<EffectManager>.Instance.ZombieBlockDustEffect(zombieThrowData.targetTile.transform.position);

		// Tags the newest undo snapshot with this zombie before it goes back to the pool, so Undo
		// can return it to the cage.
		AddToCageZombieChangeToLastArchiveData(zombieThrowData.zombie);
		GameObjectPool.Destroy(zombieThrowData.zombie.gameObject);

		// Idle reopens input, unless the game ended during the throw.
		if (gameStatus != EGameStatus.GameOver)
			gameStatus = EGameStatus.Idle;
		SceneSingleton<ItemManager>.Instance.UpdateItemButtonStatus();

		// In the tutorial every running zombie-throw step is reported finished after the landing.
		if (SceneSingleton<TutorialManager>.Instance.tutorialMode && SceneSingleton<TutorialManager>.Instance.GetProcessingTutorialDataList().Count > 0)
		{
			foreach (var tutorialData in SceneSingleton<TutorialManager>.Instance.GetProcessingTutorialDataList())
			{
				if (tutorialData.Type == TutorialType.Type_ZombieThrow)
				{
					var container = new Dictionary<string, object>();
					container.Add("tutorialData", tutorialData);

					SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.TutorialManager_Tutorial_Finished, container);
				}
			}
		}
	}

	/// <summary>
	/// Runs the startup popup checks one after another so that at most one of them is on screen at
	/// a time.
	/// </summary>
	private IEnumerator PopupAutoCreateCoroutine(object obj)
	{
		bool isRestoreArchive = (bool)obj;

		var autoCreateFuncList = new List<Func<bool>>();
		autoCreateFuncList.Add(MakeTutorialPopup);
		autoCreateFuncList.Add(MakeDailyBonusPopup);
		// A restored game skips the review and tower-continue offers, and Stage_01 also skips the
		// review; the tutorial, daily bonus and mission checks run in every case.
		if (isRestoreArchive == false)
		{
			if (Singleton<GameModeManager>.Instance.CurrentGameMode != EGameMode.Stage_01)
			{
				autoCreateFuncList.Add(MakeReviewPopup);
			}
			autoCreateFuncList.Add(MakeTowerContinuePopup);
		}
		autoCreateFuncList.Add(ShowCurrentMissionUI);

		while (autoCreateFuncList.Count > 0)
		{
			// Each check is removed after it runs, whatever it returns.
			var isExistFuncResult = autoCreateFuncList[0]();
			autoCreateFuncList.RemoveAt(0);

			// A true result means something was opened: wait one frame so PopupManager can
			// register it, then until currentPopup is null, then 0.2 seconds more before the next
			// check.
			if (isExistFuncResult)
			{
				// 팝업 체크를 위한 한프레임 대기 (아주 잠시 기다리지 않으면 팝업이 떳는지 확인하지 못할 수 있다.)
				yield return null;

				// Popup이 다 닫힐때 까지 대기
				while (SceneSingleton<PopupManager>.Instance.currentPopup != null)
				{
					yield return null;
				}

				// Popup이 닫힌 후 흑화면이 사라지기 전에 다음 코루틴을 수행하지 않도록 약간의 시간 대기 처리.
				yield return new WaitForSeconds(0.2f);
			}

			yield return null;
		}

		// The gameplay tutorial UI appears only after every check has run.
		ShowTutorialUI(ETutoralType.GamePlay);
	}

	/// <summary>
	/// Counts Blitz seconds once the first move is done. Each pass shows the total and used time,
	/// adds one used second, waits a second and ends the game when used time reaches the total;
	/// with 60 total, the 60th pass ends it. After game over the wait is skipped, so the loop runs
	/// every frame and GameOver's guard absorbs the repeated calls.
	/// </summary>
	IEnumerator BlitzTimerCoroutine()
	{
		while (true)
		{
            if (!finishedFirstMove)
            {
                yield return null;
                continue;
            }
            
			blitzTimer.SetTime(blitzTotalTime, blitzConsumeTime);
			blitzConsumeTime++;
			if (gameStatus != EGameStatus.GameOver)
			{
				yield return new WaitForSeconds(1f);
			}
			if (blitzConsumeTime >= blitzTotalTime)
			{
				// 게임 오버 처리
				SceneSingleton<GameManager>.Instance.GameOver();
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// 비동기 씬 로딩
	/// </summary>
	/// <returns></returns>
	private IEnumerator LoadSceneAsyncCoroutine()
	{
		// 첫번째로 로딩페이지 나오기
		var loadStart = SceneManager.LoadSceneAsync("Loading");
		// Loads the Loading scene and polls its progress each frame; MoveMapScene sets
		// nextSceneName to Map before this starts.
		while (loadStart.progress < 1f)
		{
			Debug.Log(loadStart.progress);
			
			yield return null;
		}

		yield return loadStart;
	}

	#endregion	// Coroutine
}
