/*
 * Shows a yes-or-no tutorial question with a narrator portrait, and either button returns the
 * dialog to the pool and posts TutorialManager_Tutorial_Finished. The notification carries the
 * stored TutorialData under "tutorialData" plus "action" set to "yes" or "no", so a listener can
 * branch on the answer. SetTutorialData has to come first so that the data is present.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialQuestionDialogUI : MonoBehaviour {
	public UILabel						dialogueLabel;
	public UISprite						narratorSprite;
	private UIWidget					widget;
	public TransformBehaviour			aniObject;
	private TutorialData				tutorialData;

	private void Awake() {
		widget							= this.gameObject.GetComponent<UIWidget> ();
	}
	
	// Use this for initialization
	void Start () {
		widget.alpha					= 1f;
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void SetTutorialData(TutorialData tutorialData) {
		this.tutorialData						= tutorialData;
		dialogueLabel.text						= Localization.Get (tutorialData.Dialogue);
		dialogueLabel.color						= Color.white;
		if (tutorialData.FaceType == 0) {
			narratorSprite.spriteName			= "G_H3";
		}else if (tutorialData.FaceType == 1) {
			narratorSprite.spriteName			= "Billy_H4";
		}else if (tutorialData.FaceType == 2) {
			narratorSprite.spriteName			= "L_H2";
		}
	}

	/// <summary>
	/// OK and Cancel differ only in the "action" value they send.
	/// </summary>
	public void OnOkButtonClicked() {
		GameObjectPool.Destroy (this.gameObject);
		Dictionary<string, object> info = new Dictionary<string, object> ();
		info.Add ("tutorialData", tutorialData);
		info.Add ("action", "yes");
		SceneSingleton<NotificationCenter>.Instance.PostNotification (Message.TutorialManager_Tutorial_Finished, info);
	}

	public void OnCancelButtonClicked() {
		GameObjectPool.Destroy (this.gameObject);
		Dictionary<string, object> info = new Dictionary<string, object> ();
		info.Add ("tutorialData", tutorialData);
		info.Add ("action", "no");
		SceneSingleton<NotificationCenter>.Instance.PostNotification (Message.TutorialManager_Tutorial_Finished, info);
	}
	
	public IEnumerator TutorialUIAnimationCoroutine () {
		float				time			= 0.5f;
		
		// Forces full opacity, then slides the dialog in from x = -800 to the origin with ease-out
		// over 0.5 seconds. The routine itself finishes after one frame.
		widget.alpha						= 1f;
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
		yield return null;
	}
}
