/*
 * Spawns, tracks and removes the zombies of a wave-based game, and remembers which zombie kinds
 * the player has already met. Start builds the tracking lists, preloads pooled copies of every
 * zombie prefab and loads the saved collection. After that, the Start* methods launch coroutines
 * that read the current wave data and call the Create* methods with a delay before each spawn.
 * Each created zombie goes into one list by kind (wave, infected, outer, drop or cage).
 * KillZombie, KillTruck, ArrivedCage and the drop coroutines move zombies between these lists or
 * take them out, and Reset returns every tracked zombie to the pool. The cage list drives game
 * life and game over, and it is saved as zombie indices and rebuilt from them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ZombieManager : SceneSingleton<ZombieManager> {
	public EZombieDifficulty zombieDifficulty;

	/// <summary>
	/// Spawn anchors for outer zombies; CreateOuterZombie picks one at random, so the list must not
	/// be empty when outer waves run.
	/// </summary>
	public List<GameObject> outZombieRegenPosList;
	public List<GameObject> wallBoundaryList;

	public GameObject zombieReadyPosObject;
	public GameObject dropZombieReadyPosObject;
	public GameObject dropZombieAppearPosObject;
	public GameObject goalPosObject;
	public GameObject zombieLayoutParent;

	public GameObject cage;

	public GameObject zombieWaveTrail;

	/// <summary>
	/// Maps prefab name to loaded prefab; filled once in LoadZombiePrefabs, and every Create*
	/// method refuses data whose prefab name is not a key here.
	/// </summary>
	public Dictionary<string, GameObject> zombiePrefabSampleDict;

	/// <summary>
	/// Zombies spawned at the outer regen points; removed by KillZombie and killed in bulk by
	/// ClearAllOuterZombie.
	/// </summary>
	List<Zombie> zombiesOnOuter;
	/// <summary>
	/// Walking wave zombies; only this list takes part in the wave-clear check in KillZombie and in
	/// the trail's end condition.
	/// </summary>
	List<Zombie> zombiesOnWaveList;
	List<DropZombie> zombiesOnDropList;

	/// <summary>
	/// Serialized so the cage contents can be seen in the inspector; its length is the game-life
	/// value passed to GameManager.
	/// </summary>
	[SerializeField]
	List<Zombie> zombiesInCageList;

	/// <summary>
	/// Holds wave zombies spawned while the current wave type is 2, plus every truck from
	/// CreateTruck.
	/// </summary>
	List<Zombie> infectedOnWaveList;
	/// <summary>
	/// Counts removals through KillZombie and KillTruck, one per list a zombie is removed from;
	/// Reset sets it back to zero.
	/// </summary>
	private int zombieKills;
	public bool doingZombieWave = false;

	public ZombieWaveButton zombieWaveButton;
	public bool doingZombieDrop = false;
	public bool doingTruckWave = false;

	/// <summary>
	/// Persisted names of every prefab ever spawned through CreateZombie; loaded in Start and saved
	/// on each new entry.
	/// </summary>
	List<string> zombieCollectionList;

	/// <summary>
	/// Names first met during this session only; never saved, and emptied by
	/// ClearNewCollectionZombie.
	/// </summary>
	List<string> zombieNewCollectionList;

	string zombieCollectionFilePath = "zombie.collection_v2.file";

	public List<Zombie> ZombiesOnWaveList
	{
		get { return zombiesOnWaveList; }
	}

	public List<Zombie> ZombiesOnOuter
	{
		get { return zombiesOnOuter; }
	}

	public List<Zombie> ZombiesInCageList
	{
		get { return zombiesInCageList; }
	}

	public List<Zombie> InfectedOnWaveList
	{
		get { return infectedOnWaveList; }
	}

	/// <summary>
	/// Set true when a wave coroutine starts and false when any zombie reaches the cage, so a wave
	/// counts as cleared only if no zombie got through.
	/// </summary>
	bool clearWave = false;

	#region Unity Methods
	void Awake()
	{
	}

	// Use this for initialization
	void Start()
	{
		// Lists are built before LoadZombiePrefabs and before any spawn, since every other method
		// reads them without null checks.
		zombiesOnWaveList = new List<Zombie>();
		zombiesOnOuter = new List<Zombie>();
		zombiesOnDropList = new List<DropZombie>();
		zombiesInCageList = new List<Zombie>();
		infectedOnWaveList = new List<Zombie>();
		zombieNewCollectionList = new List<string>();

		LoadZombiePrefabs();

		LoadZombieCollectionList();
	}

	// Update is called once per frame
	void Update()
	{

	}
	#endregion

	// 필요한 fbx를 로드하여 배치 해둔다.
	void LoadZombiePrefabs()
	{
		// Iterates the prefabs in Resources/Prefabs/Zombie; when two share a name, only the first
		// is kept.
		zombiePrefabSampleDict = new Dictionary<string, GameObject>();
		GameObject[] zombiePrefabs = Resources.LoadAll<GameObject>("Prefabs/Zombie/");

		List<GameObject> summonList = new List<GameObject>();
		for (int i = 0; i < zombiePrefabs.Length; ++i)
		{
			string name = zombiePrefabs[i].name;

			if (!zombiePrefabSampleDict.ContainsKey(name))
			{
				zombiePrefabSampleDict.Add(name, zombiePrefabs[i]);

				// 좀비를 여러 마리 미리 소환해서 쓰도록 수정
				for (int j = 0; j < 8; ++j)
				{
					GameObject zombieObj = GameObjectPool.Instantiate(zombiePrefabs[i]);
					zombieObj.transform.parent = zombieLayoutParent.transform;
					summonList.Add(zombieObj);
				}
			}
		}

		// 좀비를 여러 마리 미리 소환해서 쓰도록 수정
		// 다시 파괴해서 pooll에 집어 넣어준다.
		for (int i = 0; i < summonList.Count; ++i)
		{
			GameObjectPool.Destroy(summonList[i]);
		}

		summonList.Clear();
	}

	/// <summary>
	/// Stops the four spawning coroutines by name, which works because they were started with the
	/// string overload, then pools and clears every tracked list.
	/// </summary>
	public void Reset()
	{
		// 소환된 좀비는 모두 제거한다.
		zombieKills = 0;
		doingZombieWave = false;
		doingZombieDrop = false;
		doingTruckWave = false;
		StopCoroutine(nameof(CreateZombieWaveCoroutine));
		StopCoroutine(nameof(CreateZombieDropCoroutine));
		StopCoroutine(nameof(CreateTruckWaveCoroutine));
		StopCoroutine(nameof(CreateOuterZombieWaveCoroutine));

		foreach (Zombie zombie in zombiesOnOuter)
		{
			GameObjectPool.Destroy(zombie.gameObject);
		}
		zombiesOnOuter.Clear();

		foreach (Zombie zombie in zombiesOnWaveList)
		{
			GameObjectPool.Destroy(zombie.gameObject);
		}
		zombiesOnWaveList.Clear();

		foreach (DropZombie zombie in zombiesOnDropList)
		{
			GameObjectPool.Destroy(zombie.gameObject);
		}
		zombiesOnDropList.Clear();

		foreach (Zombie zombie in zombiesInCageList)
		{
			GameObjectPool.Destroy(zombie.gameObject);
		}
		zombiesInCageList.Clear();

		foreach (Zombie zombie in infectedOnWaveList)
		{
			// Trucks also own a dump-smoke effect that must be torn down before their object is
			// pooled.
			if ( zombie.GetComponent<InfectedTruck>() != null)
			{
				zombie.GetComponent<InfectedTruck>().DestroyDumpSmoke();
			}
			GameObjectPool.Destroy(zombie.gameObject);
		}
		infectedOnWaveList.Clear();
	}

	// 다음 웨이브 적을 적 풀에서 가져온다.
	public bool CreateZombie(int zombieIndex, int zombieWaveRotationCount)
	{
		// Returns false on unknown zombie data or an unloaded prefab; the wave coroutines only log
		// that and carry on with the next spawn.
		ZombieData data = Singleton<GameDataManager>.Instance.GetZombieData(zombieIndex);
		if (data == null)
		{
			return false;
		}

		if (!zombiePrefabSampleDict.ContainsKey(data.PrefabName))
		{
			return false;
		}

		// Create a new zombie collection
		if (!IsCollectedZombie(data.PrefabName))
		{
			AddZombieCollection(data.PrefabName);
			AddNewCollectionZombie(data.PrefabName);
		}

		ZombieWaveConfigData waveConfigData = Singleton<GameDataManager>.Instance.GetZombieWaveConfigData(Singleton<GameModeManager>.Instance.CurrentGameMode);

		// This ZombieData constructor builds the spawned zombie's stats from the base data, the
		// game mode's wave config and the rotation count.
		ZombieData zombieData = new ZombieData(data, waveConfigData, zombieWaveRotationCount);

		Zombie zombie = GameObjectPool.Instantiate<Zombie>(zombiePrefabSampleDict[zombieData.PrefabName]);
		zombie.transform.parent = zombieLayoutParent.transform;
		zombie.transform.localScale = Vector3.one * zombieData.Scale;
		zombie.transform.localPosition = zombieReadyPosObject.transform.localPosition;
		zombie.transform.forward = new Vector3(1, 0, 0);
		zombie.SetZombieData(zombieData);

		// Wave type 2 routes the zombie to the infected list, so it does not hold back the
		// wave-clear check.
		if (SceneSingleton<GameManager>.Instance.GetCurrentZombieWaveData().Type == 2)

		{
			// infected (star 항아리 좀비 굴러가는 애)
			infectedOnWaveList.Add(zombie);
		}
		else
		{
			zombiesOnWaveList.Add(zombie);
		}
		zombie.Move();

		return true;
	}

	public bool CreateTruck(int zombieIndex, int zombieWaveRotationCount)
	{
		ZombieData data = Singleton<GameDataManager>.Instance.GetZombieData(zombieIndex);
		if (data == null)
		{
			return false;
		}

		if (!zombiePrefabSampleDict.ContainsKey(data.PrefabName))
		{
			return false;
		}

		ZombieWaveConfigData waveConfigData = Singleton<GameDataManager>.Instance.GetZombieWaveConfigData(Singleton<GameModeManager>.Instance.CurrentGameMode);

		ZombieData zombieData = new ZombieData(data);

		// Truck HP is ceil(base Hp × MagHp × rotation count); for example Hp 10, MagHp 1.5 and
		// rotation 3 give 45, and a rotation count of 0 gives 0.
		zombieData.Hp = Mathf.CeilToInt(data.Hp * waveConfigData.MagHp * zombieWaveRotationCount);

		InfectedZombie zombie = GameObjectPool.Instantiate<InfectedZombie>(zombiePrefabSampleDict[data.PrefabName]);
		zombie.transform.parent = zombieLayoutParent.transform;
		zombie.transform.localScale = Vector3.one * zombieData.Scale;
		zombie.transform.localPosition = zombieReadyPosObject.transform.localPosition;
		zombie.transform.forward = new Vector3(1, 0, 0);
		zombie.SetData(zombieData);

		infectedOnWaveList.Add(zombie);

		zombie.StartCharge();

		return true;
	}
	/// <summary>
	/// Builds a zombie for the ending scene; it is placed at the ready point but is added to no
	/// list and not moved, so the caller owns it.
	/// </summary>
	public Zombie CreateEndingCinameZombie()
	{
		// 엔딩에서만 사용하는 무쓸모 좀비를 만들어 준다.
		ZombieData data = Singleton<GameDataManager>.Instance.GetZombieData( 99999);
		if (data == null)
		{
			return null;
		}

		if (!zombiePrefabSampleDict.ContainsKey(data.PrefabName))
		{
			return null;
		}

		Zombie zombie = GameObjectPool.Instantiate<Zombie>(zombiePrefabSampleDict[data.PrefabName]);
		zombie.transform.parent = zombieLayoutParent.transform;
		zombie.transform.localScale = Vector3.one * data.Scale;
		zombie.transform.localPosition = zombieReadyPosObject.transform.localPosition;
		zombie.transform.forward = new Vector3(1, 0, 0);
		zombie.SetZombieData(data);

		return zombie;
	}

	public bool CreateOuterZombie(int zombieIndex, int zombieWaveRotationCount)
	{
		ZombieData data = Singleton<GameDataManager>.Instance.GetZombieData(zombieIndex);
		if (data == null)
		{
			return false;
		}

		if (!zombiePrefabSampleDict.ContainsKey(data.PrefabName))
		{
			return false;
		}

		ZombieWaveConfigData waveConfigData = Singleton<GameDataManager>.Instance.GetZombieWaveConfigData(Singleton<GameModeManager>.Instance.CurrentGameMode);

		ZombieData zombieData = new ZombieData(data, waveConfigData, zombieWaveRotationCount);

		Zombie zombie = GameObjectPool.Instantiate<Zombie>(zombiePrefabSampleDict[data.PrefabName]);
		zombie.transform.parent = zombieLayoutParent.transform;
		zombie.transform.localScale = Vector3.one * zombieData.Scale;
		// Picks a random regen anchor and jitters it by up to ±0.5 on x and z; rangeY is applied
		// to the z axis, so height stays at the anchor's.
		int index = UnityEngine.Random.Range(0, outZombieRegenPosList.Count);
		Vector3 zombiePosition = outZombieRegenPosList[index].transform.localPosition;
		float offset = 0.5f;
		float rangeX = UnityEngine.Random.Range(-offset, offset);
		float rangeY = UnityEngine.Random.Range(-offset, offset);
		Vector3 randomPosition = zombiePosition + new Vector3(rangeX, 0.0f, rangeY);
		zombie.transform.localPosition = randomPosition;
		zombie.transform.forward = new Vector3(1, 0, 0);
		zombie.SetZombieData(zombieData);

		zombiesOnOuter.Add(zombie);

		//무빙전에도 바운드 애니메이션만 재생합니다.
		ZombieNPC zombieNPC = (ZombieNPC)zombie;
		zombieNPC.PlayZombieOutsideAnimation();

		return true;
	}

	/// <summary>
	/// The data's own prefab must be loaded for the call to go on, but the body always comes from
	/// the DropZombie_Airborne_Crawler entry, which the data then configures.
	/// </summary>
	public DropZombie CreateDropZombie(int zombieIndex)
	{
		ZombieData data = Singleton<GameDataManager>.Instance.GetZombieData( zombieIndex);
		if(data == null)
		{
			return null;
		}

		if(!zombiePrefabSampleDict.ContainsKey(data.PrefabName))
		{
			return null;
		}

		// Dynamic Load, 0 than prepared zombie
		DropZombie zombie = GameObjectPool.Instantiate<DropZombie>(zombiePrefabSampleDict["DropZombie_Airborne_Crawler"]);
		zombie.transform.parent = zombieLayoutParent.transform;
		zombie.transform.localScale = Vector3.one;
		zombie.transform.localPosition = dropZombieReadyPosObject.transform.localPosition;
		zombie.transform.forward = new Vector3(1, 0, 0);
		zombie.SetZombieData(data);

		zombiesOnDropList.Add(zombie);

		return zombie;
	}

	/// <summary>
	/// A zombie is checked against three lists in turn, and each list it leaves adds one kill.
	/// </summary>
	public void KillZombie(Zombie zombie)
	{
		if (zombiesOnWaveList.Contains(zombie))
		{
			zombiesOnWaveList.Remove(zombie);


			// Fires the clear notification and perfect effect only when the last wave zombie dies,
			// no zombie reached the cage during the wave (clearWave) and spawning has finished.
			if (zombiesOnWaveList.Count == 0 && clearWave && !doingZombieWave)
			{
				Singleton<MissionManager>.Instance.Check("clear_wave", string.Empty, string.Empty);
				SceneSingleton<NotificationCenter>.Instance.PostNotification (Message.ZombieManager_ZombieWave_Clear);
				SceneSingleton<UIDamageEffectPanel>.Instance.PerfectEffect (zombie.gameObject);
			}

			zombieKills++;
		}

		if(infectedOnWaveList.Contains(zombie))
		{
			infectedOnWaveList.Remove(zombie);
			zombieKills++;
		}

		if(zombiesOnOuter.Contains(zombie))
		{
			zombiesOnOuter.Remove(zombie);
			zombieKills++;
		}
	}

	public void KillTruck(InfectedTruck infectedTruck)
	{
		if (infectedOnWaveList.Contains(infectedTruck))
		{
			infectedOnWaveList.Remove(infectedTruck);
			zombieKills++;
		}
	}

	/// <summary>
	/// Forces HP to zero and marks the kill as a skill kill, so only zombies still in Live status
	/// are killed.
	/// </summary>
	public void ClearAllOuterZombie()
	{
		foreach (var item in ZombiesOnOuter)
		{
			//무빙중일땐 쉴드를 기다리지 말고 죽도록한다.
			if (item.status == Zombie.EZombieStatus.Live)
			{
				item.HP = 0;
				item.killbySkill = true;
				item.Kill();
			}
		}
	}

	public int GetZombieCountInCage()
	{
		return zombiesInCageList.Count;
	}

	/// <summary>
	/// Returns the first caged zombie without a dont_throw option and takes it out of the cage;
	/// returning right after RemoveAt keeps index shifting harmless. Gives null when every caged
	/// zombie is dont_throw or the cage is empty.
	/// </summary>
	public Zombie GetZombieInCage()
	{
		for (int i = 0; i < zombiesInCageList.Count; ++i)
		{
			Zombie zombie = zombiesInCageList[i];

			// 굿즈 적용. dont_throw 있는 좀비는 무시한다.
			if (string.IsNullOrEmpty(zombie.ZombieData.Option) == false &&
				zombie.ZombieData.Option.Contains("dont_throw"))
			{
				continue;
			}
			zombiesInCageList.RemoveAt(i);

			// A zoom_throw option makes the camera follow and zoom in on the thrown zombie.
			if ( string.IsNullOrEmpty(zombie.ZombieData.Option) == false && zombie.ZombieData.Option.Contains("zoom_throw"))
			{
				SceneSingleton<CameraEffectController>.Instance.AddTarget(zombie.gameObject);
				SceneSingleton<CameraEffectController>.Instance.ZoomIn();
			}

			return zombie;
		}

		return null;
	}

	//튜토리얼에서 쓰는 놈 갤드강이 있을 때 무조건 뽑깁니다.
	//flag 돼도 되지만 코드 수정으로 날아갈 수 있으니 확실하게...
	public Zombie GetZombieInCageForTutorial()
	{
		// Unlike GetZombieInCage, this always takes the first caged zombie, ignoring the
		// dont_throw option, and always zooms onto it.
		if (zombiesInCageList.Count > 0)
		{
			Zombie zombie = zombiesInCageList[0];
			zombiesInCageList.RemoveAt(0);
			SceneSingleton<CameraEffectController>.Instance.ZoomInTarget(zombie.gameObject);
			return zombie;
		}
		return null;
	}

	/// <summary>
	/// Returns a random point within ±0.6 of the cage on x and z, flattened to y = 0; without a
	/// cage it returns the world origin.
	/// </summary>
	public Vector3 GetCageMovePosition()
	{
		if(cage == null)
		{
			return Vector3.zero;
		}

		Vector3 position = cage.transform.position;
		float offset = 0.6f;
		position.x += UnityEngine.Random.Range(-offset, offset);
		position.z += UnityEngine.Random.Range(-offset, offset);
		position.y = 0.0f;

		return position;
	}

	public void ArrivedCage(Zombie zombie)
	{
		// Any arrival resets clearWave, so the current wave can no longer count as cleared.
		zombiesOnWaveList.Remove(zombie);

		clearWave = false;

		// 이벤트 모드 테스트 무한좀비방지를 위해 goldzombie 는 haremkill 되도록 예외 처리
		// 굿즈 적용. gold, heavy 있는 좀비는 우리에 넣지 않는다.
		if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01
			|| (string.IsNullOrEmpty(zombie.ZombieData.Option) == false && (zombie.ZombieData.Option.Contains("gold") || zombie.ZombieData.Option.Contains("heavy"))))
		{
			zombie.KillGoldZombie();
		}
		else
		{
			zombiesInCageList.Add(zombie);

			zombie.InCage();

			SceneSingleton<ItemManager>.Instance.UpdateItemButtonStatus();

			SceneSingleton<GameManager>.Instance.UpdateGameLife(zombiesInCageList.Count);

			// The cage limit is Config.GAME_LIFE_COUNT in tutorial mode and
			// PassiveData.ZOMBIE_CAGE_HP otherwise; with a limit of 5, the fifth caged zombie ends
			// the game, while the first four only update the damage panel.
			int zombieCageHP = 0;
			if (SceneSingleton<TutorialManager>.Instance.tutorialMode)
			{
				zombieCageHP = Config.GAME_LIFE_COUNT;
			}
			else
			{
				zombieCageHP = PassiveData.ZOMBIE_CAGE_HP;
			}

			if (zombiesInCageList.Count >= zombieCageHP)
			{
				// Reaching the limit in tutorial mode does nothing, so the tutorial cannot end in
				// game over.
				if ( !SceneSingleton<TutorialManager>.Instance.tutorialMode)
					SceneSingleton<GameManager>.Instance.GameOver();
			}
			else
			{
				SceneSingleton<UIDamageEffectPanel>.Instance.SetZombieValue(zombie);
			}
		}
	}

	public void StartZombieWave()
	{
		ZombieWaveData zombieWaveData = SceneSingleton<GameManager>.Instance.GetCurrentZombieWaveData();
		if(zombieWaveData == null)
		{
			return;
		}

		// Spawning and the three-beep alert run as separate coroutines; Reset and ForceEndWave
		// stop the spawning one by name.
		StartCoroutine(nameof(CreateZombieWaveCoroutine), zombieWaveData);
		StartCoroutine(nameof(CreateZombieWaveSound));

		SceneSingleton<GameManager>.Instance.ShowTutorialUI(ETutoralType.StartZombieWave);

		// The warning animation plays only when the wave data's Times is above zero.
		if (zombieWaveData.Times > 0)
		{
			SceneSingleton<GameManager>.Instance.zombieWaveCanvas.StartWaveWarningAnimation();
		}

		if (zombieWaveButton != null)
		{
			zombieWaveButton.StartCoolTimeTimer(zombieWaveData.TotalWaveTime);
		}
	}

	public void StartZombieDrop()
	{
		ZombieWaveData zombieWaveData = SceneSingleton<GameManager>.Instance.GetCurrentZombieWaveData();
		if (zombieWaveData == null)
		{
			return;
		}

		// This drop coroutine sets none of the doingZombieWave, doingZombieDrop or doingTruckWave
		// flags.
		StartCoroutine(nameof(CreateZombieDropCoroutine), zombieWaveData);
		StartCoroutine(nameof(CreateZombieWaveSound));

		SceneSingleton<GameManager>.Instance.ShowTutorialUI(ETutoralType.StartZombieDrop);
	}

	public void StartTruckWave()
	{
		ZombieWaveData zombieWaveData = SceneSingleton<GameManager>.Instance.GetCurrentZombieWaveData();
		if (zombieWaveData == null)
		{
			return;
		}

		StartCoroutine(nameof(CreateTruckWaveCoroutine), zombieWaveData);
		StartCoroutine(nameof(CreateZombieWaveSound));

		SceneSingleton<GameManager>.Instance.ShowTutorialUI(ETutoralType.StartTruckWave);

		if (zombieWaveData.Times > 0)
		{
			SceneSingleton<GameManager>.Instance.zombieWaveCanvas.StartWaveWarningAnimation();
		}
	}

	public void StartOuterZombieWave()
	{
		ZombieWaveData zombieWaveData = SceneSingleton<GameManager>.Instance.GetCurrentZombieWaveData();
		if (zombieWaveData == null)
		{
			return;
		}

		StartCoroutine(nameof(CreateOuterZombieWaveCoroutine), zombieWaveData);
		StartCoroutine(nameof(CreateZombieWaveSound));

		SceneSingleton<GameManager>.Instance.ShowTutorialUI(ETutoralType.StartZombieWave);

		if (zombieWaveData.Times > 0)
		{
			SceneSingleton<GameManager>.Instance.zombieWaveCanvas.StartWaveWarningAnimation();
		}
	}

	/// <summary>
	/// Stops only the normal wave spawner; doingZombieWave stays at its current value, and
	/// LoadNextZombieWaveData is not called for the interrupted wave.
	/// </summary>
	public void ForceEndWave()
	{
		StopCoroutine(nameof(CreateZombieWaveCoroutine));
	}

	/// <summary>
	/// Puts one zombie from saved data straight into the cage at the cage's local position, without
	/// checking the cage limit or game life.
	/// </summary>
	public void RestoreZombieInCageArchiveData(int zombieIndexInCageArchiveData)
	{
		ZombieData zombieData = Singleton<GameDataManager>.Instance.GetZombieData(zombieIndexInCageArchiveData);
		if (zombieData == null)
		{
			return;
		}

		if (!zombiePrefabSampleDict.ContainsKey(zombieData.PrefabName))
		{
			return;
		}

		Zombie zombie = GameObjectPool.Instantiate<Zombie>(zombiePrefabSampleDict[zombieData.PrefabName]);
		zombie.transform.parent = zombieLayoutParent.transform;
		zombie.transform.localScale = Vector3.one;
		zombie.transform.localPosition = cage.transform.localPosition;

		zombie.transform.forward = new Vector3(1, 0, 0);
		zombie.SetZombieData(zombieData);

		zombiesInCageList.Add(zombie);

		zombie.InCage(); 

		SceneSingleton<UIDamageEffectPanel>.Instance.SetZombieValue(zombie);
	}

	public int GetZombieKills()
	{
		return zombieKills;
	}

	private void LoadZombieCollectionList()
	{
		if (Utility.isValueStored(zombieCollectionFilePath))
		{
			// Utility.loadList and saveList hold the persisted collection under the file key
			// zombieCollectionFilePath.
			zombieCollectionList = Utility.loadList<string>(zombieCollectionFilePath);
		}
		else
		{
			zombieCollectionList = new List<string>();
		}

	}

	private void AddZombieCollection(string prefabName)
	{
		if (!zombieCollectionList.Contains(prefabName))
		{
			zombieCollectionList.Add(prefabName);
			// Each new entry saves the whole list right away, so the collection survives a crash
			// mid-session.
			Utility.saveList(zombieCollectionFilePath, zombieCollectionList);
		}
	}

	private void AddNewCollectionZombie(string prefabName)
	{
		if (!zombieNewCollectionList.Contains(prefabName))
		{
			zombieNewCollectionList.Add(prefabName);
		}
	}

	public void ClearNewCollectionZombie()
	{
		zombieNewCollectionList.Clear();
	}

	public bool IsCollectedZombie(string prefabName)
	{
		if (!zombieCollectionList.Contains(prefabName))
		{
			return false;
		}

		return true;
	}

	public bool IsNewCollectedZombie(string prefabName)
	{
		if (!zombieNewCollectionList.Contains(prefabName))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// The null check covers calls made before Start has built the new-collection list.
	/// </summary>
	public bool ExistNewCollectedZombie()
	{
		if (zombieNewCollectionList == null)
		{
			return false;
		}

		if (zombieNewCollectionList.Count > 0)
		{
			return true;
		}

		return false;
	}

	public bool IsExistZombiesOnWave()
	{
		if (zombiesOnWaveList.Count > 0)
		{
			return true;
		}

		return false;
	}

	public Zombie LastOnWaveZombie()
	{
		// Returns the wave zombie only when exactly one is left; otherwise it returns null,
		// including when the list is empty.
		if (zombiesOnWaveList.Count == 1)
		{
			return zombiesOnWaveList[0];
		}

		return null;
	}

	#region Archive
	/// <summary>
	/// Saves only the cage, as zombie data indices in cage order; RestoreArchiveData rebuilds the
	/// cage in the same order.
	/// </summary>
	public List<int> SaveArchiveData()
	{
		List<int> archiveData = new List<int>();
		foreach (Zombie zombie in zombiesInCageList)
		{
			archiveData.Add(zombie.Index);
		}
		return archiveData;
	}

	public void RestoreArchiveData(List<int> archiveData)
	{
		// Indices whose data or prefab can no longer be found are skipped, so the restored cage
		// can be shorter than the saved list.
		for (int i = 0; i < archiveData.Count; ++i)
		{
			int zombieIndex = archiveData[i];
			ZombieData zombieData = Singleton<GameDataManager>.Instance.GetZombieData(zombieIndex);
			if (zombieData == null)
			{
				continue;
			}

			if (!zombiePrefabSampleDict.ContainsKey(zombieData.PrefabName))
			{
				continue;
			}

			Zombie zombie = GameObjectPool.Instantiate<Zombie>(zombiePrefabSampleDict[zombieData.PrefabName]);
			zombie.transform.parent = zombieLayoutParent.transform;
			zombie.transform.localScale = Vector3.one;
			// Unlike RestoreZombieInCageArchiveData, this places zombies at the cage's world
			// position facing Vector3.forward, and refreshes the item buttons once after the loop.
			zombie.transform.position = cage.transform.position;

			zombie.transform.forward = Vector3.forward;
			zombie.SetZombieData(zombieData);

			zombiesInCageList.Add(zombie);

			zombie.InCage();

			SceneSingleton<UIDamageEffectPanel>.Instance.SetZombieValue(zombie);
		}

		SceneSingleton<ItemManager>.Instance.UpdateItemButtonStatus();
	}
	#endregion

	/// <summary>
	/// Sets doingZombieWave and clearWave, reports reach_wave for non-negative indices, then spawns
	/// each entry's Count zombies after waiting that zombie's Delay; entries whose data is missing
	/// are skipped without any wait.
	/// </summary>
	IEnumerator CreateZombieWaveCoroutine(object obj)
	{
		doingZombieWave = true;
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.ZombieManager_ZombieWave_Start);

		ZombieWaveData zombieWaveData = (ZombieWaveData)obj;
		List<ZombieIndexCount> waveList = zombieWaveData.WaveDataList;

		int waveIndex = zombieWaveData.Index;

		clearWave = true;

		if (waveIndex >= 0)
		{
			Singleton<MissionManager>.Instance.Check("reach_wave", waveIndex.ToString(), string.Empty);
		}

		for (int i = 0; i < waveList.Count; ++i)
		{
			ZombieIndexCount waveCount = waveList[i];

			for (int j = 0; j < waveCount.Count; ++j)
			{
				// Restarting the trail on every spawn resets its three-second grace period, so it
				// stays visible while zombies keep arriving.
				StopCoroutine(nameof(ZombieWaveTrailCoroutine));
				StartCoroutine(nameof(ZombieWaveTrailCoroutine), zombieWaveData);

				ZombieData data = Singleton<GameDataManager>.Instance.GetZombieData(waveCount.ZombieIndex);
				if (data == null)
				{
					continue;
				}

				yield return new WaitForSeconds(data.Delay);

				if (!SceneSingleton<ZombieManager>.Instance.CreateZombie(waveCount.ZombieIndex, zombieWaveData.RotationCount))
				{
					Debug.Log("Failed to CreateZombie :: zombieIndex = " + waveCount.ZombieIndex);
				}
			}
		}

		// One extra frame passes before the wave is marked finished and the next wave data is
		// loaded.
		yield return null;

		doingZombieWave = false;

		SceneSingleton<GameManager>.Instance.LoadNextZombieWaveData();

		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.ZombieManager_ZombieWave_Finish);
	}

	/// <summary>
	/// Same flow as CreateZombieWaveCoroutine, but it spawns trucks through CreateTruck, also holds
	/// doingTruckWave and sends the truck start and finish messages; it shows no trail.
	/// </summary>
	IEnumerator CreateTruckWaveCoroutine(object obj)
	{
		doingZombieWave = true;
		doingTruckWave = true;
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.ZombieManager_TruckWave_Start);

		ZombieWaveData zombieWaveData = (ZombieWaveData)obj;
		List<ZombieIndexCount> waveList = zombieWaveData.WaveDataList;

		int waveIndex = zombieWaveData.Index;

		clearWave = true;

		if (waveIndex >= 0)
		{
			Singleton<MissionManager>.Instance.Check("reach_wave", waveIndex.ToString(), string.Empty);
		}

		for (int i = 0; i < waveList.Count; ++i)
		{
			ZombieIndexCount waveCount = waveList[i];

			for (int j = 0; j < waveCount.Count; ++j)
			{
				ZombieData data = Singleton<GameDataManager>.Instance.GetZombieData(waveCount.ZombieIndex);
				if (data == null)
				{
					continue;
				}

				yield return new WaitForSeconds(data.Delay);

				if (!SceneSingleton<ZombieManager>.Instance.CreateTruck(waveCount.ZombieIndex, zombieWaveData.RotationCount))
				{
					Debug.Log("Failed to CreateZombie :: zombieIndex = " + waveCount.ZombieIndex);
				}
			}
		}

		yield return null;

		doingZombieWave = false;
		doingTruckWave = false;

		SceneSingleton<GameManager>.Instance.LoadNextZombieWaveData();

		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.ZombieManager_TruckWave_Finish);
	}

	/// <summary>
	/// Same flow as CreateZombieWaveCoroutine, but it spawns at the outer regen points through
	/// CreateOuterZombie and shows no trail.
	/// </summary>
	IEnumerator CreateOuterZombieWaveCoroutine(object obj)
	{
		doingZombieWave = true;
		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.ZombieManager_ZombieWave_Start);

		ZombieWaveData zombieWaveData = (ZombieWaveData)obj;
		List<ZombieIndexCount> waveList = zombieWaveData.WaveDataList;

		int waveIndex = zombieWaveData.Index;

		clearWave = true;

		if (waveIndex >= 0)
		{
			Singleton<MissionManager>.Instance.Check("reach_wave", waveIndex.ToString(), string.Empty);
		}

		for (int i = 0; i < waveList.Count; ++i)
		{
			ZombieIndexCount waveCount = waveList[i];

			for (int j = 0; j < waveCount.Count; ++j)
			{
				ZombieData data = Singleton<GameDataManager>.Instance.GetZombieData(waveCount.ZombieIndex);
				if (data == null)
				{
					continue;
				}

				yield return new WaitForSeconds(data.Delay);

				if (!SceneSingleton<ZombieManager>.Instance.CreateOuterZombie(waveCount.ZombieIndex, zombieWaveData.RotationCount))
				{
					Debug.Log("Failed to CreateZombie :: zombieIndex = " + waveCount.ZombieIndex);
				}
			}
		}

		yield return null;

		doingZombieWave = false;

		SceneSingleton<GameManager>.Instance.LoadNextZombieWaveData();

		SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.ZombieManager_ZombieWave_Finish);
	}

	/// <summary>
	/// Plays the wave alert three times, 1.5 seconds apart, taking about 4.5 seconds of scaled
	/// time.
	/// </summary>
	IEnumerator CreateZombieWaveSound()
	{
		for (int i = 0; i < 3; ++i)
		{
			GameSceneSound.Instance.PlaySound(EGameSceneSound.ZombieWaveAlert);
			yield return new WaitForSeconds(1.500f);
		}
	}

	/// <summary>
	/// Shows the trail for at least three seconds, then checks once per frame and hides it as soon
	/// as the wave list is empty; without a trail object it ends at once.
	/// </summary>
	IEnumerator ZombieWaveTrailCoroutine(object obj)
	{
		//wave 다트 화살표 표시, doing zombie wave 카운트 다운 화살표 표시
		if (zombieWaveTrail != null)
		{
			ZombieWaveData zombieWaveData = (ZombieWaveData)obj;

			var arrowTrail = zombieWaveTrail.GetComponent<ZombieWaveArrowTrail>();

			if (arrowTrail != null)
			{
				arrowTrail.SetZombieWaveData(zombieWaveData);
			}

			zombieWaveTrail.SetActive(true);

			yield return new WaitForSeconds(3.0f);

			while (true)
			{
				if (zombiesOnWaveList.Count == 0)
				{
					zombieWaveTrail.SetActive(false);
					yield break;
				}

				yield return null;
			}
		}		
	}

	/// <summary>
	/// Replays a zombie sound after a first random delay of 0 to 3 seconds, with later gaps that
	/// shrink as the cage fills.
	/// </summary>
	IEnumerator PlayZombieSoundCoroutine(object obj)
	{
		EGameSceneSound zombieGameSceneSound = (EGameSceneSound)obj;

		// range (0 ~ 3) * Time.timestate
		// 0 ~ 3초 사이에 처음 소리가 난다.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 3) * Time.timeScale);

		while (true)
		{
			SoundManager.StopGameSceneSound(zombieGameSceneSound);
			SoundManager.PlayGameSceneSound(zombieGameSceneSound);

			// The gap is 1 to 3 seconds plus (1 − cage ratio) × 10; for example 2 of 10 caged
			// gives ratio 0.2 and a wait of 9 to 11 seconds, and a full cage gives 1 to 3 seconds.
			float ratio = (float)zombiesInCageList.Count / PassiveData.ZOMBIE_CAGE_HP;
			float plusingInterval = (1 - ratio) * 10.0f;
			float minRange = 1 + plusingInterval;
			float maxRange = 3 + plusingInterval;

			yield return new WaitForSeconds(UnityEngine.Random.Range(minRange, maxRange) * Time.timeScale);
		}
	}

	/// <summary>
	/// Spawns every drop zombie of the wave, waiting Delay only between zombies of one entry, so no
	/// wait follows the last zombie of each entry and the next entry starts at once.
	/// </summary>
	IEnumerator CreateZombieDropCoroutine(object obj)
	{
		ZombieWaveData zombieWaveData = (ZombieWaveData)obj;
		List<ZombieIndexCount> waveList = zombieWaveData.WaveDataList;

		int waveIndex = zombieWaveData.Index;

		foreach(ZombieIndexCount waveCount in waveList)
		{
			for (int j = 0; j < waveCount.Count; ++j)
			{
				SceneSingleton<ZombieManager>.Instance.CreateDropZombie(waveCount.ZombieIndex);

				if (j < waveCount.Count - 1)
				{
					ZombieData data = Singleton<GameDataManager>.Instance.GetZombieData(waveCount.ZombieIndex);
					if (data == null)
					{
						continue;
					}

					yield return new WaitForSeconds(data.Delay);
				}
			}
		}
	}

	/// <summary>
	/// Flies the drop zombie onto its target tile over 0.5 seconds while shrinking it to 0.4 scale,
	/// then replaces the tile's block with one built from the zombie's value and pools the zombie.
	/// </summary>
	IEnumerator MakeZombieBlockWithDrpoZombieCoroutine(object obj)
	{
		ZombieDropData zombieDropData = (ZombieDropData)obj;

		DropZombie zombie = zombieDropData.zombie;
		Tile targetTile = zombieDropData.targetTile;

		var duration = 0.5f;
		TransformData<Vector3> moveData = TransformData<Vector3>.Init(zombie.gameObject.transform.position, targetTile.gameObject.transform.position, duration, TransformMethod.Linear);
		zombie.PlayAnimation(zombie.moveWorldFunc, moveData);

		TransformData<float> scaleData = TransformData<float>.Init(1.0f, 0.4f, duration, TransformMethod.EaseOut);
		zombie.PlayAnimation(zombie.scaleFunc, scaleData);

		yield return new WaitForSeconds ( duration );

		// 찍히는 좀비의 밸류에 따라 폭탄 갯수를 조절함 
		zombie.animator.Play("Land");

		int zombieBaseValue = zombie.Value;
		// Landing on a negative block multiplies the zombie value by that block's absolute value;
		// with MaxTowerValue 10, value 4 on a −3 block gives 12, which reaches the limit and
		// becomes 10 / −2 = −5.
		if (targetTile.IsEmpty() == false && targetTile.CurrentBlock.Value < 0)
		{
			// 좀비의 value 를 기반으로 지뢰 갯수 증가
			zombieBaseValue *= Mathf.Abs(targetTile.CurrentBlock.Value);

			StageData stageData = Singleton<GameDataManager>.Instance.GetStageData((int)Singleton<GameModeManager>.Instance.CurrentGameMode);
			if ( Mathf.Abs( zombieBaseValue ) >= stageData.MaxTowerValue )
			{
				zombieBaseValue = stageData.MaxTowerValue / -2;
			}
		}

		// The new block is created before the old one is pooled, so the tile holds a valid block
		// again right away.
		Block block = SceneSingleton<BlockManager>.Instance.CreateBlock(zombieBaseValue);

		// Bomb이 겹쳐서 그럴 수도 있어서. 혹시 간접영향을 받을 수 도 있으니 날려준다.
		if (targetTile.CurrentBlock != null)
		{
			GameObjectPool.Destroy(targetTile.CurrentBlock.gameObject);
		}

		block.transform.localPosition = targetTile.gameObject.transform.localPosition;
		targetTile.SetBlock(block);

		zombiesOnDropList.Remove(zombie);
		GameObjectPool.Destroy(zombie.gameObject);

		SceneSingleton<EffectManager>.Instance.ZombieBlockDustEffect(targetTile.transform.position);
	}

	/// <summary>
	/// Flies an unused drop zombie back to the drop ready point over 0.5 seconds, then removes it
	/// from the drop list and pools it.
	/// </summary>
	IEnumerator AwayDropZombieCoroutine(object obj)
	{
		DropZombie zombie = (DropZombie)obj;

		var duration = 0.5f;
		TransformData<Vector3> moveData = TransformData<Vector3>.Init(zombie.gameObject.transform.position, dropZombieReadyPosObject.gameObject.transform.position, duration, TransformMethod.Linear);
		zombie.PlayAnimation(zombie.moveWorldFunc, moveData);

		yield return new WaitForSeconds ( duration );

		zombiesOnDropList.Remove(zombie);
		GameObjectPool.Destroy(zombie.gameObject);
	}
}
