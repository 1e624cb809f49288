/*
 * Tracks the running score of a game, shows it and the stored best on NGUI labels, and keeps
 * per-mode records in PlayerPrefs. Start picks the PlayerPrefs key names for the current game mode
 * and then loads the stored high score and best tower value. The instance save and load methods
 * therefore depend on Start having run first. During play, AddScore and Reset change the running
 * score. At the end, the save methods compare against stored values and write only strictly larger
 * ones, and SaveHighScore also reports the score to a leaderboard. Static getters rebuild the
 * stage key names so other code can read records without an instance.
 */
using UnityEngine;

public class ScoreManager : SceneSingleton<ScoreManager> 
{
	#region public variables

	public UILabel labelHighScore;
	public UILabel labelCurrentScore;


	#endregion

	#region private variables

	/// <summary>
	/// Key names filled in by Start from the current game mode. Every PlayerPrefs access in the
	/// instance methods goes through these fields, except the tower flag.
	/// </summary>
	private string highScoreKey = string.Empty;
	private string maxTowerScoreKey = string.Empty;
	private string maxWaveScoreKey = string.Empty;
	private string maxTurnScoreKey = string.Empty;
	/// <summary>
	/// Unlike the other keys, this flag key is the same for every game mode.
	/// </summary>
	private string isMakeMaxTowerKey = string.Empty;
	/// <summary>
	/// Cached best tower value for the current mode. LoadHighScore loads it and SaveMaxTowerScore
	/// raises it; it stays 0 when nothing is stored.
	/// </summary>
	private int maxTowerScore = 0;
	private int score = 0;
	/// <summary>
	/// Set by SaveHighScore to whether the last save beat the stored record, and cleared by Reset.
	/// </summary>
	public bool isGetHighScore = false;

	#endregion

	#region public functions

	// Use this for initialization
	void Start () 
	{
		// Modes other than Blitz and Stage_00 to Stage_04 share the unsuffixed keys in the final
		// else branch.
		if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Blitz)
		{
			highScoreKey = "high_score_blitz_mode";
			maxTowerScoreKey = "max_tower_score_blitz_mode";
			maxWaveScoreKey = "max_wave_score_blitz_mode";
			maxTurnScoreKey = "max_turn_score_blitz_mode";
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_00)
		{
			highScoreKey = "high_score_stage_00";
			maxTowerScoreKey = "max_tower_score_stage_00";
			maxWaveScoreKey = "max_wave_score_stage_00";
			maxTurnScoreKey = "max_turn_score_stage_00";
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
		{
			highScoreKey = "high_score_stage_01";
			maxTowerScoreKey = "max_tower_score_stage_01";
			maxWaveScoreKey = "max_wave_score_stage_01";
			maxTurnScoreKey = "max_turn_score_stage_01";
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_02)
		{
			highScoreKey = "high_score_stage_02";
			maxTowerScoreKey = "max_tower_score_stage_02";
			maxWaveScoreKey = "max_wave_score_stage_02";
			maxTurnScoreKey = "max_turn_score_stage_02";
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_03)
		{
			highScoreKey = "high_score_stage_03";
			maxTowerScoreKey = "max_tower_score_stage_03";
			maxWaveScoreKey = "max_wave_score_stage_03";
			maxTurnScoreKey = "max_turn_score_stage_03";
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_04)
		{
			highScoreKey = "high_score_stage_04";
			maxTowerScoreKey = "max_tower_score_stage_04";
			maxWaveScoreKey = "max_wave_score_stage_04";
			maxTurnScoreKey = "max_turn_score_stage_04";
		}
		else
		{
			highScoreKey = "high_score";
            maxTowerScoreKey = "max_tower_score";
            maxWaveScoreKey = "max_wave_score";
            maxTurnScoreKey = "max_turn_score";
		}

		isMakeMaxTowerKey = "is_make_max_tower";
		// Loading must follow key selection, because LoadHighScore reads with the keys set above.
		LoadHighScore();
	}

	// Update is called once per frame
	void Update () 
	{

	}

	public void Reset()
	{
		score = 0;
		// {0:N0} formats with the current culture's group separators and no decimals; for example,
		// 12345 shows as 12,345 under an English culture.
		labelCurrentScore.text = string.Format("{0:N0}", score);	
		isGetHighScore = false;
	}

	public void AddScore(int addScore)
	{
		// The value is added as given, with no bounds check, so negative values lower the score.
		score += addScore;
		labelCurrentScore.text = string.Format("{0:N0}", score);
	}

