/*
 * Keeps player records in persistent storage and rereads them on every call: the play count and
 * the no-ad flag in PlayerPrefs, and two lists of mode names, unlocked and waiting, through
 * Utility's list load and save. UnlockMode moves a mode from the waiting list into the unlocked
 * list. Modes are stored by their ToString names.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 유저 기록: 플레이 횟수, 광고 제거 구매, 열린 스테이지와 열릴 차례를 기다리는 스테이지. 매번 저장소에서 읽는다.
/// </summary>
public class UserDataTrackingManager : SceneSingleton<UserDataTrackingManager>
{
	private const string PLAY_COUNT_KEY = "user_play_count";
	private const string UNLOCK_MODE_FILE = "unlock_mode_list";
	private const string UNLOCK_WAITING_MODE_FILE = "unlock_waiting_mode_list";

	public bool IsNoAdPurchasedUser()
	{
		return PlayerPrefs.GetInt(RemoveAdButton.NO_AD_KEY, 0) == 1;
	}

	public void PlayCount()
	{
		// Reads, adds one and writes back, then Save flushes PlayerPrefs to disk right away.
		PlayerPrefs.SetInt(PLAY_COUNT_KEY, GetPlayCount() + 1);
		PlayerPrefs.Save();
	}

	public int GetPlayCount()
	{
		return PlayerPrefs.GetInt(PLAY_COUNT_KEY, 0);
	}

	// Stage_00부터 DEFAULT_UNLOCK_MODE_COUNT개는 처음부터 열려 있다.
	public bool IsUnlockMode(EGameMode mode)
	{
		// With DEFAULT_UNLOCK_MODE_COUNT at 1 only Stage_00 passes; Invaild (-1), later stages and
		// the modes after Count are looked up in the saved list.
		if (mode >= EGameMode.Stage_00 && (int)mode < Config.DEFAULT_UNLOCK_MODE_COUNT)
		{
			return true;
		}
		return Utility.loadList<string>(UNLOCK_MODE_FILE).Contains(mode.ToString());
	}

	public void UnlockMode(EGameMode mode)
	{
		List<string> unlockModeList = Utility.loadList<string>(UNLOCK_MODE_FILE);
		if (!unlockModeList.Contains(mode.ToString()))
		{
			unlockModeList.Add(mode.ToString());
			Utility.saveList(UNLOCK_MODE_FILE, unlockModeList);
		}

		List<string> waitingModeList = GetUnlockWaitingModeList();
		// Remove returns false when the mode was not waiting, so the waiting file is rewritten
		// only when it changes.
		if (waitingModeList.Remove(mode.ToString()))
		{
			Utility.saveList(UNLOCK_WAITING_MODE_FILE, waitingModeList);
		}
	}

	// 미션 보상으로 열릴 스테이지. 맵에서 연출 후 UnlockMode로 연다.
	public void AddUnlockWaitingMode(EGameMode mode)
	{
		List<string> waitingModeList = GetUnlockWaitingModeList();
		if (!waitingModeList.Contains(mode.ToString()))
		{
			waitingModeList.Add(mode.ToString());
			Utility.saveList(UNLOCK_WAITING_MODE_FILE, waitingModeList);
		}
	}

	public List<string> GetUnlockWaitingModeList()
	{
		return Utility.loadList<string>(UNLOCK_WAITING_MODE_FILE);
	}
}
