/*
 * Sends gameplay analytics to Facebook as App Events. Awake starts the Facebook SDK, or signals
 * app activation if the SDK is already running, and InitCallback signals activation once a
 * deferred init finishes. Each public Event method builds a fresh parameter dictionary, fills it
 * with values shaped by the private formatting helpers at the bottom, and logs one event with a
 * value of 1.0, so repeated calls add up. Most events also attach a chapter value read from
 * GameModeManager's current game mode at the moment of the call, so that singleton must exist
 * whenever they run. EventPurchase alone goes through LogPurchase instead of LogAppEvent.
 */
using UnityEngine;
using System.Collections.Generic;
using Facebook.Unity;

public class EventTrackingManager : SceneSingleton<EventTrackingManager>
{
    /// <summary>
    /// Event names passed as the first argument to FB.LogAppEvent. Several share their text with a
    /// parameter key below, but one names the event and the other names a key inside its
    /// parameters.
    /// </summary>
    private const string EVENT_GAMEOVER = "gameover";
    private const string EVENT_USE_SKILL = "useskill";
    private const string EVENT_USE_ITEM = "useitem";
    private const string EVENT_TOWER_INDEX = "tower";
    private const string EVENT_REWARD_AD = "rewardad";
    private const string EVENT_NO_ADS = "NoAds";
    private const string EVENT_BUYITEM = "buyitem";
    private const string EVENT_RETRY = "retry";
    private const string EVENT_MISSION = "mission";
    private const string EVNET_CLEAR_GRANDMISSION = "clear_grandmission";
    private const string EVENT_SHARE = "share";
    private const string EVENT_FASTTIME = "fastbutton";
    private const string EVENT_REVIEW = "review";
    private const string EVENT_TUTORIAL = "tutorial";
    private const string EVENT_TILE_FULL = "TileFull";
    private const string EVENT_TILE_FULL_STAGE01 = "TileFull_Stage01";
    private const string EVENT_TITLE_SCENE = "EventTitleScene";
    private const string EVENT_FREE_ALIGN = "FreeAlign";
    private const string EVENT_HAMMER = "hammer";
    private const string EVENT_STAGE = "stage";
    private const string EVENT_PLAY_STAGE = "start_stage";

