/*
 * Tracks the player's mission progress for each game mode and turns finished missions into passive
 * bonuses. Mission and passive definitions are read once from CSV resources, and the player's
 * progress dictionary is stored with Utility.saveValue. Game events arrive through Check, which
 * matches a condition key against the missions in progress for the current mode (at most three)
 * and raises their counters. When a mission completes, the in-progress list, the condition key set
 * and the unlocked reward list are rebuilt. CheckPassive then writes the unlocked rewards into
 * static PassiveData fields. Reset reads GameModeManager's current mode, so that mode must be set
 * before Reset is called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// Every lookup below reads the tables built in Initialize, which Awake runs, so those tables must
/// exist before any public method is used.
/// </summary>
public class MissionManager : Singleton<MissionManager>
{
    /// <summary>
    /// Storage key for the progress dictionary in both the immediate and the deferred save;
    /// changing it leaves earlier saved progress unread.
    /// </summary>
    private const string USER_MISSION_DATA_FILE = "user_mission_data_log_v_1.1.0";

    [SerializeField]
    Dictionary<EGameMode, StageMissionData> stageMissionDataDic;
    /// <summary>
    /// Progress for every mode in one dictionary keyed by mission key; entries are created lazily,
    /// and the whole dictionary is what gets written to storage.
    /// </summary>
    Dictionary<string, UserMissionData> userMissionDataDict;
    List<PassiveData> passiveDataList;
    /// <summary>
    /// Passive lookup by key; when keys repeat, the first CSV row wins.
    /// </summary>
    Dictionary<string, PassiveData> passiveDataDict;
    /// <summary>
    /// Passives grouped by Type in CSV order; GetLastPassiveData relies on that order to find the
    /// previous entry.
    /// </summary>
    Dictionary<string, List<PassiveData>> passiveDataDictByType;
    /// <summary>
    /// Distinct, non-empty passive condition keys; AddPassiveConditionKey ignores any key not in
    /// this list.
    /// </summary>
    public List<string> passiveConditionKeyList;

    /// <summary>
    /// Up to three incomplete mission keys of the current mode, in CSV order; it is replaced with a
    /// new list rather than edited in place.
    /// </summary>
    public List<string> processingMissionKeyList = new List<string>();
    /// <summary>
    /// Progress records matching processingMissionKeyList one to one;
    /// UpdateProcessingUserMissionDataList must run after that list changes.
    /// </summary>
    public List<UserMissionData> processingUserMissionDataList = new List<UserMissionData>();
    /// <summary>
    /// Condition keys of the in-progress missions, used by Check to drop unrelated events before
    /// scanning any mission.
    /// </summary>
    public HashSet<string> processingConditionKeyHashSet = new HashSet<string>();
    /// <summary>
    /// Refilled by GetNextProcessingMissionList with the completed keys of the mode passed to it,
    /// with no duplicates.
    /// </summary>
    public List<string> completeMissionKeyList = new List<string>();
    /// <summary>
    /// Passive condition keys met since the last Reset; it is kept free of duplicates by Contains
    /// checks and cleared on Reset.
    /// </summary>
    public List<string> completePassiveConditionKeyHashSet = new List<string>();
    /// <summary>
    /// Reward keys of completed missions in all modes, refilled by GetNextProcessingMissionList and
    /// read by CheckPassive.
    /// </summary>
    public List<string> unlockedPassiveKeyList = new List<string>();
    /// <summary>
    /// SaveUserData starts and stops the coroutine through this delegate's method name.
    /// </summary>
    Func<IEnumerator> saveUserDataFunc;

    #region Unity
    public void Awake()
    {
        #region Coroutine Init
        // Assigned before Initialize so that SaveUserData always has a method name to use.
        saveUserDataFunc = SaveUserDataCoroutine;
        #endregion

        Initialize();
    }

    public void OnDestroy()
    {
    }

    void Update()
    {
    }
    #endregion

    #region Initialize
    /// <summary>
    /// Order matters: user data is checked against the mission tables, so they load first; reward
    /// keys are checked against passive data, so that loads before CheckDataValidation. Both
    /// builders return early once built, so a repeat call reloads only the user data. On the first
    /// run unlockedPassiveKeyList is still empty, so CheckPassive only resets the static values.
    /// </summary>
    public void Initialize()
    {
        CreateAllStageMissionData();
        LoadUserMissionData();

        CreatePassiveData();

        CheckDataValidation();

        CheckPassive();
    }

    public void Reset(bool whenAppLaunch)
    {
        // Computed first because this call also refills unlockedPassiveKeyList, which CheckPassive
        // reads below.
        processingMissionKeyList = GetNextProcessingMissionList(GameModeManager.Instance.CurrentGameMode);
        // Creates progress records for newly listed missions that the player has never started.
        UpdateProcessingUserMissionDataList();
        // Runs after processingMissionKeyList is replaced, because it reads that list.
        SetProcessingConditionKeyHashSet(GameModeManager.Instance.CurrentGameMode);

        // 진행 중이던 미션 값 0으로 리셋
        foreach (KeyValuePair<string, UserMissionData> item in userMissionDataDict)
        {
            UserMissionData userMissionData = item.Value;

            if (!userMissionData.complete)
            {
                // Uses the saved stageIndex as the EGameMode value to find the mission's
                // definition.
                MissionData missionData = GetMissionData((EGameMode)userMissionData.stageIndex, userMissionData.key);
                // Missions whose condition type contains "one_game" must be finished within a
                // single game, so their partial count goes back to 0; counts for other missions
                // carry over between games.
                if (missionData.ConditionType.Contains("one_game"))
                {
                    userMissionData.value = 0;
                }
            }
        }

        // 패시브
        completePassiveConditionKeyHashSet.Clear();
        PassiveData.ResetValues();
        CheckPassive();

        // Deferred save; several calls in one frame lead to a single write.
        SaveUserData();
    }

    /// <summary>
    /// Walks every mode from Stage_00 up to but not including Count; a mode is skipped only when
    /// CreateMissionData returns null.
    /// </summary>
    void CreateAllStageMissionData()
    {
        if (stageMissionDataDic != null)
            return;

        stageMissionDataDic = new Dictionary<EGameMode, StageMissionData>();
        for (EGameMode mode = EGameMode.Stage_00; mode < EGameMode.Count; ++mode)
        {
            StageMissionData stageMissionData = CreateMissionData(mode);
            if (stageMissionData != null)
            {
                stageMissionDataDic.Add(mode, stageMissionData);
            }
        }
    }

    /// <summary>
    /// Loads saved progress, or an empty dictionary when nothing is stored. It then drops saved
    /// entries whose key appears in no mode's mission table. It also marks an entry complete if its
    /// saved count already reaches the current target; for example, a saved value of 5 against a
    /// target of 5 becomes complete. The result is written back at once.
    /// </summary>
    void LoadUserMissionData()
    {
        // 저장된 유저 미션 데이터 불러오기
        userMissionDataDict = Utility.loadValue<Dictionary<string, UserMissionData>>(USER_MISSION_DATA_FILE);
        if (userMissionDataDict == null)
        {
            userMissionDataDict = new Dictionary<string, UserMissionData>();
        }

        // Keys are gathered first and removed after the loop, because removing while enumerating
        // Values would throw.
        List<string> removingKeys = new List<string>();
        // v_1.0.0 이전의 유저 데이터를 유지하기 위해서 v_1.1.0에 없는 키가 있으면 삭제한다.
        foreach (UserMissionData userMissionData in userMissionDataDict.Values)
        {
            // 유저 미션 데이터 유효성 체크
            bool bHasMissionData = false;
            // The first mode whose table contains the key decides the target, and the search stops
            // there.
            foreach (StageMissionData stageMissionData in stageMissionDataDic.Values)
            {
                if (stageMissionData.missionDataDict.ContainsKey(userMissionData.key))
                {
                    bHasMissionData = true;
                    MissionData missionData = stageMissionData.missionDataDict[userMissionData.key];
                    if (userMissionData.value >= missionData.Value && !userMissionData.complete)
                    {
                        userMissionData.complete = true;
                    }
                    break;
                }
            }
            if (!bHasMissionData)
            {
                removingKeys.Add(userMissionData.key);
            }
        }

        foreach (string removingKey in removingKeys)
        {
            userMissionDataDict.Remove(removingKey);
        }

        SaveUserDataImmediate();
    }

    /// <summary>
    /// Reads one mode's CSV; for example, mode 3 with format D2 gives "CSV/rawMissionData_Stage03".
    /// The list keeps every row, including repeated keys, while the dictionary keeps only the first
    /// row for each key.
    /// </summary>
    StageMissionData CreateMissionData(EGameMode mode)
    {
        string path = string.Format("CSV/rawMissionData_Stage{0:D2}", ((int)mode));
        List<MissionData> missionDataList = CSVReader.Read<MissionData>(path);

        Dictionary<string, MissionData> missionDataDict = new Dictionary<string, MissionData>();
        foreach (MissionData missionData in missionDataList)
        {
            if (!missionDataDict.ContainsKey(missionData.Key))
            {
                missionDataDict.Add(missionData.Key, missionData);
            }
        }

        StageMissionData stageMissionData = new StageMissionData();
        {
            stageMissionData.missionDataList = missionDataList;
            stageMissionData.missionDataDict = missionDataDict;
        }

        return stageMissionData;
    }

    /// <summary>
    /// Built once; the early return keeps repeat calls from rebuilding the three structures below.
    /// In a single pass, each CSV row goes into the key lookup, its type group and the condition
    /// key list.
    /// </summary>
    void CreatePassiveData()
    {
        if (passiveDataList != null)
            return;

        passiveDataList = CSVReader.Read<PassiveData>("CSV/rawPassiveData");

        passiveDataDict = new Dictionary<string, PassiveData>();
        passiveDataDictByType = new Dictionary<string, List<PassiveData>>();
        passiveConditionKeyList = new List<string>();

        foreach (PassiveData item in passiveDataList)
        {
            if (!passiveDataDict.ContainsKey(item.Key))
            {
                passiveDataDict.Add(item.Key, item);
            }

            // The first row of a type creates that type's list, and later rows append to it, which
            // keeps CSV order inside each type.
            if (!passiveDataDictByType.ContainsKey(item.Type))
            {
                List<PassiveData> passiveDataListByType = new List<PassiveData>();
                passiveDataDictByType.Add(item.Type, passiveDataListByType);
                passiveDataListByType.Add(item);
            }
            else
            {
                List<PassiveData> passiveDataListByType = passiveDataDictByType[item.Type];
                passiveDataListByType.Add(item);
            }

            string conditionKey = item.ConditionKey;
            // The Contains check keeps the list free of duplicates; empty condition keys are never
            // added.
            if (!string.IsNullOrEmpty(conditionKey) && !passiveConditionKeyList.Contains(conditionKey))
            {
                passiveConditionKeyList.Add(conditionKey);
            }
        }
    }

    /// <summary>
    /// Only logs reward keys that have no matching passive; nothing is removed, and such rewards
    /// are later skipped by the lookups in CheckPassive.
    /// </summary>
    void CheckDataValidation()
    {
        foreach (StageMissionData stageMissionData in stageMissionDataDic.Values)
        {
            foreach (MissionData missionData in stageMissionData.missionDataList)
            {
                if (!string.IsNullOrEmpty(missionData.RewardKey) && !passiveDataDict.ContainsKey(missionData.RewardKey))
                {
                    Debug.LogError(string.Format("미션 데이터의 보상 키 값이 페시브 데이터에 존재하지 않음 {0}", missionData.RewardKey));
                }
            }
        }
    }
    #endregion

    #region Mission Data
    /// <summary>
    /// Indexing the dictionary throws KeyNotFoundException for a mode that has no table.
    /// </summary>
    public List<MissionData> GetAllMissionDataList(EGameMode mode)
    {
        return stageMissionDataDic[mode].missionDataList;
    }

    /// <summary>
    /// Returns the current list object; because the field is later replaced rather than edited, a
    /// caller holding this reference keeps the old contents.
    /// </summary>
    public List<string> GetProcessingMissionKeyList()
    {
        return processingMissionKeyList;
    }

    /// <summary>
    /// Rebuilds the list from scratch in the order of processingMissionKeyList. A key with no saved
    /// record gets a new zeroed record, filled from the current mode's definition and registered in
    /// userMissionDataDict so that it is saved.
    /// </summary>
    void UpdateProcessingUserMissionDataList()
    {
        processingUserMissionDataList.Clear();
        foreach (string key in processingMissionKeyList)
        {
            if (userMissionDataDict.ContainsKey(key))
            {
                processingUserMissionDataList.Add(userMissionDataDict[key]);
            }
            else
            {
                UserMissionData userMissionData = new UserMissionData();
                userMissionDataDict.Add(key, userMissionData);
                processingUserMissionDataList.Add(userMissionData);

                MissionData missionData = GetMissionData(GameModeManager.Instance.CurrentGameMode, key);
                userMissionData.stageIndex = missionData.StageIndex;
                userMissionData.missionIndex = missionData.Index;
                userMissionData.key = key;

                userMissionData.value = 0;
                userMissionData.complete = false;
            }
        }
    }

    /// <summary>
    /// Returns null when the mode has no table or the key is not in it.
    /// </summary>
    public MissionData GetMissionData(EGameMode mode, string key)
    {
        if (!stageMissionDataDic.ContainsKey(mode))
            return null;

        if (stageMissionDataDic[mode].missionDataDict.ContainsKey(key))
        {
            return stageMissionDataDic[mode].missionDataDict[key];
        }

        return null;
    }

    public UserMissionData GetUserMissionData(string key)
    {
        if (userMissionDataDict.ContainsKey(key))
        {
            return userMissionDataDict[key];
        }

        return null;
    }

    public Dictionary<string, UserMissionData> GetAllUserMissionData()
    {
        return userMissionDataDict;
    }

    /// <summary>
    /// Adds one to the mission's count and returns the record. A key with no record gets a new one
    /// that starts at 1, because this call is its first hit; only key, value and complete are set
    /// on it. During the tutorial nothing is recorded and null is returned.
    /// </summary>
    UserMissionData UpdateUserMissionData(string key)
    {
        // 튜토리얼 중에는 미션 데이터에 기록하지 않는다.
        if (TutorialManager.Instance.tutorialMode)
            return null;

        UserMissionData userMissionData;
        if (userMissionDataDict.ContainsKey(key))
        {
            userMissionData = userMissionDataDict[key];
            userMissionData.value++;
            return userMissionData;
        }

        userMissionData = new UserMissionData();
        userMissionDataDict.Add(key, userMissionData);
        userMissionData.key = key;

        userMissionData.value = 1;
        userMissionData.complete = false;

        return userMissionData;
    }

    /// <summary>
    /// Scans the mode's missions from the end and deletes only the first progress record it finds,
    /// then rebuilds the processing state, queues a save and returns. Each call therefore undoes
    /// the last-listed mission that has progress.
    /// </summary>
    void ForceRemoveUserMissionData(EGameMode mode)
    {
        for (int i = stageMissionDataDic[mode].missionDataList.Count - 1; i >= 0; --i)
        {
            MissionData missionData = stageMissionDataDic[mode].missionDataList[i];

            if (userMissionDataDict.ContainsKey(missionData.Key))
            {
                userMissionDataDict.Remove(missionData.Key);

                SetProcessingConditionKeyHashSet(mode);
                UpdateProcessingUserMissionDataList();

                processingMissionKeyList = GetNextProcessingMissionList(mode);

                SaveUserData();

                return;
            }
        }
    }

    /// <summary>
    /// Walks the mode's missions in order and sets each one's count to its target. A mission that
    /// is already complete has its count overwritten, and the loop goes on. The first mission that
    /// is not yet complete is marked complete, announced, and ends the call, so each call completes
    /// at most one mission.
    /// </summary>
    void ForceCompleteUserMissionData(EGameMode mode)
    {
        for (int i = 0; i < stageMissionDataDic[mode].missionDataList.Count; ++i)
        {
            MissionData missionData = stageMissionDataDic[mode].missionDataList[i];

            UserMissionData userMissionData = UpdateUserMissionData(missionData.Key);
            userMissionData.value = missionData.Value;

            if (userMissionData.value >= missionData.Value && !userMissionData.complete)
            {
                userMissionData.complete = true;

                Dictionary<string, object> dicData = new Dictionary<string, object>();
                dicData.Add("missionData", missionData);
                dicData.Add("userMissionData", userMissionData);

                // The notification is skipped when no NotificationCenter instance exists.
                if (NotificationCenter.Instance != null)
                    NotificationCenter.Instance.PostNotification(Message.MissionManager_Clear_Mission, dicData);

                SetProcessingConditionKeyHashSet(mode);
                UpdateProcessingUserMissionDataList();

                processingMissionKeyList = GetNextProcessingMissionList(mode);

                return;
            }
        }
    }

    /// <summary>
    /// Builds the next in-progress list for the given mode: the first three incomplete missions in
    /// CSV order. For example, with [m1 done, m2, m3, m4, m5] it returns [m2, m3, m4]. As a side
    /// effect it clears and refills completeMissionKeyList and unlockedPassiveKeyList. For each
    /// completed mission whose reward passive has a condition key not yet met, it also posts a
    /// passive notification and resets game life.
    /// </summary>
    List<string> GetNextProcessingMissionList(EGameMode mode)
    {
        List<string> processingKeys = new List<string>();

        completeMissionKeyList.Clear();
        unlockedPassiveKeyList.Clear();

        foreach (KeyValuePair<EGameMode, StageMissionData> item in stageMissionDataDic)
        {
            EGameMode currentMode = item.Key;
            StageMissionData stageMissionData = item.Value;

            if (currentMode == mode)
            {
                for (int i = 0; i < stageMissionData.missionDataList.Count; ++i)
                {
                    MissionData missionData = stageMissionData.missionDataList[i];

                    if (!IsComplete(missionData.Key))
                    {
                        // The three-mission cap; the Contains check also guards against repeated
                        // keys within the same CSV.
                        if (processingKeys.Count < 3 && !processingKeys.Contains(missionData.Key))
                        {
                            processingKeys.Add(missionData.Key);
                        }
                    }
                    else
                    {
                        // A key that repeats in the CSV would otherwise add its reward twice.
                        if (completeMissionKeyList.Contains(missionData.Key))
                            continue;

                        completeMissionKeyList.Add(missionData.Key);

                        if (!string.IsNullOrEmpty(missionData.RewardKey))
                        {
                            unlockedPassiveKeyList.Add(missionData.RewardKey);

                            if (passiveDataDict.ContainsKey(missionData.RewardKey))
                            {
                                PassiveData passiveData = passiveDataDict[missionData.RewardKey];
                                string conditionKey = passiveData.ConditionKey;

                                if (!string.IsNullOrEmpty(conditionKey) && !completePassiveConditionKeyHashSet.Contains(conditionKey))
                                {
                                    // Posted for each such reward found, so one call can post
                                    // several times.
                                    SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.MissionManager_CheckPassive);

                                    // 게임 라이프 다시 셋팅
                                    SceneSingleton<GameManager>.Instance.UpdateGameLife(ZombieManager.Instance.GetZombieCountInCage());
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Missions of other modes never become in-progress here; only their completed
                // rewards count toward unlocked passives.
                for (int i = 0; i < stageMissionData.missionDataList.Count; ++i)
                {
                    MissionData missionData = stageMissionData.missionDataList[i];

                    if (IsComplete(missionData.Key))
                    {
                        if (!string.IsNullOrEmpty(missionData.RewardKey))
                        {
                            unlockedPassiveKeyList.Add(missionData.RewardKey);

                            if (passiveDataDict.ContainsKey(missionData.RewardKey))
                            {
                                PassiveData passiveData = passiveDataDict[missionData.RewardKey];
                                string conditionKey = passiveData.ConditionKey;

                                if (!string.IsNullOrEmpty(conditionKey) && !completePassiveConditionKeyHashSet.Contains(conditionKey))
                                {
                                    SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.MissionManager_CheckPassive);

                                    // 게임 라이프 다시 셋팅
                                    SceneSingleton<GameManager>.Instance.UpdateGameLife(ZombieManager.Instance.GetZombieCountInCage());
                                }
                            }
                        }
                    }
                }
            }
        }

        return processingKeys;
    }

    /// <summary>
    /// Collects the condition keys of the current processingMissionKeyList, so it must run after
    /// that list is replaced. Keys missing from the mode's table are skipped, and each condition
    /// key appears once.
    /// </summary>
    void SetProcessingConditionKeyHashSet(EGameMode mode)
    {
        if (processingConditionKeyHashSet == null)
            processingConditionKeyHashSet = new HashSet<string>();

        processingConditionKeyHashSet.Clear();
        foreach (string processingKey in processingMissionKeyList)
        {
            if (stageMissionDataDic[mode].missionDataDict.ContainsKey(processingKey))
            {
                MissionData missionData = stageMissionDataDic[mode].missionDataDict[processingKey];
                string conditionKey = missionData.ConditionKey;

                if (!processingConditionKeyHashSet.Contains(conditionKey))
                {
                    processingConditionKeyHashSet.Add(conditionKey);
                    Debug.Log(conditionKey);
                }
            }
        }
    }
    #endregion

    #region Check
    /// <summary>
    /// A mission with no progress record counts as not complete.
    /// </summary>
    public bool IsComplete(string key)
    {
        if (userMissionDataDict.ContainsKey(key))
        {
            UserMissionData userMissionData = userMissionDataDict[key];
            return userMissionData.complete;
        }

        return false;
    }

    /// <summary>
    /// Handles numeric events. The key is "{condition0}_{condition1}", and it is only checked when
    /// condition1 equals one of the two comparison constants; any other condition1 does nothing. A
    /// mission's count rises only when conditionValue passes that mission's own threshold.
    /// </summary>
    public void Check(string condition0, string condition1, int conditionValue)
    {
        // 튜토리얼 진행 중에는 미션 시스템 사용하지 않도록 한다.
        if (TutorialManager.Instance.tutorialMode)
            return;

        bool bIsComplete = false;
        string doubleConditionKey = string.Format("{0}_{1}", condition0, condition1);

        if (condition1.Equals(MissionData.EQUAL_OR_GREATER_THEN))
        {
            bIsComplete = CheckInProcessingMissions(GameModeManager.Instance.CurrentGameMode, doubleConditionKey, conditionValue, CheckEqualOrGreaterThen);
        }
        else if (condition1.Equals(MissionData.EQUAL_OR_LESS_THEN))
        {
            bIsComplete = CheckInProcessingMissions(GameModeManager.Instance.CurrentGameMode, doubleConditionKey, conditionValue, CheckEqualOrLessThen);
        }

        if (bIsComplete)
        {
            // Computed before processingMissionKeyList is overwritten, so the comparison below can
            // find keys that are new and post a New_Mission notice for each one.
            List<string> newKeys = GetNextProcessingMissionList(GameModeManager.Instance.CurrentGameMode);
            Debug.LogWarning("newProcessingKey");
            foreach (string key in newKeys)
            {
                if (!processingMissionKeyList.Contains(key))
                {
                    Dictionary<string, object> dicData = new Dictionary<string, object>();
                    MissionData _missionData = GetMissionData(GameModeManager.Instance.CurrentGameMode, key);
                    dicData.Add("missionData", _missionData);

                    SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.MissionManager_New_Mission, dicData);
                }
            }

            // The new list must be in place before the two rebuild calls below, which read it.
            processingMissionKeyList = newKeys;

            SetProcessingConditionKeyHashSet(GameModeManager.Instance.CurrentGameMode);
            UpdateProcessingUserMissionDataList();

            // GetNextProcessingMissionList has just refilled unlockedPassiveKeyList, so passives
            // are recalculated from the new completions.
            CheckPassive();

            SaveUserData();
        }
    }

    /// <summary>
    /// Handles text events by trying three keys, from least to most specific. For example, ("kill",
    /// "zombie", "gold") tries "kill", "kill_zombie" and "kill_zombie_gold", so missions defined at
    /// any of those levels advance from one event. The |= operator does not short-circuit, so all
    /// three checks run even after the first one succeeds.
    /// </summary>
    public void Check(string condition0, string condition1, string conditionValue)
    {
        // 튜토리얼 진행 중에는 미션 시스템 사용하지 않도록 한다.
        if (TutorialManager.Instance.tutorialMode)
            return;

        bool bIsComplete = false;
        string conditionKey = string.Format("{0}", condition0);
        string doubleConditionKey = string.Format("{0}_{1}", condition0, condition1);
        string tripleConditionKey = string.Format("{0}_{1}_{2}", condition0, condition1, conditionValue);

        bIsComplete |= CheckInProcessingMissions(GameModeManager.Instance.CurrentGameMode, conditionKey);
        bIsComplete |= CheckInProcessingMissions(GameModeManager.Instance.CurrentGameMode, doubleConditionKey);
        bIsComplete |= CheckInProcessingMissions(GameModeManager.Instance.CurrentGameMode, tripleConditionKey);

        if (bIsComplete)
        {
            List<string> newKeys = GetNextProcessingMissionList(GameModeManager.Instance.CurrentGameMode);
            Debug.LogWarning("newProcessingKey");
            foreach (string key in newKeys)
            {
                if (!processingMissionKeyList.Contains(key))
                {
                    Dictionary<string, object> dicData = new Dictionary<string, object>();
                    MissionData _missionData = GetMissionData(GameModeManager.Instance.CurrentGameMode, key);
                    dicData.Add("missionData", _missionData);

                    SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.MissionManager_New_Mission, dicData);
                }
            }

            processingMissionKeyList = newKeys;

            SetProcessingConditionKeyHashSet(GameModeManager.Instance.CurrentGameMode);
            UpdateProcessingUserMissionDataList();

            CheckPassive();

            SaveUserData();
        }
    }

    /// <summary>
    /// Skips at once when no in-progress mission uses this key. Otherwise each in-progress mission
    /// with exactly this key gains one count, and the mission completes when its count reaches
    /// Value. The dictionary indexer expects every in-progress key to belong to this mode's table.
    /// </summary>
    bool CheckInProcessingMissions(EGameMode mode, string conditionKey)
    {
        if (!processingConditionKeyHashSet.Contains(conditionKey))
            return false;

        bool bIsComplete = false;
        for (int i = 0; i < processingMissionKeyList.Count; ++i)
        {
            string key = processingMissionKeyList[i];

            MissionData missionData = stageMissionDataDic[mode].missionDataDict[key];

            if (missionData.ConditionKey != conditionKey)
                continue;

            UserMissionData userMissionData = UpdateUserMissionData(key);
            if (userMissionData.value >= missionData.Value && !userMissionData.complete)
            {
                userMissionData.complete = true;

                bIsComplete = true;

                Dictionary<string, object> dicData = new Dictionary<string, object>();
                dicData.Add("missionData", missionData);
                dicData.Add("userMissionData", userMissionData);

                SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.MissionManager_Clear_Mission, dicData);
            }
        }

        return bIsComplete;
    }

    /// <summary>
    /// Passes every in-progress mission to the comparison delegate, which filters by key itself;
    /// the |= operator lets every mission be evaluated even after one completes.
    /// </summary>
    bool CheckInProcessingMissions(EGameMode mode, string conditionKey, int value, CheckMissionDelegate checkDelegate)
    {
        if (!processingConditionKeyHashSet.Contains(conditionKey))
            return false;

        bool bIsComplete = false;
        for (int i = 0; i < processingMissionKeyList.Count; ++i)
        {
            string key = processingMissionKeyList[i];

            MissionData missionData = stageMissionDataDic[mode].missionDataDict[key];
            bIsComplete |= checkDelegate(conditionKey, value, missionData);
        }

        return bIsComplete;
    }

    /// <summary>
    /// Counts the event only when the reported value is at least the mission's ConditionValueInt.
    /// For example, with a threshold of 50 and a Value of 3, three reports of 50 or more complete
    /// the mission, while a report of 49 is ignored. It returns true only on the call that
    /// completes the mission.
    /// </summary>
    bool CheckEqualOrGreaterThen(string conditionKey, int value, MissionData missionData)
    {
        if (missionData.ConditionKey != conditionKey)
            return false;

        if (value < missionData.ConditionValueInt)
            return false;

        string key = missionData.Key;
        UserMissionData userMissionData = UpdateUserMissionData(key);
        if (userMissionData.value >= missionData.Value && !userMissionData.complete)
        {
            userMissionData.complete = true;

            Dictionary<string, object> dicData = new Dictionary<string, object>();
            dicData.Add("missionData", missionData);
            dicData.Add("userMissionData", userMissionData);

            SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.MissionManager_Clear_Mission, dicData);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Mirror of the check above: the event counts only when the value is at most the threshold.
    /// With a threshold of 10, a report of 8 counts and a report of 12 is ignored.
    /// </summary>
    bool CheckEqualOrLessThen(string conditionKey, int value, MissionData missionData)
    {
        if (missionData.ConditionKey != conditionKey)
            return false;

        if (value > missionData.ConditionValueInt)
            return false;

        string key = missionData.Key;
        UserMissionData userMissionData = UpdateUserMissionData(key);
        if (userMissionData.value >= missionData.Value && !userMissionData.complete)
        {
            userMissionData.complete = true;

            Dictionary<string, object> dicData = new Dictionary<string, object>();
            dicData.Add("missionData", missionData);
            dicData.Add("userMissionData", userMissionData);

            SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.MissionManager_Clear_Mission, dicData);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Records "{condition1}_{condition2}" as met only if some passive uses that key and it is not
    /// already recorded, then recalculates passives. A repeated call with the same pair does
    /// nothing.
    /// </summary>
    public void AddPassiveConditionKey(string condition1, string condition2)
    {
        string conditionKey = string.Format("{0}_{1}", condition1, condition2);

        if (passiveConditionKeyList.Contains(conditionKey) && !completePassiveConditionKeyHashSet.Contains(conditionKey))
        {
            completePassiveConditionKeyHashSet.Add(conditionKey);

            CheckPassive();
        }
    }
    #endregion

    #region Passive
    /// <summary>
    /// Resets the static values, then applies each unlocked reward found in the passive table.
    /// Types written with += add up; for example, two slow_time rewards of 0.5 add 1.0 to the reset
    /// value. Types that assign instead keep whichever matching reward comes last in the list.
    /// unlock_slow and unlock_splash also need their condition key to have been met since the last
    /// Reset.
    /// </summary>
    public void CheckPassive()
    {
        PassiveData.ResetValues();

        foreach (string unlockedPassiveKey in unlockedPassiveKeyList)
        {
            PassiveData passiveData = GetPassiveData(unlockedPassiveKey);

            if (passiveData == null)
                continue;

            if (passiveData.Type == "unlock_slow")
            {
                if (completePassiveConditionKeyHashSet.Contains(passiveData.ConditionKey))
                {
                    PassiveData.SLOW_ENABLED = true;
                }
            }
            else if (passiveData.Type == "unlock_splash")
            {
                if (completePassiveConditionKeyHashSet.Contains(passiveData.ConditionKey))
                {
                    PassiveData.SPLASH_ENABLED = true;
                }
            }
            else if (passiveData.Type == "slow_time")
            {
                PassiveData.SLOW_TIME += passiveData.Value;
            }
            else if (passiveData.Type == "slow_rate")
            {
                PassiveData.SLOW_Rate += passiveData.Value;
            }
            else if (passiveData.Type == "splash_range")
            {
                PassiveData.SPLASH_RAGNE = passiveData.Value;
            }
            else if (passiveData.Type == "zombie_cage_hp")
            {
                // Max game life is reset once for each zombie_cage_hp reward, right after its hit
                // points are added.
                PassiveData.ZOMBIE_CAGE_HP += (int)passiveData.Value;

                SceneSingleton<GameManager>.Instance.ResetMaxGameLife();
            }
            else if (passiveData.Type == "start_coin")
            {
                PassiveData.START_COIN += (int)passiveData.Value;
            }
            else if (passiveData.Type == "gold_zombie_chance")
            {
                PassiveData.GOLD_ZOMBIE_CHANCE = (int)passiveData.Value;
            }
            else if (passiveData.Type == "gold_zombie_coin")
            {
                PassiveData.GOLD_ZOMBIE_COIN = (int)passiveData.Value;
            }
            else if (passiveData.Type == "attack_speed")
            {
                PassiveData.ATTACK_SPEED += passiveData.Value;
            }
            else if (passiveData.Type == "attack_range")
            {
                PassiveData.ATTACK_RANGE += passiveData.Value;
            }
            else if (passiveData.Type == "critical_chance")
            {
                PassiveData.CRITICAL_CHANCE += passiveData.Value;
            }
            else if (passiveData.Type == "combo_coin")
            {
                PassiveData.COMBO_COIN = (int)passiveData.Value;
            }
            else if (passiveData.Type == "unlock_stage")
            {
                // The float Value is truncated to a mode index, for example 2.0 becomes mode 2;
                // out-of-range values and modes already unlocked are not queued.
                EGameMode mode = (EGameMode)(int)passiveData.Value;

                if (mode < EGameMode.Count && !SceneSingleton<UserDataTrackingManager>.Instance.IsUnlockMode(mode))
                {
                    SceneSingleton<UserDataTrackingManager>.Instance.AddUnlockWaitingMode(mode);
                }
            }
        }

        // Skipped when no NotificationCenter instance exists.
        if (NotificationCenter.Instance)
            NotificationCenter.Instance.PostNotification(Message.MissionManager_CheckPassive);
    }

    /// <summary>
    /// Returns count divided by target with no clamp, for example 3 of 4 gives 0.75, and returns 0
    /// when the mission has no record. The indexers throw if the mode or key is unknown.
    /// </summary>
    public float GetProgress(EGameMode mode, string key)
    {
        MissionData missionData = stageMissionDataDic[mode].missionDataDict[key];

        if (userMissionDataDict.ContainsKey(key))
        {
            UserMissionData userMissionData = userMissionDataDict[key];

            return (float)userMissionData.value / (float)missionData.Value;
        }

        return 0.0f;
    }

    /// <summary>
    /// Returns the live list for the type, or null for an unknown type.
    /// </summary>
    public List<PassiveData> GetPassiveDataListByType(string type)
    {
        if (passiveDataDictByType.ContainsKey(type))
            return passiveDataDictByType[type];

        return null;
    }

    /// <summary>
    /// Returns null for an unknown key.
    /// </summary>
    public PassiveData GetPassiveData(string key)
    {
        if (passiveDataDict.ContainsKey(key))
            return passiveDataDict[key];

        return null;
    }

    /// <summary>
    /// Returns the entry just before the given passive in its type's CSV order, which is its
    /// previous level. For example, with [p1, p2, p3], p3 gives p2, and p1 or an unknown key gives
    /// null. The loop starts at 1 so that i - 1 stays in range, and matching compares object
    /// references.
    /// </summary>
    public PassiveData GetLastPassiveData(string key)
    {
        if (!passiveDataDict.ContainsKey(key))
            return null;

        PassiveData lastPassiveData = null;
        PassiveData passiveData = passiveDataDict[key];
        List<PassiveData> passiveDataListByType = GetPassiveDataListByType(passiveData.Type);
        for (int i = 1; i < passiveDataListByType.Count; ++i)
        {
            if (passiveData == passiveDataListByType[i])
            {
                lastPassiveData = passiveDataListByType[i - 1];
            }
        }

        return lastPassiveData;
    }
    #endregion

    #region Data Write & Read
    /// <summary>
    /// Stopping by name before starting means calls made in the same frame lead to one write on the
    /// next frame instead of one write each.
    /// </summary>
    void SaveUserData()
    {
        StopCoroutine(saveUserDataFunc.Method.Name);
        StartCoroutine(saveUserDataFunc.Method.Name);
    }

    /// <summary>
    /// Writes at once; LoadUserMissionData uses it to store the cleaned data straight away.
    /// </summary>
    public void SaveUserDataImmediate()
    {
        Utility.saveValue(USER_MISSION_DATA_FILE, userMissionDataDict);
    }

    IEnumerator SaveUserDataCoroutine()
    {
        // Waits one frame so that changes made later in the same frame are included in the write.
        yield return null;
        Utility.saveValue(USER_MISSION_DATA_FILE, userMissionDataDict);
    }
    #endregion

    #region Delegate
    /// <summary>
    /// Shared signature of the two comparison checks, which lets one loop in
    /// CheckInProcessingMissions serve both.
    /// </summary>
    private delegate bool CheckMissionDelegate(string conditionKey, int value, MissionData missionData);
    #endregion
}

/// <summary>
/// Holds a mission key together with a flag that marks whether the mission is new.
/// </summary>
public class UpdatedMissionKeyData
{
    public string missionKey;
    public bool isNewMission;

    public UpdatedMissionKeyData(string missionKey, bool isNewMission)
    {
        this.missionKey = missionKey;
        this.isNewMission = isNewMission;
    }
}
