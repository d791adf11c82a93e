/*
 * Builds the checklist screen for one system from a per-system XML text resource and tracks
 * completion per section, for the whole system, and in a saved overall count. A system toggle or
 * switching to the checklist calls InitWithContent, which loads the file and hands it to Init.
 * Init streams through the XML: section elements open headers, bullet elements record an ID, the
 * element named for the current language supplies the item text, and l elements add links to
 * course chapters. Each closing bullet creates a row, and each closing section writes that
 * section's percentage. Row toggles then update the shared counters and header texts, and a
 * language change rebuilds the current system.
 */
using System.Collections.Generic;
using System;
using System.IO;
using System.Xml;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[System.Serializable]
[ExecuteInEditMode]
public class ChecklistScrollParameters : SingletonParam<ChecklistScrollParameters> {
    [SerializeField]
    protected GameObject m_LinkPrefab;

    /// <summary>
    /// Adds a new link object as the last child of obj. ChecklistScrollElement relies on this
    /// because it treats every child after its original ones as a link.
    /// </summary>
    public GameObject GetLinkObject(Transform obj) {
        // Always instantiates the singleton instance's prefab, whichever ChecklistScrollParameters
        // object the method is called on.
        Transform result = GameObject.Instantiate(SingletonParam<ChecklistScrollParameters>.instance.m_LinkPrefab).transform;
        result.SetParent(obj, false);
        result.SetAsLastSibling();
        return result.gameObject;
    }
}

public class ChecklistContent : MonoBehaviourSingleton<ChecklistContent> {
    /// <summary>
    /// Completed and total item counts for one section. total only grows through Add, while
    /// numChecked is also moved up and down by row toggles.
    /// </summary>
    private class CompletionPair {
        public int numChecked = 0;
        public int total { get; private set; }

        public void Add(bool isChecked) {
            total++;
            if (isChecked) {
                numChecked++;
            }
        }
    }

    [SerializeField]
    private ChecklistScrollParameters childParams;

    [SerializeField]
    protected GameObject headerPrefab;
    [SerializeField]
    protected GameObject checkPrefab;
    [SerializeField]
    private ToggleGroupOverride systemsToggleGroup;
    [SerializeField]
    private Selectable[] searchElements;

    [SerializeField]
    protected ScrollRect checklistScroll;
    [SerializeField]
    protected Text titleText;
    [SerializeField]
    protected Text completedPercentText;

    [SerializeField]
    private string m_BoldReplacementColor;
    public string boldReplacementColor {
        get {
            return m_BoldReplacementColor;
        }
    }

    /// <summary>
    /// PlayerPrefs key holding the saved overall checked count.
    /// </summary>
    public const string totalCheckedKey = "_total_checked_v1";
    /// <summary>
    /// -1 means not loaded yet. The first read parses the total_chk text resource as an integer,
    /// and Convert.ToInt32 throws if that text is not a number.
    /// </summary>
    private static int m_totalChecklistItems = -1;
    public static int totalChecklistItems {
        get {
            if (m_totalChecklistItems < 0) {
                m_totalChecklistItems = Convert.ToInt32(Resources.Load<TextAsset>("dataXMLs/total_chk").text);
                Resources.UnloadUnusedAssets();
            }
            return m_totalChecklistItems;
        }
    }
    private static int m_totalCheckedItems = -1;
    /// <summary>
    /// Loaded lazily from PlayerPrefs, defaulting to 0.
    /// </summary>
    public static int totalCheckedItems {
        get {
            if (m_totalCheckedItems < 0) {
                return m_totalCheckedItems = PlayerPrefs.GetInt(totalCheckedKey, 0);
            }
            else {
                return m_totalCheckedItems;
            }
        }
        // Only increases are stored and reported. With a cached 5, setting 4 is ignored, while
        // setting 7 sends an event with (5, 7) and saves 7. Before the getter has run the cache is
        // still -1, so any value of 0 or more is accepted with -1 reported as the old count.
        set {
            if (value > m_totalCheckedItems) {
                AnalyticsWrapper.SendChecklistEvent(m_totalCheckedItems, value);
                m_totalCheckedItems = value;
                PlayerPrefs.SetInt(totalCheckedKey, value);
            }
        }
    }

    /// <summary>
    /// Section names from the data loader, indexed by section position like completionElements.
    /// </summary>
    private List<string> headerNames;//also used as section buttons
    private List<CompletionPair> completionElements;

    private int currElements;
    private int currCheckedElements;

    /// <summary>
    /// InitWithContent skips reloading when the requested ID equals this. Switching away from the
    /// checklist resets it to -1, so the next switch always reloads.
    /// </summary>
    private int currLoadedContent = -1;//doesnt fetch any course bullets at awake

