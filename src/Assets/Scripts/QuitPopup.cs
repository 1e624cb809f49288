/*
 * Quit confirmation popup: OK plays the click and quits the application; Cancel unregisters from
 * PopupManager and destroys itself.
 */
using UnityEngine;

public class QuitPopup : MonoBehaviour {

	public void OnOkButtonClicked() {
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
	
		DestroyObject(this.gameObject);
		Application.Quit();
	}

	public void OnCancelButtonClicked() {
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);

		SceneSingleton<PopupManager>.Instance.ClosedPopup(this.gameObject);
		DestroyObject(this.gameObject);
	}
}
