/*
 * Points the player at one stage button on the map during a tutorial step and keeps a pointer
 * object bobbing over it. SetTutorialData fills in the dialogue and narrator face, scrolls the map
 * to the stage named in ActionData, moves the pointer onto that stage's button and restarts the
 * bob loop. ShowAlertAnimation plays a short scale pulse on the same pointer. Both animations need
 * an active GameObject, and CompleteTutorial hands the object to GameObjectPool.Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialButtonGuideUI : MonoBehaviour {
	public UILabel						dialogueLabel;
	public UISprite						narratorSprite;
	public GameObject					buttonGuideObject;
	public TutorialData					tutorialData;
	private void Awake() {

	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void SetTutorialData(TutorialData tutorialData) {
		this.tutorialData						= tutorialData;
		dialogueLabel.text						= Localization.Get (tutorialData.Dialogue);
		dialogueLabel.color						= Color.white;
		// FaceType 0 to 2 picks a portrait, and any other value keeps the current sprite.
		if (tutorialData.FaceType == 0) {
			narratorSprite.spriteName			= "G_H3";
		}else if (tutorialData.FaceType == 1) {
			narratorSprite.spriteName			= "Billy_H4";
		}else if (tutorialData.FaceType == 2) {
			narratorSprite.spriteName			= "L_H2";
		}

		// Button indexes are not in stage order: stage_01 uses index 2 and stage_02 uses index 1.
		// A key that matches none of these leaves the pointer where it was.
		if (tutorialData.ActionData.Equals ("stage_00")) {
			SceneSingleton<MapSceneManager>.Instance.ScrollToStage (EGameMode.Stage_00);
			buttonGuideObject.transform.position		= SceneSingleton<MapSceneManager>.Instance.mapModeButtonList[0].transform.position;
		} else if (tutorialData.ActionData.Equals ("stage_01")) {
			SceneSingleton<MapSceneManager>.Instance.ScrollToStage (EGameMode.Stage_01);
			buttonGuideObject.transform.position		= SceneSingleton<MapSceneManager>.Instance.mapModeButtonList[2].transform.position;
		} else if (tutorialData.ActionData.Equals ("stage_02")) {
			SceneSingleton<MapSceneManager>.Instance.ScrollToStage (EGameMode.Stage_02);
			buttonGuideObject.transform.position		= SceneSingleton<MapSceneManager>.Instance.mapModeButtonList[1].transform.position;
		} else if (tutorialData.ActionData.Equals ("stage_03")) {
			SceneSingleton<MapSceneManager>.Instance.ScrollToStage (EGameMode.Stage_03);
			buttonGuideObject.transform.position		= SceneSingleton<MapSceneManager>.Instance.mapModeButtonList[3].transform.position;
		} else if (tutorialData.ActionData.Equals ("stage_04")) {
			SceneSingleton<MapSceneManager>.Instance.ScrollToStage (EGameMode.Stage_04);
			buttonGuideObject.transform.position		= SceneSingleton<MapSceneManager>.Instance.mapModeButtonList[4].transform.position;
		}

		// Unity cannot start coroutines on an inactive GameObject, so the data is still applied
		// but no bob starts.
		if (!gameObject.activeSelf) {
			return;
		}

		// Stopping by name first keeps a single bob loop running when data is set again.
		StopCoroutine(nameof(NotifyAnimationCoroutine));
		StartCoroutine (nameof(NotifyAnimationCoroutine));
	}

	public void ShowAlertAnimation() {
		if (!gameObject.activeSelf) {
			return;
		}
		StopCoroutine(nameof(AlertAnimationCoroutine));
		StartCoroutine (nameof(AlertAnimationCoroutine));
	}

	public void CompleteTutorial() {
		GameObjectPool.Destroy (gameObject);
	}

	private IEnumerator NotifyAnimationCoroutine () {
		// The start point is read after SetTutorialData has moved the pointer, so each bounce runs
		// from the button up 30 local units.
		Vector3 startPos									= buttonGuideObject.transform.localPosition;
		Vector3 endPos										= startPos + new Vector3 (0f, 30f, 0f);
		TransformBehaviour aniObject						= TransformBehaviour.GetTransformBehaviour (buttonGuideObject.gameObject);
		while (true) {
			aniObject.PlayAnimation<Vector3> (aniObject.moveLocalFunc, new TransformData<Vector3>(
				startPos, 
				endPos, 
				0.5f * Time.timeScale, 
				TransformMethod.Bounce
			));
			// Each pass waits for one bounce to finish before starting the next, and it keeps
			// looping until it is stopped or the object is deactivated.
			yield return new WaitForSeconds (0.5f * Time.timeScale);
		}
	}

	private IEnumerator AlertAnimationCoroutine() {
		TransformBehaviour aniObject						= TransformBehaviour.GetTransformBehaviour (buttonGuideObject.gameObject);

		// Three equal pulses run from scale 1 to 1.3, and each one is waited out before the next
		// starts.
		aniObject.PlayAnimation<float> (aniObject.scaleFunc, new TransformData<float>(
			1f, 
			1.3f, 
			0.3f * Time.timeScale, 
			TransformMethod.Bounce
		));
		yield return new WaitForSeconds (0.3f * Time.timeScale);
		aniObject.PlayAnimation<float> (aniObject.scaleFunc, new TransformData<float>(
			1f, 
			1.3f, 
			0.3f * Time.timeScale, 
			TransformMethod.Bounce
		));
		yield return new WaitForSeconds (0.3f * Time.timeScale);
		aniObject.PlayAnimation<float> (aniObject.scaleFunc, new TransformData<float>(
			1f, 
			1.3f, 
			0.3f * Time.timeScale, 
			TransformMethod.Bounce
		));

		yield return new WaitForSeconds (0.3f * Time.timeScale);

		yield return null;
	}
}
