/*
 * Chooses the Localization language on Awake. A saved choice comes first. Otherwise the first
 * known language whose name contains the system language wins, and English is the fallback.
 */
using UnityEngine;

public class LanguageSetting : MonoBehaviour
{
    public static string LANGUAGE_FILE_NAME = "language";

    void Awake()
    {
        Language();
    }

    void Language()
    {
        string language = Utility.loadValue<string>(LANGUAGE_FILE_NAME);
        if (!string.IsNullOrEmpty(language))
        {
            Localization.language = language;
            return;
        }
        // English stays if nothing matches. For example, SystemLanguage.Japanese becomes
        // "Japanese" and matches the first entry containing that text. Entries with "*" or "_Key"
        // are skipped.
        Localization.language = "English";

        string lang = Application.systemLanguage.ToString();
        for (var i = 0; i < Localization.knownLanguages.Length; i++)
        {
            string l = Localization.knownLanguages[i];
            Debug.Log(l);
            if (l.Contains("*") || l.Contains("_Key"))
            {
                continue;
            }
            if (l.Contains(lang))
            {
                Localization.language = l;
                break;
            }


        }
    }

    public static void SetLanguage(string key)
    {
        Utility.saveValue<string>(LANGUAGE_FILE_NAME, key);
    }
}
