using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 업적.. rawAchievementData의 id는 업적 종류(category), value는 달성 기준값.
/// 종류마다 최고 기록(value)과 이미 보고한 업적 수(rewardCount)를 저장하고, 새로 달성한 업적을 소셜 플랫폼에 보고한다.
/// </summary>
public class AchievementExManager : Singleton<AchievementExManager>
{
	private const string CATEGORY_CREATE_TOWER = "create_tower";
	private const string CATEGORY_CLEAR_STAGE = "clear_stage";

	private const string USER_ACHIEVEMENT_FILE = "user_achievement_data";

	// 종류별 업적, 기준값 오름차순
	private Dictionary<string, List<RawAchievementData>> achievementDataDict = new Dictionary<string, List<RawAchievementData>>();
	private Dictionary<string, UserAchievementData> userAchievementDataDict = new Dictionary<string, UserAchievementData>();

	public void LoadAchievementDataFromCSV()
	{
		achievementDataDict = new Dictionary<string, List<RawAchievementData>>();

		foreach (RawAchievementData data in CSVReader.Read<RawAchievementData>("CSV/rawAchievementData"))
		{
			if (!achievementDataDict.ContainsKey(data.AchievementID))
			{
				achievementDataDict.Add(data.AchievementID, new List<RawAchievementData>());
			}
			achievementDataDict[data.AchievementID].Add(data);
		}

		foreach (List<RawAchievementData> list in achievementDataDict.Values)
		{
			list.Sort((a, b) => a.Value.CompareTo(b.Value));
		}

		userAchievementDataDict = Utility.loadDictionary<string, UserAchievementData>(USER_ACHIEVEMENT_FILE);

		Singleton<SocialPlatformManager>.Instance.InitSocialPlatform();
	}

	public void ReportAchievementCreateTower(int towerValue)
	{
		ReportAchievement(CATEGORY_CREATE_TOWER, towerValue);
	}

	public void ReportAchievementClearStage(int stageIndex)
	{
		ReportAchievement(CATEGORY_CLEAR_STAGE, stageIndex);
	}

	void ReportAchievement(string category, int value)
	{
		UserAchievementData userData;
		if (!userAchievementDataDict.TryGetValue(category, out userData))
		{
			userData = new UserAchievementData(category);
			userAchievementDataDict.Add(category, userData);
		}

		int lastValue = userData.value;
		int lastRewardCount = userData.rewardCount;

		userData.value = Mathf.Max(userData.value, value);

		List<RawAchievementData> list;
		if (achievementDataDict.TryGetValue(category, out list))
		{
			while (userData.rewardCount < list.Count && list[userData.rewardCount].Value <= userData.value)
			{
				RawAchievementData data = list[userData.rewardCount];
				Debug.Log("Achievement : " + category + " " + data.Value);
				Singleton<SocialPlatformManager>.Instance.ReportProgress(data.AchievementStoreID, 100.0f);
				userData.rewardCount++;
			}
		}

		if (userData.value != lastValue || userData.rewardCount != lastRewardCount)
		{
			Utility.saveDictionary(USER_ACHIEVEMENT_FILE, userAchievementDataDict);
		}
	}
}
