/*
 * Lazily created singleton that keeps the chosen language folder in PlayerPrefs and loads
 * resources from Language/<folder>/ under Resources. Init restores the saved folder, defaulting to
 * English; SetLanguage changes and saves it, and Load and GetWords build their paths from it.
 */
using UnityEngine;
using LitJson;

public class LanguageManager {

    private static LanguageManager instance;
    public static LanguageManager Instance{get{return instance??(instance=new LanguageManager());}}
    private LanguageManager(){}

    private const string savedKey = "FancyHeroesLanguage";
    private string currFolderName = "English";

    public string CurrFolderName { get { return currFolderName; } }

    /// <summary>
    /// True only when a non-empty folder name has been saved, even though currFolderName itself
    /// defaults to English.
    /// </summary>
    public bool HasSet { get { return !string.IsNullOrEmpty(PlayerPrefs.GetString(savedKey,null)); } }

    public void Init()
    {
        currFolderName = PlayerPrefs.GetString(savedKey, "English");
    }

    public void SetLanguage(string folderName)
    {
        currFolderName = folderName;
        PlayerPrefs.SetString(savedKey, currFolderName);
    }

    public T Load<T>(string name) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(currFolderName))
        {
            Debug.LogError("请先调用LanguageManager.Instance.Init()");
        }

        return Resources.Load<T>(string.Format("Language/{0}/{1}", currFolderName, name));
    }



    public enum WordsKey
    {
        确定,
        取消
    }

    public string GetWords(WordsKey wordsKey)
    {
        Debug.Log(wordsKey.ToString());
        TextAsset asset = Resources.Load<TextAsset>(string.Format("Language/{0}/{1}", currFolderName, "words"));
        JsonData jd = JsonMapper.ToObject(asset.text.Trim());
        // Each call reloads and reparses the words file, and the enum member's name is used as the
        // JSON key.
        return (string)jd[wordsKey.ToString()];
    }
}
