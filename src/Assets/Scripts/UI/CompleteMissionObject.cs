/*
 * Fills one mission row in the UI: numbered title, reward icon, completion check, background
 * sprite, progress text and progress bar. The string overload looks up the mission for the current
 * game mode and passes it to the MissionData overload, which does all the drawing and stores the
 * data. SetComplete later changes only the check and background, reading the stored
 * `missionData.RewardKey`. It therefore relies on a SetMissionData call with non-null data having
 * happened first.
 */
using UnityEngine;

public class CompleteMissionObject : MonoBehaviour
{
    public UILabel titleLabel;
    public UILabel missionTitleLabel;
    public UISprite rewardIconSprite;
    public UIProgressBar progress;
    public UILabel progressLabel;
    public UISprite checkSprite;
    public UISprite bgSprite;

    protected MissionData missionData;
	protected string missionKey;

    // Use this for initialization
    void Start()
    {
        missionKey = string.Empty;
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetMissionData(string key)
    {
		missionKey = key;
        // This local shadows the `missionData` field. The field is assigned inside the other
        // overload.
        MissionData missionData = Singleton<MissionManager>.Instance.GetMissionData(Singleton<GameModeManager>.Instance.CurrentGameMode, key);
		SetMissionData (missionData);
    }

	public void SetMissionData(MissionData missionData)
	{
		// The data is stored before the null check. Passing null clears the previous data but
		// leaves the row's labels and sprites as they were.
		this.missionData = missionData;

		if(missionData == null)
		{
			return;
		}
		missionKey = missionData.Key;

		if (string.IsNullOrEmpty(missionData.Description))
		{
			missionTitleLabel.text = "Null String";
		}
		else
		{
			// Index is zero-based, so Index 4 shows as "5. …". The N00 format adds group
			// separators and no decimals.
			missionTitleLabel.text = string.Format("{0:N00}. {1}", (missionData.Index + 1), Localization.Get(missionData.Description));
		}

		rewardIconSprite.spriteName = missionData.SpriteName;

		// Rewards whose key contains "unlock_stage" always use background 04. Other rewards use 03
		// when complete and 02 when not.
		if (Singleton<MissionManager>.Instance.IsComplete(missionKey)) {
			checkSprite.gameObject.SetActive (true);
			if (missionData.RewardKey.Contains ("unlock_stage")) {
				bgSprite.spriteName = "2048_ui_quest_ingamebg04";
			} else {
				bgSprite.spriteName = "2048_ui_quest_ingamebg03";
			}
		} else {
			checkSprite.gameObject.SetActive (false);
			if (missionData.RewardKey.Contains ("unlock_stage")) {
				bgSprite.spriteName = "2048_ui_quest_ingamebg04";
			} else {
				bgSprite.spriteName = "2048_ui_quest_ingamebg02";
			}

		}

		//미션 진척도 및 프로레스바
		int targetValue = missionData.Value;
		// Stays 0 when the user has no record for this mission. With 3 done of 10 the label reads
		// "3/10".
		int currentValue = 0;
		UserMissionData userMissionData = Singleton<MissionManager>.Instance.GetUserMissionData (missionKey);
		if (userMissionData != null) {
			currentValue = userMissionData.value;
		}

		progressLabel.text = string.Format ("{0}/{1}", currentValue, targetValue);
		// The bar's ratio comes from GetProgress, not from currentValue/targetValue, so the bar
		// and the label are computed separately.
		float targetRatio = Singleton<MissionManager>.Instance.GetProgress (Singleton<GameModeManager>.Instance.CurrentGameMode, missionKey);
		progress.Set (targetRatio, true);
	}

    /// <summary>
    /// Repeats the check and background choice from SetMissionData using the given flag instead of
    /// asking the mission manager.
    /// </summary>
    public void SetComplete(bool complete)
    {
        if (complete)
        {
			checkSprite.gameObject.SetActive (true);
			if (missionData.RewardKey.Contains ("unlock_stage")) {
				bgSprite.spriteName = "2048_ui_quest_ingamebg04";
			} else {
				bgSprite.spriteName = "2048_ui_quest_ingamebg03";
			}
        }
        else
        {
			checkSprite.gameObject.SetActive (false);
			if (missionData.RewardKey.Contains ("unlock_stage")) {
				bgSprite.spriteName = "2048_ui_quest_ingamebg04";
			} else {
				bgSprite.spriteName = "2048_ui_quest_ingamebg02";
			}
        }
    }


}
