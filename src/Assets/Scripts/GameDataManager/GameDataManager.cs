/*
 * Loads the game's tables in Awake, from CSV files read through CSVReader.Read and from per-stage
 * wave ScriptableObjects under Resources, and serves them by key. Each keyed table keeps the first
 * row seen for a key and drops later duplicates. The tower, zombie, collection and wave lists
 * handed out by the list getters keep every row. Skill tables other than attack range are padded
 * by linear extrapolation, so their levels run far past the CSV. Wave lookups wrap past the end of
 * a stage and record the wrap count on the returned wave.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameDataManager : Singleton<GameDataManager>
{
    /// <summary>
    /// Every row of the tower CSV, duplicates included, returned as is by GetAllTowerDataList.
    /// </summary>
    private List<TowerData> towerDataList = new List<TowerData>();
    /// <summary>
    /// Keyed by TowerData.Value, not by an index; the first row with a given Value wins.
    /// </summary>
    private Dictionary<int, TowerData> towerDataDict = new Dictionary<int, TowerData>();

    private List<ZombieData> zombieDataList = new List<ZombieData>();
    /// <summary>
    /// Keyed by ZombieData.Index; the first row with a given Index wins.
    /// </summary>
    private Dictionary<int, ZombieData> zombieDataDict = new Dictionary<int, ZombieData>();

    /// <summary>
    /// Collection rows are kept exactly as read, with no keying or duplicate check.
    /// </summary>
    private List<ZombieCollectionData> zombieCollectionDataList = new List<ZombieCollectionData>();

    /// <summary>
    /// Keyed by ZombieWaveConfigData.Index but queried with the integer value of an EGameMode, so
    /// config indices must match the game mode values.
    /// </summary>
    private Dictionary<int, ZombieWaveConfigData> stageZombieWaveConfigDataDict = new Dictionary<int, ZombieWaveConfigData>();
    /// <summary>
    /// After loading, this holds the waves of stages 1 to 4 in stage order; it is only a flat view,
    /// and lookups go through stageZombieWaveDataDict.
    /// </summary>
    private List<ZombieWaveData> zombieWaveDataList = new List<ZombieWaveData>();
    /// <summary>
    /// The outer key is the stage number 1 to 4, fixed in the loader; the inner key is the wave
    /// Index within that stage.
    /// </summary>
    private Dictionary<int, Dictionary<int, ZombieWaveData>> stageZombieWaveDataDict = new Dictionary<int, Dictionary<int, ZombieWaveData>>();

    /// <summary>
    /// Gold waves come from CSV rather than ScriptableObjects and are drawn at random.
    /// </summary>
    private List<ZombieWaveData> goldZombieWaveDataList = new List<ZombieWaveData>();

    /// <summary>
    /// The four padded skill tables, each keyed by SkillData.Level.
    /// </summary>
    private Dictionary<int, SkillData> towerDamageSkillDataDict = new Dictionary<int, SkillData>();
    private Dictionary<int, SkillData> criticalHitSkillDataDict = new Dictionary<int, SkillData>();
    private Dictionary<int, SkillData> repairWallSkillDataDict = new Dictionary<int, SkillData>();
    private Dictionary<int, SkillData> clearZombieSkillDataDict = new Dictionary<int, SkillData>();

    /// <summary>
    /// Keyed by Level like the skill tables but never padded, so only levels present in the CSV
    /// exist.
    /// </summary>
    private Dictionary<int, SkillData> attackRangeDataDict = new Dictionary<int, SkillData>();

    /// <summary>
    /// Keyed by IapData.Sku.
    /// </summary>
    private Dictionary<string, IapData> iapDataDict = new Dictionary<string, IapData>();

    /// <summary>
    /// Keyed by StageData.StageIndex.
    /// </summary>
    private Dictionary<int, StageData> stageDataDict = new Dictionary<int, StageData>();

    private void Awake()
    {
        Config.Init();
        LoadTowerDataFromCSV();
        LoadZombieWaveDataFromCSV();
        LoadZombieDataFromCSV();
        LoadSkillDataFromCSV();
        LoadIapDataFromCSV();
        LoadStageDataFromCSV();

        // Achievement tables are loaded by their own manager, after all of this class's tables.
        Singleton<AchievementExManager>.Instance.LoadAchievementDataFromCSV();

        var iapHelper = IAPHelper.Instance;
    }

    private void LoadTowerDataFromCSV()
    {
        towerDataList = CSVReader.Read<TowerData>("CSV/rawTowerData");

        for (int i = 0; i < towerDataList.Count; i++)
        {
            TowerData towerData = towerDataList[i];

            // The ContainsKey guard lets the first row with a given Value win instead of Add
            // throwing ArgumentException on a duplicate key.
            if (!towerDataDict.ContainsKey(towerData.Value))
            {
                towerDataDict.Add(towerData.Value, towerData);
            }
        }
    }

    private void LoadZombieDataFromCSV()
    {
        zombieDataList = CSVReader.Read<ZombieData>("CSV/rawZombieData");

        for (int i = 0; i < zombieDataList.Count; i++)
        {
            ZombieData zombieData = zombieDataList[i];

            if (!zombieDataDict.ContainsKey(zombieData.Index))
            {
                zombieDataDict.Add(zombieData.Index, zombieData);
            }
        }

        // The collection list is stored without keying, so GetAllZombieDataCollectionList returns
        // it whole.
        zombieCollectionDataList = CSVReader.Read<ZombieCollectionData>("CSV/rawZombieCollectionData");
    }

    private void LoadZombieWaveDataFromCSV()
    {
        // Only the dictionary built from these rows outlives this method.
        List<ZombieWaveConfigData> configData = CSVReader.Read<ZombieWaveConfigData>("CSV/rawZombieWaveConfig");

        for (int i = 0; i < configData.Count; i++)
        {
            ZombieWaveConfigData zombieWaveConfigData = configData[i];

            if (!stageZombieWaveConfigDataDict.ContainsKey(zombieWaveConfigData.Index))
            {
                stageZombieWaveConfigDataDict.Add(zombieWaveConfigData.Index, zombieWaveConfigData);
            }
        }

        goldZombieWaveDataList = CSVReader.Read<ZombieWaveData>("CSV/rawGoldZombieWave");

        // A missing asset makes Resources.Load return null, so reading .list throws
        // NullReferenceException and stops Awake before the later loaders run.
        SOZombieWaveData stage1Data = Resources.Load<SOZombieWaveData>("ScriptableObjects/ZombieWaveDataScriptableObject_Stage01");
        // Stage 1's list is held in the field here and joined with the other stages at the end of
        // the method.
        zombieWaveDataList = stage1Data.list;

        Dictionary<int, ZombieWaveData> waveDataDict1 = new Dictionary<int, ZombieWaveData>();

        for (int i = 0; i < zombieWaveDataList.Count; i++)
        {
            ZombieWaveData zombieWaveData = zombieWaveDataList[i];

            if (!waveDataDict1.ContainsKey(zombieWaveData.Index))
            {
                waveDataDict1.Add(zombieWaveData.Index, zombieWaveData);
            }
        }

        // Dictionary.Add throws if stage key 1 already exists, so this loader assumes it runs once
        // per instance.
        stageZombieWaveDataDict.Add(1, waveDataDict1);

        // Stages 2 to 4 repeat the stage 1 steps, each with its own asset, list and dictionary.
        SOZombieWaveData stage2Data = Resources.Load<SOZombieWaveData>("ScriptableObjects/ZombieWaveDataScriptableObject_Stage02");
        List<ZombieWaveData> list2 = stage2Data.list;

        Dictionary<int, ZombieWaveData> waveDataDict2 = new Dictionary<int, ZombieWaveData>();

        for (int i = 0; i < list2.Count; i++)
        {
            ZombieWaveData zombieWaveData = list2[i];

            if (!waveDataDict2.ContainsKey(zombieWaveData.Index))
            {
                waveDataDict2.Add(zombieWaveData.Index, zombieWaveData);
            }
        }

        stageZombieWaveDataDict.Add(2, waveDataDict2);

        SOZombieWaveData stage3Data = Resources.Load<SOZombieWaveData>("ScriptableObjects/ZombieWaveDataScriptableObject_Stage03");

        List<ZombieWaveData> list3 = stage3Data.list;

        Dictionary<int, ZombieWaveData> waveDataDict3 = new Dictionary<int, ZombieWaveData>();

        for (int i = 0; i < list3.Count; i++)
        {
            ZombieWaveData zombieWaveData = list3[i];

            if (!waveDataDict3.ContainsKey(zombieWaveData.Index))
            {
                waveDataDict3.Add(zombieWaveData.Index, zombieWaveData);
            }
        }

        stageZombieWaveDataDict.Add(3, waveDataDict3);

        SOZombieWaveData stage4Data = Resources.Load<SOZombieWaveData>("ScriptableObjects/ZombieWaveDataScriptableObject_Stage04");

        List<ZombieWaveData> list4 = stage4Data.list;

        Dictionary<int, ZombieWaveData> waveDataDict4 = new Dictionary<int, ZombieWaveData>();

        for (int i = 0; i < list4.Count; i++)
        {
            ZombieWaveData zombieWaveData = list4[i];

            if (!waveDataDict4.ContainsKey(zombieWaveData.Index))
            {
                waveDataDict4.Add(zombieWaveData.Index, zombieWaveData);
            }
        }

        stageZombieWaveDataDict.Add(4, waveDataDict4);

        // Concat keeps the stage order 1, 2, 3, 4, and ToList builds a new list, so the field no
        // longer refers to stage 1's list.
        zombieWaveDataList = zombieWaveDataList.Concat(list2).Concat(list3).Concat(list4).ToList();
    }

    private void LoadSkillDataFromCSV()
    {
        // 塔伤害
        List<SkillData> skillDataList = CSVReader.Read<SkillData>("CSV/rawTowerDamageSkillData");

        // The list is padded with 1000 extrapolated levels before keying, so the dictionary covers
        // them too.
        AddMoreSkillData(skillDataList, 1000);

        for (int i = 0; i < skillDataList.Count; i++)
        {
            SkillData skillData = skillDataList[i];

            if (!towerDamageSkillDataDict.ContainsKey(skillData.Level))
            {
                towerDamageSkillDataDict.Add(skillData.Level, skillData);
            }
        }

        // 塔暴击
        List<SkillData> criticalHitDataList = CSVReader.Read<SkillData>("CSV/rawCriticalHitSkillData");

        AddMoreSkillData(criticalHitDataList, 1000);

        for (int i = 0; i < criticalHitDataList.Count; i++)
        {
            SkillData skillData = criticalHitDataList[i];

            if (!criticalHitSkillDataDict.ContainsKey(skillData.Level))
            {
                criticalHitSkillDataDict.Add(skillData.Level, skillData);
            }
        }

        // 塔范围
        List<SkillData> attackRangeDataList = CSVReader.Read<SkillData>("CSV/rawAttackRange");

        // Attack range is keyed straight from the CSV with no padding, so GetSkillData returns
        // null past its last CSV level.
        for (int i = 0; i < attackRangeDataList.Count; i++)
        {
            SkillData skillData = attackRangeDataList[i];

            if (!attackRangeDataDict.ContainsKey(skillData.Level))
            {
                attackRangeDataDict.Add(skillData.Level, skillData);
            }
        }

        // 回血
        List<SkillData> repairWallSkillDataList = CSVReader.Read<SkillData>("CSV/rawRepairWallSkillData");

        AddMoreSkillData(repairWallSkillDataList, 1000);

        for (int i = 0; i < repairWallSkillDataList.Count; i++)
        {
            SkillData skillData = repairWallSkillDataList[i];

            if (!repairWallSkillDataDict.ContainsKey(skillData.Level))
            {
                repairWallSkillDataDict.Add(skillData.Level, skillData);
            }
        }

        // 清僵尸
        List<SkillData> clearZombieSkillDataList = CSVReader.Read<SkillData>("CSV/rawClearZombieSkillData");

        AddMoreSkillData(clearZombieSkillDataList, 1000);

        for (int i = 0; i < clearZombieSkillDataList.Count; i++)
        {
            SkillData skillData = clearZombieSkillDataList[i];

            if (!clearZombieSkillDataDict.ContainsKey(skillData.Level))
            {
                clearZombieSkillDataDict.Add(skillData.Level, skillData);
            }
        }
    }

    /// <summary>
    /// Appends count rows, each continuing the straight line through the last two rows: the level
    /// goes up by one, and price and value step by their last difference. Each pass rereads the
    /// last two rows, including rows it just added, so the step stays constant. Example: rows
    /// (level 1, price 100, value 1.0) and (level 2, price 150, value 1.5) give (3, 200, 2.0), then
    /// (4, 250, 2.5), and so on up to level 1002. A list with fewer than two rows is left
    /// unchanged.
    /// </summary>
    private void AddMoreSkillData(List<SkillData> dataList, int count)
    {
        if (dataList.Count < 2)
            return;

        for (int i = 0; i < count; i++)
        {
            SkillData secondLast = dataList[dataList.Count - 2];
            SkillData last = dataList[dataList.Count - 1];

            // The new level follows the last row, not the highest level. If the CSV is not sorted
            // by level, new levels can collide with existing ones, and the ContainsKey guard in
            // the loader drops them.
            int newLevel = last.Level + 1;
            int deltaPrice = last.Price - secondLast.Price;
            float deltaValue = last.Value - secondLast.Value;

            int newPrice = last.Price + deltaPrice;
            float newValue = last.Value + deltaValue;

            SkillData newSkillData = new SkillData(newLevel, newPrice, newValue);
            dataList.Add(newSkillData);
        }
    }

    private void LoadIapDataFromCSV()
    {
        List<IapData> iapDataList = CSVReader.Read<IapData>("CSV/rawIapData");

        for (int i = 0; i < iapDataList.Count; i++)
        {
            IapData iapData = iapDataList[i];

            // A null Sku makes ContainsKey throw ArgumentNullException, which stops the load.
            if (!iapDataDict.ContainsKey(iapData.Sku))
            {
                iapDataDict.Add(iapData.Sku, iapData);
            }
        }
    }

    private void LoadStageDataFromCSV()
    {
        List<StageData> stageDataList = CSVReader.Read<StageData>("CSV/rawStageData");
        for (int i = 0; i < stageDataList.Count; i++)
        {
            StageData stageData = stageDataList[i];
            if (!stageDataDict.ContainsKey(stageData.StageIndex))
            {
                stageDataDict.Add(stageData.StageIndex, stageData);
            }
        }
    }

    /// <summary>
    /// Returns null rather than throwing when no tower has this Value.
    /// </summary>
    public TowerData GetTowerData(int value)
    {
        if (towerDataDict.ContainsKey(value))
        {
            return towerDataDict[value];
        }

        return null;
    }

    public ZombieData GetZombieData(int zombieIndex)
    {
        if (zombieDataDict.ContainsKey(zombieIndex))
        {
            return zombieDataDict[zombieIndex];
        }

        return null;
    }

    /// <summary>
    /// The enum is cast to int and must equal a config Index; returns null when none does.
    /// </summary>
    public ZombieWaveConfigData GetZombieWaveConfigData(EGameMode gameMode)
    {
        if (!stageZombieWaveConfigDataDict.ContainsKey((int)gameMode))
        {
            return null;
        }

        return stageZombieWaveConfigDataDict[(int)gameMode];
    }

    /// <summary>
    /// Returns null when the stage is unknown. A stored wave index is returned directly with
    /// RotationCount 0. A larger index wraps onto a stored wave, and the number of wraps is
    /// recorded on it.
    /// </summary>
    public ZombieWaveData GetZombieWaveData(EGameMode gameMode, int waveIndex)
    {
        if (!stageZombieWaveDataDict.ContainsKey((int)gameMode))
        {
            return null;
        }

        Dictionary<int, ZombieWaveData> zombieWaveDataDict = stageZombieWaveDataDict[(int)gameMode];

        if (zombieWaveDataDict.ContainsKey(waveIndex))
        {
            ZombieWaveData data = zombieWaveDataDict[waveIndex];

            // RotationCount is written onto the instance stored in the dictionary. A direct hit
            // therefore resets any count that an earlier wrapped lookup left on the same object.
            data.RotationCount = 0;

            // When Generator is set, the caller gets what ZombieWaveDataGenerator builds from this
            // entry instead of the entry itself.
            if (data.Generator)
            {
                return ZombieWaveDataGenerator.GeneratorZombieWaveData(data);
            }

            return data;
        }

        // Past the stored waves, the index wraps over count - 1 waves. Example: with 11 waves
        // stored and waveIndex 25 absent, rotationCount is 25 / 10 = 2 and actualWaveIndex is 25 %
        // 10 = 5, so wave 5 comes back with RotationCount 2. A stage holding one wave makes count
        // - 1 zero, and the division throws DivideByZeroException.
        int count = zombieWaveDataDict.Count;
        int rotationCount = waveIndex / (count - 1);
        int actualWaveIndex = waveIndex % (count - 1);

        // The indexer throws KeyNotFoundException if the wrapped index is not a stored wave Index,
        // for example when indices do not start at 0.
        ZombieWaveData target = zombieWaveDataDict[actualWaveIndex];
        target.RotationCount = rotationCount;

        if (target.Generator)
        {
            return ZombieWaveDataGenerator.GeneratorZombieWaveData(target);
        }

        return target;
    }

    public ZombieWaveData GetGoldZombieWaveData()
    {
        // Unity's integer Random.Range excludes its max, so every gold wave can be picked. An
        // empty list yields index 0, and the list indexer then throws.
        return goldZombieWaveDataList[UnityEngine.Random.Range(0, goldZombieWaveDataList.Count)];
    }

    /// <summary>
    /// A missing level breaks out of its case, and an unlisted skill type matches no case, so both
    /// reach the null return. Padded types reach their last CSV level plus 1000.
    /// </summary>
    public SkillData GetSkillData(ESkillType skillType, int level)
    {
        switch (skillType)
        {
            case ESkillType.Skill_TowerDamage:
                {
                    if (towerDamageSkillDataDict.ContainsKey(level))
                    {
                        return towerDamageSkillDataDict[level];
                    }
                }
                break;

            case ESkillType.Skill_TowerCriticalHit:
                {
                    if (criticalHitSkillDataDict.ContainsKey(level))
                    {
                        return criticalHitSkillDataDict[level];
                    }
                }
                break;

            case ESkillType.Skill_AttackRange:
                {
                    if (attackRangeDataDict.ContainsKey(level))
                    {
                        return attackRangeDataDict[level];
                    }
                }
                break;

            case ESkillType.Skill_RepairWall:
                {
                    if (repairWallSkillDataDict.ContainsKey(level))
                    {
                        return repairWallSkillDataDict[level];
                    }
                }
                break;

            case ESkillType.Skill_ClearZombie:
                {
                    if (clearZombieSkillDataDict.ContainsKey(level))
                    {
                        return clearZombieSkillDataDict[level];
                    }
                }
                break;
        }

        return null;
    }

    public IapData GetIapData(string sku)
    {
        if (iapDataDict.ContainsKey(sku))
        {
            return iapDataDict[sku];
        }

        return null;
    }

    public List<IapData> GetAllIapDataList()
    {
        // A new list is built on each call, so changing it does not touch the table; Dictionary
        // does not promise any order for Values.
        return iapDataDict.Values.ToList<IapData>();
    }

    public StageData GetStageData(int stageIndex)
    {
        if (stageDataDict.ContainsKey(stageIndex))
        {
            return stageDataDict[stageIndex];
        }

        return null;
    }

    public List<ZombieCollectionData> GetAllZombieDataCollectionList()
    {
        // Returns the stored list itself, so a caller that edits it changes what every later
        // caller sees.
        return zombieCollectionDataList;
    }

    public List<TowerData> GetAllTowerDataList()
    {
        // Returns the stored list, duplicates included, so it can hold towers that GetTowerData
        // never returns.
        return towerDataList;
    }

    public List<ZombieWaveData> GetAllZombieWaveDataList()
    {
        // All four stages' waves in stage order, built at the end of the wave loader; this is the
        // stored list, not a copy.
        return zombieWaveDataList;
    }

    public List<ZombieData> GetAllZombieDataList()
    {
        // Returns the stored list, which may hold several rows with the same Index.
        return zombieDataList;
    }
}
