/*
 * On each enable, reports the visible menu tab to analytics, then carries out at most one request
 * that other code left through the write-only properties: switch to units or quiz, jump to
 * targetIndex with checklist handling, or run a full refresh. With no request, it runs a simple
 * refresh of the AssetsScroll. Requests are cleared once used, so each acts only on the next
 * enable. A resize while hidden queues a refresh and a text-size reset for that enable.
 */
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 0649 // Field is never assigned to, and will always have its default value null

[RequireComponent(typeof(AssetsScroll))]
public class SetAssetScrollTarget : MonoBehaviourSingleton<SetAssetScrollTarget>
{
    [SerializeField]
    ToggleBase m_UnitsToggle;
    [SerializeField]
    ToggleBase m_ChecklistToggle;
    [SerializeField]
    ToggleBase m_QuizToggle;
    [SerializeField]
    ToggleBase m_FavoriteToggle;

    bool resetTextOnEnable;

    AssetsScroll scroll;

    /// <summary>
    /// Set by other code and read only here; -1, set in Awake and after each jump, means no jump is
    /// pending.
    /// </summary>
    public int targetIndex { private get; set; }
    public bool targetIsReviewChecklist { private get; set; }
    public bool forceToUnits { private get; set; }
    public bool forceToQuiz { private get; set; }
    public bool refreshOnEnable { private get; set; }

    protected override void Awake()
    {
        base.Awake();
        targetIndex = -1;
        scroll = GetComponent<AssetsScroll>();
    }

    void OnEnable()
    {
        if (targetIsReviewChecklist || m_ChecklistToggle.isOn)
        {
            AnalyticsWrapper.SendAppScreenHit("Checklist menu");
        }
        else if (m_QuizToggle.isOn)
        {
            AnalyticsWrapper.SendAppScreenHit("Practice quiz menu");
        }
        else if (m_FavoriteToggle.isOn)
        {
            AnalyticsWrapper.SendAppScreenHit("Favorites menu");
        }
        else if (m_UnitsToggle.isOn)
        {
            AnalyticsWrapper.SendAppScreenHit("Units menu");
        }

        // A forced tab is honoured only when no jump is pending, and the else-if chain lets one
        // request run per enable.
        if (forceToUnits && !m_UnitsToggle.isOn && targetIndex < 0)
        {
            m_UnitsToggle.isOn = true;
            forceToUnits = false;
        }
        else if (forceToQuiz && !m_QuizToggle.isOn && targetIndex < 0)
        {
            m_QuizToggle.isOn = true;
            forceToQuiz = false;
        }
        else if (targetIndex >= 0)
        {
            scroll.ToggleSearch(false);
            scroll.ResetElementsWithCourseInstant();
            StartCoroutine(scroll.JumpToIndexAndUpdate(targetIndex, true));

            if (targetIsReviewChecklist)
            {
                Debug.Log("targetIsReviewChecklist");

                // When the checklist is already showing, OnSwitchToChecklist is called with false
                // here and with true below.
                if (m_ChecklistToggle.isOn)
                {
                    Debug.Log("targetIsReviewChecklist and m_ChecklistToggle.isOn");

                    MonoBehaviourSingleton<ChecklistContent>.instance.OnSwitchToChecklist(false);
                }
                else
                {
                    Debug.Log("targetIsReviewChecklist but not m_ChecklistToggle.isOn");
                    SetChecklistDisplayRegion(true);
                }

                MonoBehaviourSingleton<ChecklistContent>.instance.OnSwitchToChecklist(true);
            }
            else
            {
                if (m_ChecklistToggle.isOn)
                {
                    Debug.Log("m_ChecklistToggle.isOn");

                    // allowSwitchOff is raised so the checklist toggle can go off, and it is
                    // lowered again after the units toggle is set.
                    m_ChecklistToggle.group.allowSwitchOff = true;
                    MonoBehaviourSingleton<ChecklistContent>.instance.OnSwitchToChecklist(false);
                    SetChecklistDisplayRegion(false);
                }

                m_UnitsToggle.SetNoCallback(true);
                m_ChecklistToggle.group.allowSwitchOff = false;
            }

            targetIndex = -1;
            targetIsReviewChecklist = false;
            refreshOnEnable = false;
        }
        else if (refreshOnEnable)
        {
            scroll.Refresh();
            refreshOnEnable = false;
        }
        else
        {
            scroll.SimpleRefresh();
        }

        if (resetTextOnEnable)
        {
            scroll.ResetTextSize();
            resetTextOnEnable = false;
        }

        scroll.UpdateSearchInteractable();
    }

    void SetChecklistDisplayRegion(bool state)
    {
        m_ChecklistToggle.SetNoCallback(state);

        HomeScreenAnimator.instance.SetCheckState(state);
        HomeScreenAnimator.instance.SetChapterState(!state);
    }

    public void OnScreenResize(float oldWidth)
    {
        // Only a resize with a real previous width that arrives while the object is hidden is
        // deferred to the next enable.
        if (oldWidth >= 0 && !gameObject.activeInHierarchy)
        {
            refreshOnEnable = true;
            resetTextOnEnable = true;
        }
    }

     public void SwitchToUnitMenu()
     {
         m_UnitsToggle.isOn = true;
         forceToUnits = false;
     }

     public void SwitchToQuizMenu()
     {
         m_QuizToggle.isOn = true;
         forceToQuiz = false;
     }
}
