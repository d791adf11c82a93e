using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The UI strings of the current language, read from Resources/localization.xml. The chosen language
/// is kept in PlayerPrefs; changing it runs the listeners, then the "after" listeners. A key with no
/// string in the current language gives the key itself.
/// </summary>
public static class Localizer
{
    private const string languagePrefsKey = "language";

    private static string m_CurrentLanguage;
    private static XmlDocument m_File;
    private static Dictionary<string, string> m_Strings;
    private static List<UnityAction> listeners = new List<UnityAction>();
    private static List<UnityAction> listenersAfter = new List<UnityAction>();

    public static string currentLanguage
    {
        get
        {
            if (m_CurrentLanguage == null)
            {
                m_CurrentLanguage = PlayerPrefs.GetString(languagePrefsKey, "en");
            }
            return m_CurrentLanguage;
        }
    }

    /// <summary>
    /// Bold and italic are used only in languages whose fonts have them (not Japanese or Chinese).
    /// </summary>
    public static bool allowStyleFormatting
    {
        get { return currentLanguage != "ja" && currentLanguage != "zh-Hans"; }
    }

    private static XmlDocument file
    {
        get
        {
            if (m_File == null)
            {
                m_File = new XmlDocument();
                m_File.LoadXml(Resources.Load<TextAsset>("localization").text);
            }
            return m_File;
        }
    }

    private static Dictionary<string, string> strings
    {
        get
        {
            if (m_Strings == null)
            {
                m_Strings = new Dictionary<string, string>();
                foreach (XmlElement entry in file.DocumentElement.GetElementsByTagName("entry"))
                {
                    XmlNode value = entry[currentLanguage];
                    if (value != null)
                    {
                        m_Strings[entry.GetAttribute("key")] = value.InnerText;
                    }
                }
            }
            return m_Strings;
        }
    }

    public static string Get(string key)
    {
        string value;
        return strings.TryGetValue(key, out value) ? value : key;
    }

    public static string Format(string key, params object[] args)
    {
        return string.Format(Get(key), args);
    }

    /// <summary>
    /// Replaces every key in the array by its string.
    /// </summary>
    public static void MultiSet(string[] keys)
    {
        for (int i = 0; i < keys.Length; i++)
        {
            keys[i] = Get(keys[i]);
        }
    }

    /// <summary>
    /// The languages of the file, as language code and the language's own name.
    /// </summary>
    public static (string code, string name)[] GetLanguageStrings()
    {
        var languages = new List<(string code, string name)>();
        foreach (XmlElement language in file.DocumentElement.GetElementsByTagName("language"))
        {
            languages.Add((language.GetAttribute("code"), language.GetAttribute("name")));
        }
        return languages.ToArray();
    }

    public static void SetLanguage(string code)
    {
        m_CurrentLanguage = code;
        PlayerPrefs.SetString(languagePrefsKey, code);
        PlayerPrefs.Save();
        m_Strings = null;
        foreach (UnityAction listener in listeners.ToArray())
        {
            listener();
        }
        foreach (UnityAction listener in listenersAfter.ToArray())
        {
            listener();
        }
    }

    public static void AddListener(UnityAction listener)
    {
        listeners.Add(listener);
    }

    public static void RemoveListener(UnityAction listener)
    {
        listeners.Remove(listener);
    }

    /// <summary>
    /// Listeners run after the plain ones, for views built from data the plain ones reload. With
    /// last false the listener runs before the other "after" listeners.
    /// </summary>
    public static void AddListenerAfter(UnityAction listener, bool last = true)
    {
        if (last)
        {
            listenersAfter.Add(listener);
        }
        else
        {
            listenersAfter.Insert(0, listener);
        }
    }

    public static void RemoveListenerAfter(UnityAction listener)
    {
        listenersAfter.Remove(listener);
    }
}