    protected override void Awake() {
        base.Awake();

        // A toggle's position under the group is used as the system ID. index is copied per
        // iteration because the for variable is shared by every closure.
        for (int i = 0; i < systemsToggleGroup.transform.childCount; i++) {
            int index = i;
            systemsToggleGroup.transform.GetChild(i).GetComponent<ToggleBase>().onValueChanged.AddListener((bool isSelected) => {
                // Reacts only to a toggle turning on while the home screen is in its checklist
                // state.
                if (isSelected && HomeScreenAnimator.instance.currCheckState) {
                    InitWithContent(index);
                    SplitScreenManager.CloseHomeScreenBar();
                }
            });
        }
    }

    /// <summary>
    /// Calls Init directly, so the current system is rebuilt in the new language despite
    /// InitWithContent's same-ID check.
    /// </summary>
    void OnLanguageChange() {
        TextAsset chkAsset = Resources.Load<TextAsset>("dataXMLs/" + DataLoader.instance.GetChecklistFile(currLoadedContent));
        if (chkAsset != null) {
            Init(chkAsset);
        }
    }

    /// <summary>
    /// Counts the item into the last section added, so a section element must open before its
    /// bullets.
    /// </summary>
    private void AddCompletionValue(bool isChecked) {
        currElements++;
        completionElements[completionElements.Count - 1].Add(isChecked);
        if (isChecked) {
            currCheckedElements++;
        }
    }

    /// <summary>
    /// A toggle moves both the system total and that section's count by exactly one.
    /// </summary>
    private void UpdateCompletionValue(int index, bool isChecked) {
        if (isChecked) {
            currCheckedElements++;
            completionElements[index].numChecked++;
        }
        else {
            currCheckedElements--;
            completionElements[index].numChecked--;
        }
    }

    private void UpdateTotalText() {
        completedPercentText.text = Localizer.Format("checklist_sub_header", currCheckedElements, currElements, UtilityFunctions.PercentToInt(currCheckedElements, currElements));
    }

    /// <summary>
    /// Example: a section with 3 of 4 items checked gets its name and PercentToInt(3, 4) inserted
    /// into the localized header format.
    /// </summary>
    private void UpdateCompletionText(Text sectionHeader, int sectionIndex) {
        sectionHeader.text = Localizer.Format("checklist_secn_header", headerNames[sectionIndex], UtilityFunctions.PercentToInt(completionElements[sectionIndex].numChecked, completionElements[sectionIndex].total) + "");
    }

    public void ScrollToTop() {
        // In a ScrollRect, a normalized position of (0, 1) is the top-left corner.
        checklistScroll.normalizedPosition = new Vector2(0.0f, 1.0f);
    }

    public void OnSwitchToChecklist(bool isOn) {
        if (isOn) {
            // First() throws when no toggle is active. The error is logged, the old checklist
            // stays, and the language listener is still added.
            try {
                InitWithContent(systemsToggleGroup.ActiveToggles().First().transform.GetSiblingIndex());
            }
            catch (Exception e) {
                Debug.LogError(e);
            }
            Localizer.AddListenerAfter(OnLanguageChange, false);
        }
        else {
            currLoadedContent = -1;
            Localizer.RemoveListenerAfter(OnLanguageChange);
        }
    }

    /// <summary>
    /// The resulting string becomes the ChecklistElement's ID, so each bullet ID maps to its own
    /// key.
    /// </summary>
    public static string GenerateID(string bulletID) {
        return "_checkist_state_v1_" + bulletID;
    }