    /// <summary>
    /// Keys inside each event's parameter dictionary. PARAM_CHAPTER is the one shared by most
    /// events.
    /// </summary>
    private const string PARAM_MOVE = "move";
    private const string PARAM_WAVE = "wave";
    private const string PARAM_UPGRADE = "upgrade";
    private const string PARAM_HAMMER = "hammer";
    private const string PARAM_GET = "get";
    private const string PARAM_COIN = "coin";
    private const string PARAM_ADSTART = "adStart";
    private const string PARAM_CHAPTER = "chapter";
    private const string PARAM_USE_SKILL = "useskill";
    private const string PARAM_USE_ITEM = "useitem";
    private const string PARAM_TOWER_INDEX = "tower";
    private const string PARAM_REWARD_TOWER = "towerreward";
    private const string PARAM_REWARD_ITEM = "itemreward";
    private const string PARAM_REWARD_SORT = "sortreward";
    private const string PARAM_NOADS = "NoAds";
    private const string PARAM_BUYITEM = "buitem";
    private const string PARAM_MISSION = "mission";
    private const string PARAM_SHARE = "share";
    private const string PARAM_FASTTIME = "fastbutton";
    private const string PARAM_REVIEW = "review";
    private const string PARA_TUTORIAL = "tutorial";
    private const string PARAM_TITLE_SCENE = "EventTitleScene";
    private const string PARAM_SKU = "sku";

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Awake runs before Start, so SDK setup begins as soon as this object loads. FB.Init completes
    /// asynchronously and reports back through InitCallback.
    /// </summary>
    void Awake()
    {
        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(InitCallback);
        }
        else
        {
            // Already initialized, signal an app activation App Event
            FB.ActivateApp();
        }
    }

    /// <summary>
    /// The SDK invokes this when Init finishes. A failure is only written to the log; nothing here
    /// blocks the Event methods from being called afterwards.
    /// </summary>
    void InitCallback()
    {
        if (FB.IsInitialized)
        {
            // Signal an app activation App Event
            FB.ActivateApp();
        }
        else
        {
            Debug.Log("Failed to Initialize the Facebook SDK");
        }
    }

    /// <summary>
    /// Records the state at game over. Move, wave and coin are bucketed into ranges by the helpers
    /// below, which keeps the number of distinct values small, while upgrade and hammer go out as
    /// exact numbers. For example, move 12345 is sent as "12000~12999".
    /// </summary>
    public void EventGameOver(int move, int wave, int waveCall, int upgrade, int attackSpeed, int hammer, int coin, bool adStart)
    {   
        string eventName = EVENT_GAMEOVER;
        // Every event logs a sum value of 1.0, so the summed value of an event equals its number
        // of calls.
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_MOVE] = GetMoveEventString(move);
        parameters[PARAM_WAVE] = GetWaveEventString(wave);
        parameters[PARAM_UPGRADE] = upgrade.ToString();
        parameters[PARAM_HAMMER] = hammer.ToString();
        parameters[PARAM_COIN] = GetCoinEventString(coin);
        parameters[PARAM_ADSTART] = GetBoolEventString(adStart);
        // Chapter comes from the game mode current at the time of the call, not from any value
        // passed in.
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    /// <summary>
    /// Skill types other than the two mapped in GetSkillEventString are sent as "unknown".
    /// </summary>
    public void EventUseSkill(ESkillType type)
    {
        string eventName = EVENT_USE_SKILL;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_USE_SKILL] = GetSkillEventString(type);
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    public void EventUseItem(EItemType type)
    {
        // Hammer use is reported under the useskill event with the skill value "hammer", so it is
        // counted with skills rather than items.
        if (type == EItemType.Item_Hammer)
        {
            string eventName = EVENT_USE_SKILL;
            float valueToSum = 1.0f;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters[PARAM_USE_SKILL] = "hammer";
            parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
            FB.LogAppEvent(
                eventName,
                valueToSum,
                parameters
                );
        }
        else
        {
            // All other items go to the useitem event. Their names come from GetItemEventString,
            // which has no case for the hammer.
            string eventName = EVENT_USE_ITEM;
            float valueToSum = 1.0f;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters[PARAM_USE_ITEM] = GetItemEventString(type);
            parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
            FB.LogAppEvent(
                eventName,
                valueToSum,
                parameters
                );
        }

    }

    /// <summary>
    /// The tower index is sent as a string here, whereas EventFreeAlign stores the same kind of
    /// value as an int.
    /// </summary>
    public void EventMakeTower(int maxTowerIndex)
    {
        string eventName = EVENT_TOWER_INDEX;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_TOWER_INDEX] = maxTowerIndex.ToString();
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    /// <summary>
    /// The three reward-ad methods share the event name rewardad and differ only in which key
    /// carries param. One event therefore sums all three kinds of reward.
    /// </summary>
    public void EventRewardAdTowerReward(string param)
    {
        string eventName = EVENT_REWARD_AD;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_REWARD_TOWER] = param;
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    /// <summary>
    /// Same event as the tower reward, with param under the item-reward key.
    /// </summary>
    public void EventRewardAdItemReward(string param)
    {
        string eventName = EVENT_REWARD_AD;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_REWARD_ITEM] = param;
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    /// <summary>
    /// Same event again, with param under the sort-reward key.
    /// </summary>
    public void EventRewardAdSortReward(string param)
    {
        string eventName = EVENT_REWARD_AD;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_REWARD_SORT] = param;
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    /// <summary>
    /// No chapter is attached to this event, so it does not depend on GameModeManager.
    /// </summary>
    public void EventNoAds(string param)
    {
        string eventName = EVENT_NO_ADS;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_NOADS] = param;
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    /// <summary>
    /// The sku is stored under the key held in PARAM_BUYITEM, together with the current chapter.
    /// </summary>
    public void EventBuyItem(string sku)
    {
        string eventName = EVENT_BUYITEM;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_BUYITEM] = sku;
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }
    
    /// <summary>
    /// Takes the same fields as EventGameOver minus adStart, bucketed by the same helpers.
    /// </summary>
    public void EventRetry(int move, int wave, int upgrade, int hammer, int coin)
    {
        string eventName = EVENT_RETRY;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_MOVE] = GetMoveEventString(move);
        parameters[PARAM_WAVE] = GetWaveEventString(wave);
        parameters[PARAM_UPGRADE] = upgrade.ToString();
        parameters[PARAM_HAMMER] = hammer.ToString();
        parameters[PARAM_COIN] = GetCoinEventString(coin);
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    public void EventMission(int missionIndex)
    {
        // The mission index is treated as zero-based and shifted by one, so index 0 is sent as
        // "mission_1".
        string param = string.Format("mission_{0}", missionIndex+1);
        string eventName = EVENT_MISSION;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_MISSION] = param;
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    /// <summary>
    /// Carries only the chapter parameter.
    /// </summary>
    public void EventClearGrandMission()
    {
        string eventName = EVNET_CLEAR_GRANDMISSION;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    public void EventShare(string position)
    {
        string eventName = EVENT_SHARE;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_SHARE] = position;
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    public void EventFastButton(int speed)
    {
        // Speed is prefixed with "x", so a speed of 2 is sent as "x2". No chapter is attached.
        string param = string.Format("x{0}", speed);
        string eventName = EVENT_FASTTIME;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_FASTTIME] = param;
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    /// <summary>
    /// The action string is passed through unchanged, with no chapter attached.
    /// </summary>
    public void EventReview(string action)
    {
        string eventName = EVENT_REVIEW;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_REVIEW] = action;
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    public void EventTutorial(int index)
    {
        // The tutorial index is not shifted, unlike EventMission, so index 0 becomes "step_0".
        string param = string.Format("step_{0}", index);
        string eventName = EVENT_TUTORIAL;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARA_TUTORIAL] = param;
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    /// <summary>
    /// Move and wave are bucketed the same way as in EventGameOver.
    /// </summary>
    public void EventTileFull(int move, int wave)
    {
        string eventName = EVENT_TILE_FULL;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_MOVE] = GetMoveEventString(move);
        parameters[PARAM_WAVE] = GetWaveEventString(wave);
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    /// <summary>
    /// Same as EventTileFull but without the wave value.
    /// </summary>
    public void EventTileFullStage01(int move)
    {
        string eventName = EVENT_TILE_FULL_STAGE01;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_MOVE] = GetMoveEventString(move);
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    public void EventTitleScene()
    {
        string eventName = EVENT_TITLE_SCENE;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // The value here is the int 1, not a string. It is sent with no chapter.
        parameters[PARAM_TITLE_SCENE] = 1;
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    public void EventFreeAlign(int move, int maxTowerIndex)
    {
        string eventName = EVENT_FREE_ALIGN;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_MOVE] = GetMoveEventString(move);
        // The index is stored as an int, not converted to text.
        parameters[PARAM_TOWER_INDEX] = maxTowerIndex;
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    public void EventHammer()
    {
        string eventName = EVENT_HAMMER;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Marks that a hammer was obtained, using the int 1 as the value.
        parameters[PARAM_GET] = 1;
        parameters[PARAM_CHAPTER] = GetGameStageString(GameModeManager.Instance.CurrentGameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    public void EventPurchase(string sku)
    {
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();        
        parameters[PARAM_SKU] = sku;
        // The named argument skips LogPurchase's currency parameter and passes only the amount and
        // the sku.
        FB.LogPurchase(
           valueToSum,
           parameters : parameters
           );
    }

    /// <summary>
    /// The caller's param becomes the key and the stage string becomes the value. The stage comes
    /// from the gameMode argument rather than the current mode.
    /// </summary>
    public void EventStage(string param, EGameMode gameMode)
    {
        string eventName = EVENT_STAGE;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[param] = GetGameStageString(gameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    /// <summary>
    /// Uses the passed mode, which may differ from GameModeManager's current mode at the time of
    /// the call.
    /// </summary>
    public void EventStartStage(EGameMode gameMode)
    {
        string eventName = EVENT_PLAY_STAGE;
        float valueToSum = 1.0f;

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters[PARAM_CHAPTER] = GetGameStageString(gameMode);
        FB.LogAppEvent(
            eventName,
            valueToSum,
            parameters
            );
    }

    /// <summary>
    /// Uses three tiers. Below 10000, buckets are 100 wide (250 gives "200~299"). Below 500000,
    /// buckets are 1000 wide (12345 gives "12000~12999"). Anything larger is "500000+". Integer
    /// division truncates toward zero, so -50 also gives "0~99".
    /// </summary>
    private string GetMoveEventString(int move)
    {
        if (move < 10000)
        {
            int moveNum = move / 100;
            return string.Format("{0}~{1}", moveNum * 100, (moveNum + 1) * 100 - 1);
        }
        else if (move < 500000)
        {
            int moveNum = move / 1000;
            return string.Format("{0}~{1}", moveNum * 1000, (moveNum + 1) * 1000 - 1);
        }
        else
        {
            return "500000+";
        }
    }

    /// <summary>
    /// Waves below 500 are sent exactly. From 500 upward they fall in buckets of 5: 503 divided by
    /// 5 gives 100, producing "500~504".
    /// </summary>
    private string GetWaveEventString(int wave)
    {
        if (wave < 500)
        {
            return wave.ToString();

        }
        else
        {
            int waveIndex = wave / 5;
            return string.Format("{0}~{1}", waveIndex * 5, (waveIndex + 1) * 5 - 1);
        }
    }

    /// <summary>
    /// Zero gets its own value "0", while 1 to 99 share "0~99". For example, 250 gives 250/100 = 2
    /// and produces "200~299".
    /// </summary>
    private string GetCoinEventString(int coin)
    {
        if (coin == 0)
        {
            return coin.ToString();
        }
        else
        {
            int coinNum = coin / 100;
            return string.Format("{0}~{1}", coinNum * 100, (coinNum + 1) * 100 - 1);
        }
    }

    /// <summary>
    /// Returns upper-case "TRUE" or "FALSE" for the adStart parameter.
    /// </summary>
    private string GetBoolEventString(bool value)
    {
        if (value)
            return "TRUE";
        else
            return "FALSE";
    }

    /// <summary>
    /// Only the tower-damage and critical-hit skills have names; every other value falls through to
    /// "unknown".
    /// </summary>
    private string GetSkillEventString(ESkillType type)
    {
        if (type == ESkillType.Skill_TowerDamage)
            return "upgrade";
        else if (type == ESkillType.Skill_TowerCriticalHit)
            return "criticalhit";

        return "unknown";
    }

    /// <summary>
    /// Maps four item types to names. Any other value, the hammer included, returns "unknown".
    /// </summary>
    private string GetItemEventString(EItemType type)
    {
        if (type == EItemType.Item_Undo)
            return "undo";
        else if (type == EItemType.Item_Constructor)
            return "constructor";
        else if (type == EItemType.Item_Cleaner)
            return "cleaner";
        else if (type == EItemType.Item_Vaccine)
            return "vaccine";

        return "unknown";
    }

    /// <summary>
    /// Maps reward codes 0, 1 and 2 to names; any other integer returns "unknown".
    /// </summary>
    private string GetRewardAdEventString(int type)
    {
        if (type == 0)
            return "hightowerwave";
        else if (type == 1)
            return "hightower";
        else if (type == 2)
            return "randomitem";

        return "unknown";
    }

    /// <summary>
    /// The Invaild mode is reported as "worldmap". Every other mode becomes "stage_" followed by
    /// its numeric enum value, so reordering EGameMode changes the strings sent.
    /// </summary>
    private string GetGameStageString(EGameMode mode)
    {
        if (mode == EGameMode.Invaild)
            return "worldmap";

        return string.Format("stage_{0}", ((int)mode));
    }
}
