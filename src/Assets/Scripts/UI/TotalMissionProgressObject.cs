/*
 * Shows a progress bar and a "done/total" label: completed mission keys against all missions of
 * the current game mode. It refreshes on enable, on start and whenever NotificationCenter reports
 * a cleared mission, subscribing in OnEnable and unsubscribing in OnDisable.
 */
using UnityEngine;
using System.Collections;

public class TotalMissionProgressObject : MonoBehaviour {

	public UIProgressBar progressBar;
	public UILabel progressLabel;

	void OnEnable() {
		// The null check skips subscribing when no NotificationCenter exists in the scene;
		// progress is still drawn.
		if(SceneSingleton<NotificationCenter>.Instance != null) {
			SceneSingleton<NotificationCenter>.Instance.AddObserver(On_MissionManager_Clear_Mission, Message.MissionManager_Clear_Mission);
		}

		UpdateProgress();
	}

	// Use this for initialization
	void Start () {
		UpdateProgress();
	}

	void OnDisable() {
		if(SceneSingleton<NotificationCenter>.Instance != null) {
			SceneSingleton<NotificationCenter>.Instance.RemoveObserver(On_MissionManager_Clear_Mission);
		}
	}
	
	public void UpdateProgress() {
		Debug.Log(gameObject.name);

		System.Collections.Generic.List<MissionData> chapterList = Singleton<MissionManager>.Instance.GetAllMissionDataList(Singleton<GameModeManager>.Instance.CurrentGameMode);
		System.Collections.Generic.ICollection<string> completeList = Singleton<MissionManager>.Instance.completeMissionKeyList;
		
		if(chapterList == null || completeList == null) {
			return;
		}

		// Float division gives the bar its 0..1 fraction, e.g. 3 completed of 12 gives 0.25 and
		// "3/12".
		progressBar.value = (float)completeList.Count / (float)chapterList.Count;
		progressLabel.text = string.Format("{0}/{1}", completeList.Count, chapterList.Count);
	}

	void On_MissionManager_Clear_Mission(Notification notification) {
		UpdateProgress();
	}
}
