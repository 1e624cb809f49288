/*
 * Draws one mission row: its number, localized description and reward text, reward icon, a
 * progress bar with "current/goal" text, and a check mark once done. Background sprites and reward
 * text colors are chosen from the mission's completion state, whether it is in progress, and
 * whether its reward unlocks a stage.
 */
using UnityEngine;
public class MissionObject : MonoBehaviour
{
	public UILabel missionNoLabel;
	public UILabel missionTitleLabel;
	public UILabel rewardDescLabel;
	public UISprite rewardIconSprite;
	public UILabel rewardTitleLabel;
	public UIProgressBar progress;
	public UILabel progressLabel;
	public UISprite checkSprite;
	protected MissionData missionData;

	protected string missionKey;

	public UISprite bgSprite;
	public UISprite bgTopSprite;
	public UISprite bgMiddleSprite;

	/// <summary>
	/// Components are divided by 255 to reach Unity's 0 to 1 range, so 39/255f is about 0.153.
	/// </summary>
	Color colorProcessingReward = new Color(39/255f, 242/255f, 1);
	Color colorUnlockReward = new Color(113/255f, 132/255f, 133/255f);
	Color colorCompletedReward = new Color(172/255f, 82/255f, 253/255f);

	Color colorProcessingRewardTitle = new Color(16/255f, 100/255f, 195/255f);
	Color colorUnlockRewardTitle = new Color(74/255f, 91/255f, 110/255f);
	Color colorCompletedRewardTitle = new Color(119/255f, 42/255f, 110/255f);

	void Start()
	{
		missionKey = string.Empty;
	}
	
	void Update()
	{
	}

	public void SetMissionData(MissionData missionData)
	{
		missionKey = missionData.Key;
		
		// N with precision 00 means no decimals and no zero padding, so a zero-based Index of 4
		// shows as "5".
		missionNoLabel.text = string.Format("{0:N00}", missionData.Index + 1);
		// An empty description or reward text shows the literal "Null String" instead of a
		// localization lookup.
		if(string.IsNullOrEmpty(missionData.Description))
		{
			missionTitleLabel.text = "Null String";
		}
		else
		{
			missionTitleLabel.text = Localization.Get(missionData.Description);
		}
		
		if(string.IsNullOrEmpty(missionData.RewardDescription))
		{
			rewardDescLabel.text = "Null String";
		}
		else
		{
			rewardDescLabel.text = Localization.Get(missionData.RewardDescription);
		}

		rewardIconSprite.spriteName = missionData.SpriteName;

		// Five looks are possible. A complete stage-unlock reward uses bg04 with blue colors; any
		// other complete mission uses bg03 with purple colors. An incomplete stage-unlock reward
		// also uses bg04, an in-progress mission uses bg01, and the rest use gray bg02.
		// Stage-unlock rows therefore differ by completion only in the check mark.
		if(Singleton<MissionManager>.Instance.IsComplete(missionKey))
		{
			progress.gameObject.SetActive(true);
			checkSprite.gameObject.SetActive(true);

			// Contains is a substring test, so any reward key that includes "unlock_stage" takes
			// this look.
			if(missionData.RewardKey.Contains("unlock_stage"))
			{
				bgSprite.spriteName = "2048_ui_quest_bg04";
				bgTopSprite.spriteName = "2048_ui_quest_bg04_title";
				bgMiddleSprite.spriteName = "2048_ui_quest_bg04_reward";

				rewardTitleLabel.color = colorProcessingRewardTitle;
				rewardDescLabel.color = colorProcessingReward;
			}
			else
			{
				bgSprite.spriteName = "2048_ui_quest_bg03";
				bgTopSprite.spriteName = "2048_ui_quest_bg03_title";
				bgMiddleSprite.spriteName = "2048_ui_quest_bg03_reward";
				
				rewardTitleLabel.color = colorCompletedRewardTitle;
				rewardDescLabel.color = colorCompletedReward;
			}
		}
		else
		{
			// The progress bar stays visible for incomplete missions too; only the check mark
			// depends on completion.
			progress.gameObject.SetActive(true);
			checkSprite.gameObject.SetActive(false);

			if(missionData.RewardKey.Contains("unlock_stage"))
			{
				bgSprite.spriteName = "2048_ui_quest_bg04";
				bgTopSprite.spriteName = "2048_ui_quest_bg04_title";
				bgMiddleSprite.spriteName = "2048_ui_quest_bg04_reward";
				
				rewardTitleLabel.color = colorProcessingRewardTitle;
				rewardDescLabel.color = colorProcessingReward;
			}
			else if(Singleton<MissionManager>.Instance.GetProcessingMissionKeyList().Contains(missionData.Key))
			{
				bgSprite.spriteName = "2048_ui_quest_bg01";
				bgTopSprite.spriteName = "2048_ui_quest_bg01_title";
				bgMiddleSprite.spriteName = "2048_ui_quest_bg01_reward";

				rewardTitleLabel.color = colorProcessingRewardTitle;
				rewardDescLabel.color = colorProcessingReward;
			}
			else
			{
				bgSprite.spriteName = "2048_ui_quest_bg02";
				bgTopSprite.spriteName = "2048_ui_quest_bg02_title";
				bgMiddleSprite.spriteName = "2048_ui_quest_bg02_reward";
				
				rewardTitleLabel.color = colorUnlockRewardTitle;
				rewardDescLabel.color = colorUnlockReward;
			}
		}

		int goalValue = missionData.Value;
		int curValue = 0;
		// Without a user record the current value counts as 0, so a goal of 10 shows "0/10".
		UserMissionData umd = Singleton<MissionManager>.Instance.GetUserMissionData(missionKey);
		if(umd != null)
		{
			curValue = umd.value;
		}
		progressLabel.text = string.Format("{0}/{1}", curValue, goalValue);
		// The bar fill comes from MissionManager.GetProgress, apart from the values printed in the
		// label above.
		float per = Singleton<MissionManager>.Instance.GetProgress(Singleton<GameModeManager>.Instance.CurrentGameMode, missionKey);
		progress.Set(per);
	}
}
