/*
 * Drives a toggle group of fade and hide controls that follow the current selection and apply
 * transparency or hiding to selected or unselected objects through GUIFunctions. On enable it
 * syncs toggle states from the last selection and the multi-select flag. AddEvents subscribes to
 * selection and tap-to-fade events, but only when keepEnabled is set or the current extra scene is
 * not in the blocked list. OnDisable removes both listeners.
 */
using UnityEngine;
using System.Collections.Generic;

public class VisibilityButtons : UnityEngine.UI.ToggleGroupOverride
{

    #region The actual code

    [SerializeField]
    bool keepEnabled = false;

    [SerializeField]
    UnityEngine.UI.ToggleBase multiSelect = null;

    [SerializeField]
    UnityEngine.UI.ToggleBase fade = null;

    [SerializeField]
    UnityEngine.UI.ToggleBase hide = null;

    /// <summary>
    /// Scenes matched against SystemLoader.instance.currExtraScene; in these the buttons are not
    /// activated and events are not hooked unless keepEnabled is set.
    /// </summary>
    static readonly List<string> scenesToDisable = new List<string>()
    {
        "bone",
        "osteoporosis",
        "skeletal_landmarks",
        "skin",
        "tongue_surface",
        "vasculature",
        "ear",
        "tongue",
        "auditory_apparatus"
    };

    public void Activate ()
    {    
        if (!scenesToDisable.Contains (SystemLoader.instance.currExtraScene))
        {
            gameObject.SetActive (true);
        }
    }

    public static bool CurrentSceneAllowsHiding ()
    {
        return !scenesToDisable.Contains (SystemLoader.instance.currExtraScene);
    }

    public void AddEvents ()
    {
        if (keepEnabled || CurrentSceneAllowsHiding ())
        {
            SelectionFunctions.instance.onSelectWithObj.AddListener (SetVisibilityStates);

            MobileControlFunctions.instance.onTapToFade.AddListener (SetVisibilityStatesSimple);
        }
    }

    public void SetVisibilityStatesSimple (bool? visibilityState)
    {
        SetAllTogglesOff ();

        GUIFunctions.ClearOthersTimelines ();

        // The nullable state maps to three cases after all toggles are cleared: false turns fade
        // on, null turns hide on, and true leaves both off.
        fade.SetNoCallback (visibilityState != null && visibilityState == false);
        hide.SetNoCallback (visibilityState == null);
    }

    public void SetVisibilityStates (GameObject selectedObj)
    {
        // Example: a selected object tagged "transObject" passes false, so fade shows as on; a
        // null selection passes true, so both stay off.
        SetVisibilityStatesSimple (selectedObj == null || selectedObj.tag != "transObject");

        // With keepEnabled the group stays visible, but its toggles are made non-interactive while
        // nothing is selected.
        if (keepEnabled)
        {
            if (selectedObj == null)
            {
                foreach (var toggle in m_Toggles)
                {
                    toggle.interactable = false;
                }
            }
            else
            {
                foreach (var toggle in m_Toggles)
                {
                    toggle.interactable = true;
                }
            }
        }
    }

    protected override void OnEnable ()
    {
        base.OnEnable ();

        // Without keepEnabled the group deactivates itself when nothing has been selected; the
        // remaining steps of this call still run.
        if (!keepEnabled && SelectionFunctions.instance.lastSelectedObject == null)
        {
            base.gameObject.SetActive (false);
        }
        
        if (SelectionFunctions.instance.lastSelectedObject != null && SelectionFunctions.instance.lastSelectedObject.tag == "transObject")
        {
            fade.isOn = true;
        }

        if (multiSelect != null)
        {
            multiSelect.SetNoCallback (SelectionFunctions.instance.multiSelectOn);
        }

        if (keepEnabled)
        {
            AddEvents ();
        }
    }

    protected override void OnDisable ()
    {
        base.OnDisable ();

        SelectionFunctions.instance.onSelectWithObj.RemoveListener (SetVisibilityStates);
        MobileControlFunctions.instance.onTapToFade.RemoveListener (SetVisibilityStatesSimple);
    }

    public void ToggleTransparent (bool shouldFade)
    {
        // Fading shows the objects before making them transparent, while unfading restores them to
        // solid before showing them.
        if (shouldFade)
        {
            GUIFunctions.ShowSelectedObjects ();
            GUIFunctions.TransparentSelectedObjects ();
        }
        else
        {
            GUIFunctions.SolidSelectedObjects ();
            GUIFunctions.ShowSelectedObjects ();
        }
    }

    public void ToggleHidden (bool shouldHide)
    {
        if (shouldHide)
        {
            GUIFunctions.HideSelectedObjects ();
        }
        else
        {
            GUIFunctions.ShowSelectedObjects ();
        }
    }

    public void ToggleTransparentOthers (bool shouldFade)
    {
        if (shouldFade)
        {
            // When a timeline exists, fading the other objects goes through HideOthers with
            // "trans" instead of TransparentOthers.
            if (GUIFunctions.hasTimeline)
            {
                GUIFunctions.HideOthers ("trans");
            }
            else
            {
                GUIFunctions.TransparentOthers ("unity");
            }
        }
        else
        {
            GUIFunctions.SolidOthers ();
        }
    }

    public void ToggleHideOthers (bool shouldHide)
    {
        // shouldHide is ignored, so every call hides the others with "unity".
        GUIFunctions.HideOthers ("unity");
    }

    protected override void SetToggle (int i, bool state)
    {
        m_Toggles[i].SetNoCallback (state);
    }
    #endregion
}
