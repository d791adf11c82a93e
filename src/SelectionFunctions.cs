/*
 * Tracks which scene objects are selected and shows this by moving renderer objects onto
 * "SelectedLayer", then restoring their layer from SystemLoader on deselect. Clicks (SelectEvent),
 * ID lookups and parent selection all edit selectedObjects, mark IDs in TimelineManagerFunctions'
 * selectionHash (1 selected, 0 deselected) and move lastSelectedObject through
 * SetLastSelectedObject, the only place the UnityEvents are raised. Objects without a Renderer act
 * as groups: their renderer descendants are highlighted instead, and a child whose SystemLoader
 * duplicate has an enabled renderer is replaced by that duplicate. selectedObjects is created in
 * Awake, so every selection method needs Awake to have run.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;

[System.Serializable]
public class SelectionFunctions : MonoBehaviourSingleton<SelectionFunctions>
{
    [System.Serializable]
    public class SelectionIDEvent : UnityEvent<string> { }
    [System.Serializable]
    public class SelectionObjEvent : UnityEvent<GameObject> { }
    [System.Serializable]
    public class SelectOrDeselectEvent : UnityEvent<bool> { }

    /// <summary>
    /// When true, clicking an object already on the selected layer selects it again instead of
    /// deselecting it.
    /// </summary>
    [System.NonSerialized]
    public bool selectionOverride = false;

    public SelectionIDEvent onSelectWithID;
    public SelectionObjEvent onSelectWithObj;
    public SelectOrDeselectEvent onSelectOrDeselect;

    bool m_MultiSelectOn;

    /// <summary>
    /// Holds both renderer and group objects; the add paths do not check for an existing entry, so
    /// an object can appear twice.
    /// </summary>
    public List<GameObject> selectedObjects { get; private set; }
    public GameObject lastSelectedObject { get; private set; }
    public ISelectionStrategy activeSelectionStrategy;

    public bool multiSelectOn
    {
        get { return m_MultiSelectOn; }
        set
        {
            m_MultiSelectOn = value;

            if (value == true)
                AnalyticsWrapper.SendToolUseEvent("Multi Select");
        }
    }

    /// <summary>
    /// Last state sent through onSelectOrDeselect, so that event fires only when the selection
    /// turns from empty to non-empty or back.
    /// </summary>
    bool lastSelectOrDeselectEvent;

    protected override void Awake()
    {
        base.Awake();

        selectedObjects = new List<GameObject>();
    }

    public static bool CheckSelected(Renderer r)
    {
        if (r.gameObject.layer == LayerMask.NameToLayer("SelectedLayer"))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public static void SetSelected(Component obj)
    {
		SetSelected(obj.gameObject);
	}
    /// <summary>
    /// Only "Default" objects, or "FemaleLayer"/"MaleLayer" objects whose layer bit (1 &lt;&lt;
    /// layer) Main_VB.instance.CheckCullingMask accepts, move to "SelectedLayer"; any other layer
    /// is left alone, so that object does not show as selected.
    /// </summary>
    public static void SetSelected(GameObject obj)
    {
        if (obj.layer == LayerMask.NameToLayer("Default"))
        {
            obj.layer = LayerMask.NameToLayer("SelectedLayer");
        }
        else if ((obj.layer == LayerMask.NameToLayer("FemaleLayer") || obj.layer == LayerMask.NameToLayer("MaleLayer")) && Main_VB.instance.CheckCullingMask(1 << obj.layer))
        {
			obj.layer = LayerMask.NameToLayer("SelectedLayer");
		}
    }

    public static void ClearSelected(Component obj)
    {
        ClearSelected(obj.gameObject);
	}
    /// <summary>
    /// The layer is restored from the object's name through SystemLoader rather than from a value
    /// saved when it was selected.
    /// </summary>
    public static void ClearSelected(GameObject obj)
    {
            obj.layer = SystemLoader.GetLayerForObj(obj.name);
    }

    /// <summary>
    /// A renderer object gets the selected layer itself, while a group has its descendants
    /// highlighted and added by HighlightChildren. id is passed on so a caller selecting through a
    /// duplicate can report the ID it asked for.
    /// </summary>
    public void SelectObject(GameObject gameObj, bool sendEvents, string id = null)
    {
        GUIFunctions.ClearOthersTimelines();

        selectedObjects.Add(gameObj);

		if (gameObj.GetComponent<Renderer>() != null)
		{
			SetSelected(gameObj);

			SetLastSelectedObject(gameObj, sendEvents, id);
		}
        else
		{
			HighlightChildren(gameObj.transform);

			SetLastSelectedObject(gameObj, sendEvents, id);
		}

		TimelineManagerFunctions.instance.selectionHash[gameObj.GetID()] = 1;
    }

	public void InvokeSelectCallbacksWithLastObj()
	{
        InvokeCallbacks(null);
	}

    /// <summary>
    /// onSelectWithObj has no null check, so it must be assigned; onSelectWithID gets the explicit
    /// id if one is given, otherwise the last object's ID.
    /// </summary>
    void InvokeCallbacks(string id)
    {
        onSelectWithObj.Invoke(lastSelectedObject);

        if (onSelectWithID != null)
        {
            if (id == null)
                onSelectWithID.Invoke(lastSelectedObject.GetID());
            else
                onSelectWithID.Invoke(id);
        }

        // Since != binds tighter than ^, this fires only on a change of state: with the flag
        // false, selecting an object sends true and sets the flag; selecting a second one gives
        // true ^ true, so nothing fires until the selection is cleared.
        if (onSelectOrDeselect != null && (lastSelectOrDeselectEvent ^ lastSelectedObject != null))
        {
            onSelectOrDeselect.Invoke(lastSelectedObject != null);
            lastSelectOrDeselectEvent = lastSelectedObject != null;
        }
    }

    /// <summary>
    /// Events fire only when the last object actually changes. Deselect paths pass string.Empty
    /// with null so InvokeCallbacks uses the explicit id instead of reading an ID from a null
    /// object.
    /// </summary>
    void SetLastSelectedObject(GameObject obj, bool sendEvents, string id = null)
    {
        if (obj != lastSelectedObject)
        {
            lastSelectedObject = obj;

            if (sendEvents)
                InvokeCallbacks(id);
        }
    }

    /// <summary>
    /// When a duplicate with an enabled renderer exists, it is selected in place of the stored
    /// object, but IDValue is still what onSelectWithID reports.
    /// </summary>
    public void SelectObjectByID(string IDValue, bool sendEvents)
	{
		GameObject primary = (GameObject)SystemLoader.instance.activeStructures[IDValue];
		if (primary.name == "Saved Views")
		{//This does not have a duplicate so skip checking.
			return;
		}
		else
		{
			GameObject dup;
			if (SystemLoader.instance.TryGetDuplicate(IDValue, out dup) && dup.transform.GetComponent<Renderer>().enabled)
				primary = dup;

			SelectObject(primary, sendEvents, IDValue);
		}
	}

    /// <summary>
    /// Walks depth-first, swapping in a visible duplicate for each child. Renderer objects get the
    /// selected layer, and groups are recursed into. Every visited object, group or renderer, is
    /// added to selectedObjects.
    /// </summary>
    public void HighlightChildren(Transform obj)
    {
        if (obj.childCount != 0)
        {
            GameObject duplicate;
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                Transform t = obj.transform.GetChild(i);

                if (SystemLoader.instance.TryGetDuplicate(t.gameObject.GetID(), out duplicate) && duplicate.transform.GetComponent<Renderer>().enabled)
                    t = duplicate.transform;

                if (t.GetComponent<Renderer>() != null)
                {
                    SetSelected(t);
                }
                else
                {
                    HighlightChildren(t);
                }

                selectedObjects.Add(t.gameObject);
            }
        }

    }

    /// <summary>
    /// Resets layers and marks each child's ID 0, but leaves non-duplicate children in
    /// selectedObjects; callers remove them afterwards through the IsAncestor check.
    /// </summary>
    public void DeselectChildren(Transform obj)
    {
        if (obj.childCount != 0)
        {
            GameObject duplicate;
            foreach (Transform t in obj)
            {
                // A child highlighted through its visible duplicate (see HighlightChildren) is
                // cleared and taken off the list through that duplicate too.
                if (SystemLoader.instance.TryGetDuplicate(t.gameObject.GetID(), out duplicate) && duplicate.transform.GetComponent<Renderer>().enabled)
                {
                    ClearSelected(duplicate);
                    selectedObjects.RemoveAll(go => go == duplicate);
                }

                if (t.GetComponent<Renderer>() != null)
                {
                    ClearSelected(t);
                }
                else
                {
                    DeselectChildren(t);
                }
                TimelineManagerFunctions.instance.selectionHash[t.gameObject.GetID()] = 0;
            }
        }
    }

    /// <summary>
    /// Silent form: no events, and the select/deselect flag is reset so the next selection sends
    /// onSelectOrDeselect(true).
    /// </summary>
    public void DeselectAll()
    {
        DeselectAll(false, true);
    }

    /// <summary>
    /// Only renderer entries need their layer reset, since group entries never had their own layer
    /// changed. selectionHash is cleared even when nothing was selected.
    /// </summary>
    public void DeselectAll(bool sendEvents, bool setLastEventState = false)
    {
        if (selectedObjects.Count > 0)
        {
            for (int i = 0; i < selectedObjects.Count; i++)
            {
                GameObject obj = selectedObjects[i];

                if (obj != null)
                {
                    if (obj.GetComponent<Renderer>() != null)
                    {
                        ClearSelected(obj);
                    }
                }
            }

            selectedObjects.Clear();
            SetLastSelectedObject(null, sendEvents, string.Empty);

            if (!sendEvents && setLastEventState)
            {
                lastSelectOrDeselectEvent = false;
            }
        }

        TimelineManagerFunctions.instance.selectionHash.Clear();
    }

    /// <summary>
    /// Stepping i back after RemoveAt keeps the entry that slides into slot i from being skipped;
    /// entries under obj go too, through IsAncestor.
    /// </summary>
    public void DeselectObject(Transform obj, bool sendEvents)
    {
        if (obj.GetComponent<Renderer>() != null)
		{
			ClearSelected(obj);
		}
        else
		{
			DeselectChildren(obj);
		}
        for (int i = 0; i < selectedObjects.Count; i++)
        {
            var go = selectedObjects[i];
            if (go == obj.gameObject || go.transform.IsAncestor(obj))
            {
                selectedObjects.RemoveAt(i);
                i -= 1;
            }
        }

        TimelineManagerFunctions.instance.selectionHash[obj.gameObject.GetID()] = 0;

        // The new last object is the latest remaining entry with a Renderer, found by walking back
        // from the end; if none has one, the check below sets it to null.
        int size = selectedObjects.Count;
        if (size >= 1)
        {
            var lastObj = selectedObjects[size - 1];
            while (!lastObj.GetComponent<Renderer>() && size >= 1)
            {
                --size;
                lastObj = selectedObjects[size];
            }

            SetLastSelectedObject(lastObj, sendEvents);
        }

        if (selectedObjects.Count == 0 || lastSelectedObject.GetComponent<Renderer>() == null)
        {
            SetLastSelectedObject(null, sendEvents, string.Empty);
        }
    }

    /// <summary>
    /// Same as DeselectObject but resolves the ID through activeStructures and a visible duplicate,
    /// and it only moves lastSelectedObject when an entry was removed.
    /// </summary>
    public void DeselectObjectByID(string IDValue, bool sendEvents)
    {
        bool deselected = false;
        GameObject o = (GameObject)SystemLoader.instance.activeStructures[IDValue];

        GameObject duplicate;
        if (SystemLoader.instance.TryGetDuplicate(IDValue, out duplicate) && duplicate.transform.GetComponent<Renderer>().enabled)
            o = duplicate;

        if (o.GetComponent<Renderer>() != null)
            ClearSelected(o);
        else
            DeselectChildren(o.transform);

        for (int i = 0; i < selectedObjects.Count; i++)
        {
            var go = selectedObjects[i];
            if (go == o || go.transform.IsAncestor(o.transform))
            {
                selectedObjects.RemoveAt(i);
                i -= 1;
                deselected = true;
            }
        }
        if (deselected)
        {
            int size = selectedObjects.Count;
            if (size >= 1)
            {
                var lastObj = selectedObjects[size - 1];
                while (!lastObj.GetComponent<Renderer>() && size >= 1)
                {
                    --size;
                    lastObj = selectedObjects[size];
                }

                SetLastSelectedObject(lastObj, sendEvents);
            }

            if (selectedObjects.Count == 0 || lastSelectedObject.GetComponent<Renderer>() == null)
            {
                SetLastSelectedObject(null, sendEvents, string.Empty);
            }
        }
    }

    /// <summary>
    /// A toggle: a selected object is deselected unless the camera is animating or a double-click
    /// is under way. Otherwise single-select first clears the old selection, then obj and its whole
    /// subtree are marked 1 and its renderer descendants highlighted.
    /// </summary>
    public void SelectParent(Transform obj, bool sendEvents)
    {
        bool found = false;

        for (int i = 0; i < selectedObjects.Count; i++)
        {
            if (selectedObjects[i] == obj.gameObject)
                found = true;
        }
        if (found && !CameraFunctions.instance.animating && !Main_VB.instance.dblClick)
        {
			DeselectObject(obj, sendEvents);
        }
        else
        {
            if (!Main_VB.instance.dblClick && !multiSelectOn)
            {
                DeselectAll(false);
                TimelineManagerFunctions.instance.selectionHash.Clear();
            }

            selectedObjects.Add(obj.gameObject);

			string id = obj.gameObject.GetID();
            TimelineManagerFunctions.instance.selectionHash[id] = 1;

            AddChildrenToHash(obj.transform);

            HighlightChildren(obj);
            SetLastSelectedObject(obj.gameObject, sendEvents, id);
        }
    }

    void AddChildrenToHash(Transform obj)
    {
        foreach (Transform t in obj)
        {
            TimelineManagerFunctions.instance.selectionHash[t.gameObject.GetID()] = 1;
            if (t.childCount != 0)
                AddChildrenToHash(t);
        }
    }

    /// <summary>
    /// The clicked object comes from colorManager keyed by currentKey; touches flagged by
    /// GUIMisc.CheckTouch, asset drags and multi-touch gestures are ignored.
    /// </summary>
    public void SelectEvent()
    {
        if (!GUIMisc.CheckTouch() && !AssetViewerManager.instance.isDragging && MobileControlFunctions.instance.totalTouches < 2)
        {
            GameObject obj;
            ColorHashElement element = null;
            SystemLoader.instance.colorManager.TryGetValue(KeyboardMouseFunctions.instance.currentKey, out element);
            obj = (GameObject)element;
            if (element != null)
            {
                string objName = obj.transform.name;
                int depth = 0;

                // Each leading '^' in the hit object's name moves the target up one parent, e.g.
                // "^^Arm" gives the grandparent; the climb stops early at the root.
                while (objName.IndexOf("^") == 0)
                {
                    depth++;
                    objName = objName.Substring(1);
                }

                //Traverse slots.
                while (depth > 0 && obj.transform.parent)
                {
                    obj = obj.transform.parent.gameObject;
                    depth--;
                }
            }

            if (!Main_VB.instance.mouseClickOverGUI)
            {
                if (element != null)
                {
                    GameObject clickedObject = (GameObject)element;

                    // The renderer and layer checks use the object actually hit, while the object
                    // selected below is the parent reached through the '^' prefixes.
                    if (clickedObject.GetComponent<Renderer>() != null)
                    {
                        if (CheckSelected(clickedObject.GetComponent<Renderer>()) && !selectionOverride)
                        {
                            if (multiSelectOn)
                            {
                                DeselectObject(clickedObject.transform, true);
                            }
                            else
                            {
                                DeselectAll(true);
                                TimelineManagerFunctions.instance.selectionHash.Clear();
                            }
                        }
                        else
                        {
                            if (selectedObjects.Count > 0 && !multiSelectOn)
                            {
                                DeselectAll(false);
                                TimelineManagerFunctions.instance.selectionHash.Clear();
                            }

                            // Setting obj here raises the events once; SelectObject then finds the
                            // last object unchanged and only applies the highlight and list entry.
                            SetLastSelectedObject(obj, true);
                            Main_VB.instance.rightMouseDownSavePosition = true;
                            SelectObject(lastSelectedObject, true);
                        }
                    }
                }
                else
                {
                    // A click on empty space clears the selection only in single-select mode, but
                    // selectionHash is cleared either way.
                    if (!multiSelectOn)
                        DeselectAll(true);

                    Main_VB.instance.mouseDownOnBody = false;
                    TimelineManagerFunctions.instance.selectionHash.Clear();
                }
            }
            else
            {
                Main_VB.instance.mouseDownOnBody = false;
            }
        }
    }

    public bool IsObjectSelected(GameObject obj)
    {
        if (obj.GetComponent<Renderer>() != null)
        {
            if (obj.layer == LayerMask.NameToLayer("SelectedLayer"))
                return true;

            return false;
        }
        else
        {
            for (int i = 0; i < selectedObjects.Count; i++)
            {
                if (selectedObjects[i] == obj)
                    return true;
            }
        }
        return false;
    }
}
