/*
 * Language chooser. Awake creates one pooled LanguageSettingObject under the grid for each known
 * localization language. A row click calls SetLanguage, which records the pick and moves the
 * highlight. OK applies a changed pick, saves the game archive when it is not in tutorial mode,
 * and reloads the Intro scene, while Cancel just closes.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageSettingPopup : MonoBehaviour
{
	public LanguageSettingObject languageSettingObjectPrefab;

	public UIGrid grid;

	/// <summary>
	/// Stays empty until a row is clicked, so pressing OK without choosing changes nothing.
	/// </summary>
	public string selectedLanguage = string.Empty;

	List<LanguageSettingObject> objectList = new List<LanguageSettingObject>();
	
	void Awake()
	{
		foreach(var key in Localization.knownLanguages)
		{
			LanguageSettingObject o = GameObjectPool.Instantiate<LanguageSettingObject>(languageSettingObjectPrefab.gameObject);
			o.Set(key, this);
			// Each row is reparented under the grid and its local transform is reset, so the grid
			// alone decides placement when Reposition runs after the loop.
			o.transform.parent = grid.transform;
			o.transform.localScale = Vector3.one;
			o.transform.localPosition = Vector3.zero;
			o.transform.localRotation = Quaternion.identity;
			objectList.Add(o);
		}
		grid.Reposition();
	}

	public void SetLanguage(string key)
	{
		selectedLanguage = key;
		// Every row is visited, and only rows whose key equals the pick get the lit toggle and
		// bg01 background; all others are reset to bg02.
		foreach(LanguageSettingObject o in objectList)
		{
			if(o.key == key)
			{
				o.toggleSprite.alpha = 1;
				o.bgSprite.spriteName = "2048_ui_language_bg01";
			}
			else
			{
				o.toggleSprite.alpha = 0;
				o.bgSprite.spriteName = "2048_ui_language_bg02";
			}
		}
	}

	public void ButtonClick()
	{

	}

	public void OnOkButtonClicked()
	{
		// Applies only a real change; picking the already active language just closes the popup.
		if(string.IsNullOrEmpty(selectedLanguage) == false && selectedLanguage != Localization.language)
		{
			LanguageSetting.SetLanguage(selectedLanguage);
			// The archive is saved before the scene load, and only if its manager exists and no
			// tutorial is running.
			if(SceneSingleton<GameArchiveManager>.Instance != null && SceneSingleton<TutorialManager>.Instance.tutorialMode == false)
			{
				SceneSingleton<GameArchiveManager>.Instance.SaveArchiveData();
			}
			UnityEngine.SceneManagement.SceneManager.LoadScene("Intro");
		}

		// Runs on every OK press, including after LoadScene has been requested, so the popup is
		// always unregistered and returned to the pool.
		SceneSingleton<PopupManager>.Instance.ClosedPopup(this.gameObject);
		GameObjectPool.Destroy(this.gameObject);
	}
	
	public void OnCancelButtonClicked()
	{
		SceneSingleton<PopupManager>.Instance.ClosedPopup(this.gameObject);
		GameObjectPool.Destroy(this.gameObject);
	}
}
