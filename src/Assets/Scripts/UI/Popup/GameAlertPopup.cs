/*
 * Shows a title and message with either a single OK button or a yes/no pair. When a button is
 * pressed, it closes and destroys itself, then posts a Closed_GameAlert_Popup notification
 * carrying the pressed action plus one caller-supplied key/value pair. Callers fill the two
 * callback fields and then call SetAlertMessage, which stores the text and type and refreshes the
 * labels and button bundles in one step.
 */
using UnityEngine;

public class GameAlertPopup : MonoBehaviour
{

	public enum EAlertType
	{
		TYPE_OK,
		TYPE_YESNO,
	}

	public UILabel labelTitle;
	public UILabel labelMessage;

	public GameObject okButtonBundleObject;
	public GameObject yesnoButtonBundleObject;

	string title;
	string message;

	/// <summary>
	/// The callback key goes into the same dictionary as "action" through Add, so it must differ
	/// from "action". When left empty, the entry is stored under an empty-string key.
	/// </summary>
	public string callbackParamKey = string.Empty;
	public string callbackParamValue = string.Empty;

	EAlertType alertType;

	void Awake()
	{

	}

	void OnDestroy()
	{

	}

	/// <summary>
	/// Wired to the OK button and to the yes button of the yes/no bundle; it reports the action
	/// "OK", while the cancel handler reports "CANCEL".
	/// </summary>
	public void OnOkButtonClicked()
	{
		Close("OK");
	}

	public void OnCancelButtonClicked()
	{
		Close("CANCEL");
	}

	// 팝업을 닫고 누른 버튼(action)과 콜백 값을 알린다
	void Close(string action)
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		SceneSingleton<PopupManager>.Instance.ClosedPopup(this.gameObject);
		DestroyObject(this.gameObject);

		var container = new System.Collections.Generic.Dictionary<string, object>();
		container.Add("action", action);
		container.Add(callbackParamKey, callbackParamValue);
		SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Closed_GameAlert_Popup, container);
	}

	public void SetAlertMessage(string title, string message, EAlertType alertType)
	{
		this.title = title;
		this.message = message;
		this.alertType = alertType;

		UpdateUI();
	}

	public void UpdateUI()
	{
		labelTitle.text = title;
		labelMessage.text = message;

		// Any type other than TYPE_OK, which here means TYPE_YESNO, hides the OK bundle and shows
		// the yes/no bundle instead.
		if(alertType == EAlertType.TYPE_OK)
		{
			okButtonBundleObject.SetActive(true);
			yesnoButtonBundleObject.SetActive(false);
		}
		else
		{
			okButtonBundleObject.SetActive(false);
			yesnoButtonBundleObject.SetActive(true);
		}
	}
}
