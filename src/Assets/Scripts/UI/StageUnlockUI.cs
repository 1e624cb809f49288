/*
 * Announces a newly unlocked game mode: the stage title slides in, stays for two seconds, and
 * fades out. It then tells the map scene to unlock that mode and returns the object to the pool.
 * SetStage sets unlockMode and always requests the auto-hide path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageUnlockUI : MonoBehaviour {
	public UILabel						labelModeTitle;
	private UIWidget					widget;
	public TransformBehaviour			aniObject;
	private EGameMode					unlockMode;
	private void Awake() {
		widget							= this.gameObject.GetComponent<UIWidget> ();
	}
	
	// Use this for initialization
	void Start () {
		widget.alpha					= 1f;
		aniObject.transform.localPosition = new Vector3 (-800f, 0f, 0f);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void SetStage(EGameMode gameMode) {
		unlockMode						= gameMode;
		StageData stageData				= Singleton<GameDataManager>.Instance.GetStageData ((int)gameMode);
		labelModeTitle.text				= Localization.Get (stageData.Title);

		StopCoroutine(nameof(UIAnimationCoroutine));
		widget.alpha = 0f;
		bool fadedOut = true;
		StartCoroutine (nameof(UIAnimationCoroutine), fadedOut);
	}

	public IEnumerator UIAnimationCoroutine (object obj) {
		bool				isAutoHide		= (bool)obj;
		float				time			= 0.5f;

		// This first step runs inside StartCoroutine, so the alpha of 0 set by SetStage is
		// replaced by 1 within the same call.
		widget.alpha					= 1f;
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
			yield return new WaitForSeconds (2f);
			float timer = 0f;
			while (timer <= 0.5f) {
				// Alpha falls linearly. At timer 0.25 it is Lerp(1, 0, 0.5) = 0.5, and it is
				// forced to 0 after the loop ends.
				float fadeRatio = Mathf.Lerp (1f, 0f, timer / 0.5f);
				widget.alpha = fadeRatio;
				timer += Time.deltaTime;
				yield return null;
			}
			widget.alpha				= 0f;
			if (SceneSingleton<MapSceneManager>.Instance != null) {
				SceneSingleton<MapSceneManager>.Instance.UnlockMode (unlockMode);
			}
			// The mode is unlocked only after the full fade, just before the object goes back to
			// the pool.
			GameObjectPool.Destroy (gameObject);
		}
		yield break;
	}
}
