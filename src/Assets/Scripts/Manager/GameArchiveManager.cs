/*
 * Saves and restores a snapshot of a game in progress, stored as JSON text through Utility under a
 * key chosen per stage. Start picks that key from the current game mode, so any Save, Load or
 * Clear call made before Start uses the stage00 default. SaveArchiveData gathers values from the
 * game's manager singletons into a dictionary whose keys match GameArchiveData's field names, so
 * JsonConvert can read the saved text back into that class. LoadArchiveData returns null when
 * nothing is stored, the JSON fails to parse, or the board data fails validation.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

[Serializable]
public class GameArchiveData
{
    [SerializeField] public int       waveIndex = 0;
    [SerializeField] public int       goldZombieWaveIndex = 0;
    [SerializeField] public int       waveTime = 0;
    [SerializeField] public int       totalTurns = 0;
    [SerializeField] public List<int> blockArchiveData = null;
    [SerializeField] public List<int> zombieArchiveData = null;
    [SerializeField] public int       coin = 0;
    [SerializeField] public int       score = 0;
    [SerializeField] public Dictionary<int, int> skillStatusData = null;
    [SerializeField] public int       hammer = 0;
    [SerializeField] public int       wallHp = 0;

    /// <summary>
    /// Json.NET calls this parameterless constructor and then overwrites only the fields present in
    /// the JSON. Any field missing from the saved text keeps the default set here, such as wallHp
    /// starting at Config.WALL_HP_COUNT.
    /// </summary>
    public GameArchiveData()
    {
        waveIndex = 0;
        goldZombieWaveIndex = 0;
        totalTurns = 0;
        waveTime = 0;
        blockArchiveData = new List<int>();
        zombieArchiveData = new List<int>();
        coin = 0;
        score = 0;
        skillStatusData = new Dictionary<int, int>();
        hammer = 0;
        wallHp = Config.WALL_HP_COUNT;
    }
}

public class GameArchiveManager : SceneSingleton<GameArchiveManager>
{
    /// <summary>
    /// Storage key used by Load, Save and Clear. It is replaced in Start according to the game
    /// mode.
    /// </summary>
    private string gameArchiveFilePath = "game.archive.stage00.data";

    // Use this for initialization
    void Start()
    {
        // Any mode not listed, as well as Invaild, falls back to the stage00 key.
        if (GameModeManager.Instance.CurrentGameMode == EGameMode.Invaild)
        {
            gameArchiveFilePath = "game.archive.stage00.data";
        }
        else if (GameModeManager.Instance.CurrentGameMode == EGameMode.Stage_01)
        {
            gameArchiveFilePath = "game.archive.stage01.data";
        }
        else if (GameModeManager.Instance.CurrentGameMode == EGameMode.Stage_02)
        {
            gameArchiveFilePath = "game.archive.stage02.data";
        }
        else if (GameModeManager.Instance.CurrentGameMode == EGameMode.Stage_03)
        {
            gameArchiveFilePath = "game.archive.stage03.data";
        }
        else if (GameModeManager.Instance.CurrentGameMode == EGameMode.Stage_04)
        {
            gameArchiveFilePath = "game.archive.stage04.data";
        }
        else
        {
            gameArchiveFilePath = "game.archive.stage00.data";
        }
    }

    public GameArchiveData LoadArchiveData()
    {
        if (Utility.isValueStored(gameArchiveFilePath))
        {
            string str = Utility.loadValue<string>(gameArchiveFilePath);
            GameArchiveData archiveData = null;
            // Only a JsonException is caught. On a parse failure archiveData stays null, and the
            // validation below turns that into a null return.
            try
            {
                archiveData = JsonConvert.DeserializeObject<GameArchiveData>(str);
            }
            catch (JsonException e)
            {
                Debug.LogWarning("GameArchiveManager :: invalid archive : " + e.Message);
            }

            if (!CheckArchiveValidation(archiveData))
            {
                return null;
            }

            return archiveData;
        }

        return null;
    }

    /// <summary>
    /// Accepts an archive only if it is non-null, its block list has at least MAX_TILE squared
    /// entries (25 when MAX_TILE is 5), and at least one block value is nonzero. It reads
    /// TileManager.Instance, so that singleton must exist.
    /// </summary>
    private bool CheckArchiveValidation(GameArchiveData archiveData)
    {
        if (archiveData == null)
        {
            return false;
        }

        if (archiveData.blockArchiveData == null)
        {
            return false;
        }

        if (archiveData.blockArchiveData.Count < (TileManager.Instance.MAX_TILE * TileManager.Instance.MAX_TILE))
        {
            return false;
        }

        // A board where every entry is zero is rejected, so it is treated as having no saved game.
        bool isAllDead = true;
        foreach(int value in archiveData.blockArchiveData)
        {
            if (value != 0)
            {
                isAllDead = false;
                break;
            }
        }

        if (isAllDead)
        {
            return false;
        }

        return true;
    }

    public void SaveArchiveData()
    {
        // Every manager singleton read here must already exist in the scene, because each is
        // accessed through Instance without a check.
        int waveIndex = SceneSingleton<GameManager>.Instance.GetWaveIndex();
        int goldZombieWaveIndex = SceneSingleton<GameManager>.Instance.GetGoldZombieWaveIndex();
        int totalTurns = SceneSingleton<GameManager>.Instance.GetTotalTurns();
        int waveTime = SceneSingleton<GameManager>.Instance.GetWaveTime();
        List<int> blockArchiveData = SceneSingleton<TileManager>.Instance.SaveArchiveData();
        List<int> zombieArchiveData = SceneSingleton<ZombieManager>.Instance.SaveArchiveData();
        int coin = SceneSingleton<CoinManager>.Instance.Coin;
        int score = SceneSingleton<ScoreManager>.Instance.GetCurrentScore();
        Dictionary<int, int> skillStatusData = SceneSingleton<SkillManager>.Instance.GetSkillArchiveData();
        int hammer = SceneSingleton<ItemManager>.Instance.GetItemCount(EItemType.Item_Hammer);
        int wallHp = SceneSingleton<GameManager>.Instance.GetCurWallHp();

        // These keys must match GameArchiveData's field names exactly, or LoadArchiveData will
        // leave the corresponding fields at their constructor defaults.
        Dictionary<string, object> dic = new Dictionary<string, object>();
        dic.Add("waveIndex", waveIndex);
        dic.Add("goldZombieWaveIndex", goldZombieWaveIndex);
        dic.Add("totalTurns", totalTurns);
        dic.Add("waveTime", waveTime);
        dic.Add("blockArchiveData", blockArchiveData);
        dic.Add("zombieArchiveData", zombieArchiveData);
        dic.Add("coin", coin);
        dic.Add("score", score);
        dic.Add("skillStatusData", skillStatusData);
        dic.Add("hammer", hammer);
        dic.Add("wallHp", wallHp);

        string str = JsonConvert.SerializeObject(dic);
        Utility.saveValue<string>(gameArchiveFilePath, str);

        Debug.Log("MakeArchiveData:=>:" + str);

        // Mission progress is saved at the same moment, so the two saved states stay aligned.
        MissionManager.Instance.SaveUserDataImmediate();
    }

    public void ClearArchiveData()
    {
        // Removes only the value stored under the current stage's key.
        Utility.resetSavedData(gameArchiveFilePath);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
