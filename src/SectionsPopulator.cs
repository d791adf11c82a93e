/*
 * Builds a vertical list of section toggles for one system in a shared toggle group and copies the
 * system button's label and icon to the header. Each toggle passes a section ID to the caller's
 * callback; the IDs run consecutively from the system's section map value. A Localizer listener
 * keeps the labels current when the language changes. SetSection selects a toggle by section ID
 * and scrolls the content so it is visible; Clear destroys the toggles and removes the listener.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

[RequireComponent(typeof(ToggleGroupOverride))]
[ExecuteInEditMode]
public class SectionsPopulator : MonoBehaviourSingleton<SectionsPopulator>
{
    public bool isPopulated { get; set; }
    public Color boldReplacementColor { get { return m_BoldReplacementColor; } }

    /// <summary>
    /// First section ID of the populated system; SetSection subtracts it to get a child index.
    /// </summary>
    int startSectionID;
    /// <summary>
    /// X position that SetInactive restores.
    /// </summary>
    public float initPositionX;

    [SerializeField]
    Button headerBtn;
    [SerializeField]
    GameObject togglePrefab;
    [SerializeField]
    float toggleHeight;
    [SerializeField]
    float toggleDelta;
    [SerializeField]
    RectTransform content;

    [SerializeField]
    Color m_BoldReplacementColor;
    /// <summary>
    /// Held so that Clear can remove the same delegate that was added.
    /// </summary>
    UnityEngine.Events.UnityAction OnLanguageChange;

    public void PopulateWithSections(GameObject system, int systemID, Action<int> callback)
    {
        ToggleBase tog;
        ToggleGroupOverride group = GetComponent<ToggleGroupOverride>();
        headerBtn.GetComponentInChildren<Text>().text = system.GetComponentInChildren<Text>().text;
        headerBtn.GetComponentInChildren<Image>().sprite = system.GetComponentInChildren<Image>().sprite;
        RectTransform tran;


        List<AssetList.Header> headers = DataLoader.instance.GetSectionHeadersForSystem(systemID);
        // Section IDs follow header order from this value.
        startSectionID = DataLoader.instance.GetSectionMap(systemID);
        int currSectionID = startSectionID;
        for (int i = 0; i < headers.Count; i++)
        {
            tog = Instantiate(togglePrefab).GetComponent<ToggleBase>();
            tog.group = group;
            (tog.GetComponentInChildren<Text>()).text = headers[i].name;
            if(i == 0)
            {
                // Set before the listener is attached, so turning on the first toggle does not
                // invoke the callback.
                tog.isOn = true;
            }
            // Per-iteration locals give each lambda its own ID and toggle instead of the loop's
            // last values; with a start of 12, the third toggle reports 14.
            int secIDToUse = currSectionID++;
            ToggleBase currentTog = tog;
            tog.onValueChanged.AddListener((bool isOn) => {
                if (isOn)
                {
                    AnalyticsWrapper.SendEvent("Menu Screen Buttons", "Chapter", currentTog.GetComponentInChildren<Text>().text);
                    callback.Invoke(secIDToUse);
					SplitScreenManager.CloseHomeScreenBar();
                }
            });
            tog.transform.SetParent(content, false);
            tran = tog.transform as RectTransform;
            // Stretches the toggle across the content width; the inset call below then places
            // toggle i at i times (toggleHeight + toggleDelta) from the top.
            tran.anchorMin = new Vector2(0, tran.anchorMin.y);
            tran.anchorMax = new Vector2(1, tran.anchorMax.y);
            tran.sizeDelta = new Vector2(0, tran.sizeDelta.y);
            tran.anchoredPosition = new Vector2(0, tran.anchoredPosition.y);
            tran.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, i * (toggleHeight + toggleDelta), toggleHeight);
        }
        // Height of all toggles with gaps only between them: 3 toggles of 40 with a gap of 10 give
        // 140.
        content.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0, headers.Count * (toggleHeight + toggleDelta) - toggleDelta);
        isPopulated = true;

        OnLanguageChange = () =>
        {
            headerBtn.GetComponentInChildren<Text>().text = system.GetComponentInChildren<Text>().text;
            List<AssetList.Header> headersOnChange = DataLoader.instance.GetSectionHeadersForSystem(systemID);
            Text toggleBoldText;
            // Assumes content children match the header order one to one; only the selected toggle
            // has its bold styling reapplied after its text changes.
            for(int i = 0; i < headersOnChange.Count; i++)
            {
                toggleBoldText = content.GetChild(i).GetComponentInChildren<Text>();
                toggleBoldText.text = headersOnChange[i].name;
                if (content.GetChild(i).GetComponent<ToggleBase>().isOn)//reselects the current toggle region
                {
                    if (toggleBoldText is ToggleBoldText)
                    {
                        (toggleBoldText as ToggleBoldText).ResetStyling();
                        (toggleBoldText as ToggleBoldText).ToggleBold(true);
                    }
                }
            }
        };
        Localizer.AddListenerAfter(OnLanguageChange);
    }

    /// <summary>
    /// Converts a section ID to a child index and returns false outside the populated range; with a
    /// start of 12, ID 14 picks the third toggle.
    /// </summary>
    public bool SetSection(int index)
    {
        index -= startSectionID;
        if (index < 0 || index >= content.childCount)
        {
            return false;
        }
        RectTransform childToToggle = content.GetChild(index) as RectTransform;
        // Turns the toggle on without firing its event, then calls the first persistent
        // onValueChanged target directly with true.
        childToToggle.GetComponent<ToggleBase>().SetNoCallback(true);
        var thingToCall = childToToggle.GetComponent<ToggleBase>().onValueChanged;
        (thingToCall.GetPersistentTarget(0) as Component).SendMessage(thingToCall.GetPersistentMethodName(0), true);
        // A child's anchored y is negative downward, so its negation is the top offset; scroll up
        // if that is above the visible area.
        if (-childToToggle.anchoredPosition.y < content.anchoredPosition.y)
        {
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, -childToToggle.anchoredPosition.y);
        }
        // Bottom of the toggle below the content top. Example: y -200 and height 40 give 240; with
        // a 200 viewport and content at 0, content moves to 40.
        float depth = -childToToggle.anchoredPosition.y + childToToggle.rect.height;
        if (depth > (content.anchoredPosition.y + (content.parent as RectTransform).rect.height))
        {
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, depth - (content.parent as RectTransform).rect.height);
        }
        return true;
    }

    /// <summary>
    /// Returns the panel to its start x and empties it.
    /// </summary>
    public void SetInactive()
    {
        (transform as RectTransform).anchoredPosition = new Vector2(initPositionX, (transform as RectTransform).anchoredPosition.y);
        Clear();
    }

    public void Clear()
    {
        // Destroy takes effect at the end of the frame, so the children still count in childCount
        // until then.
        for (int i = content.childCount - 1; i >= 0; i--)
        {
            Destroy(content.GetChild(i).gameObject);
        }
        isPopulated = false;
        Localizer.RemoveListenerAfter(OnLanguageChange);
        OnLanguageChange = null;
    }
}
