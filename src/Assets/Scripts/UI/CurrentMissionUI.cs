/*
 * Slide-in panel that lists the current missions and tower stats. Start records the panel's
 * starting local position as the hidden spot and x = −280 as the shown spot. Show refreshes the
 * content and slides the panel in, and Hide slides it back out. Show decides whether the panel is
 * hidden only by an exact position match with the hidden spot; if it does not match, Show hides
 * the panel instead. With `autoDisappear` the panel hides itself after 2 real seconds; otherwise
 * the game is paused once it is in place. A mission-clear notification lights the "new" badge and
 * refreshes the tower stats.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CurrentMissionUI : TransformBehaviour
{
    public List<CompleteMissionObject> missionObjectList;
    public UISprite newBadgeSprite;
    Vector3 appearPos;
    Vector3 disappearPos;
    public GameObject dimmedObject;
    public List<TowerStatObject> towerStatObjectList;
    /// <summary>
    /// Set true when the appear animation starts and false when the disappear one starts. It lets
    /// the auto-hide skip Hide if the panel was already hidden.
    /// </summary>
    bool isAppear;
    public BackKey backKey;
    public TotalMissionProgressObject totalMissionProgressObject;

    // Use this for initialization
    void Start()
    {
        NotificationCenter notificationCenter = SceneSingleton<NotificationCenter>.Instance;
        if (notificationCenter != null)
        {
            // The observer is added only when a notification center exists in the scene. Without
            // one the badge never lights.
            notificationCenter.AddObserver(On_MissionManager_Clear_Mission, Message.MissionManager_Clear_Mission, null);
        }

        appearPos = new Vector3(-280f, 0f, 0f);
        // Start must run before Show. Otherwise `disappearPos` is still zero and Show's position
        // test compares against the wrong spot.
        disappearPos = this.gameObject.transform.localPosition;
        dimmedObject.SetActive(false);
        newBadgeSprite.alpha = 0f;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Key i always goes to row i. An empty key leaves its row hidden but still uses up that slot.
    /// `missionObjectList` needs at least as many entries as there are keys.
    /// </summary>
    public void SetMissions(List<string> missionKeyList)
    {
        foreach (CompleteMissionObject missionObject in missionObjectList)
        {
            missionObject.gameObject.SetActive(false);
        }

        if (missionKeyList == null || missionKeyList.Count == 0)
        {
            return;
        }

        for (int i = 0; i < missionKeyList.Count; i++)
        {
            string missionKey = missionKeyList[i];
            if (string.IsNullOrEmpty(missionKey))
            {
                continue;
            }

			CompleteMissionObject missionObject = missionObjectList[i];
			missionObject.gameObject.SetActive(true);
			missionObject.SetMissionData(missionKey);
        }
    }

    public void OnOkButtonClicked()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
        Hide();
    }

    public void OnShowTotalMissionButtonClicked()
    {
        GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
        Hide();
        SceneSingleton<NotificationCenter>.Instance.SendNotification(Message.Create_MissionList_Popup);
    }

    public void Hide()
    {
        backKey.enabled = false;
        SceneSingleton<PopupManager>.Instance.ClosedPopup(gameObject);
        dimmedObject.SetActive(false);
        // Both coroutines are stopped before restarting so that two slide animations never run at
        // once. Stopping by name works because they are started by name.
        StopCoroutine("AppearAnimationCoroutine");
        StopCoroutine("DisappearAnimationCoroutine");
        StartCoroutine("DisappearAnimationCoroutine");
    }

    public void Show(bool autoDisappear)
    {
        foreach (TowerStatObject towerStatObject in towerStatObjectList)
        {
            towerStatObject.UpdateStat();
        }

        // During a slide the position matches neither end, so a Show call in mid-animation also
        // hides the panel.
        if (this.gameObject.transform.localPosition != disappearPos)
        {
            Hide();
            return;
        }

		
		totalMissionProgressObject.UpdateProgress ();

        newBadgeSprite.alpha = 0f;
        dimmedObject.SetActive(true);

        SceneSingleton<PopupManager>.Instance.currentPopup = this.gameObject;

		StopCoroutine("AppearAnimationCoroutine");
		// The string form of StartCoroutine passes a single object argument, which is why the
		// coroutine takes `object` and casts it to bool.
		StartCoroutine("AppearAnimationCoroutine", autoDisappear);
    }

	public IEnumerator AppearAnimationCoroutine(object obj)
	{
		isAppear = true;
		backKey.enabled = true;

		bool autoDisappear = (bool)obj;

		// Ignoring time scale, together with the realtime waits, lets the slide run while the game
		// is paused.
		ignoreTimeScale = true;
		float duration = 0.5f;

		PlayAnimation<Vector3>(moveLocalFunc, new TransformData<Vector3>(disappearPos, appearPos, duration, TransformMethod.EaseOut));
		yield return new WaitForSecondsRealtime(duration);
		// Snaps to the exact end point after the easing so that Show's equality test against the
		// positions holds.
		gameObject.transform.localPosition = appearPos;

		if(!autoDisappear)
		{
			// Without auto-disappear, the game stays paused for as long as the panel is shown.
			SceneSingleton<GameSpeedManager>.Instance.Pause();
		}
		else
		{
			yield return new WaitForSecondsRealtime(2f);

			if (isAppear)
			{
			    Hide();
			}
		}
	}

	public IEnumerator DisappearAnimationCoroutine()
	{
		isAppear = false;
		float duration = 0.5f;

		ignoreTimeScale = true;
		PlayAnimation<Vector3>(moveLocalFunc, new TransformData<Vector3>(appearPos, disappearPos, duration, TransformMethod.EaseOut));
		yield return new WaitForSecondsRealtime(duration);
		gameObject.transform.localPosition = disappearPos;
	}

    void On_MissionManager_Clear_Mission(Notification notification)
    {
        // Shows the badge; Show hides it again the next time the panel opens.
        newBadgeSprite.alpha = 1f;
        foreach (TowerStatObject towerStatObject in towerStatObjectList)
        {
            towerStatObject.UpdateStat();
        }
    }
}
