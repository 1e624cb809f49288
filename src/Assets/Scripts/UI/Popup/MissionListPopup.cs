/*
 * Builds the mission list for the current game mode on Start in three passes. The grid therefore
 * orders in-progress missions first, then missions that are neither in progress nor complete, then
 * completed missions. Each row is a pooled MissionObject filled by SetMissionData, and
 * grid.Reposition lays them all out at the end.
 */
using UnityEngine;
using System.Collections.Generic;
public class MissionListPopup : MonoBehaviour
{
	public GameObject missionObjectSample;
	public UIGrid grid;

	void Start()
	{
		InitList();
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
	void InitList()
	{
		// Read once and reused by all three passes, which use it to keep the groups from
		// overlapping.
		List<string> processingKeyList = Singleton<MissionManager>.Instance.GetProcessingMissionKeyList();

		for(int i=0; i<processingKeyList.Count; i++)
		{
			MissionObject mo = GameObjectPool.Instantiate<MissionObject>(missionObjectSample);
			// A row that fails to instantiate is skipped, leaving the list one entry shorter.
			if(mo != null)
			{
				mo.transform.parent = grid.transform;
				mo.transform.localScale = Vector3.one;
				mo.transform.localPosition = Vector3.zero;
				mo.transform.localRotation = Quaternion.identity;
				
				MissionData md = Singleton<MissionManager>.Instance.GetMissionData(Singleton<GameModeManager>.Instance.CurrentGameMode, processingKeyList[i]);
				mo.SetMissionData(md);
			}
		}
		
		List<MissionData> allList = Singleton<MissionManager>.Instance.GetAllMissionDataList(Singleton<GameModeManager>.Instance.CurrentGameMode);
		
		for(int i=0; i<allList.Count; i++)
		{
			MissionData md = allList[i];
			// Skips missions already added by the first pass and completed ones, which the third
			// pass adds. For example, with A in progress, B untouched and C complete, this pass
			// adds only B.
			if(processingKeyList.Contains(md.Key))
			{
				continue;
			}
			
			if(Singleton<MissionManager>.Instance.completeMissionKeyList.Contains(md.Key))
			{
				continue;
			}

			MissionObject mo = GameObjectPool.Instantiate<MissionObject>(missionObjectSample);
			if(mo != null)
			{
				mo.transform.parent = grid.transform;
				mo.transform.localScale = Vector3.one;
				mo.transform.localPosition = Vector3.zero;
				mo.transform.localRotation = Quaternion.identity;
				
				mo.SetMissionData(allList[i]);
			}
		}
		
		// Completed missions are listed in completeMissionKeyList order. Keys that are also in
		// progress were added in the first pass, so they are skipped to avoid a duplicate row.
		foreach(string key in Singleton<MissionManager>.Instance.completeMissionKeyList)
		{
			if(processingKeyList.Contains(key))
			{
				continue;
			}

			MissionObject mo = GameObjectPool.Instantiate<MissionObject>(missionObjectSample);
			if(mo != null)
			{
				mo.transform.parent = grid.transform;
				mo.transform.localScale = Vector3.one;
				mo.transform.localPosition = Vector3.zero;
				mo.transform.localRotation = Quaternion.identity;
				
				MissionData md = Singleton<MissionManager>.Instance.GetMissionData(Singleton<GameModeManager>.Instance.CurrentGameMode, key);
				mo.SetMissionData(md);
			}
		}
		
		// Called once after all passes so the grid positions every new child together.
		grid.Reposition();
		
	}

	public void OnOkButtonClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

		SceneSingleton<PopupManager>.Instance.ClosedPopup(this.gameObject);
		DestroyObject(this.gameObject);
	}
}
