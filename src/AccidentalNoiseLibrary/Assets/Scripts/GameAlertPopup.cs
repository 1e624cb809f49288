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
	}

	public void OnCancelButtonClicked()
	{
	}

	public void SetAlertMessage(string title, string message, EAlertType alertType)
	{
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
