/*
 * Opens modal popups in response to notification messages. Start registers one handler per popup
 * message with NotificationCenter. Each handler clones its prefab under popupUiParent with
 * NGUITools.AddChild, passes any message payload to the popup's component, records the clone in
 * currentPopup and, in every case but the stage-unlock popup, pauses the game through
 * GameSpeedManager. ClosedPopup completes the cycle: a closing popup reports itself so the
 * reference is cleared and Resume is called. Handlers read payload values from
 * notification.userInfo by string key, so senders must supply those keys with the expected types.
 */
using UnityEngine;

public class PopupManager : SceneSingleton<PopupManager> 
{

	#region public variables

	/// <summary>
	/// Holds the most recently opened popup instance. Opening another popup overwrites this
	/// reference without closing or destroying the earlier one, and ClosedPopup clears it only when
	/// the closing object is this same instance.
	/// </summary>
	public GameObject currentPopup;	
	/// <summary>
	/// Parent under which every popup is cloned. Handlers dereference it without a null check, so
	/// it must be assigned before any popup message arrives.
	/// </summary>
	public GameObject popupUiParent;
	
	/// <summary>
	/// Prefabs cloned by the handlers below. A handler whose prefab is unassigned returns at once,
	/// so its message is ignored: nothing is created, currentPopup is unchanged and the game is not
	/// paused.
	/// </summary>
	public GameObject gameOverPopupSample;
	public GameObject storePopupSample;
	public GameObject optionPopupSample;
	public GameObject mapOptionPopupSample;
	public GameObject gameAlertPopupSample;
	public GameObject tutorialPopupSample;
    public GameObject towerTutorialPopupSample;
    public GameObject collectionPopupSample;
	public GameObject dailyBonusPopupSample;
	public GameObject currentMissionPopupSample;
	public GameObject missionListPopupSample;
	public GameObject tutorialRewardPopupSample;
    public GameObject quitPopupSample;
	public GameObject languagePopupSample;
	public GameObject gameGiveUpPopupSample;
	public GameObject towerContinueRewardPopupSample;
	public GameObject stageUnlockPopupSample;
	public GameObject adRewardPopupSample;
	#endregion

	public PopupManager()
	{

	}

