/*
 * Builds the on-screen help bubbles for one group, and only while the group is active. Generate
 * makes one bubble for each HelpBubbleData whose linked object is null or active in the hierarchy.
 * It parents the bubble to that object or to the shared help region, sets the caption, then sizes,
 * rotates and places the connector line. It then instantiates each ExtraBubbleData prefab with an
 * offset chosen by device type. Every created object is appended to the caller's list, which
 * HelpBubbleManager.DeleteHelpBubbles later destroys.
 */
using System.Collections.Generic;

using UnityEngine;

using QuabeVo;


/// <summary>
/// A class which holds all the data for a group of help bubbles to display.
/// </summary>
public class HelpBubbleGroup : MonoBehaviour
{
    [SerializeField]
    private bool m_IsGroupActive;
    public bool isGroupActive
    {
        get
        {
            return m_IsGroupActive;
        }
        set
        {
            m_IsGroupActive = value;

            // Requires the HelpBubbleManager singleton to exist; it re-checks all groups and makes
            // the help button interactable if any group is active.
            HelpBubbleManager.instance.CheckHelpButtonStatus();
        }
    }

    /// <summary>
    /// Matched by HelpBubbleManager.SetHelpBubbleGroupWithName to switch this group on or off.
    /// </summary>
    public string id;

    [SerializeField]
    private HelpBubbleData[] bubblesData;

    [SerializeField]
    private ExtraBubbleData[] extraData;


    public void Generate(List<GameObject> activeHelpBubbles, GameObject defaultPrefab, RectTransform helpObject)
    {
        // An inactive group adds nothing to the list.
        if (m_IsGroupActive)
        {
            foreach (HelpBubbleData data in bubblesData)
            {
                // Bubbles tied to an object hidden in the hierarchy are skipped for this pass.
                if (data.linkedObject == null || data.linkedObject.gameObject.activeInHierarchy)
                {
                    RectTransform helpBubble = Instantiate<GameObject>(defaultPrefab).GetComponent<RectTransform>();

                    if (data.linkedObject == null)
                    {
                        // Passing false keeps the prefab's local layout values instead of
                        // preserving its world position.
                        helpBubble.SetParent(helpObject, false);
                    }
                    else
                    {
                        helpBubble.SetParent(data.linkedObject, false);
                    }

                    UnityEngine.UI.Text captionText = helpBubble.GetComponentInChildren<UnityEngine.UI.Text>();
                    captionText.text = data.caption;

                    // Half the caption width; Abs guards against a negative sizeDelta under
                    // stretched anchors.
                    float textLeft = Mathf.Abs(captionText.rectTransform.sizeDelta.x / 2);

                    RectTransform lineRect = helpBubble.GetChild(0) as RectTransform;
                    // The line's length is the lineVector length, e.g. (30, 40) gives a 50-unit
                    // line, 1 unit thick.
                    lineRect.sizeDelta = new Vector2(data.lineVector.magnitude, 1);

                    // A left-edge bubble pivots at its left side, and its line is anchored to the
                    // left and moved right by half the caption width.
                    if (data.leftEdge)
                    {
                        helpBubble.pivot = new Vector2(0, helpBubble.pivot.y);

                        lineRect.anchorMin = new Vector2(0, lineRect.anchorMin.y);
                        lineRect.anchorMax = new Vector2(0, lineRect.anchorMax.y);

                        lineRect.anchoredPosition = new Vector2(textLeft, lineRect.anchoredPosition.y);
                    }

                    // Example: delta (10, 0), lineVector (30, 40) and line position (0, 0) place
                    // the bubble at (40, 40).
                    helpBubble.anchoredPosition = data.delta + data.lineVector - lineRect.anchoredPosition;

                    // The line points back along -lineVector, from the bubble toward the target.
                    float angle = Mathf.Atan2(-data.lineVector.y, -data.lineVector.x) * Mathf.Rad2Deg;

                    // For lineVector (30, 40) the angle is about -126.9 degrees.
                    lineRect.rotation = Quaternion.Euler(0, 0, angle);

                    activeHelpBubbles.Add(helpBubble.gameObject);
                }
            }

            foreach (ExtraBubbleData data in extraData)
            {
                if (data.linkedObject == null || data.linkedObject.gameObject.activeInHierarchy)
                {
                    RectTransform extra = Instantiate<GameObject>(data.obj).GetComponent<RectTransform>();

                    if (data.linkedObject == null)
                    {
                        extra.SetParent(helpObject, false);
                    }
                    else
                    {
                        extra.SetParent(data.linkedObject, false);
                    }
                    // Phone builds use their own offset for extra objects.
                    if (DeviceManager.isPhoneVersion)
                    {
                        extra.anchoredPosition = data.phoneDelta;
                    }
                    else
                    {
                        extra.anchoredPosition = data.delta;
                    }

                    activeHelpBubbles.Add(extra.gameObject);
                }
            }
        }
    }
}
