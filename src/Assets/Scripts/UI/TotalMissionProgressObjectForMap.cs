/*
 * Map-screen progress bar for a single mode, refreshed only when a caller passes the mode to
 * UpdateProgress.
 */
using UnityEngine;

public class TotalMissionProgressObjectForMap : MonoBehaviour {
	
	public UIProgressBar progressBar;
	public UILabel progressLabel;

	void OnEnable() {

	}

	// Use this for initialization
	void Start () {

	}

	public void UpdateProgress(EGameMode mode) {
		System.Collections.Generic.List<MissionData> chapterList = Singleton<MissionManager>.Instance.GetAllMissionDataList(mode);

		if(chapterList == null) {
			return;
		}


        // 맵전체 진행에서 해당스테이지의 미션데이터만
        System.Collections.Generic.Dictionary<string, UserMissionData> allUserMissionData = Singleton<MissionManager>.Instance.GetAllUserMissionData();

        // Counts only completed user mission entries whose stageIndex equals the mode's integer
        // value.
        int complete_counter = 0;

        if (allUserMissionData != null)
        {
            foreach( UserMissionData userMissionData in allUserMissionData.Values )
            {
                if ( userMissionData.stageIndex == (int) mode && userMissionData.complete )
                {
                    complete_counter ++;
                }
            }
        }

        {
            // For example, 4 completed out of 10 missions in the mode gives a bar value of 0.4 and
            // the label "4/10".
            progressBar.value = (float)complete_counter / (float)chapterList.Count;
            progressLabel.text = string.Format("{0}/{1}", complete_counter, chapterList.Count);
        }
	}
}