    public void InitWithContent(int systemID) {
        if (systemID == currLoadedContent) {
            return;
        }

        // A missing resource leaves both the current content and currLoadedContent unchanged.
        TextAsset chkAsset = Resources.Load<TextAsset>("dataXMLs/" + DataLoader.instance.GetChecklistFile(systemID));
        if (chkAsset != null) {
            currLoadedContent = systemID;
            Init(chkAsset);
        }
    }
    /// <summary>
    /// Destroy is deferred to the end of the frame, so the old children are still present while the
    /// new rows are added after them.
    /// </summary>
    private void Init(TextAsset chkFile) {
        currElements = 0;
        currCheckedElements = 0;
        completionElements = new List<CompletionPair>();

        foreach (Transform child in checklistScroll.content) {
            Destroy(child.gameObject);
        }

        List<AssetList.Header> sectionHeaders = DataLoader.instance.GetSectionHeadersForSystem(currLoadedContent);
        headerNames = sectionHeaders.Select(x => x.name).ToList();

        ChecklistElement currChk = null;
        int currSection = 0;
        // Offset added to the file's local section index to find the matching section in the
        // course topic list when resolving links.
        int currSectionMap = DataLoader.instance.GetSectionMap(currLoadedContent);
        string currBulletID = null;
        Text currSectionHeader = null;

        using (System.IO.StringReader reader = new System.IO.StringReader(chkFile.text)) {
            using (XmlTextReader xmlReader = new XmlTextReader(reader)) {
                while (xmlReader.Read()) {
                    switch (xmlReader.NodeType) {
                        case XmlNodeType.Element: {
                                // Only the element named after the current language code creates
                                // an item. It takes that element's text and the ID of the most
                                // recent bullet. Other languages' elements reach the inner switch
                                // and match nothing.
                                if (xmlReader.Name == Localizer.currentLanguage) {
                                    if (xmlReader.Read()) {
                                        currChk = new ChecklistElement(GenerateID(currBulletID), xmlReader.Value);
                                    }
                                }
                                else {//standard
                                    switch (xmlReader.Name) {
                                        case "section": {
                                                // An empty section element produces no end element
                                                // when read, so the index is advanced here instead
                                                // of at the end tag. A pair is still added to keep
                                                // completionElements aligned with currSection.
                                                if (xmlReader.IsEmptyElement) {
                                                    currSection++;
                                                }
                                                else {
                                                    currSectionHeader = CreateHeader();
                                                }
                                                completionElements.Add(new CompletionPair());
                                                break;
                                            }
                                        case "bullet": {
                                                currBulletID = xmlReader.GetAttribute("id");
                                                break;
                                            }
                                        // The link's text is a chapter ID. It is attached to the
                                        // current item, so the language element must come before
                                        // its links.
                                        case "l": {
                                                if (xmlReader.Read()) {
                                                    currChk.links.Add(GetLink(currSection + currSectionMap, xmlReader.Value));
                                                }
                                                break;
                                            }
                                    }
                                }
                                break;
                            }
                        case XmlNodeType.EndElement: {
                                switch (xmlReader.Name) {
                                    // Each closing bullet both builds the row and counts it toward
                                    // the section and system totals.
                                    case "bullet": {//create window
                                            CreateElement(currChk, currSectionHeader, currSection);
                                            AddCompletionValue(currChk.isChecked);
                                            break;
                                        }
                                    // By the closing tag every bullet of the section has been
                                    // counted, so its percentage is final.
                                    case "section": {
                                            UpdateCompletionText(currSectionHeader, currSection);
                                            currSection++;
                                            break;
                                        }
                                }
                                break;
                            }
                    }
                }
            }
        }
        // In French and Spanish the system name is lowercased before it is placed in the title.
        if (Localizer.currentLanguage == "fr" || Localizer.currentLanguage == "es") {
            titleText.text = Localizer.Format("checklist_header", DataLoader.instance.GetSystemHeader(currLoadedContent).name.ToLower());
        }
        else {
            titleText.text = Localizer.Format("checklist_header", DataLoader.instance.GetSystemHeader(currLoadedContent).name);
        }
        UpdateTotalText();

        Resources.UnloadAsset(chkFile);//unloads it from memory but doesnt damage existing scrollers
    }

    /// <summary>
    /// Scans course topics starting just after the section's entry and stops at the first entry
    /// that is not a Chapter. It returns the chapter whose id matches, or logs an error and returns
    /// null.
    /// </summary>
    public AssetList.Chapter GetLink(int currSection, string id) {
        for (int i = DataLoader.instance.GetSection(DataLoader.Orderings.Course, currSection) + 1; DataLoader.instance.GetTopics(DataLoader.Orderings.Course)[i] is AssetList.Chapter; i++) {
            if ((DataLoader.instance.GetTopics(DataLoader.Orderings.Course)[i] as AssetList.Chapter).id == id) {
                return (DataLoader.instance.GetTopics(DataLoader.Orderings.Course)[i] as AssetList.Chapter);
            }
        }
        Debug.LogError("No object with id " + id + " in section " + currSection);
        return null;
    }

    private Text CreateHeader() {
        Transform result = GameObject.Instantiate(headerPrefab).transform;
        result.SetParent(checklistScroll.content, false);
        return result.GetComponentInChildren<Text>();
    }

    private void CreateElement(ChecklistElement element, Text currSectionText, int currSection) {
        ChecklistScrollElement result = GameObject.Instantiate(checkPrefab).GetComponent<ChecklistScrollElement>();
        result.text = element.text;

        string currKey = element.playerPrefsKey;
        // The closure captures this row's key, section index and header text, so each toggle saves
        // its state and refreshes only its own section header plus the overall total.
        result.InitToggle(element.isChecked, (bool state) => {
            ChecklistElement.SetCheckedState(currKey, state);
            UpdateCompletionValue(currSection, state);
            UpdateCompletionText(currSectionText, currSection);
            UpdateTotalText();

            AnalyticsWrapper.SendEvent("Checklist", "Checkbox", null);
        });

        // worldPositionStays false keeps the prefab's local layout values under the scroll
        // content. Links are generated after parenting.
        result.transform.SetParent(checklistScroll.content, false);
        result.GenerateLinks(element);
    }
}
