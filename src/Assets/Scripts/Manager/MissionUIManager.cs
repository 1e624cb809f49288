/*
 * Shows a sliding banner for each completed or newly started mission, one banner at a time. The
 * notification handlers and ShowCompletedMissionUI only enqueue keys. A loop started by Reset
 * drains the queue, waits while a banner (tracked by isShowingMissionUI) or a MissionRewardUI is
 * still up, and starts a completion or new-mission coroutine for each entry. All waits are
 * realtime and the animations ignore timescale, so the sequence runs even while game time is
 * paused. Nothing is displayed until Reset has started the loop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionUIManager : SceneSingleton <MissionUIManager>
{
	public GameObject uiParent;
	public CurrentMissionUI currentMissionUi;
	/// <summary>
	/// Pending banners in notification order; only the processing loop removes entries.
	/// </summary>
	private Queue<UpdatedMissionKeyData> updatedMissionQueue;
	public MissionRewardUI missionRewardUIPrefab;
	public GameObject completedMissionObjectSample;
	public GameObject missionStartPoint;
	public GameObject missionEndPoint;
	
	/// <summary>
	/// Set by a banner coroutine once its pooled object exists and cleared when it is returned; the
	/// loop does not dequeue while it is true.
	/// </summary>
	private bool isShowingMissionUI = false;
	
	#region Monobehaviour Functions

	void Awake()
	{
		// Created before subscribing, so the handlers never enqueue into a null queue.
		updatedMissionQueue = new Queue<UpdatedMissionKeyData>();
		
		NotificationCenter notiCenter = SceneSingleton<NotificationCenter>.Instance;
		if(notiCenter == null)
		{
			return;
		}
		
		notiCenter.AddObserver(On_MissionManager_Clear_Mission, Message.MissionManager_Clear_Mission, null);
		notiCenter.AddObserver(On_MissionManager_New_Mission, Message.MissionManager_New_Mission, null);
	}
	
	void Update()
	{
	}
	
	void OnDestroy()
	{
		NotificationCenter notiCenter = SceneSingleton<NotificationCenter>.Instance;
		if(notiCenter != null)
		{
			notiCenter.RemoveObserver(On_MissionManager_Clear_Mission);
			notiCenter.RemoveObserver(On_MissionManager_New_Mission);
		}
		
		updatedMissionQueue.Clear();
		
		StopCoroutine("ProcessUpdateMissionUICoroutine");
	}
	
	#endregion

	#region Public Functions

	/// <summary>
	/// Drops pending banners and restarts the loop; stopping first keeps two loops from draining
	/// the same queue. Starting it by name is what lets the string-based StopCoroutine calls find
	/// it.
	/// </summary>
	public void Reset()
	{
		updatedMissionQueue.Clear();
	
		StopCoroutine("ProcessUpdateMissionUICoroutine");
		StartCoroutine("ProcessUpdateMissionUICoroutine");
	}
	
	/// <summary>
	/// Returns false and shows nothing when the panel is unassigned or MissionManager reports no
	/// in-progress keys.
	/// </summary>
	public bool ShowCurrentMissionUI(bool autoClose)
	{
		if(currentMissionUi == null)
			return false;

		List<string> list = Singleton<MissionManager>.Instance.GetProcessingMissionKeyList();
		if(list == null || list.Count == 0)
			return false;
		
		currentMissionUi.SetMissions(list);
		currentMissionUi.Show(autoClose);
		
		return true;
	}
	
	/// <summary>
	/// Only queues the key; isNewMission decides which banner coroutine the loop runs later.
	/// </summary>
	public void ShowCompletedMissionUI(string completeMissionKey, bool isNewMission)
	{
		UpdatedMissionKeyData data = new UpdatedMissionKeyData(completeMissionKey, isNewMission);
		updatedMissionQueue.Enqueue(data);
	}
	
	#endregion
	
	#region Processing Functions - Coroutine

	/// <summary>
	/// The checks are ordered: an open reward UI blocks first, then a running banner, and only then
	/// is the queue read, so banners do not overlap.
	/// </summary>
	IEnumerator ProcessUpdateMissionUICoroutine()
	{
		while(true)
		{
			while(true)
			{
				//뽑기 결과 보여주는 UI가 켜져있으면 꺼질때까지 대기
				if(MissionRewardUI.enabledObject != null)
				{
					yield return null;
					continue;
				}
				//이전 미션완료 표시가 끝나지 않았으면 대기
				else if(isShowingMissionUI)
				{
					yield return null;
					continue;
				}
				//미션 완료 큐에 데이터가 있으면 출력
				else if(updatedMissionQueue.Count > 0)
				{
					UpdatedMissionKeyData updatedMissionKeyData = updatedMissionQueue.Dequeue();
					
					if(!updatedMissionKeyData.isNewMission)
					{
						// StartCoroutine runs the banner coroutine up to its first yield at once,
						// so isShowingMissionUI is already true when this loop resumes.
						StartCoroutine(CompleteMissionUICoroutine(updatedMissionKeyData.missionKey));
					}
					else
					{
						StartCoroutine(NextMissionUICoroutine(updatedMissionKeyData.missionKey));
					}
					
					//다음 코루틴 실행까지의 우정력 지급 연출이 끝나는 시간만큼 대기
					yield return new WaitForSecondsRealtime(2f); //CompleteMissionUICoroutine()에서 사용하는 시간다음 미션 UI 보여줄때까진 걸리는 시간 포함 유지
					
					continue;
				}
				//둘 다 해당 사항이 없으면 잠시 쉬었다가 다시 검사
				else
				{
					// When idle, polls every half second of real time instead of every frame.
					yield return new WaitForSecondsRealtime(0.5f);
					continue;
				}
			}
		}
	}

	/// <summary>
	/// Completion banner: slides in (0.5 s), shows the check mark (1 s), shows the reward popup,
	/// holds for 2 s and slides back (0.5 s), about 4 s before the flag clears. If the pool returns
	/// null, it exits before setting the flag, and the loop moves on after its 2 s wait.
	/// </summary>
	IEnumerator CompleteMissionUICoroutine(object obj)
	{
		string missionKey = (string)obj;
		
		CompleteMissionObject completedMission = GameObjectPool.Instantiate<CompleteMissionObject>(completedMissionObjectSample);
		if(completedMission == null)
			yield break;

		GameSceneSound.Instance.PlaySound(EGameSceneSound.MissionCompleted);
		
		isShowingMissionUI = true;
		
		// Reset the local transform after reparenting so the pooled object starts at the UI
		// parent's origin at unit scale.
		completedMission.transform.parent = uiParent.transform;
		completedMission.transform.localScale = Vector3.one;
		completedMission.transform.localPosition = Vector3.zero;
		completedMission.transform.localRotation = Quaternion.identity;

		TransformBehaviour objTransBehaviour = TransformBehaviour.GetTransformBehaviour(completedMission.gameObject);
		// Keeps the animation in step with the realtime waits.
		objTransBehaviour.ignoreTimeScale = true;

		completedMission.SetMissionData(missionKey);
		completedMission.titleLabel.text = Localization.Get("mission_complete", true);
		completedMission.SetComplete(true);
		
		Vector3 startPos = missionStartPoint.transform.localPosition;
		Vector3 returnPos = startPos;
		Vector3 endPos = missionEndPoint.transform.localPosition;
		// Hidden until the banner has arrived, then faded in below.
		completedMission.checkSprite.alpha = 0f;
		
		//2-1) 0.5초에 걸쳐서 제자리에 도착
		float fromStartToEnd = 0.5f;
		objTransBehaviour.PlayAnimation(objTransBehaviour.moveLocalFunc, new TransformData<Vector3>(startPos, endPos, fromStartToEnd, TransformMethod.EaseOut));
		yield return new WaitForSecondsRealtime(fromStartToEnd);
		// Snaps to the exact end point in case the eased move had not quite finished when the wait
		// ended.
		objTransBehaviour.transform.localPosition = endPos;
		
		//2-2) 미션 텍스트 앞에 체크 표시가 나타나도록
		TransformBehaviour checkMarkTransBehaviour = TransformBehaviour.GetTransformBehaviour(completedMission.checkSprite.gameObject);
		checkMarkTransBehaviour.PlayAnimation(checkMarkTransBehaviour.alphaFunc, new TransformData<float>(0f, 1f, 0.5f));
		// The check mark shrinks from 4x to normal size while it fades in over the same 0.5 s; the
		// 1 s wait leaves a short pause afterwards.
		checkMarkTransBehaviour.PlayAnimation(checkMarkTransBehaviour.scaleFunc, new TransformData<float>(4f, 1f, 0.5f, TransformMethod.EaseIn));
		yield return new WaitForSecondsRealtime(1f);
		
		//4) 획득 보상 텍스트가 나온다.
		if(missionRewardUIPrefab != null)
		{
			// The popup is a separate pooled object placed 100 units above the UI origin, and this
			// coroutine does not destroy it. While MissionRewardUI.enabledObject is set, the loop
			// holds back the next banner.
			MissionRewardUI uiInstance = GameObjectPool.Instantiate<MissionRewardUI>(missionRewardUIPrefab.gameObject);
			uiInstance.Set(missionKey);
	
			uiInstance.transform.parent = uiParent.transform;
			uiInstance.transform.localScale = Vector3.one;
			uiInstance.transform.localRotation = Quaternion.identity;
			uiInstance.transform.localPosition = Vector3.up * 100f;

		}
		yield return new WaitForSecondsRealtime(2f);
		
		//6) 0.5초에 걸쳐서 원래 위치로 돌아온다.
		objTransBehaviour.PlayAnimation(objTransBehaviour.moveLocalFunc, new TransformData<Vector3>(endPos, returnPos, fromStartToEnd, TransformMethod.EaseOut));
		yield return new WaitForSecondsRealtime(fromStartToEnd);

		GameObjectPool.Destroy(completedMission.gameObject);
		// Cleared last, after the object is back in the pool, which releases the loop.
		isShowingMissionUI = false;
	}
	
	
	/// <summary>
	/// Same slide as the completion banner, but with no sound, check mark or reward; about 3 s in
	/// all.
	/// </summary>
	IEnumerator NextMissionUICoroutine(object obj)
	{
		string missionKey = (string)obj;
		CompleteMissionObject completedMission = GameObjectPool.Instantiate<CompleteMissionObject>(completedMissionObjectSample);
		if(completedMission == null)
			yield break;

		isShowingMissionUI = true;
		
		completedMission.transform.parent = uiParent.transform;
		completedMission.transform.localScale = Vector3.one;
		completedMission.transform.localPosition = Vector3.zero;
		completedMission.transform.localRotation = Quaternion.identity;
		
		TransformBehaviour objTransBehaviour = TransformBehaviour.GetTransformBehaviour(completedMission.gameObject);
		objTransBehaviour.ignoreTimeScale = true;
		
		completedMission.SetMissionData(missionKey);
		completedMission.titleLabel.text = Localization.Get("new_mission", true);
		completedMission.SetComplete(false);
		
		Vector3 startPos = missionStartPoint.transform.localPosition;
		Vector3 returnPos = startPos;
		Vector3 endPos = missionEndPoint.transform.localPosition;
		
		//2-1) 0.5초에 걸쳐서 제자리에 도착
		float fromStartToEnd = 0.5f;
		objTransBehaviour.PlayAnimation(objTransBehaviour.moveLocalFunc, new TransformData<Vector3>(startPos, endPos, fromStartToEnd, TransformMethod.EaseOut));
		yield return new WaitForSecondsRealtime(fromStartToEnd);
		objTransBehaviour.transform.localPosition = endPos;
		
		yield return new WaitForSecondsRealtime(2f);
		
		//6) 0.5초에 걸쳐서 원래 위치로 돌아온다.
		objTransBehaviour.PlayAnimation(objTransBehaviour.moveLocalFunc, new TransformData<Vector3>(endPos, returnPos, fromStartToEnd, TransformMethod.EaseOut));
		yield return new WaitForSecondsRealtime(fromStartToEnd);
		
		GameObjectPool.Destroy(completedMission.gameObject);
		isShowingMissionUI = false;
	}

	#endregion
	
	#region Processing Functions - On Message

	void On_MissionManager_Clear_Mission(Notification notification)
	{
		// The cast throws if the "missionData" entry is not a MissionData.
		MissionData missionData = (MissionData)notification.userInfo["missionData"];
		ShowCompletedMissionUI(missionData.Key, false);
		SceneSingleton<EventTrackingManager>.Instance.EventMission(missionData.Index);
		
		// Reward keys that contain "unlock_stage" also fire the grand-mission tracking event.
		if ( missionData.RewardKey.Contains("unlock_stage")) {
			SceneSingleton<EventTrackingManager>.Instance.EventClearGrandMission();
		}
	}

	void On_MissionManager_New_Mission(Notification notification)
	{
		MissionData missionData = (MissionData)notification.userInfo["missionData"];
		ShowCompletedMissionUI(missionData.Key, true);
	}
	
	#endregion
}
