/*
 * Applies show, hide, transparent and solid actions to scene renderers, either to the selection or
 * to everything else. It switches each Renderer's enabled flag and shared material, tags it
 * "transObject" or "solidObject", and records a state in TimelineManagerFunctions.visibilityHash:
 * 0 with the base material, 1 when tagged transparent, and 2 when hidden. The "others" actions
 * first walk every active renderer, then pass each selected object to RunOnMatchingExceptions.
 * HideOthers keeps two undo snapshots that every other action clears. DragBody turns a pointer
 * drag into a pan of the inspection camera's pivot.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public static class GUIFunctions
{
	/// <summary>
	/// Timeline snapshot taken by HideOthers before it hides anything; empty means no backup is
	/// pending.
	/// </summary>
	static string undoHideTimeline = string.Empty;
	/// <summary>
	/// Snapshot from GenerateTransTimeline, restored instead of the plain one when HideOthers
	/// receives "trans".
	/// </summary>
	static string undoHideTransTimeline = string.Empty;
	
	/// <summary>
	/// True from the first HideOthers call until any action clears the backup, so callers can tell
	/// that the next HideOthers will restore rather than hide.
	/// </summary>
	public static bool hasTimeline { get { return undoHideTimeline != string.Empty; } }

	/// <summary>
	/// Drops both HideOthers backups; every action here calls it first, so a later HideOthers takes
	/// a fresh snapshot instead of restoring a stale one.
	/// </summary>
	public static void ClearOthersTimelines()
	{
		undoHideTimeline = string.Empty;
		undoHideTransTimeline = string.Empty;
	}

	//Clear the "others" timeline and set them all to be transparent
	public static void TransparentOthers(string inValue)
	{
		ClearOthersTimelines();

		// With a selection, unselected visible objects become transparent and selected ones are
		// forced visible; with none, every active renderer becomes transparent.
		if(MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects.Count > 0)
		{
			MonoBehaviourSingleton<SystemLoader>.instance.RunOnActiveRenderers(delegate(Renderer currentRenderer)
			{
				string objectID = UtilityFunctions.GetID(currentRenderer.gameObject);

				if (!SelectionFunctions.CheckSelected(currentRenderer))
				{
					// Unselected objects that are already hidden stay hidden and keep their
					// visibilityHash entry.
					if (currentRenderer.enabled)
					{
						MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash[objectID] = 1;

						//Update material to transparent version if exists
						if (MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(objectID).transparent != null)
						{
							currentRenderer.sharedMaterial = MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(objectID).transparent;
						}

						// The tag is set even when no transparent material exists, so such an
						// object is tagged transparent while keeping its current material.
						currentRenderer.transform.tag = "transObject";
					}
				}
				else
				{
					// Selected objects are forced visible; those without a transparent material
					// only get the transObject tag and keep their visibilityHash entry, while the
					// rest go back to their base material and record 0.
					currentRenderer.enabled = true;
					if(MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(objectID).transparent == null)
					{
						currentRenderer.gameObject.tag = "transObject";
					}
					else
					{
						currentRenderer.sharedMaterial = MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(objectID).baseMaterial;
						MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash[objectID] = 0;
						currentRenderer.transform.tag = "solidObject";
					}
				}
			});

			// Objects that SystemLoader matches to each selected object go through ShowObjectByID
			// after the per-renderer pass, so that call is the last one applied to them.
			for(int i = 0; i < MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects.Count; i++)
			{
				MonoBehaviourSingleton<SystemLoader>.instance.RunOnMatchingExceptions(
					MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects[i],
					delegate(GameObject obj) {
						VisibilityFunctions.instance.ShowObjectByID(string.Empty + UtilityFunctions.GetID(obj));
					});
			}
		}
		else
		{
			// No selection: every active renderer records 1 and is tagged transObject, switching
			// to its transparent material only where one is set.
			MonoBehaviourSingleton<SystemLoader>.instance.RunOnActiveRenderers(delegate(Renderer currentRenderer)
			{
				string objectID = UtilityFunctions.GetID(currentRenderer.gameObject);
				MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash[objectID] = 1;

				//Update material to transparent version if exists
				if(MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(objectID).transparent != null)
				{
					currentRenderer.sharedMaterial = MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(objectID).transparent;
				}
				currentRenderer.transform.tag = "transObject";
			});
		}
	}

	//Clear the "others" timelines and set them all to be hidden
	//Input: the value to backup off for hide first modes.
	public static void HideOthers(string inValue)
	{
		//Only perform the backup if there are no hide first mode backups
		if(undoHideTimeline == string.Empty)
		{
			//Generate all the timelines to handle undo last action fixes
			undoHideTimeline = HistoryManager.GenerateTimeline(false);
			undoHideTransTimeline = HistoryManager.GenerateTransTimeline(false);

			// Hiding only happens with a selection; with none the snapshots are still stored, so
			// the next call restores them with nothing changed.
			if(MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects.Count > 0)
			{
				MonoBehaviourSingleton<SystemLoader>.instance.RunOnActiveRenderers(delegate(Renderer currentRenderer)
				{
					if (!SelectionFunctions.CheckSelected(currentRenderer))
					{
						// Only objects visible at this moment record 2, so objects already hidden
						// keep whatever visibilityHash entry they had; the tag is reset to
						// solidObject either way.
						if(currentRenderer.enabled)
						{
							MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash[UtilityFunctions.GetID(currentRenderer.gameObject)] = 2;
						}
						currentRenderer.enabled = false;
						currentRenderer.transform.tag = "solidObject";
					}
					else
					{
						// Selected objects get the same forced-visible treatment as in
						// TransparentOthers.
						currentRenderer.enabled = true;
						if(MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(UtilityFunctions.GetID(currentRenderer.gameObject)).transparent == null)
						{
							currentRenderer.gameObject.tag = "transObject";
						}
						else
						{
							currentRenderer.sharedMaterial = MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(UtilityFunctions.GetID(currentRenderer.gameObject)).baseMaterial;
							MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash[UtilityFunctions.GetID(currentRenderer.gameObject)] = 0;
							currentRenderer.transform.tag = "solidObject";
						}
					}
				});

				for(int i = 0; i < MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects.Count; i++)
				{
					MonoBehaviourSingleton<SystemLoader>.instance.RunOnMatchingExceptions(
						MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects[i],
						delegate(GameObject obj) {
							VisibilityFunctions.instance.ShowObjectByID(string.Empty + UtilityFunctions.GetID(obj));
						});
				}
			}
		}
		else
		{
			// Second call in a row: "trans" restores the snapshot from GenerateTransTimeline, and
			// any other value restores the plain one.
			if(inValue == "trans")
			{
				MonoBehaviourSingleton<TimelineManagerFunctions>.instance.StartInitTimeline(undoHideTransTimeline, false, false);
			}
			else
			{
				MonoBehaviourSingleton<TimelineManagerFunctions>.instance.StartInitTimeline(undoHideTimeline, false, false);
			}
			// Clearing after the restore makes a third call in a row hide again, so repeated calls
			// alternate between hiding and restoring.
			ClearOthersTimelines();
		}
	}

	//Clear the "others" timeline and set them all to be solid
	public static void SolidOthers()
	{
		ClearOthersTimelines();

		// Does nothing without a selection, unlike TransparentOthers.
		if(MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects.Count > 0)
		{
			MonoBehaviourSingleton<SystemLoader>.instance.RunOnActiveRenderers(delegate(Renderer currentRenderer)
			{
				string objectID = UtilityFunctions.GetID(currentRenderer.gameObject);

				if (!SelectionFunctions.CheckSelected(currentRenderer))
				{
					if(currentRenderer.enabled)
					{
						// Unselected visible objects without a transparent material record 1 and
						// are tagged transObject although their material is unchanged; the others
						// return to their base material and record 0.
						if (MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(objectID).transparent == null)
						{
							MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash[objectID] = 1;
							currentRenderer.gameObject.tag = "transObject";
						}
						else
						{
							MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash[objectID] = 0;
							currentRenderer.sharedMaterial = MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(objectID).baseMaterial;
							currentRenderer.transform.tag = "solidObject";
						}
						
					}
				}
				else
				{
					currentRenderer.enabled = true;
					if(MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(objectID).transparent == null)
					{
						currentRenderer.gameObject.tag = "transObject";
					}
					else
					{
						currentRenderer.sharedMaterial = MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(objectID).baseMaterial;
						
						MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash[objectID] = 0;
						currentRenderer.transform.tag = "solidObject";
					}
				}
			});

			// As in the other "others" actions, objects matched to each selection are shown last.
			for(int i = 0; i < MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects.Count; i++)
			{
				MonoBehaviourSingleton<SystemLoader>.instance.RunOnMatchingExceptions(
					MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects[i],
					delegate(GameObject obj) {
						VisibilityFunctions.instance.ShowObjectByID(string.Empty + UtilityFunctions.GetID(obj));
					});
			}
		}
	}
	
	//Set all to be hidden
	public static void HideAll()
	{
		ClearOthersTimelines();

		// Covers all renderers, not only the active ones.
		MonoBehaviourSingleton<SystemLoader>.instance.RunOnAllRenderers(delegate(Renderer currentRenderer)
		{
			// Only renderers visible beforehand record 2, so the earlier entries of already hidden
			// ones survive.
			if(currentRenderer.enabled)
			{
				MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash[UtilityFunctions.GetID(currentRenderer.gameObject)] = 2;
			}
			currentRenderer.enabled = false;
			currentRenderer.transform.tag = "solidObject";
		});
	}
	
	//Set all to be shown with their base material; unless initializing a timeline, hide the last executed frame's disabled objects
	public static void ShowAll(string inValue)
	{
		ClearOthersTimelines();

		MonoBehaviourSingleton<SystemLoader>.instance.RunOnActiveRenderers(delegate(Renderer currentRenderer)
		{
				string objectID = UtilityFunctions.GetID(currentRenderer.gameObject);

				currentRenderer.enabled = true;
				// The base material is applied to every active renderer, whether or not a
				// transparent one exists.
				currentRenderer.sharedMaterial = MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(objectID).baseMaterial;

			// Objects without a transparent material lose their visibilityHash entry instead of
			// recording 0, and are tagged transObject.
			if (MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(objectID).transparent == null)
				{
					MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash.Remove(objectID);
					currentRenderer.transform.tag = "transObject";
				}
				else
				{
					MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash[objectID] = 0;
					currentRenderer.transform.tag = "solidObject";
				}
		});

		//Handle object inside Menu -> Init Timeline -> Show All
		if (inValue != "initTimeline" && MonoBehaviourSingleton<TimelineManagerFunctions>.instance.disabledObjects.Count > MonoBehaviourSingleton<TimelineManagerFunctions>.instance.lastExecutedFrame)
		{
			// The Count check above guards this index: with three frames recorded,
			// lastExecutedFrame 2 reads the last entry and 3 skips the block. Each object disabled
			// in that frame is hidden again and removed from visibilityHash, so Show All leaves it
			// hidden unless inValue is "initTimeline".
			Dictionary<string, GameObject> disabled = MonoBehaviourSingleton<TimelineManagerFunctions>.instance.disabledObjects[MonoBehaviourSingleton<TimelineManagerFunctions>.instance.lastExecutedFrame];
			foreach (string s in disabled.Keys)
			{
				VisibilityFunctions.instance.HideObjectByID(s);
				MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash.Remove(s);
			}
		}

	}

	//Reset camera to on-start
	public static void ResetView(string inValue)
	{
		ClearOthersTimelines();

		MonoBehaviourSingleton<CameraFunctions>.instance.animating = false;
		// Animation is switched off first; keyframe index 0 then supplies the starting camera
		// view.
		MonoBehaviourSingleton<TimelineManagerFunctions>.instance.ExecuteKeyframeCamera(0);
	}

	//Set all selected objects to be hidden
	public static void HideSelectedObjects()
	{
		ClearOthersTimelines();

		for(int i = 0; i < MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects.Count; i++)
		{
			GameObject obj = MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects[i];

			// Selected objects without a Renderer are skipped here, but their matching objects are
			// still hidden below.
			if(obj.GetComponent<Renderer>() != null)
			{
				obj.GetComponent<Renderer>().enabled = false;
				obj.tag = "solidObject";
				MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash[UtilityFunctions.GetID(obj)] = 2;
			}

			MonoBehaviourSingleton<SystemLoader>.instance.RunOnMatchingExceptions(
					obj,
					delegate(GameObject inObj) {
						VisibilityFunctions.instance.HideObjectByID(string.Empty + UtilityFunctions.GetID(inObj));
					});
		}
	}

	//Set all selected objects to be enabled
	public static void ShowSelectedObjects()
	{
		ClearOthersTimelines();

		for(int i = 0; i < MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects.Count; i++)
		{
			GameObject obj = MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects[i];

			if(obj.GetComponent<Renderer>() != null)
			{
				obj.GetComponent<Renderer>().enabled = true;
				// With a transparent material the object returns to its base material and is
				// tagged solidObject; without one it keeps its material and is tagged transObject,
				// yet both cases record 0.
				if(MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(UtilityFunctions.GetID(obj)).transparent != null)
				{
					obj.GetComponent<Renderer>().sharedMaterial = MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(UtilityFunctions.GetID(obj)).baseMaterial;
					obj.tag = "solidObject";
				}
				else
				{
					obj.tag = "transObject";
				}

				MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash[UtilityFunctions.GetID(obj)] = 0;
			}

			MonoBehaviourSingleton<SystemLoader>.instance.RunOnMatchingExceptions(
					obj,
					delegate(GameObject inObj) {
						VisibilityFunctions.instance.ShowObjectByID(UtilityFunctions.GetID(inObj));
					});
		}
	}
	
	//Set all selected objects to be transparent
	public static void TransparentSelectedObjects()
	{
		ClearOthersTimelines();

		for(int i = 0; i < MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects.Count; i++)
		{
			GameObject obj = MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects[i];

			if(obj.GetComponent<Renderer>() != null)
			{
				obj.GetComponent<Renderer>().enabled = true;
				//Update material to transparent version if exists
				if(MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(UtilityFunctions.GetID(obj)).transparent != null)
				{
					obj.GetComponent<Renderer>().sharedMaterial = MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(UtilityFunctions.GetID(obj)).transparent;
				}

				// Tagged and recorded as 1 even when no transparent material exists, in which case
				// the material is left as it was.
				obj.tag = "transObject";
				MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash[UtilityFunctions.GetID(obj)] = 1;
			}

			MonoBehaviourSingleton<SystemLoader>.instance.RunOnMatchingExceptions(
					obj,
					delegate(GameObject inObj) {
						// Matching objects go through TransparentObjectByID rather than
						// ShowObjectByID, so they follow the transparent state too.
						VisibilityFunctions.instance.TransparentObjectByID(string.Empty + UtilityFunctions.GetID(inObj));
					});
		}
	}
	
	//Set all selected objects to be solid
	public static void SolidSelectedObjects()
	{
		ClearOthersTimelines();

		for(int i = 0; i < MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects.Count; i++)
		{
			GameObject obj = MonoBehaviourSingleton<SelectionFunctions>.instance.selectedObjects[i];

			if(obj.GetComponent<Renderer>() != null)
			{
				obj.GetComponent<Renderer>().enabled = true;

				if(MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(UtilityFunctions.GetID(obj)).transparent != null)
				{
					obj.GetComponent<Renderer>().sharedMaterial = MonoBehaviourSingleton<SystemLoader>.instance.ActiveStructuresR(UtilityFunctions.GetID(obj)).baseMaterial;
				}

				// Unlike ShowSelectedObjects, the tag is solidObject even when the object has no
				// transparent material.
				obj.tag = "solidObject";
				MonoBehaviourSingleton<TimelineManagerFunctions>.instance.visibilityHash[UtilityFunctions.GetID(obj)] = 0;
			}

			MonoBehaviourSingleton<SystemLoader>.instance.RunOnMatchingExceptions(
					obj,
					delegate(GameObject inObj) {
						VisibilityFunctions.instance.ShowObjectByID(string.Empty + UtilityFunctions.GetID(inObj));
					});
		}
	}

	//Drag Body
	public static void DragBody(float xChange, float yChange)
	{
	    // The drag delta is negated and placed at the near clip plane, so a positive xChange or
	    // yChange moves the pivot toward the negative screen direction.
	    Vector3 screenPoint = new Vector3(-xChange, -yChange, MonoBehaviourSingleton<Main_VB>.instance.mainCamera.nearClipPlane);
		// World position of the screen origin at the same depth. Example: xChange 10, yChange 0
		// gives screen point (-10, 0, near); its world position minus this one is the world step
		// for ten pixels leftward.
		Vector3 screenCenter = MonoBehaviourSingleton<Main_VB>.instance.mainCamera.ScreenToWorldPoint(new Vector3(0, 0, MonoBehaviourSingleton<Main_VB>.instance.mainCamera.nearClipPlane));
        Vector3 worldPoint = MonoBehaviourSingleton<Main_VB>.instance.mainCamera.ScreenToWorldPoint(screenPoint) - screenCenter;
        // The offset is scaled by its distance from screenCenter divided by nearClipPlane, added
        // to the pivot, and UpdateCamera(0) is then called with the moved pivot.
        MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition += worldPoint * Vector3.Distance(worldPoint, screenCenter) / MonoBehaviourSingleton<Main_VB>.instance.mainCamera.nearClipPlane;
		MonoBehaviourSingleton<ObjectInspectionCamera>.instance.UpdateCamera(0);
	}
}
