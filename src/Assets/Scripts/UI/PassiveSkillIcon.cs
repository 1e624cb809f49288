/*
 * Shows a passive skill icon in one of three states. Locked is grey with a lock, Unlocked is grey
 * with a build-condition text, and Enabled is white with a spinning back sprite. The state is
 * recomputed from MissionManager at Start and on each MissionManager_CheckPassive notification.
 * Awake registers the observer, OnDestroy removes it, and OnEnable restarts the spin loop. In
 * Stage_01 each of these steps returns early, so the icon keeps its authored look.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Icon of Passive skill in MenuScene
/// </summary>
public class PassiveSkillIcon : MonoBehaviour
{
	public UISprite sprite;
	public UISprite backSprite;
	public UILabel conditionLabel;
	public UISprite spriteLock;
	
	/// <summary>
	/// Key passed to GetPassiveDataListByType to pick which passives this icon reflects.
	/// </summary>
	public string passiveType = string.Empty;
	
	public EPassiveSkillIconState state;
	
	private PassiveData passiveData;		// No use this variable..
	
	#region MonoBehaviour method
	// Use this for initialization
	void Awake()
	{
        if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
        {
            return;
        }

        if (SceneSingleton<NotificationCenter>.Instance != null)
		{
			NotificationCenter notiCenter = SceneSingleton<NotificationCenter>.Instance;
			notiCenter.AddObserver(On_MissionManager_CheckPassive, Message.MissionManager_CheckPassive);
		}
	}

	void OnEnable()
	{
        if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
        {
            return;
        }

        StopCoroutine("RotateCoroutine");
		StartCoroutine("RotateCoroutine");
	}
	
	void Start()
	{		
        if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
        {
            return;
        }

        On_MissionManager_CheckPassive(null);
	}
	
	void OnDestroy()
	{
        // Guards against the game-mode singleton already being gone during teardown before its
        // mode is read.
        if (Singleton<GameModeManager>.Instance == null) return;

        if (Singleton<GameModeManager>.Instance.CurrentGameMode == EGameMode.Stage_01)
        {
            return;
        }

		if (SceneSingleton<NotificationCenter>.Instance != null)
		{
			NotificationCenter notiCenter = SceneSingleton<NotificationCenter>.Instance;
			notiCenter.RemoveObserver(On_MissionManager_CheckPassive);
		}
	}
	#endregion // MonoBehaviour method
	
	
	 #region GameNotification
	/// <summary>
	/// Resets to hidden and Locked, then marks Unlocked if any passive of this type has its Key in
	/// unlockedPassiveKeyList. The last such passive's Condition2 replaces ### in the label. It
	/// then marks Enabled if any unlocked passive's ConditionKey is in
	/// completePassiveConditionKeyHashSet.
	/// </summary>
	void On_MissionManager_CheckPassive(Notification notification)
	{
		// A null sprite reference means the icon is being torn down, so the update is skipped.
		if (sprite == null) return;		// Scene changing
		
		sprite.alpha = 0;	// Hide
		spriteLock.alpha = 0;
		state = EPassiveSkillIconState.Locked;
		
		// Check unlocked state
		ICollection<PassiveData> passiveDataCollection = Singleton<MissionManager>.Instance.GetPassiveDataListByType(passiveType);
		
		List<PassiveData> unlockedPassiveDataList = new List<PassiveData>();
		
		foreach (PassiveData passiveData in passiveDataCollection)
		{
			if (Singleton<MissionManager>.Instance.unlockedPassiveKeyList.Contains(passiveData.Key))
			{
				sprite.alpha = 1;
				sprite.color = Color.gray;
				state = EPassiveSkillIconState.Unlocked;
				
				backSprite.color = Color.gray;
				
				unlockedPassiveDataList.Add(passiveData);

                string conditionText = Localization.Get("enabled_at_build_###");

                conditionText = conditionText.Replace("###", passiveData.Condition2);

                conditionLabel.alpha = 1;
				conditionLabel.text = conditionText;
			}
		}
		
		
		// Check enabled state
		if (state == EPassiveSkillIconState.Unlocked)
		{
			foreach (PassiveData passiveData in unlockedPassiveDataList)
			{
				if (Singleton<MissionManager>.Instance.completePassiveConditionKeyHashSet.Contains(passiveData.ConditionKey))
				{
					sprite.alpha = 1;
					sprite.color = Color.white;
					
					backSprite.color = Color.white;
					
					state = EPassiveSkillIconState.Enabled;

					conditionLabel.alpha = 0;
				}
			}
		}
		else if (state == EPassiveSkillIconState.Locked)
		{
			sprite.alpha = 1;
			sprite.color = Color.gray;
			
			spriteLock.alpha = 1;

			conditionLabel.alpha = 0;

			backSprite.color = Color.gray;
		}
	}
	#endregion // GameNotification
	
	#region Animation
	
	/// <summary>
	/// Clears any running animations on the back sprite first. While Enabled, it turns a full -360
	/// degrees every 2 s; otherwise it polls each frame, so a later state change starts the spin
	/// without a restart.
	/// </summary>
	IEnumerator RotateCoroutine()
	{
		TransformBehaviour tB = TransformBehaviour.GetTransformBehaviour(backSprite.gameObject);
		tB.StopAllCoroutines();

		while (true)
		{
			if (state == EPassiveSkillIconState.Enabled)
			{
				tB.PlayAnimation(tB.localRotateFunc, new TransformData<float>(0, -360, 2.0f));
				yield return new WaitForSeconds(2.0f);
			}
			else
			{
				yield return null;
			}
		}
	}
	#endregion // Animation
}
