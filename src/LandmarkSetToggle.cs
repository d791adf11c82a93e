using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on a landmark link and hands every selection ID to callback with the link's toggle, so
/// the link can follow the selection.
/// </summary>
public class LandmarkSetToggle : MonoBehaviour
{
    public Action<string, ToggleBase> callback;

    private void OnEnable()
    {
        MonoBehaviourSingleton<SelectionFunctions>.instance.onSelectWithID.AddListener(OnSelect);
    }

    private void OnDisable()
    {
        MonoBehaviourSingleton<SelectionFunctions>.instance.onSelectWithID.RemoveListener(OnSelect);
    }

    private void OnSelect(string id)
    {
        callback(id, GetComponent<ToggleBase>());
    }
}
