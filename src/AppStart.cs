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
        return SystemLoader.instance.LoadAnatomy();
    }
}
