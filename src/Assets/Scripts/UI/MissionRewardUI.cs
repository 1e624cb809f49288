/*
 * Modal popup that shows a mission reward as a before/after pair of icons and labels. OnEnable
 * slides the panel in, fades the dim layer and pauses game speed. Set fills the labels for the
 * reward's passive type from the previous and current PassiveData. OnOkButtonClocked grants item
 * rewards, resumes game speed and returns the object to the pool. The static enabledObject points
 * at the open popup from enable until OK.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionRewardUI : MonoBehaviour {

	public static MissionRewardUI enabledObject = null;

	public UILabel titleLabel;

	public UISprite beforeSprite;
	public UISprite afterSprite;
	public UILabel beforeLabel;
	public UILabel afterLabel;

	public UISprite beforeLockSprite;
	public UISprite afterUnlockSprite;

	public UILabel descriptionLabel;

	public bool debug;

	/// <summary>
	/// Kept by Set so the OK handler knows which item reward, if any, to grant.
	/// </summary>
	PassiveData passiveData;

	public GameObject popupObject;
	public GameObject dimmedObject;

	void OnEnable() {
		if(debug) {
			StopAllCoroutines();
			StartCoroutine(DebugCoroutine());
		}

		enabledObject = this;

		// The panel starts 1000 units below centre and tweens to the origin in 0.15 s, giving a
		// slide-up entrance.
		popupObject.transform.localPosition = new Vector3(0, -1000, 0);
		TweenPosition.Begin(popupObject, 0.15f, Vector3.zero);

		TweenAlpha.Begin(dimmedObject, 0.3f, 0.45f, 0.0f);

		SceneSingleton<GameSpeedManager>.Instance.Pause();
	}

	public void Set(string missionKey) {
		MissionData mission = Singleton<MissionManager>.Instance.GetMissionData(Singleton<GameModeManager>.Instance.CurrentGameMode, missionKey);

		if(mission != null) {

			// A null previous PassiveData means this is the first level of the reward;
			// SetLabelText then shows the type's default as the before value.
			PassiveData lastPassiveData = Singleton<MissionManager>.Instance.GetLastPassiveData(mission.RewardKey);
			PassiveData passiveData = Singleton<MissionManager>.Instance.GetPassiveData(mission.RewardKey);

			this.passiveData = passiveData;

			string titleKey = string.Empty;
			string description = string.Empty;
			string iconName = string.Empty;

			description = Localization.Get(mission.RewardDescription);
			iconName = mission.SpriteName;

			float lastValue = 0;
			float value = 0;

			value = passiveData.Value;
			if(lastPassiveData != null) {
				lastValue = lastPassiveData.Value;
			}

			beforeSprite.spriteName = iconName;
			afterSprite.spriteName = iconName;
			descriptionLabel.text = description;

			// Lock overlays are hidden by default; only the unlock_* branches call SetLockImage to
			// show them.
			beforeLockSprite.alpha = 0.0f;
			afterUnlockSprite.alpha = 0.0f;

			if(passiveData.Type == "start_coin") {
				// Several types show a before value of the constant minus the new value and an
				// after value of the bare constant; the labels come from this arithmetic, not from
				// lastValue.
				SetLabelText(lastPassiveData, "{0}", PassiveData.START_COIN_DEFAULT, PassiveData.START_COIN - value, PassiveData.START_COIN);
			}
			else if(passiveData.Type == "zombie_cage_hp") {
				SetLabelText(lastPassiveData, "HP{0}", PassiveData.ZOMBIE_CAGE_HP_DEFAULT, PassiveData.ZOMBIE_CAGE_HP - value, PassiveData.ZOMBIE_CAGE_HP);
			}

			else if(passiveData.Type == "attack_speed") {
				// "{0:N0}" rounds to whole numbers, so a fraction scaled by 100, e.g. 0.25 * 100,
				// reads "+25%".
				SetLabelText(lastPassiveData, "+{0:N0}%", (PassiveData.ATTACK_SPEED_DEFAULT - PassiveData.ATTACK_SPEED_DEFAULT) * 100, (PassiveData.ATTACK_SPEED_DEFAULT - PassiveData.ATTACK_SPEED + value) * 100, (PassiveData.ATTACK_SPEED_DEFAULT - PassiveData.ATTACK_SPEED) * 100);
			}
			else if(passiveData.Type == "attack_range") {
				SetLabelText(lastPassiveData, "{0:N0}%", PassiveData.ATTACK_RANGE_DEFAULT * 100, (PassiveData.ATTACK_RANGE - value) * 100, PassiveData.ATTACK_RANGE * 100);
			}

			else if(passiveData.Type == "gold_zombie_coin") {
				SetLabelText(lastPassiveData, "{0}", PassiveData.GOLD_ZOMBIE_COIN_DEFAULT, lastValue, value);
			}
			else if(passiveData.Type == "gold_zombie_chance") {
				SetLabelText(lastPassiveData, "{0}w", PassiveData.GOLD_ZOMBIE_CHANCE_DEFAULT, lastValue, value);
			}

			else if(passiveData.Type == "unlock_slow") {
				// For unlock rewards the shown numbers come from Condition2 parsed as a float, and
				// float.Parse throws if that text is not numeric.
				SetLockImage(lastPassiveData);
				if(lastPassiveData != null) {
					lastValue = float.Parse(lastPassiveData.Condition2);
				}
				value = float.Parse(passiveData.Condition2);
				SetLabelText(lastPassiveData, "{0}", Localization.Get("locked"), lastValue, value);
			}
			else if(passiveData.Type == "slow_rate") {
				SetLabelText(lastPassiveData, "+{0:N0}%", (PassiveData.SLOW_RATE_DEFAULT - PassiveData.SLOW_Rate) * 100, (PassiveData.SLOW_RATE_DEFAULT - PassiveData.SLOW_Rate + value) * 100, (PassiveData.SLOW_RATE_DEFAULT - PassiveData.SLOW_Rate) * 100);
			}
			else if(passiveData.Type == "slow_time") {
				SetLabelText(lastPassiveData, "{0}s", PassiveData.SLOW_TIME_DEFAULT, PassiveData.SLOW_TIME - value, PassiveData.SLOW_TIME);
			}

			else if(passiveData.Type == "unlock_splash") {
				SetLockImage(lastPassiveData);
				if(lastPassiveData != null) {
					lastValue = float.Parse(lastPassiveData.Condition2);
				}
				value = float.Parse(passiveData.Condition2);
				SetLabelText(lastPassiveData, "{0}", Localization.Get("locked"), lastValue, value);
			}
			else if(passiveData.Type == "splash_range") {
				// Range values are shown multiplied by 10 with an "m" suffix, e.g. 0.5 becomes
				// "5m".
				SetLabelText(lastPassiveData, "{0}m", PassiveData.SPLASH_RANGE_DEFAULT * 10, lastValue * 10, value * 10);
			}

			else if(passiveData.Type == "critical_chance") {
				SetLabelText(lastPassiveData, "{0:N0}%", PassiveData.CRITICAL_CHANCE_DEFAULT, PassiveData.CRITICAL_CHANCE - value, PassiveData.CRITICAL_CHANCE);
			}
			else if(passiveData.Type == "unlock_stage") {
				SetLabelText(lastPassiveData, "{0}", Localization.Get("locked"), Localization.Get("locked"), Localization.Get("unlocked"));
			}
			else if(passiveData.Type == "item_undo") {
				// Items pass null as the previous data so the before label always shows the
				// current count, e.g. 3 owned plus a reward Value of 2 reads "x3" then "x5";
				// nothing is granted until OK.
				int beforeCountItem = SceneSingleton<ItemManager>.Instance.GetItemCount(EItemType.Item_Undo);
				int afterCountItem = beforeCountItem + (int)passiveData.Value;
				SetLabelText(null, "x{0}", beforeCountItem, beforeCountItem, afterCountItem);
			}
			else if(passiveData.Type == "item_constructor") {
				int beforeCountItem = SceneSingleton<ItemManager>.Instance.GetItemCount(EItemType.Item_Constructor);
				int afterCountItem = beforeCountItem + (int)passiveData.Value;
				SetLabelText(null, "x{0}", beforeCountItem, beforeCountItem, afterCountItem);
			}
			else if(passiveData.Type == "item_cleaner") {
				int beforeCountItem = SceneSingleton<ItemManager>.Instance.GetItemCount(EItemType.Item_Cleaner);
				int afterCountItem = beforeCountItem + (int)passiveData.Value;
				SetLabelText(null, "x{0}", beforeCountItem, beforeCountItem, afterCountItem);
			}
			else if(passiveData.Type == "item_vaccine") {
				int beforeCountItem = SceneSingleton<ItemManager>.Instance.GetItemCount(EItemType.Item_Vaccine);
				int afterCountItem = beforeCountItem + (int)passiveData.Value;
				SetLabelText(null, "x{0}", beforeCountItem, beforeCountItem, afterCountItem);
			}
		}
	}

	/// <summary>
	/// Lock and unlock overlays are visible only when there is no previous level, i.e. when this
	/// reward first unlocks the feature.
	/// </summary>
	void SetLockImage(PassiveData lastPassiveData) {
		if(lastPassiveData != null) {
			beforeLockSprite.alpha = 0.0f;
			afterUnlockSprite.alpha = 0.0f;
		}
		else {
			beforeLockSprite.alpha = 1.0f;
			afterUnlockSprite.alpha = 1.0f;
		}
	}

	/// <summary>
	/// The format string is applied to def when there is no previous level and to before otherwise;
	/// the after label always uses after.
	/// </summary>
	void SetLabelText(PassiveData lastPassiveData, string str, object def, object before, object after) {
		if(lastPassiveData == null) {
			beforeLabel.text = string.Format(str, def);
		}
		else {
			beforeLabel.text = string.Format(str, before);
		}

		afterLabel.text = string.Format(str, after);
	}

	public void OnOkButtonClocked() {
		// Only the four item types grant anything here; every other passive type is display only.
		if (passiveData.Type == "item_undo") {
			SceneSingleton<ItemManager>.Instance.AddItem ( EItemType.Item_Undo, (int) passiveData.Value, true );
		} 
		else if (passiveData.Type == "item_constructor" ) {
			SceneSingleton<ItemManager>.Instance.AddItem ( EItemType.Item_Constructor, (int) passiveData.Value, true );
		} 
		else if (passiveData.Type == "item_cleaner" ) {
			SceneSingleton<ItemManager>.Instance.AddItem ( EItemType.Item_Cleaner, (int) passiveData.Value, true );
		} 
		else if (passiveData.Type == "item_vaccine" ) {
			SceneSingleton<ItemManager>.Instance.AddItem ( EItemType.Item_Vaccine, (int) passiveData.Value, true );
		}

		enabledObject = null;

		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

		// Pairs with the Pause in OnEnable; skipping the OK path would leave the game paused.
		SceneSingleton<GameSpeedManager>.Instance.Resume();

		GameObjectPool.Destroy(gameObject);
	}

	/// <summary>
	/// Debug aid for cycling through rewards: each frame without a Z press decrements i so the
	/// index stays put after the increment. Each Z press shows the next mission of the current mode
	/// until the list ends.
	/// </summary>
	IEnumerator DebugCoroutine() {
		List<MissionData> missionDataList = Singleton<MissionManager>.Instance.GetAllMissionDataList(Singleton<GameModeManager>.Instance.CurrentGameMode);
		
		for(int i = 0; i < missionDataList.Count; i++) {
			if(Input.GetKeyDown(KeyCode.Z)) {
				Set(missionDataList[i].Key);
				Debug.Log(missionDataList[i].Key);
			}
			else {
				i--;
			}
			
			yield return null;
		}
	}
}
