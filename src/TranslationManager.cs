using UnityEngine;

/// <summary>
/// Looks up texts in Resources/translations.json: Russian for a Russian system, English otherwise.
/// </summary>
public class TranslationManager
{
    static TranslationManager instance;

    public static TranslationManager Instance
    {
        get
        {
            if(instance == null)
                instance = new TranslationManager();
            return instance;
        }
    }

    JSONObject data = new JSONObject(Resources.Load<TextAsset>("translations").text);

    public string GetTranslation(string key)
    {
        string language = Application.systemLanguage == SystemLanguage.Russian ? "ru" : "en";
        return data[key][language].str;
    }
}
