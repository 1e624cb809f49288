using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 업적.. rawAchievementData의 id는 업적 종류(category), value는 달성 기준값.
/// create_tower는 만든 타워 값 이하의 업적을 모두, clear_stage는 깬 스테이지의 업적만 달성한다.
/// 기록(UserAchievementData)마다 최고값(value)과 이미 보고한 업적 수(rewardCount)를 저장하고, 새로 달성한 업적을 소셜 플랫폼에 보고한다.
/// </summary>
public class AchievementExManager : Singleton<AchievementExManager>
{
	private const string CATEGORY_CREATE_TOWER = "create_tower";
	private const string CATEGORY_CLEAR_STAGE = "clear_stage";

	private const string USER_ACHIEVEMENT_FILE = "user_achievement_data";

	// 종류별 업적, 기준값 오름차순
	private Dictionary<string, List<RawAchievementData>> achievementDataDict = new Dictionary<string, List<RawAchievementData>>();
	// create_tower 는 종류 하나, clear_stage 는 스테이지마다 (clear_stage_N)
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
		ReportAchievement(CATEGORY_CREATE_TOWER, CATEGORY_CREATE_TOWER, towerValue, data => data.Value <= towerValue);
	}

	public void ReportAchievementClearStage(int stageIndex)
	{
		ReportAchievement(CATEGORY_CLEAR_STAGE + "_" + stageIndex, CATEGORY_CLEAR_STAGE, stageIndex, data => data.Value == stageIndex);
	}

	void ReportAchievement(string userKey, string category, int value, System.Predicate<RawAchievementData> reached)
	{
		UserAchievementData userData;
		if (!userAchievementDataDict.TryGetValue(userKey, out userData))
		{
			userData = new UserAchievementData(category);
			userAchievementDataDict.Add(userKey, userData);
		}

		int lastValue = userData.value;
		int lastRewardCount = userData.rewardCount;

		userData.value = Mathf.Max(userData.value, value);

		List<RawAchievementData> list;
		if (achievementDataDict.TryGetValue(category, out list))
		{
			// 달성한 업적 중 아직 보고하지 않은 것 (기준값 오름차순이므로 앞의 rewardCount 개는 보고됨)
			List<RawAchievementData> reachedList = list.FindAll(reached);
			while (userData.rewardCount < reachedList.Count)
			{
				RawAchievementData data = reachedList[userData.rewardCount];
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
