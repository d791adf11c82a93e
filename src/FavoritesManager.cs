using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using AssetList;
using UnityEngine;

/// <summary>
/// The favourites list: favourite chapters (their ids kept in PlayerPrefs) and saved notecards
/// (files under persistentDataPath/ViewsAndNotecards), in course order.
/// </summary>
public class FavoritesManager : Singleton<FavoritesManager>
{
    private const string prefsKey = "_favorite_views_v1";

    public List<AssetListObject> entries { get; private set; }

    public FavoritesManager()
    {
        entries = new List<AssetListObject>();
    }

    private static string folder
    {
        get
        {
            return Application.persistentDataPath + "/ViewsAndNotecards";
        }
    }

    public void LoadFromDisk()
    {
        entries.Clear();

        foreach (string id in PlayerPrefs.GetString(prefsKey).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
        {
            Chapter c = DataLoader.instance.GetAssetByID<Chapter>(DataLoader.Orderings.Course, id);
            if (c != null)
            {
                entries.Add(c);
            }
        }

        if (Directory.Exists(folder))
        {
            foreach (string file in Directory.GetFiles(folder, "*.notecard"))
            {
                using (StreamReader reader = new StreamReader(file))
                {
                    entries.Add((new XmlSerializer(typeof(Notecard)).Deserialize(reader) as Notecard).Init());
                }
            }
        }

        Sort();
    }

    /// <summary>
    /// Brings the saved data to the current layout: the card, image and thumbnail folders exist
    /// and every card file is rewritten in the current format.
    /// </summary>
    public void ConvertAllOldViewsAndNotecards()
    {
        Directory.CreateDirectory(folder + "/imgs");
        Directory.CreateDirectory(folder + "/thumbs");

        foreach (Notecard card in entries.OfType<Notecard>())
        {
            card.Save();
        }
    }

    /// <summary>
    /// Sorts the list and reads the notecard thumbnails, one a frame, before onComplete runs.
    /// </summary>
    public IEnumerator Load(Action onComplete)
    {
        Sort();

        foreach (Notecard card in entries.OfType<Notecard>().ToList())
        {
            card.LoadThumbnailTex();
            yield return null;
        }

        onComplete();
    }

    public bool IsAssetFavorited(Chapter asset)
    {
        return entries.Contains(asset);
    }

    public void ToggleViewIsFavorite(Chapter asset)
    {
        if (!entries.Remove(asset))
        {
            entries.Add(asset);
            Sort();
        }

        PlayerPrefs.SetString(prefsKey, string.Join("|", entries.OfType<Chapter>().Select(c => c.id).ToArray()));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Captures the screen area at the end of the frame and saves it as a notecard linked to the
    /// chapter; an empty name takes the default notecard name.
    /// </summary>
    public IEnumerator MakeNewNotecard(string name, Chapter asset, int x, int y, int w, int h)
    {
        yield return new WaitForEndOfFrame();

        Texture2D tex = new Texture2D(w, h, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(x, y, w, h), 0, 0);
        tex.Apply();
        byte[] png = tex.EncodeToPNG();

        Notecard card = new Notecard(name == string.Empty ? Localizer.Get("default_notecard_name") : name, asset, w, h);
        File.WriteAllBytes(card.targetImgPath, png);
        File.WriteAllBytes(card.thumbFilePath, png);
        card.Save();

        entries.Add(card);
        Sort();
    }

    /// <summary>
    /// Course order; a chapter comes before the notecards made from it, which follow by name.
    /// </summary>
    public void Sort()
    {
        entries.Sort(delegate (AssetListObject a, AssetListObject b)
        {
            int result = (a as AssetListObjectLoadable).index.CompareTo((b as AssetListObjectLoadable).index);
            if (result == 0)
            {
                result = (a is Notecard).CompareTo(b is Notecard);
            }
            return result != 0 ? result : string.CompareOrdinal(a.name, b.name);
        });
    }

    public void RemoveFromEntryList(Notecard card)
    {
        entries.Remove(card);
    }
}
