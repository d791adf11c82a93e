using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using QuabeVo;


/// <summary>
/// A manager class for the help bubbles. It contains a list of groups of help bubbles, and
/// enables/disables the groups.
/// </summary>
public class HelpBubbleManager : MonoBehaviourSingleton<HelpBubbleManager> {

    [SerializeField]
    private HelpBubbleGroup[] helpBubbleGroups;

    [SerializeField]
    private RectTransform helpRegion;

    [SerializeField]
    private GameObject defaultHelpBubblePrefab;

    [SerializeField]
    private Selectable helpButton;

    private List<GameObject> activeHelpBubbles;

    /// <summary>
    /// The list must exist before any Generate or Delete call, so it is created in Awake after the
    /// base singleton setup.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        activeHelpBubbles = new List<GameObject>();
    }

    /// <summary>
    /// Only the first group with a matching id is changed. An unknown id changes nothing, but the
    /// button state is still rechecked.
    /// </summary>
    public void SetHelpBubbleGroupWithName(string name, bool state)
    {
        for (int i = 0; i < helpBubbleGroups.Length; i++)
        {
            if (helpBubbleGroups[i].id == name)
            {
                helpBubbleGroups[i].isGroupActive = state;
                break;
            }
        }

        CheckHelpButtonStatus();
    }

    /// <summary>
    /// Show the help bubbles for the active help groups.
    /// </summary>
    public void ActivateHelpBubbles()
    {
        // The region is enabled first so bubbles parented to it are shown as soon as they are
        // created.
        helpRegion.gameObject.SetActive(true);

        foreach (HelpBubbleGroup hbg in helpBubbleGroups)
        {
            hbg.Generate(activeHelpBubbles, defaultHelpBubblePrefab, helpRegion);
        }

        // Back then closes the help overlay; closing it pops this entry, so the screen's own handler is back on top.
        GUIMisc.RegisterBackFunction(DeleteHelpBubbles);
    }

    /// <summary>
    /// Hide all help bubbles.
    /// </summary>
    public void DeleteHelpBubbles()
    {
        // Destroys every spawned bubble and empties the list, so a later ActivateHelpBubbles
        // starts from none.
        helpRegion.gameObject.SetActive(false);

        foreach (GameObject go in activeHelpBubbles)
        {
            Destroy(go);
        }
        activeHelpBubbles.Clear();

        GUIMisc.ClearBackFunction();
    }

    /// <summary>
    /// The help button is interactable only while at least one group is active.
    /// </summary>
    public void CheckHelpButtonStatus()
    {
        foreach(HelpBubbleGroup group in helpBubbleGroups)
        {
            if (group.isGroupActive)
            {
                helpButton.interactable = true;
                return;
            }
        }

        helpButton.interactable = false;
    }
}