	// Use this for initialization
	void Start ()
	{
		// Observers are added only here and only if a NotificationCenter exists in the scene.
		// Without one, none of these handlers is ever registered.
		NotificationCenter notiCenter = SceneSingleton<NotificationCenter>.Instance;
		if (notiCenter != null)
		{
			notiCenter.AddObserver(On_Create_Collection_Popup, Message.Create_Collection_Popup);
			notiCenter.AddObserver(On_Create_DailyBonus_Popup, Message.Create_DailyBonus_Popup);
			notiCenter.AddObserver(On_Create_GameOver_Popup, Message.Create_GameOver_Popup);
			notiCenter.AddObserver(On_Create_GameAlert_Popup, Message.Create_GameAlert_Popup);
			notiCenter.AddObserver(On_Create_Language_Popup, Message.Create_Language_Popup);
			notiCenter.AddObserver(On_Create_MissionList_Popup, Message.Create_MissionList_Popup);
			notiCenter.AddObserver(On_Create_Option_Popup, Message.Create_Option_Popup);
			notiCenter.AddObserver(On_Create_Map_Option_Popup, Message.Create_Map_Option_Popup);
            notiCenter.AddObserver(On_Create_Quit_Popup, Message.Create_Quit_Popup);
			notiCenter.AddObserver(On_Create_Store_Popup, Message.Create_Store_Popup);
			notiCenter.AddObserver(On_Create_Tutorial_Popup, Message.Create_Tutorial_Popup);
            notiCenter.AddObserver(On_Create_TowerTutorial_Popup, Message.Create_TowerTutorial_Popup);
            notiCenter.AddObserver(On_Create_TutorialReward_Popup, Message.Create_TutorialReward_Popup);
			notiCenter.AddObserver(On_Create_GiveUp_Popup, Message.Create_GiveUp_Popup);
			notiCenter.AddObserver(On_Create_TowerContinueReward_Popup, Message.Create_TowerContinueReward_Popup);
			notiCenter.AddObserver(On_Create_Stage_Unlock_Popup, Message.Create_Stage_Unlock_Popup);
			notiCenter.AddObserver(On_Create_AdReward_Popup, Message.Create_AdReward_Popup);
		}
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	#region public functions

	/// <summary>
	/// Resume is called whether or not popupObject matches currentPopup. Every call therefore
	/// invokes Resume, even when the reference is left untouched.
	/// </summary>
	public void ClosedPopup(GameObject popupObject)
	{
		if (currentPopup == popupObject)
		{
			currentPopup = null;
		}
		SceneSingleton<GameSpeedManager>.Instance.Resume();
	}

	#endregion

	#region private functions

	void On_Create_Collection_Popup(Notification notification)
	{
		if (collectionPopupSample == null)
			return;
		
		// AddChild returns the new clone parented under popupUiParent. The result is null-checked
		// for setup only: currentPopup is assigned and Pause is called either way.
		GameObject collectionPopupInst = NGUITools.AddChild(popupUiParent.gameObject, collectionPopupSample.gameObject);
		if (collectionPopupInst != null)
		{
			CollectionPopup collectionPopup = collectionPopupInst.GetComponent<CollectionPopup>();
			if (collectionPopup != null)
			{
			}
		}
		
		currentPopup = collectionPopupInst;
		SceneSingleton<GameSpeedManager>.Instance.Pause();
	}
    
	void On_Create_DailyBonus_Popup(Notification notification)
	{
		if (dailyBonusPopupSample == null)
			return;
		
		// The payload is unboxed before anything is instantiated. A missing itemType or amount
		// entry, or a value of another type, makes the cast throw here, before any popup is
		// created or the game is paused.
		EItemType itemType = (EItemType)notification.userInfo["itemType"];
		int amount = (int)notification.userInfo["amount"];
		
		GameObject dailyBonusPopupInst = NGUITools.AddChild(popupUiParent.gameObject, dailyBonusPopupSample.gameObject);
		if (dailyBonusPopupInst != null)
		{
			DailyBonusPopup dailyBonusPopup = dailyBonusPopupInst.GetComponent<DailyBonusPopup>();
			if (dailyBonusPopup != null)
			{
				dailyBonusPopup.SetDailyBonusItem(itemType, amount);
			}
		}

		currentPopup = dailyBonusPopupInst;
		SceneSingleton<GameSpeedManager>.Instance.Pause();
	}

	void On_Create_GameOver_Popup(Notification notification)
	{
		if (gameOverPopupSample == null)
			return;

		GameObject gameOverPopupInst = NGUITools.AddChild(popupUiParent.gameObject, gameOverPopupSample.gameObject);
		if (gameOverPopupInst != null)
		{
			GameOverPopup gameOverPopup = gameOverPopupInst.GetComponent<GameOverPopup>();
			if (gameOverPopup != null)
			{
				// Any result other than exactly "success" marks the game as failed. The comparison
				// is case-sensitive, and a null result makes Equals throw.
				string result = (string)notification.userInfo["result"];
				if (result.Equals("success"))
				{
					gameOverPopup.SetSuccess(true);
				}
				else
				{
					gameOverPopup.SetSuccess(false);
				}
			}
		}
		
		currentPopup = gameOverPopupInst;
		
		// UIControlManager is null-checked, unlike GameSpeedManager, so the game-over popup still
		// opens in a scene without it. The HUD is hidden before the game is paused.
		if (SceneSingleton<UIControlManager>.Instance != null)
		{
			SceneSingleton<UIControlManager>.Instance.HideForGameOver();		
		}

		SceneSingleton<GameSpeedManager>.Instance.Pause();
	}

	void On_Create_GameAlert_Popup(Notification notification)
	{
		if (gameAlertPopupSample == null)
			return;

		GameObject gameAlertPopupInst = NGUITools.AddChild(popupUiParent.gameObject, gameAlertPopupSample.gameObject);
		if (gameAlertPopupInst != null)
		{
			GameAlertPopup gameAlertPopup = gameAlertPopupInst.GetComponent<GameAlertPopup>();
			if (gameAlertPopup != null)
			{
				// The value is stored on the popup together with its key, so whoever handles the
				// close can tell which alert was answered. The same value also selects the button
				// layout below.
				string callbackParamValue = (string)notification.userInfo["callbackParamValue"];
				gameAlertPopup.callbackParamKey = (string)notification.userInfo["callbackParamKey"];
				gameAlertPopup.callbackParamValue = callbackParamValue;

				// GameManager.On_Closed_GameAlert_Popup이 확인만 처리하는 팝업은 확인 버튼 하나, 나머지는 예/아니오
				GameAlertPopup.EAlertType alertType = GameAlertPopup.EAlertType.TYPE_YESNO;
				// String == compares contents. A null value, or any value not in this list, keeps
				// the yes/no layout.
				if (callbackParamValue == "ALERT_BEFORE_GAMEOVER" || callbackParamValue == "ALERT_LAST_ZOMBIE_WAVE" || callbackParamValue == "ALERT_NO_ADS"
					|| callbackParamValue == "ALERT_TUTORIAL_MORE_CHANCE" || callbackParamValue == "ALERT_AUTO_ALIGN")
				{
					alertType = GameAlertPopup.EAlertType.TYPE_OK;
				}

				gameAlertPopup.SetAlertMessage((string)notification.userInfo["title"], (string)notification.userInfo["message"], alertType);
			}
		}

		currentPopup = gameAlertPopupInst;
		SceneSingleton<GameSpeedManager>.Instance.Pause();
	}
	
	void On_Create_Language_Popup(Notification notification)
	{
		if (languagePopupSample == null)
			return;
		
		GameObject languagePopupInst = NGUITools.AddChild(popupUiParent.gameObject, languagePopupSample.gameObject);
		if (languagePopupInst != null)
		{
			LanguageSettingPopup languagePopup = languagePopupInst.GetComponent<LanguageSettingPopup>();
			if (languagePopup != null)
			{
				// Passes the currently active Localization.language so the popup starts from the
				// present choice.
				languagePopup.SetLanguage(Localization.language);
			}
		}
		
		currentPopup = languagePopupInst;
		SceneSingleton<GameSpeedManager>.Instance.Pause();
	}

	void On_Create_MissionList_Popup(Notification notification)
	{
		if (missionListPopupSample == null)
			return;
		
		GameObject missionListPopupInst = NGUITools.AddChild(popupUiParent.gameObject, missionListPopupSample.gameObject);
		if (missionListPopupInst != null)
		{
			MissionListPopup missionListPopup = missionListPopupInst.GetComponent<MissionListPopup>();
			if (missionListPopup != null)
			{
			}
		}
		
		currentPopup = missionListPopupInst;
		SceneSingleton<GameSpeedManager>.Instance.Pause();
	}

	void On_Create_Option_Popup(Notification notification)
	{
		if (optionPopupSample == null)
			return;
		
		// No component setup follows for this popup. The clone is recorded and the game paused as
		// it is.
		GameObject optionPopupInst = NGUITools.AddChild(popupUiParent.gameObject, optionPopupSample.gameObject);
		
		currentPopup = optionPopupInst;
		SceneSingleton<GameSpeedManager>.Instance.Pause();
	}

	void On_Create_Map_Option_Popup(Notification notification)
	{
		if (mapOptionPopupSample == null)
			return;
		
		GameObject mapOptionPopupInst = NGUITools.AddChild(popupUiParent.gameObject, mapOptionPopupSample.gameObject);
		currentPopup = mapOptionPopupInst;
		SceneSingleton<GameSpeedManager>.Instance.Pause();
	}
    
	void On_Create_Quit_Popup(Notification notification)
	{
		if (quitPopupSample == null)
			return;
		
        GameObject quitPopupInst = NGUITools.AddChild(popupUiParent.gameObject, quitPopupSample);
        if (quitPopupInst != null)
        {
            QuitPopup quitPopup = quitPopupInst.GetComponent<QuitPopup>();
            if (quitPopup != null)
            {
            }
        }
		currentPopup = quitPopupInst;
        SceneSingleton<GameSpeedManager>.Instance.Pause();
	}

	void On_Create_Store_Popup(Notification notification)
	{
		if (storePopupSample == null)
			return;
		
		GameObject storePopupInst = NGUITools.AddChild(popupUiParent.gameObject, storePopupSample.gameObject);
		currentPopup = storePopupInst;
        SceneSingleton<GameSpeedManager>.Instance.Pause();
	}

    void On_Create_Tutorial_Popup(Notification notification)
    {
        if (tutorialPopupSample == null)
            return;

        GameObject tutorialPopupInst = NGUITools.AddChild(popupUiParent.gameObject, tutorialPopupSample.gameObject);
        if (tutorialPopupInst != null)
        {
            TutorialPopup tutorialPopup = tutorialPopupInst.GetComponent<TutorialPopup>();
            if (tutorialPopup != null)
            {
            }
        }

        currentPopup = tutorialPopupInst;
        SceneSingleton<GameSpeedManager>.Instance.Pause();
    }

    void On_Create_TowerTutorial_Popup(Notification notification)
    {
        if (towerTutorialPopupSample == null)
            return;

        GameObject towerTutorialPopupInst = NGUITools.AddChild(popupUiParent.gameObject, towerTutorialPopupSample.gameObject);
        if (towerTutorialPopupInst != null)
        {
            TowerTutorialPopup towerTutorialPopup = towerTutorialPopupInst.GetComponent<TowerTutorialPopup>();
            if (towerTutorialPopup != null)
            {
            }
        }

        currentPopup = towerTutorialPopupInst;
        SceneSingleton<GameSpeedManager>.Instance.Pause();
    }
    void On_Create_TutorialReward_Popup(Notification notification)
    {
        if (tutorialRewardPopupSample == null)
            return;

        // A reference cast, so a missing entry yields null, but an entry of another type throws
        // before the popup is cloned.
        TutorialData tutorialData = (TutorialData)notification.userInfo["tutorialData"];
        GameObject tutorialRewardPopupInst = NGUITools.AddChild(popupUiParent.gameObject, tutorialRewardPopupSample.gameObject);
        if (tutorialRewardPopupInst != null)
        {
            TutorialRewardPopup tutorialRewardPopup = tutorialRewardPopupInst.GetComponent<TutorialRewardPopup>();
            if (tutorialRewardPopup != null)
            {
                tutorialRewardPopup.SetTutorialData(tutorialData);
            }
        }

        currentPopup = tutorialRewardPopupInst;
        SceneSingleton<GameSpeedManager>.Instance.Pause();
    }

	void On_Create_GiveUp_Popup(Notification notification)
	{
		if (gameGiveUpPopupSample == null)
			return;
		
		GameObject gameGiveUpPopupInst = NGUITools.AddChild(popupUiParent.gameObject, gameGiveUpPopupSample.gameObject);
		if (gameGiveUpPopupInst != null)
		{
			GameGiveUpPopup gameGiveUpPopup = gameGiveUpPopupInst.GetComponent<GameGiveUpPopup>();
			if (gameGiveUpPopup != null)
			{
			}
		}
		
		currentPopup = gameGiveUpPopupInst;
		SceneSingleton<GameSpeedManager>.Instance.Pause();
	}
	
	void On_Create_TowerContinueReward_Popup(Notification notification)
	{
		if (towerContinueRewardPopupSample == null)
			return;
		
		GameObject towerContinueRewardPopupInst = NGUITools.AddChild(popupUiParent.gameObject, towerContinueRewardPopupSample.gameObject);
		if (towerContinueRewardPopupInst != null)
		{
			TowerContinueRewardPopup towerContinueRewardPopup = towerContinueRewardPopupInst.GetComponent<TowerContinueRewardPopup>();
			if (towerContinueRewardPopup != null)
			{
			}
		}
		
		currentPopup = towerContinueRewardPopupInst;
		SceneSingleton<GameSpeedManager>.Instance.Pause();
	}
	
	void On_Create_Stage_Unlock_Popup(Notification notification)
	{
		if (stageUnlockPopupSample == null)
			return;
		
		GameObject stageUnlockPopupInst = NGUITools.AddChild(popupUiParent.gameObject, stageUnlockPopupSample.gameObject);
		if (stageUnlockPopupInst != null)
		{
			StageUnlockUI stageUnlockUI = stageUnlockPopupInst.GetComponent<StageUnlockUI>();
			if (stageUnlockUI != null)
			{
				// gameMode is read only after a StageUnlockUI component is found. A prefab without
				// that component never touches the payload.
				EGameMode gameMode = (EGameMode)notification.userInfo["gameMode"];
				stageUnlockUI.SetStage(gameMode);
			}
		}
		
		// This is the only handler that does not call Pause, so the game keeps running while the
		// stage-unlock popup is shown.
		currentPopup = stageUnlockPopupInst;
	}
	
	void On_Create_AdReward_Popup(Notification notification)
	{
		if (adRewardPopupSample == null)
			return;
		
		// This payload uses the keys item_type and item_value, not the itemType and amount keys of
		// the daily bonus message. Senders must use these exact names.
		EItemType itemType = (EItemType)notification.userInfo["item_type"];
		int amount = (int)notification.userInfo["item_value"];
		
		GameObject adRewardPopupInst = NGUITools.AddChild(popupUiParent.gameObject, adRewardPopupSample.gameObject);
		if (adRewardPopupInst != null)
		{
			AdRewardPopup adRewardPopup = adRewardPopupInst.GetComponent<AdRewardPopup>();
			if (adRewardPopup != null)
			{
				adRewardPopup.SetAdRewardData(itemType, amount);
			}
		}
		
		currentPopup = adRewardPopupInst;
		SceneSingleton<GameSpeedManager>.Instance.Pause();
	}


	#endregion
	

}
