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

	public string callbackParamKey = string.Empty;
	public string callbackParamValue = string.Empty;

	EAlertType alertType;

	void Awake()
	{

	}

	void OnDestroy()
	{

	}

	public void OnOkButtonClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		SceneSingleton<PopupManager>.Instance.ClosedPopup(this.gameObject);
		DestroyObject(this.gameObject);

		var container = new System.Collections.Generic.Dictionary<string, object>();
		container.Add("action", "OK");
		container.Add(callbackParamKey, callbackParamValue);
		SceneSingleton<NotificationCenter>.Instance.PostNotification(Message.Closed_GameAlert_Popup, container);
	}

	public void OnCancelButtonClicked()
	{
		GameSceneSound.Instance.PlaySound(EGameSceneSound.ButtonClick);
		SceneSingleton<PopupManager>.Instance.ClosedPopup(this.gameObject);
		DestroyObject(this.gameObject);

		var container = new System.Collections.Generic.Dictionary<string, object>();
		container.Add("action", "CANCEL");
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
