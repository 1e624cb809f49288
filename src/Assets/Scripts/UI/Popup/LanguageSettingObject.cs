/*
 * One row of the language list. It shows a language's name both in the active language and in that
 * language itself, highlights itself when that language is active, and forwards clicks to its
 * owning popup.
 */
using UnityEngine;

public class LanguageSettingObject : MonoBehaviour
{
	public UISprite bgSprite;
	public UISprite toggleSprite;
	public UILabel label;
	public UILabel label2;

	public string key = string.Empty;

	LanguageSettingPopup popup;

	public void Set(string key, LanguageSettingPopup popup)
	{
		this.key = key;
		
		// The language is switched only long enough to read the native name, then restored. label
		// gets the key's text in the active language, and label2 gets it in the language the key
		// names.
		string originalLanguage = Localization.language;
		label.text = Localization.Get(key);
		Localization.language = key;
		label2.text = Localization.Get(key);
		Localization.language = originalLanguage;
		
		// Checked after restoring, so the highlight marks the language actually in use.
		if(Localization.language == key)
		{
			toggleSprite.alpha = 1f;
			bgSprite.spriteName = "2048_ui_language_bg01";
		}
		else
		{
			toggleSprite.alpha = 0;
			bgSprite.spriteName = "2048_ui_language_bg02";
		}
		
		this.popup = popup;
	}
	
	public void OnButtonClicked()
	{
		popup.SetLanguage(key);
	}
}
