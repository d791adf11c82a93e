using System.Collections.Generic;
using System.Linq;
using System.Xml;
using AssetList;
using UnityEngine;

/// <summary>
/// The course, read once from Resources/course: systems (units) of sections of chapters and
/// quizzes. The Course list holds per system its header row, then per section a header row and the
/// chapters; the Quiz list does the same with the quizzes. Names follow the current language.
/// </summary>
public class DataLoader : Singleton<DataLoader>
{
    public enum Orderings
    {
        Course,
        Quiz,
        Favorite,
        None
    }

    private readonly List<AssetListObject> course = new List<AssetListObject>();
    private readonly List<AssetListObject> quizzes = new List<AssetListObject>();
    private readonly List<string> systemIDs = new List<string>();
    private readonly List<string> checklists = new List<string>();
    private readonly List<Header> systemHeaders = new List<Header>();
    private readonly List<Header> sectionHeaders = new List<Header>();
    // First global section id of each system.
    private readonly List<int> sectionMap = new List<int>();
    // Header rows as {course row, quiz row}.
    private readonly List<int[]> systemRows = new List<int[]>();
    private readonly List<int[]> sectionRows = new List<int[]>();
    // Every named row with the element its names come from, for language changes.
    private readonly List<KeyValuePair<XmlElement, AssetListObject>> named = new List<KeyValuePair<XmlElement, AssetListObject>>();

    public DataLoader()
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(Resources.Load<TextAsset>("course").text);

        foreach (XmlElement sys in doc.DocumentElement.GetElementsByTagName("system"))
        {
            // The system's 1-based number as text: "1" for the first.
            string cNum = (systemIDs.Count + 1).ToString();
            // Chapter and quiz numbers run on through the whole system and are not reset per
            // section.
            int chapterNum = 0;
            int quizNum = 0;
            Quiz lastQuiz = null;

            systemIDs.Add(sys.GetAttribute("id"));
            checklists.Add(sys.GetAttribute("checklist"));
            // Taken before this system's sections are added, so it is the global id of its first
            // section.
            sectionMap.Add(sectionHeaders.Count);
            systemHeaders.Add(AddHeader(sys, systemRows));

            foreach (XmlElement sec in sys.GetElementsByTagName("section"))
            {
                Chapter lastChapter = null;
                Quiz quiz = null;
                sectionHeaders.Add(AddHeader(sec, sectionRows));

                // Only element children count. Any element not named "quiz" is a chapter.
                foreach (XmlElement e in sec.ChildNodes.OfType<XmlElement>())
                {
                    string i = e.GetAttribute("id");
                    string n = Name(e);
                    string t = e.GetAttribute("target");
                    string thumb = e.GetAttribute("thumb");

                    if (e.Name == "quiz")
                    {
                        string vNum = (++quizNum).ToString();
                        string q = e.GetAttribute("questions");
                        // Type "select" makes a SelectionQuiz; any other or missing type makes an
                        // MCQuiz.
                        quiz = e.GetAttribute("type") == "select" ? (Quiz)new SelectionQuiz(n, cNum, vNum, t, thumb, i, q) : new MCQuiz(n, cNum, vNum, t, thumb, i, q);
                        Add(e, quiz, quizzes);
                        lastQuiz = quiz;
                    }
                    else
                    {
                        // An unknown or empty type makes a StandardView.
                        Chapter c = NewChapter(e.GetAttribute("type"), i, n, cNum, ++chapterNum, t, thumb, e.GetAttribute("slides"));
                        c.firstInSection = lastChapter == null;
                        Add(e, c, course);
                        lastChapter = c;
                    }
                }

                // The section's last chapter leads to the section's quiz, or to none (-1).
                if (lastChapter != null)
                {
                    // If a section has several quizzes, the last one wins. The value is that
                    // quiz's row in the quiz list.
                    lastChapter.lastInSection = quiz != null ? quiz.index : -1;
                }
            }

            if (lastQuiz != null)
            {
                lastQuiz.lastInSystem = true;
            }
        }

