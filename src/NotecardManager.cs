using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The notes overlay on the viewer: text boxes made from a template field and the telestrator
/// drawing, with their unsaved-change flags. It is active from the first text box or drawing until
/// Deactivate.
/// </summary>
public class NotecardManager : MonoBehaviourSingleton<NotecardManager>
{
    [SerializeField]
    private InputField textboxTemplate;
    [SerializeField]
    private TelestraterManager telestrater;

    private readonly List<InputField> textboxes = new List<InputField>();

    public bool isActive { get; private set; }

    public bool modifiedSinceLastSave { get; set; }

    public bool telestraterIsActive
    {
        get
        {
            return telestrater.isActive;
        }
        set
        {
            telestrater.SetActive(value);
            isActive |= value;
        }
    }

    public bool telestraterModifiedSinceLastSave
    {
        get
        {
            return telestrater.hasBeenModifiedSinceSave;
        }
        set
        {
            telestrater.hasBeenModifiedSinceSave = value;
        }
    }

    public bool ShouldPromptSaveOnClose()
    {
        return modifiedSinceLastSave || telestraterModifiedSinceLastSave;
    }

    /// <summary>
    /// Adds a text box to the overlay and focuses it; typing in it marks the notes modified.
    /// </summary>
    public void CreateTextbox()
    {
        InputField box = Instantiate(textboxTemplate);
        box.transform.SetParent(transform, false);
        box.gameObject.SetActive(true);
        box.onValueChanged.AddListener(delegate { modifiedSinceLastSave = true; });
        textboxes.Add(box);
        isActive = true;
        box.ActivateInputField();
    }

    public bool InteractingWithTextbox()
    {
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        return selected != null && textboxes.Exists(box => box.gameObject == selected);
    }

    /// <summary>
    /// Ends the notes: drawing stops and the viewer leaves notes mode; with clear the text boxes
    /// are removed and the unsaved changes dropped.
    /// </summary>
    public void Deactivate(bool clear)
    {
        telestraterIsActive = false;
        isActive = false;
        AssetViewerManager.instance.ToggleNotesMode(false);

        if (clear)
        {
            foreach (InputField box in textboxes)
            {
                Destroy(box.gameObject);
            }
            textboxes.Clear();
            modifiedSinceLastSave = false;
            telestraterModifiedSinceLastSave = false;
        }
    }
}
