using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One checklist bullet: its text, the chapters it links to, and its ticked state kept in
/// PlayerPrefs under playerPrefsKey (1 = ticked).
/// </summary>
public class ChecklistElement
{
    public List<AssetList.Chapter> links = new List<AssetList.Chapter>();
    public string text;
    public string playerPrefsKey;

    public bool isChecked
    {
        get { return PlayerPrefs.GetInt(playerPrefsKey, 0) == 1; }
    }

    public ChecklistElement(string prefsKey, string text)
    {
        playerPrefsKey = prefsKey;
        this.text = text;
    }

    public static void SetCheckedState(string key, bool state)
    {
        PlayerPrefs.SetInt(key, state ? 1 : 0);
    }
}
