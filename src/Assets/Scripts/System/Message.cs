/*
 * Holds the string keys that name notifications. A sender passes one of these to
 * NotificationCenter.PostNotification, as ExploderZombie does with InfectedTruck_Crush and a
 * dictionary payload. Each value spells the same text as its field name, and the keys are grouped
 * by the component they are named after.
 */
using UnityEngine;

/// <summary>
/// Message Class.
/// Distributer can enroll and unenroll the message with his(his, not his/her) own identifier.
/// And Subscriber can request message list about what he has to know. 
/// </summary>
public class Message{

    ///////////////////////////////////////////////////////////////////////////////////////////
    ///// 여기다 추가 할때는 cs_common 알림 메시지 관련 csv 에도 추가하자.
    ///////////////////////////////////////////////////////////////////////////////////////////

    public static string BlockManager_AllBlockMoveEnded = "BlockManager_AllBlockMoveEnded";
    /// <summary>
    /// The fields are static but not const or readonly, so any code can reassign them at runtime.
    /// They also cannot be used as case labels in a switch statement, so compare them with equality
    /// instead.
    /// </summary>
    public static string BlockManager_FirstCreatedBlock = "BlockManager_FirstCreatedBlock";
    public static string Bullet_MakeDamage = "Bullet_MakeDamage";

    /// <summary>
    /// Keys named for popups. All of them except Closed_GameAlert_Popup start with Create_, so the
    /// game alert popup is the only one in this block that also has a closing key.
    /// </summary>
    public static string Create_GameOver_Popup = "Create_GameOver_Popup";
    public static string Create_Store_Popup = "Create_Store_Popup";
    public static string Create_Option_Popup = "Create_Option_Popup";
    public static string Create_Map_Option_Popup = "Create_Map_Option_Popup";
    public static string Create_GameAlert_Popup = "Create_GameAlert_Popup";
    public static string Closed_GameAlert_Popup = "Closed_GameAlert_Popup";
    public static string Create_Tutorial_Popup = "Create_Tutorial_Popup";
    public static string Create_TowerTutorial_Popup = "Create_TowerTutorial_Popup";
    public static string Create_Collection_Popup = "Create_Collection_Popup";
    public static string Create_DailyBonus_Popup = "Create_DailyBonus_Popup";
    public static string Create_MissionList_Popup = "Create_MissionList_Popup";
    public static string Create_TutorialReward_Popup = "Create_TutorialReward_Popup";
    public static string Create_Quit_Popup = "Create_Quit_Popup";
    public static string Create_Language_Popup = "Create_Language_Popup";
    public static string Create_GiveUp_Popup = "Create_GiveUp_Popup";
    public static string Create_TowerContinueReward_Popup = "Create_TowerContinueReward_Popup";
    public static string Create_Stage_Unlock_Popup = "Create_Stage_Unlock_Popup";
    public static string Create_AdReward_Popup = "Create_AdReward_Popup";

    public static string AdsManager_Ads_WatchFinished = "AdsManager_Ads_WatchFinished";
    public static string AdsManager_Ads_RequestFinished = "AdsManager_Ads_RequestFinished";

    public static string TileManager_TileFull = "TileManager_TileFull";

    public static string Zombie_Initialized = "Zombie_Initialized";
    public static string Zombie_ArrivedCage = "Zombie_ArrivedCage";
    public static string Zombie_AttackTown = "Zombie_AttackTown";

    /// <summary>
    /// Zombie waves have Start, Finish and a separate Clear key, while the truck waves below have
    /// only Start and Finish.
    /// </summary>
    public static string ZombieManager_ZombieWave_Start = "ZombieManager_ZombieWave_Start";
    public static string ZombieManager_ZombieWave_Finish = "ZombieManager_ZombieWave_Finish";

    public static string ZombieManager_ZombieWave_Clear = "ZombieManager_ZombieWave_Clear";

    public static string ZombieManager_TruckWave_Start = "ZombieManager_TruckWave_Start";
    public static string ZombieManager_TruckWave_Finish = "ZombieManager_TruckWave_Finish";

    public static string ZombieAnimationController_Attack = "ZombieAnimationController_Attack";

    /// <summary>
    /// The truck keys are listed in the order their names describe: move in, open the door, then
    /// move out.
    /// </summary>
    public static string ZombieTruck_MoveIn_Start = "ZombieTruck_MoveIn_Start";
    public static string ZombieTruck_MoveIn_Finish = "ZombieTruck_MoveIn_Finish";
    public static string ZombieTruck_OpenDoor = "ZombieTruck_OpenDoor";
    public static string ZombieTruck_MoveOut_Start = "ZombieTruck_MoveOut_Start";
    public static string ZombieTruck_MoveOut_Finish = "ZombieTruck_MoveOut_Finish";

    public static string Update_Collection_Status = "Update_Collection_Status";
    public static string GameManager_UpdateTimer = "GameManager_UpdateTimer";
    public static string GameManager_Zombie_Throw_End = "GameManager_Zombie_Throw_End";
    public static string GameManager_GameOver = "GameManager_GameOver";

    public static string MissionManager_Clear_Mission = "MissionManager_Clear_Mission";
    public static string MissionManager_New_Mission = "MissionManager_New_Mission";
    public static string MissionManager_CheckPassive = "MissionManager_CheckPassive";

    public static string TutorialManager_Tutorial_Started = "TutorialManager_Tutorial_Started";
    public static string TutorialManager_Tutorial_Finished = "TutorialManager_Tutorial_Finished";

    /// <summary>
    /// InfectedTruck_Crush is posted by ExploderZombie when its charge begins. The zombie is
    /// carried under the key "Zombie" in a Dictionary&lt;string, Zombie&gt;.
    /// </summary>
    public static string InfectedTruck_Crush = "InfectedTruck_Crush";
    public static string InfectedTruck_Disable = "InfectedTruck_Disable";
    public static string InfectedTruck_Parking = "InfectedTruck_Parking";

    public static string ExploderZombie_Initiate = "ExploderZombie_Initiate";
}
