/*
 * Shows a stage's title and clear goal on a sliding panel over a dimmed background. SetTargetData
 * fills in the text, puts the clear value into the {tower} or {wave} placeholder, and starts the
 * slide-in coroutine by name. The close coroutine slides the panel out to the right and hides the
 * dimmer once the panel has left.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageTargetUI : MonoBehaviour {
	public UILabel						titleLabel;
	public UILabel						targetLael;
	public TransformBehaviour			aniObject;
	public GameObject					dimmedObject;
	private void Awake() {
		
	}
	
	// Use this for initialization
	void Start () {
		// Parks the panel off screen to the left and hides the dimmer until target data arrives.
		aniObject.transform.localPosition = new Vector3 (-800f, 0f, 0f);
		dimmedObject.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void SetTargetData(StageData stageData) {

		// Stops any slide-in that was started earlier by name, so repeated calls do not stack.
		StopCoroutine(nameof(StageTargetUIAnimationCoroutine));

		bool	moveOut					= true;

		titleLabel.text					= Localization.Get(stageData.Title);
		string desc						= Localization.Get(stageData.ClearTargetDesc);

		if (stageData.ClearType == EStageClearType.BuildTower) {
			// For example, a BuildTower stage with ClearValue 5 turns "{tower}" into "5". Other
			// clear types keep the localized text unchanged.
			desc = desc.Replace("{tower}", stageData.ClearValue.ToString());
		}else if(stageData.ClearType == EStageClearType.ZombieWave) {
			desc = desc.Replace("{wave}", stageData.ClearValue.ToString());
		}
		targetLael.text					= desc;

		moveOut							= false;
		// moveOut is false here, so the panel stays up until OnClickCloseButton runs.
		StartCoroutine (nameof(StageTargetUIAnimationCoroutine), moveOut);
	}

	public void OnClickCloseButton() {
		StartCoroutine (StageTargetUICloseCoroutine ());
	}

	public IEnumerator StageTargetUIAnimationCoroutine (object obj) {
		bool				isAutoHide				= (bool)obj;
		float				time					= 0.5f;

		dimmedObject.SetActive (true);
		aniObject.PlayAnimation<Vector3>
		(
			aniObject.moveLocalFunc,
			new TransformData<Vector3>
			(
				new Vector3 (-800f, 0f, 0f),
				Vector3.zero,
				time,
				TransformMethod.EaseOut 
			)
		);
		if (isAutoHide) {
			// Real-time waits keep the hide timing working even when Time.timeScale is 0.
			yield return new WaitForSecondsRealtime (2f);
			StartCoroutine (StageTargetUICloseCoroutine ());
		}
		yield break;
	}

	public IEnumerator StageTargetUICloseCoroutine () {
		float				time			= 0.5f;
		aniObject.PlayAnimation<Vector3>
		(
			aniObject.moveLocalFunc,
			new TransformData<Vector3>
			(
				Vector3.zero,
				new Vector3 (800f, 0f, 0f),
				time,
				TransformMethod.EaseOut 
			)
		);
		yield return new WaitForSecondsRealtime (time);
		dimmedObject.SetActive (false);
		yield break;
	}
}