	public void LoadHighScore()
	{
		int highScore = 0;
		if (PlayerPrefs.HasKey(highScoreKey) == true)
		{
			highScore = PlayerPrefs.GetInt(highScoreKey);
		}
		
		labelHighScore.text = string.Format("{0:N0}", highScore);

		// If the key is absent, maxTowerScore keeps its current value instead of being reset to 0.
		if (PlayerPrefs.HasKey(maxTowerScoreKey) == true)
		{
			maxTowerScore = PlayerPrefs.GetInt(maxTowerScoreKey);
		}
	}

	public void SaveHighScore()
	{
		int highScore = 0;
		
		// 하이 스코어 확인
		if (PlayerPrefs.HasKey(highScoreKey) == true)
		{
			highScore = PlayerPrefs.GetInt(highScoreKey);
		}
		
		// The comparison is strictly greater. A score equal to the stored record, such as 500
		// against 500, is not a new high score and sets isGetHighScore to false.
		if (score > highScore)
		{
			PlayerPrefs.SetInt(highScoreKey, score);
			PlayerPrefs.Save();
			
			highScore = score;
			labelHighScore.text = string.Format("{0:N0}", highScore);
            isGetHighScore = true;
		}
		else
		{
			isGetHighScore = false;
		}

		// The score is reported whether or not it beat the record. Modes without a stage
		// leaderboard, Blitz included, pass an empty id.
		if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_00)
		{
			Singleton<SocialPlatformManager>.Instance.ReportScore(score, "LEADERBOARD_ID_STAGE_00");
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
		{
			Singleton<SocialPlatformManager>.Instance.ReportScore(score, "LEADERBOARD_ID_STAGE_01");
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_02)
		{
			Singleton<SocialPlatformManager>.Instance.ReportScore(score, "LEADERBOARD_ID_STAGE_02");
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_03)
		{
			Singleton<SocialPlatformManager>.Instance.ReportScore(score, "LEADERBOARD_ID_STAGE_03");
		}
		else if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_04)
		{
			Singleton<SocialPlatformManager>.Instance.ReportScore(score, "LEADERBOARD_ID_STAGE_04");
		}
		else
		{
			Singleton<SocialPlatformManager>.Instance.ReportScore(score, string.Empty);
		}
	}

	public void SaveMaxTowerScore()
	{
		// Compares against the cached maxTowerScore rather than a fresh PlayerPrefs read, and
		// records nothing while tutorial mode is on.
		if ((SceneSingleton<TutorialManager>.Instance.tutorialMode == false) &&
		    (SceneSingleton<BlockManager>.Instance.GetMaxBlockValue() > maxTowerScore))
		{
			PlayerPrefs.SetInt(maxTowerScoreKey, SceneSingleton<BlockManager>.Instance.GetMaxBlockValue());
			PlayerPrefs.Save();
			maxTowerScore = SceneSingleton<BlockManager>.Instance.GetMaxBlockValue();
			// The event index is log2 of the block value minus one, truncated to int. For example,
			// a best block of 2048 gives log2 of 11 and index 10.
			SceneSingleton<EventTrackingManager>.Instance.EventMakeTower((int)Mathf.Log(maxTowerScore, 2) - 1);
			// Marks that a new best tower was made. GetIsMakeMaxTower reads this flag and
			// ResetIsMakeMaxTower clears it.
			PlayerPrefs.SetInt(isMakeMaxTowerKey, 1);
		}
	}

	public void SaveMaxWaveScore()
	{
		int maxWaveScore = 0;
		if (PlayerPrefs.HasKey(maxWaveScoreKey) == true)
		{
			maxWaveScore = PlayerPrefs.GetInt(maxWaveScoreKey);
		}
		// As with the high score, only a strictly larger wave index overwrites the stored value,
		// and the stored value is reread on each call.
		if (SceneSingleton<GameManager>.Instance.GetWaveIndex() > maxWaveScore)
		{
			PlayerPrefs.SetInt(maxWaveScoreKey, SceneSingleton<GameManager>.Instance.GetWaveIndex());
			PlayerPrefs.Save();
		}
	}

	public void SaveMaxTurnScore()
	{
		int maxTurnScore = 0;
		if (PlayerPrefs.HasKey(maxTurnScoreKey) == true)
		{
			maxTurnScore = PlayerPrefs.GetInt(maxTurnScoreKey);
		}
		if (SceneSingleton<GameManager>.Instance.GetTotalTurns() > maxTurnScore)
		{
			PlayerPrefs.SetInt(maxTurnScoreKey, SceneSingleton<GameManager>.Instance.GetTotalTurns());
			PlayerPrefs.Save();
		}
	}

    public int GetCurrentScore()
    {
        return score;
    }

	public int GetMaxTowerScore()
	{
		return maxTowerScore;
	}

	/// <summary>
	/// Only Stage_00 to Stage_04 map to a key here, so the Blitz and unsuffixed keys that Start can
	/// write are never read by these static getters. The key strings must stay identical to those
	/// chosen in Start.
	/// </summary>
	public static int GetMaxTowerScore(EGameMode gameMode)
	{
		string gKey = string.Empty;
        if (gameMode == EGameMode.Stage_00)
        {
            gKey = "max_tower_score_stage_00";
        }
		else if (gameMode == EGameMode.Stage_01)
		{
			gKey = "max_tower_score_stage_01";
		}
		else if (gameMode == EGameMode.Stage_02)
		{
			gKey = "max_tower_score_stage_02";
		}
		else if (gameMode == EGameMode.Stage_03)
		{
			gKey = "max_tower_score_stage_03";
		}
		else if (gameMode == EGameMode.Stage_04)
		{
			gKey = "max_tower_score_stage_04";
		}
		
		int maxTowerScore = 0;
		if (PlayerPrefs.HasKey(gKey) == true)
		{
			maxTowerScore = PlayerPrefs.GetInt(gKey);
		}
		return maxTowerScore;
	}

    /// <summary>
    /// Uses the same mode-to-key mapping as GetMaxTowerScore, with the high-score key names. An
    /// absent key gives 0.
    /// </summary>
    public static int GetHighScore(EGameMode gameMode)
    {
        string gKey = string.Empty;
        if (gameMode == EGameMode.Stage_00)
        {
            gKey = "high_score_stage_00";
        }
        else if (gameMode == EGameMode.Stage_01)
        {
            gKey = "high_score_stage_01";
        }
        else if (gameMode == EGameMode.Stage_02)
        {
            gKey = "high_score_stage_02";
        }
        else if (gameMode == EGameMode.Stage_03)
        {
            gKey = "high_score_stage_03";
        }
        else if (gameMode == EGameMode.Stage_04)
        {
            gKey = "high_score_stage_04";
        }

        int highScore = 0;
        if (PlayerPrefs.HasKey(gKey) == true)
        {
			highScore = PlayerPrefs.GetInt(gKey);
        }
        return highScore;
    }

    public static int GetMaxWaveScore(EGameMode gameMode)
    {
        string gKey = string.Empty;
        if (gameMode == EGameMode.Stage_00)
        {
            gKey = "max_wave_score_stage_00";
        }
        else if (gameMode == EGameMode.Stage_01)
        {
            gKey = "max_wave_score_stage_01";
        }
        else if (gameMode == EGameMode.Stage_02)
        {
            gKey = "max_wave_score_stage_02";
        }
        else if (gameMode == EGameMode.Stage_03)
        {
            gKey = "max_wave_score_stage_03";
        }
        else if (gameMode == EGameMode.Stage_04)
        {
            gKey = "max_wave_score_stage_04";
        }

        int maxWaveScore = 0;
        if (PlayerPrefs.HasKey(gKey) == true)
        {
            maxWaveScore = PlayerPrefs.GetInt(gKey);
        }
        return maxWaveScore;
    }

    public static int GetMaxTurnScore(EGameMode gameMode)
    {
        string gKey = string.Empty;
        if (gameMode == EGameMode.Stage_00)
        {
            gKey = "max_turn_score_stage_00";
        }
        else if (gameMode == EGameMode.Stage_01)
        {
            gKey = "max_turn_score_stage_01";
        }
        else if (gameMode == EGameMode.Stage_02)
        {
            gKey = "max_turn_score_stage_02";
        }
        else if (gameMode == EGameMode.Stage_03)
        {
            gKey = "max_turn_score_stage_03";
        }
        else if (gameMode == EGameMode.Stage_04)
        {
            gKey = "max_turn_score_stage_04";
        }

        int maxTurnScore = 0;
        if (PlayerPrefs.HasKey(gKey) == true)
        {
            maxTurnScore = PlayerPrefs.GetInt(gKey);
        }
        return maxTurnScore;
    }

	public static bool GetIsMakeMaxTower(EGameMode gameMode)
	{
		// The stored flag is not kept per mode, so it counts only for the mode currently active.
		// Asking about any other mode returns false whatever is stored, and a missing key reads as
		// 0, which also gives false.
		if (Singleton<GameModeManager>.Instance.CurrentGameMode == gameMode)
		{
			int isMakeMaxTower = PlayerPrefs.GetInt("is_make_max_tower");
			if (isMakeMaxTower == 1)
			{
				return true;
			}
		}

		return false;
	}

	public static void ResetIsMakeMaxTower()
	{
		// Saves at once so the cleared flag is written out without waiting for a later
		// PlayerPrefs.Save.
		PlayerPrefs.SetInt("is_make_max_tower", 0);
		PlayerPrefs.Save();
	}

	#endregion
}
