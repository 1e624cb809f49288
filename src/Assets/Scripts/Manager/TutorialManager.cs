/*
 * Runs a scripted tutorial for each stage as a chain of steps loaded from CSV tables. Awake
 * chooses the stage's saved flag and data files, then registers handlers for the Started and
 * Finished notifications. StartTutorial schedules step 1. ProcessTutorialCoroutine waits, then
 * ProcessTutorial applies the step's input flags, builds its UI or game action, and sends Started.
 * The Started handler records the step in processingTutorialDataDict and may chain the next step
 * at once; the Finished handler, reached from UI, wave checks or timed posts, drops the step and
 * chains its follow-up.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TutorialManager : SceneSingleton<TutorialManager>
{
	/// <summary>
	/// Rows as read from the stage's CSV. It stays null until CreateTutorialData runs and also
	/// serves as that method's load-once marker.
	/// </summary>
	private List<TutorialData> tutorialDataList;
	/// <summary>
	/// Steps keyed by Index. When two rows share an Index the first one wins, and all next-step
	/// lookups use this dictionary.
	/// </summary>
	private Dictionary<int, TutorialData> tutorialDataDict = new Dictionary<int, TutorialData>();
	private List<ZombieWaveData> tutorialZombieWaveDataList = new List<ZombieWaveData>();
	/// <summary>
	/// Tutorial waves keyed by Index, referenced by the ActionData of a Type_ZombieWave step.
	/// </summary>
	private Dictionary<int, ZombieWaveData> tutorialZombieWaveDataDict = new Dictionary<int, ZombieWaveData>();

	/// <summary>
	/// Loaded in Awake from the stage's stored key and true when nothing is stored; it is set false
	/// and saved when an end step finishes.
	/// </summary>
	public bool tutorialMode = true;
	/// <summary>
	/// makeBlock, freeSwife and updateGameHp are overwritten from the data of each processed step.
	/// </summary>
	public bool makeBlock = true;
	public bool freeSwife = true;
	public bool updateGameHp = true;

	public GameObject tutorialDialogueUiSample;
	public GameObject tutorialSwifeGuideUiSample;
	public GameObject tutorialSkillGuideUiSample;

	public GameObject uiParent;

	/// <summary>
	/// Steps that have started and not yet finished, each mapped to its UI object, or to null when
	/// the step has none. The Finished handler acts only on steps present here.
	/// </summary>
	private Dictionary<TutorialData, GameObject> processingTutorialDataDict = new Dictionary<TutorialData, GameObject>();

	/// <summary>
	/// Storage key for tutorialMode, chosen per game mode in Awake.
	/// </summary>
	private string tutorialFileName;
	
	public void Awake()
	{
		// Modes other than Stage_00 to Stage_04 share one key, so they share a single completion
		// flag.
		if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_00)
		{
			tutorialFileName = "tutorial.stage00.file.name";
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
		{
			tutorialFileName = "tutorial.stage01.file.name";
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_02)
		{
			tutorialFileName = "tutorial.stage02.file.name";
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_03)
		{
			tutorialFileName = "tutorial.stage03.file.name";
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_04)
		{
			tutorialFileName = "tutorial.stage04.file.name";
		}
		else
		{
			tutorialFileName = "tutorial.file.name";
		}

		if (!Utility.isValueStored(tutorialFileName))
		{
			tutorialMode = true;
		}
		else
		{
			tutorialMode = Utility.loadValue<bool>(tutorialFileName);
		}
			
		// Runs after tutorialFileName is set; Initialize reads the current game mode again to
		// choose the CSV files.
		Initialize();
	}

	// Use this for initialization
	void Start()
	{
		Reset();
	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// Restores the two input flags (updateGameHp is left as it is), stops any wave checker and
	/// forgets in-progress steps; pending ProcessTutorialCoroutine runs are not stopped here.
	/// </summary>
	public void Reset()
	{
		makeBlock = true;
		freeSwife = true;

		// Stopping by name works because the checker is only started by name, in MakeZombieWave.
		StopCoroutine("CheckZombieWaveFinishedCoroutine");

		processingTutorialDataDict.Clear();
	}

	public void Initialize()
	{
		CreateTutorialData();

		NotificationCenter notificationCenter = SceneSingleton<NotificationCenter>.Instance;
		if (notificationCenter != null)
		{
			notificationCenter.AddObserver(On_TutorialManager_Tutorial_Started, Message.TutorialManager_Tutorial_Started);
			notificationCenter.AddObserver(On_TutorialManager_Tutorial_Finished, Message.TutorialManager_Tutorial_Finished);
		}
	}

	private void CreateTutorialData()
	{
		// Returns early once loaded, so a repeat call keeps the tables already read and leaves the
		// dictionaries unchanged.
		if (tutorialDataList != null)
		{
			return;
		}

		// Stage_00 and Stage_04 get no wave table, so any Type_ZombieWave step there takes the
		// unknown-index branch in MakeZombieWave. Stage_02 and unlisted modes read the same files.
		if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_00)
		{
			tutorialDataList = CSVReader.Read<TutorialData>("CSV/rawTutorialStage00Data");
			tutorialZombieWaveDataList = new List<ZombieWaveData>();
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
		{
			tutorialDataList = CSVReader.Read<TutorialData>("CSV/rawTutorialStage01Data");
			tutorialZombieWaveDataList = CSVReader.Read<ZombieWaveData>("CSV/rawTutorialZombieWaveData_Stage01");
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_02)
		{
			tutorialDataList = CSVReader.Read<TutorialData>("CSV/rawTutorialData");
			tutorialZombieWaveDataList = CSVReader.Read<ZombieWaveData>("CSV/rawTutorialZombieWaveData");
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_03)
		{
			tutorialDataList = CSVReader.Read<TutorialData>("CSV/rawTutorialStage03Data");
			tutorialZombieWaveDataList = CSVReader.Read<ZombieWaveData>("CSV/rawTutorialZombieWaveData_Stage03");
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_04)
		{
			tutorialDataList = CSVReader.Read<TutorialData>("CSV/rawTutorialStage04Data");
			tutorialZombieWaveDataList = new List<ZombieWaveData>();
		}
		else
		{
			tutorialDataList = CSVReader.Read<TutorialData>("CSV/rawTutorialData");
			tutorialZombieWaveDataList = CSVReader.Read<ZombieWaveData>("CSV/rawTutorialZombieWaveData");
		}

		for (int i = 0; i < tutorialDataList.Count; i++)
		{
			TutorialData data = tutorialDataList[i];

			// A later row whose Index was already seen is skipped.
			if (!tutorialDataDict.ContainsKey(data.Index))
			{
				tutorialDataDict.Add(data.Index, data);
			}
		}

		for (int i = 0; i < tutorialZombieWaveDataList.Count; i++)
		{
			ZombieWaveData data = tutorialZombieWaveDataList[i];

			if (!tutorialZombieWaveDataDict.ContainsKey(data.Index))
			{
				tutorialZombieWaveDataDict.Add(data.Index, data);
			}
		}
	}

	public List<TutorialData> GetProcessingTutorialDataList()
	{
		return processingTutorialDataDict.Keys.ToList();
	}

	/// <summary>
	/// Step Index 1 is the fixed entry point; the indexer throws KeyNotFoundException if the table
	/// has no such row.
	/// </summary>
	public void StartTutorial()
	{
		SceneSingleton<UIControlManager>.Instance.SetTutorialMode();

		int index = 1;
		TutorialData tutorialData = tutorialDataDict[index];
		// Started by name with one argument, so the coroutine receives the step as an object.
		StartCoroutine("ProcessTutorialCoroutine", tutorialData);
	}

	/// <summary>
	/// Dispatches on Type. Only dialogue, swipe and skill steps produce a UI object, which goes out
	/// with the Started notification so the handler can store it. Types not listed here still send
	/// Started.
	/// </summary>
	protected void ProcessTutorial(TutorialData tutorialData)
	{
		if (tutorialData == null)
		{
			return;
		}

		makeBlock = tutorialData.MakeBlock;
		freeSwife = tutorialData.FreeSwife;
		updateGameHp = tutorialData.UpdateGameHp;

		GameObject uiObj = null;

		if (tutorialData.Type == TutorialType.Type_Dialogue)
		{
			// A new dialogue first presses OK on every open dialogue step. The loop walks a copied
			// key list, so it stays valid even if a click leads to processingTutorialDataDict
			// being changed.
			List<TutorialData> processingDataList = GetProcessingTutorialDataList();
			foreach (TutorialData each in processingDataList)
			{
				if (each.Type == TutorialType.Type_Dialogue)
				{
					GameObject eachObj = processingTutorialDataDict[each];
					if (eachObj != null)
					{
						TutorialDialogUI dialog = eachObj.GetComponent<TutorialDialogUI>();
						if (dialog != null)
						{
							dialog.OnOkButtonClicked();
						}
					}
				}	
			}
				
			uiObj = CreateDialogue(tutorialData);
		}
		else if (tutorialData.Type == TutorialType.Type_MakeTower)
		{
			MakeTowerBlock(tutorialData);
		}
		else if (tutorialData.Type == TutorialType.Type_Swife)
		{
			SceneSingleton<UIDamageEffectPanel>.Instance.ShowBlockValue(false);
			uiObj = MakeSwifeGuide(tutorialData);
		}
		else if (tutorialData.Type == TutorialType.Type_ZombieWave)
		{
			MakeZombieWave(tutorialData);
		}
		else if (tutorialData.Type == TutorialType.Type_UseSkill)
		{
			uiObj = MakeSkillGuide(tutorialData);
		}
		else if (tutorialData.Type == TutorialType.Type_ZombieThrow)
		{
			MakeZombieBlock(tutorialData);
		}
		else if (tutorialData.Type == TutorialType.Type_TutorialEnd)
		{
			MakeTutorialEnd(tutorialData);
		}

		Dictionary<string, object> userInfo = new Dictionary<string, object>();
		userInfo.Add("tutorialData", tutorialData);

		if (uiObj != null)
		{
			userInfo.Add("uiObject", uiObj);
		}

		// This is sent after the step's action. For tower steps, their Finished notice is already
		// posted by then, and the Finished handler ignores steps not yet recorded by the Started
		// handler.
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.TutorialManager_Tutorial_Started, userInfo);
	}

	/// <summary>
	/// Returns null when no dialogue prefab is assigned, so the step is tracked with no UI object.
	/// </summary>
	private GameObject CreateDialogue(TutorialData tutorialData)
	{
		if (tutorialDialogueUiSample == null)
		{
			return null;
		}

		TutorialDialogUI uiObj = GameObjectPool.Instantiate<TutorialDialogUI>(tutorialDialogueUiSample);
		uiObj.transform.parent = uiParent.transform;
		uiObj.transform.localScale = Vector3.one;
		uiObj.transform.localPosition = Vector3.zero;
		uiObj.transform.localRotation = Quaternion.identity;

		uiObj.SetTutorialData(tutorialData);

		// An ActionData tag reveals one panel. When both tags are present, ui:coin wins because it
		// is tested first.
		if (tutorialData.ActionData.Contains("ui:"))
		{
			if (tutorialData.ActionData.Contains("ui:coin"))
			{
				SceneSingleton<UIControlManager>.Instance.ShowCoinUI();
			}
			else if (tutorialData.ActionData.Contains("ui:wall_hp"))
			{
				SceneSingleton<UIControlManager>.Instance.ShowWallHpUI();
			}
		}

		return uiObj.gameObject;
	}

	/// <summary>
	/// ActionData lists blocks as column:row:blockID groups joined by '-'. For "1:2:3-0:4:5",
	/// blocks 3 and 5 go on tiles (1,2) and (0,4). Groups without exactly three parts are skipped,
	/// and a non-numeric part makes Convert.ToInt32 throw.
	/// </summary>
	private void MakeTowerBlock(TutorialData tutorialData)
	{
		string commands = tutorialData.ActionData;
		string[] splits = commands.Split('-');

		for (int i = 0; i < splits.Length; i++)
		{
			string[] datas = splits[i].Split(':');
			if (datas.Length == 3)
			{
				int colum = System.Convert.ToInt32(datas[0]);
				int row = System.Convert.ToInt32(datas[1]);
				int blockID = System.Convert.ToInt32(datas[2]);

				SceneSingleton<GameManager>.Instance.MakeBlockOnTile(colum, row, blockID);
			}
		}

		Dictionary<string, object> userInfo = new Dictionary<string, object>();
		userInfo.Add("tutorialData", tutorialData);

		// The step completes itself by posting Finished with a 1.0f argument instead of waiting
		// for player input.
		SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.TutorialManager_Tutorial_Finished, userInfo, 1.0f);
	}

	private GameObject MakeSwifeGuide(TutorialData tutorialData)
	{
		TutorialSwifeGuideUI uiObj = GameObjectPool.Instantiate<TutorialSwifeGuideUI>(tutorialSwifeGuideUiSample);
		uiObj.transform.parent = uiParent.transform;
		uiObj.transform.localScale = Vector3.one;
		uiObj.transform.localPosition = Vector3.zero;
		uiObj.transform.localRotation = Quaternion.identity;

		uiObj.SetTutorialData(tutorialData);

		return uiObj.gameObject;
	}

	/// <summary>
	/// ActionData holds only the wave Index. An unknown Index logs an error and returns without
	/// starting the checker, so nothing here posts Finished for that step.
	/// </summary>
	private void MakeZombieWave(TutorialData tutorialData)
	{
		string actionData = tutorialData.ActionData;
		int zombieWaveDataIndex = System.Convert.ToInt32(actionData);
		if (!tutorialZombieWaveDataDict.ContainsKey(zombieWaveDataIndex))
		{
			Debug.LogError("Error Tutorial Data is wrong!!!");
			return;
		}

		SceneSingleton<UIControlManager>.Instance.ShowCoinUI();

		ZombieWaveData waveData = tutorialZombieWaveDataDict[zombieWaveDataIndex];

		SceneSingleton<GameManager>.Instance.MakeZombieWaveForTutorial(waveData);

		// Stopping first leaves a single checker, the one for this step.
		StopCoroutine("CheckZombieWaveFinishedCoroutine");
		StartCoroutine("CheckZombieWaveFinishedCoroutine", tutorialData);
	}

	/// <summary>
	/// Shows the skill panel and grants 200 coins on every call, in addition to building the guide.
	/// </summary>
	private GameObject MakeSkillGuide(TutorialData tutorialData)
	{
		SceneSingleton<UIControlManager>.Instance.ShowSkillUI();

		TutorialSkillGuideUI uiObj = GameObjectPool.Instantiate<TutorialSkillGuideUI>(tutorialSkillGuideUiSample);
		uiObj.transform.parent = uiParent.transform;
		uiObj.transform.localScale = Vector3.one;
		uiObj.transform.localPosition = Vector3.zero;
		uiObj.transform.localRotation = Quaternion.identity;

		uiObj.SetTutorialData(tutorialData);
		SceneSingleton<CoinManager>.Instance.AddCoin(200);

		return uiObj.gameObject;
	}

	/// <summary>
	/// ActionData holds column:row pairs joined by '-', and only the first two positions count. The
	/// first pair creates a zombie block and returns its ID; the second places the negated ID. With
	/// "2:3-4:5" and a returned ID of 7, tile (4,5) gets block -7. An ID of 0 or a malformed first
	/// pair skips the second placement, and no Finished is sent from here.
	/// </summary>
	public void MakeZombieBlock(TutorialData tutorialData)
	{
		string commands = tutorialData.ActionData;
		string[] splits = commands.Split('-');

		int currentBlockID = 0;

		for (int i = 0; i < splits.Length; i++)
		{
			string[] datas = splits[i].Split(':');
			if (datas.Length == 2)
			{
				int colum = System.Convert.ToInt32(datas[0]);
				int row = System.Convert.ToInt32(datas[1]);

				if (i == 0)
				{
					currentBlockID = SceneSingleton<GameManager>.Instance.MakeZombieBlockForTutorial(colum, row);	
				}
				else if (i == 1 && currentBlockID != 0)
				{
					SceneSingleton<GameManager>.Instance.MakeBlockOnTile(colum, row, currentBlockID * -1);
				}
			}
		}
	}

	/// <summary>
	/// Restores the full HUD, then applies the mode layout. Non-empty ActionData sends a reward
	/// popup request instead of finishing the step here. Otherwise Finished is posted, and its
	/// handler saves tutorialMode as false and restarts the game.
	/// </summary>
	public void MakeTutorialEnd(TutorialData tutorialData)
	{
		SceneSingleton<UIControlManager>.Instance.ShowAll();
		SceneSingleton<UIControlManager>.Instance.UpdateGameModeUI();

		if (!string.IsNullOrEmpty(tutorialData.ActionData))
		{
			Dictionary<string, object> userInfo = new Dictionary<string, object>();
			userInfo.Add("tutorialData", tutorialData);
			
			SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_TutorialReward_Popup, userInfo);
		}
		else
		{
			Dictionary<string, object> userInfo = new Dictionary<string, object>();
			userInfo.Add("tutorialData", tutorialData);
			
			SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.TutorialManager_Tutorial_Finished, userInfo);
		}
	}

	/// <summary>
	/// Plays the alert animation on a tracked swipe or skill guide; other types and untracked steps
	/// do nothing.
	/// </summary>
	public void AlertInvalidInput(TutorialData tutorialData)
	{
		if (tutorialData == null)
		{
			return;
		}

		if (!processingTutorialDataDict.ContainsKey(tutorialData))
		{
			return;
		}

		GameObject uiObj = processingTutorialDataDict[tutorialData];
		if (tutorialData.Type == TutorialType.Type_Swife)
		{
			TutorialSwifeGuideUI swifeGuideUi = uiObj.GetComponent<TutorialSwifeGuideUI>();
			if (swifeGuideUi != null)
			{
				swifeGuideUi.ShowAlertAnimation();	
			}
		}
		else if (tutorialData.Type == TutorialType.Type_UseSkill)
		{
			TutorialSkillGuideUI skillGuideUi = uiObj.GetComponent<TutorialSkillGuideUI>();
			if (skillGuideUi != null)
			{
				skillGuideUi.ShowAlertAnimation();	
			}
		}
	}

	/// <summary>
	/// Only sends Finished; the handler ignores a step that is not in processingTutorialDataDict.
	/// </summary>
	public void CompleteCurrentTutorial(TutorialData tutorialData)
	{
		if (tutorialData == null)
		{
			return;
		}

		Dictionary<string, object> userInfo = new Dictionary<string, object>();
		userInfo.Add("tutorialData", tutorialData);
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.TutorialManager_Tutorial_Finished, userInfo);
	}

	/// <summary>
	/// Polls every frame until no wave is running and no wave zombies remain, then posts Finished
	/// once and ends. Its first check runs inside StartCoroutine, before MakeZombieWave returns.
	/// </summary>
	IEnumerator CheckZombieWaveFinishedCoroutine(object obj)
	{
		TutorialData tutorialData = (TutorialData)obj;

		while(true)
		{
			if (!SceneSingleton<ZombieManager>.Instance.doingZombieWave 
			    && !SceneSingleton<ZombieManager>.Instance.IsExistZombiesOnWave())
			{
				Dictionary<string, object> userInfo = new Dictionary<string, object>();
				userInfo.Add("tutorialData", tutorialData);
				SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.TutorialManager_Tutorial_Finished, userInfo, 0.1f);	

				break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// The first yield delays the step by one frame, so a step chained from a notification handler
	/// runs after that handler returns. StartDelay is waited in real seconds, unaffected by
	/// Time.timeScale.
	/// </summary>
	IEnumerator ProcessTutorialCoroutine(object obj)
	{
		yield return null;

		if (obj != null)
		{
			TutorialData tutorialData = (TutorialData)obj;

			if (tutorialData != null)
			{
				yield return new WaitForSecondsRealtime(tutorialData.StartDelay);
			
				ProcessTutorial(tutorialData);
			}
		}
	}

	protected void On_TutorialManager_Tutorial_Started(Notification notification)
	{
		TutorialData tutorialData = (TutorialData)notification.userInfo["tutorialData"];
		GameObject uiObj = null;

		if (notification.userInfo.Contains("uiObject"))
		{
			uiObj = (GameObject)notification.userInfo["uiObject"];
		}
			
		if (tutorialData != null)
		{
			// A step that is already recorded keeps its first UI object.
			if (!processingTutorialDataDict.ContainsKey(tutorialData))
			{
				processingTutorialDataDict.Add(tutorialData, uiObj);	
			}

			// An OnStartedNextIndex of 0 means no chain. A non-zero index runs that step alongside
			// the current one, so several steps can be in progress at once. Unknown indices are
			// ignored.
			if (tutorialData.OnStartedNextIndex != 0 && tutorialDataDict.ContainsKey(tutorialData.OnStartedNextIndex))
			{
				TutorialData nextTutorialData = tutorialDataDict[tutorialData.OnStartedNextIndex];				
				StartCoroutine("ProcessTutorialCoroutine", nextTutorialData);
			}
		}
	}

	protected void On_TutorialManager_Tutorial_Finished(Notification notification)
	{
		TutorialData tutorialData = (TutorialData)notification.userInfo["tutorialData"];
		
		if (tutorialData != null)
		{
			// Duplicate or stray Finished notices stop here, so each start of a step is reported,
			// removed and chained at most once.
			if (!processingTutorialDataDict.ContainsKey(tutorialData))
			{
				return;
			}
			
			SceneSingleton<EventTrackingManager>.Instance.EventTutorial(tutorialData.Index);
			
			GameObject uiObj = processingTutorialDataDict[tutorialData];
			processingTutorialDataDict.Remove(tutorialData);
			
			if (tutorialData.Type == TutorialType.Type_Swife)
			{
				TutorialSwifeGuideUI swifeGuideUi = uiObj.GetComponent<TutorialSwifeGuideUI>();
				if (swifeGuideUi != null)
				{
					swifeGuideUi.CompleteTutorial();	
				}
			}
			else if (tutorialData.Type == TutorialType.Type_UseSkill)
			{
				TutorialSkillGuideUI skillGuideUi = uiObj.GetComponent<TutorialSkillGuideUI>();
				if (skillGuideUi != null)
				{
					skillGuideUi.CompleteTutorial();	
				}
			}
			else if (tutorialData.Type == TutorialType.Type_TutorialEnd)
			{
				// Saving false under the stage key means Awake loads tutorialMode as false next
				// time.
				tutorialMode = false;
				Utility.saveValue<bool>(tutorialFileName, tutorialMode);

				SceneSingleton<GameManager>.Instance.ReStartGame();
			}

			// Chaining runs after the end-step restart call, and only when OnFinishedNextIndex is
			// non-zero and present in the table.
			if (tutorialData.OnFinishedNextIndex != 0 && tutorialDataDict.ContainsKey(tutorialData.OnFinishedNextIndex))
			{				
				TutorialData nextTutorialData = tutorialDataDict[tutorialData.OnFinishedNextIndex];
				StartCoroutine("ProcessTutorialCoroutine", nextTutorialData);
			}
		}
	}	
}
