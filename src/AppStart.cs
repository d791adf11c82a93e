using System.Collections;
using UnityEngine;

/// <summary>
/// The program's start, placed in the main scene: loads the anatomy. The course list, the
/// favourites and the search index load with the home list (AssetsScroll.Awake), and the
/// localisation loads itself on first use.
/// </summary>
public class AppStart : MonoBehaviour
{
    IEnumerator Start()
    {
        // Picking on the body (as in a selection quiz) works before any view has set its own way.
        SelectionFunctions.instance.activeSelectionStrategy = new BasicModelSelection();
        return SystemLoader.instance.LoadAnatomy();
    }
}