        SetSystemNames();
        // A language change renames every row and the system names.
        Localizer.AddListener(OnLanguageChange);
    }

    private static Chapter NewChapter(string type, string i, string n, string cNum, int vNum, string t, string thumb, string slides)
    {
        switch (type)
        {
            case "bone":
                return new BoneView(i, n, cNum, vNum, t, thumb);
            case "external":
                return new ExternalModelView(i, n, cNum, vNum, t, thumb);
            case "image":
                return new AssetList.Image(i, n, cNum, vNum, t, thumb);
            case "slideshow":
                return new Slideshow(i, n, cNum, vNum, t, thumb, slides);
            case "movie":
                return new Movie(i, n, cNum, vNum, t, thumb);
            default:
                return new StandardView(i, n, cNum, vNum, t, thumb);
        }
    }

    /// <summary>
    /// The name in the current language ("name_de"), else the English one.
    /// </summary>
    private static string Name(XmlElement e)
    {
        string n = e.GetAttribute("name_" + Localizer.currentLanguage);
        // An empty localized name also falls back to English. With neither present, the name is
        // empty.
        return n != string.Empty ? n : e.GetAttribute("name_en");
    }

    private Header AddHeader(XmlElement e, List<int[]> rows)
    {
        Header h = new Header(Name(e));
        // Rows are recorded before the header is added, so they are the header's own indices in
        // each list.
        rows.Add(new int[] { course.Count, quizzes.Count });
        course.Add(h);
        quizzes.Add(h);
        named.Add(new KeyValuePair<XmlElement, AssetListObject>(e, h));
        return h;
    }

    private void Add(XmlElement e, AssetListObjectLoadable item, List<AssetListObject> list)
    {
        // The index is the item's position in the list it joins, counting header rows.
        item.index = list.Count;
        list.Add(item);
        named.Add(new KeyValuePair<XmlElement, AssetListObject>(e, item));
    }

    private void OnLanguageChange()
    {
        foreach (KeyValuePair<XmlElement, AssetListObject> p in named)
        {
            p.Value.name = Name(p.Key);
        }

        SetSystemNames();
    }

    private void SetSystemNames()
    {
        // Replaces the shared static list, so the old names never linger.
        SystemsPopulator.names.Clear();
        SystemsPopulator.names.AddRange(systemHeaders.Select(h => h.name));
    }

    private static int Column(Orderings o)
    {
        // Favorite and None use the course column.
        return o == Orderings.Quiz ? 1 : 0;
    }

    public int systemCount
    {
        get
        {
            return systemIDs.Count;
        }
    }

    public int sectionCount
    {
        get
        {
            return sectionHeaders.Count;
        }
    }

    /// <summary>
    /// The rows of an ordering; Favorite gives the favourites list, None the course.
    /// </summary>
    public List<AssetListObject> GetTopics(Orderings o)
    {
        switch (o)
        {
            case Orderings.Quiz:
                return quizzes;
            case Orderings.Favorite:
                return FavoritesManager.instance.entries;
            default:
                return course;
        }
    }

    /// <summary>
    /// Row of the system's header.
    /// </summary>
    public int GetSystem(Orderings o, int sys)
    {
        return systemRows[sys][Column(o)];
    }

    /// <summary>
    /// Row of the header of the section with this global id.
    /// </summary>
    public int GetSection(Orderings o, int sec)
    {
        return sectionRows[sec][Column(o)];
    }

    public int GetSectionMap(int sys)
    {
        return sectionMap[sys];
    }

    public List<Header> GetSectionHeadersForSystem(int sys)
    {
        // A system's sections end where the next system's begin; the last system ends at the
        // section count. With sectionMap [0, 3] and 5 sections, system 0 gets 0–2 and system 1
        // gets 3–4.
        int end = sys + 1 < systemCount ? sectionMap[sys + 1] : sectionCount;
        return sectionHeaders.GetRange(sectionMap[sys], end - sectionMap[sys]);
    }

    public Header GetSystemHeader(int sys)
    {
        return systemHeaders[sys];
    }

    public string GetNumberStringForSystem(int sys)
    {
        // System 0 gives "1. ".
        return (sys + 1) + ". ";
    }

    public string GetSystemIDByIndex(int i)
    {
        return systemIDs[i];
    }

    public int GetSystemIndexByID(string id)
    {
        // -1 when no system has that id.
        return systemIDs.IndexOf(id);
    }

    public T GetAssetByID<T>(Orderings o, string id) where T : ChapterOrQuiz
    {
        // The first match of that type, or null when there is none.
        return GetTopics(o).OfType<T>().FirstOrDefault(a => a.id == id);
    }

    public string GetChecklistFile(int sys)
    {
        return checklists[sys];
    }
}
