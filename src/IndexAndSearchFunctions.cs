using System.Collections.Generic;
using System.Linq;
using AssetList;

/// <summary>
/// Search over the names of the course's chapters. Names and queries are compared trimmed and in
/// lower case; a chapter matches when its name contains the query.
/// </summary>
public class IndexAndSearchFunctions : Singleton<IndexAndSearchFunctions>
{
    /// <summary>
    /// The formatted query of the last search; empty when no search is running.
    /// </summary>
    public string currentSearchQuery = string.Empty;

    private List<KeyValuePair<string, Chapter>> index;

    public string FormatSearchString(string s)
    {
        return (s ?? string.Empty).Trim().ToLowerInvariant();
    }

    /// <summary>
    /// Builds the name index once; reload rebuilds it, e.g. after a language change.
    /// </summary>
    public void Load(bool reload)
    {
        if (index == null || reload)
        {
            index = DataLoader.instance.GetTopics(DataLoader.Orderings.Course).OfType<Chapter>()
                .Select(c => new KeyValuePair<string, Chapter>(FormatSearchString(c.name), c)).ToList();
        }
    }

    /// <summary>
    /// The matching chapters in course order, null when none match, and the whole course list
    /// for an empty query.
    /// </summary>
    public List<AssetListObject> Search(string q)
    {
        currentSearchQuery = FormatSearchString(q);
        if (currentSearchQuery == string.Empty)
        {
            return DataLoader.instance.GetTopics(DataLoader.Orderings.Course);
        }

        List<AssetListObject> found = index.Where(p => p.Key.Contains(currentSearchQuery)).Select(p => (AssetListObject)p.Value).ToList();
        return found.Count > 0 ? found : null;
    }
}
