/*
 * Changes how anatomy parts look and frames the camera on them, with each ID-based method first
 * looking the part up in SystemLoader.instance.activeStructures. Hide, show and transparent
 * requests pass the part to SystemLoader.instance.RunOnMatchingExceptions with a delegate, then
 * treat the part itself. A part with a Renderer is changed directly, and one without is handled by
 * a recursive walk of its children. At each level a visible duplicate under the same ID takes the
 * original's place. Materials come from the part's ActiveStructuresR record, tags switch between
 * "solidObject" and "transObject", and zoom requests fill CameraFunctions' target and start values
 * before starting its animation.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class VisibilityFunctions : Singleton<VisibilityFunctions>
{
	// Keeps track of objects $addeded by request from the model page.
	public Dictionary<string, GameObject> addedObjects;
	public VisibilityFunctions()
	{
	    addedObjects = new Dictionary<string, GameObject>();
	}
	
	/// <summary>
	/// Exceptions run on the original part found by ID, and only afterwards is a visible duplicate
	/// swapped in, so when one exists it is the duplicate, not the original, that gets hidden
	/// directly here. Hiding only disables renderers and retags them; materials are left as they
	/// are.
	/// </summary>
	public void HideObjectByID(string IDValue)
	{
		GameObject item = (GameObject)SystemLoader.instance.activeStructures[IDValue];
		
		if (item != null)
		{
			SystemLoader.instance.RunOnMatchingExceptions(item, delegate(GameObject current)
			{
				if (current != null)
				{
					if (current.GetComponent<Renderer>() != null)
					{
						current.GetComponent<Renderer>().enabled = false;
						current.tag = "solidObject";
					}
					else
					{
						HideChildren(current.transform);
					}
				}
			});
		}
		//if we used a duplicate, look for it too!
		GameObject searchResult;
		// The swap needs the duplicate's Renderer to be enabled, so an already hidden duplicate is
		// skipped and the original is hidden instead; the duplicate is expected to carry a
		// Renderer, as it is read without a test.
		if (SystemLoader.instance.TryGetDuplicate(IDValue, out searchResult) && searchResult.transform.GetComponent<Renderer>().enabled)
		{
			item = searchResult;
		}
		if (item != null)
		{
			if (item.GetComponent<Renderer>() != null)
			{
				item.GetComponent<Renderer>().enabled = false;
				item.tag = "solidObject";
			}
			else
			{
				HideChildren(item.transform);
			}
		}
	}
	
	//hides childrens of $obj not part of $anatomy component.
	private void HideChildren(Transform obj)
	{
	    // Only direct children are visited at each level: a child with a Renderer is disabled and
	    // its own children are left alone, while a child without one is descended into. A visible
	    // duplicate with the child's ID stands in for that child, and any descent then continues
	    // under the duplicate.
	    if (obj.childCount == 0)
	    {
	        return;
	    }
		GameObject searchResult = null;
	    for (int child = 0; child < obj.transform.childCount; child++)
	    {
	        Transform currTransform = obj.transform.GetChild(child);
			//if we used a duplicate, look for it!
			if (SystemLoader.instance.TryGetDuplicate(UtilityFunctions.GetID(currTransform.gameObject),out searchResult) && searchResult.transform.GetComponent<Renderer>().enabled)
			{
				currTransform = searchResult.transform;
			}
	        if (currTransform.GetComponent<Renderer>() != null)
	        {
	            currTransform.GetComponent<Renderer>().enabled = false;
	            currTransform.tag = "solidObject";
	        }
	        else
	        {
	            HideChildren(currTransform);
	        }
	    }
	}
	
	/// <summary>
	/// Unlike hiding, the duplicate swap happens before the exceptions run, so they start from the
	/// duplicate when a visible one exists.
	/// </summary>
	public void ShowObjectByID(string IDValue)
	 {
	  GameObject item = (GameObject)SystemLoader.instance.activeStructures[IDValue];
	  GameObject searchResult = null;
		if (SystemLoader.instance.TryGetDuplicate(IDValue,out searchResult) && searchResult.transform.GetComponent<Renderer>().enabled)
		{
			item = searchResult;
		}
	    SystemLoader.instance.RunOnMatchingExceptions(item, delegate(GameObject current)
	    {
	        // Exception objects with a Renderer are always reset to their record's base material
	        // and tagged "solidObject", whether or not a transparent material exists.
	        if (current.GetComponent<Renderer>() != null)
	        {
	            current.GetComponent<Renderer>().enabled = true;
				current.GetComponent<Renderer>().sharedMaterial = SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(current.name)).baseMaterial;
	            current.tag = "solidObject";

	        }
	        else
	        {
	            ShowChildren(current.transform);
	        }
	        // Each shown object is stored once under its ID; a later show of the same ID keeps the
	        // first stored GameObject even if a duplicate has since replaced it.
	        if (!addedObjects.ContainsKey(UtilityFunctions.GetID(current)))
	        {
	            addedObjects[UtilityFunctions.GetID(current)] = current;
	        }
	    });
	    if (item.GetComponent<Renderer>() != null)
	    {
	        item.GetComponent<Renderer>().enabled = true;
	        // The part itself follows a different rule from its exceptions: with no transparent
	        // material in its record, the renderer keeps its current material and is tagged
	        // "transObject"; otherwise it gets the base material and "solidObject". ShowChildren
	        // applies the same rule to each child.
	        if (SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(item)).transparent == null)
	        {
	           item.tag = "transObject";
	        }
	        else
	        {
				 item.GetComponent<Renderer>().sharedMaterial = SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(item.name)).baseMaterial;
	            item.tag = "solidObject";
	        }
	    }
	    else
	    {
	        ShowChildren(item.transform);
	    }
	    if (!addedObjects.ContainsKey(UtilityFunctions.GetID(item)))
	    {
	       addedObjects[UtilityFunctions.GetID(item)] = item;
	    }

	}
	
	//shows childrens of $obj not part of $anatomy component.
	private void ShowChildren(Transform obj)
	{
	    // Same child walk as HideChildren, enabling renderers with the material and tag rule used
	    // for the shown part; children are not recorded in addedObjects.
	    if (obj.childCount == 0)
	    {
	        return;
	    }
		GameObject searchResult = null;
	    for (int child = 0; child < obj.transform.childCount; child++)
	    {
	        Transform currTransform = obj.transform.GetChild(child);
			//if we used a duplicate, look for it!
			if (SystemLoader.instance.TryGetDuplicate(UtilityFunctions.GetID(currTransform.gameObject),out searchResult) && searchResult.transform.GetComponent<Renderer>().enabled)
			{
				currTransform = searchResult.transform;
			}
	        if (currTransform.GetComponent<Renderer>() != null)
	        {
	            currTransform.GetComponent<Renderer>().enabled = true;
	            if (SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(currTransform.name)).transparent == null)
	            {
	                currTransform.tag = "transObject";
	            }
	            else
	            {
	                currTransform.GetComponent<Renderer>().sharedMaterial = SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(currTransform.name)).baseMaterial;
	               currTransform.tag = "solidObject";
	            }
	        }
	        else
	        {
	            ShowChildren(currTransform);
	        }
	    }
	}
	
	/// <summary>
	/// Uses the record's transparent material, or the base material when there is none, and enables
	/// every renderer it touches, so a hidden part becomes visible here too; all touched renderers
	/// get "transObject". The duplicate swap precedes the exceptions, as when showing.
	/// </summary>
	public void TransparentObjectByID(string IDValue)
	{
	    GameObject item = (GameObject)SystemLoader.instance.activeStructures[IDValue];
		GameObject searchResult = null;
		if (SystemLoader.instance.TryGetDuplicate(IDValue,out searchResult) && searchResult.transform.GetComponent<Renderer>().enabled)
		{
			item = searchResult;
		}
	    SystemLoader.instance.RunOnMatchingExceptions(item, delegate(GameObject current)
	    {
	        if (current.GetComponent<Renderer>() != null)
	        {
				  if (SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(current.name)).transparent == null)
				  {
	             current.GetComponent<Renderer>().sharedMaterial = SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(current.name)).baseMaterial;
				  }
				  else{
	            current.GetComponent<Renderer>().sharedMaterial = SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(current.name)).transparent;
				}
	            current.GetComponent<Renderer>().enabled = true;
	            current.tag = "transObject";

	        }
	        else
	        {
	            TransparentChildren(current.transform);
	        }

	    });
	    if (item.GetComponent<Renderer>() != null)
	    {
	        //Stops models from disapearring if they are already transparent
	        if (SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(item.name
			)).transparent == null)
	        {
				item.GetComponent<Renderer>().sharedMaterial =
					 SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(item.name)).baseMaterial;
	        }
	        else
	        {
	            item.GetComponent<Renderer>().sharedMaterial =
					SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(item.name)).transparent;
	        }
	        item.GetComponent<Renderer>().enabled = true;
	        item.tag = "transObject";
	    }
	    else
	    {
	        TransparentChildren(item.transform);
	    }

	}
	
	//makes all childrens of $obj transparent not part of anatomy except lines.
	private void TransparentChildren(Transform obj)
	{
	    // Same child walk as HideChildren, applying the transparent-or-base material rule,
	    // enabling each renderer and tagging it "transObject".
	    if (obj.childCount == 0)
	    {
	        return;
	    }
		GameObject searchResult = null;
	    for (int child = 0; child < obj.transform.childCount; child++)
	    {
	        Transform currTransform = obj.transform.GetChild(child);
			//if we used a duplicate, look for it!
			if (SystemLoader.instance.TryGetDuplicate(UtilityFunctions.GetID(currTransform.gameObject),out searchResult) && searchResult.transform.GetComponent<Renderer>().enabled)
			{
				currTransform = searchResult.transform;
			}
	        if (currTransform.GetComponent<Renderer>() != null)
	        {
				  if (SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(currTransform.name)).transparent == null)
				  {
	        currTransform.GetComponent<Renderer>().sharedMaterial = SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(currTransform.name)).baseMaterial;
				  }
				  else
				  {
					currTransform.GetComponent<Renderer>().sharedMaterial =
						SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(currTransform.name)).transparent;
				  }       
            currTransform.GetComponent<Renderer>().enabled = true;
            currTransform.tag = "transObject";
	        }
	        else
	        {
	            TransparentChildren(currTransform);
	        }
	    }
	}
	
	/// <summary>
	/// Works over SystemLoader's active renderers instead of an ID, with no duplicate lookup or
	/// child walk. Only renderers already enabled are changed, so hidden parts stay hidden while
	/// each visible one gets its transparent material (or base when none) and the "transObject"
	/// tag.
	/// </summary>
	public void TransparentAllVisible()
	{
		SystemLoader.instance.RunOnActiveRenderers(delegate(Renderer currentRenderer)
		{
			if (currentRenderer.enabled)
			{
				if (SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(currentRenderer.gameObject)).transparent == null)
				{
					currentRenderer.sharedMaterial = SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(currentRenderer.gameObject)).baseMaterial;
				}
				else
				{
					currentRenderer.sharedMaterial = SystemLoader.instance.ActiveStructuresR(UtilityFunctions.GetID(currentRenderer.gameObject)).transparent;
				}
				currentRenderer.transform.tag = "transObject";
			}
		});
	}
	
	
	/* Zooms on object with $IDValue Number. */
	public void ZoomObjectByID(string IDValue)
	{
        GameObject item = (GameObject)SystemLoader.instance.activeStructures[IDValue];
	    if (item.name == "Saved Views")
	    {
	        return;
	    }
        // Every item except "Saved Views" sets newZoom and the start time before taking one of
        // three branches: a single part with a Renderer, the parent of anatomyContainer, or a
        // group framed by its descendants' bounds.
        CameraFunctions.instance.newZoom = true;
        CameraFunctions.instance.animationStartTime = Time.time;
        if (item.transform.GetComponent<Renderer>() != null)
        {
        	CameraFunctions.instance.objAniY = ObjectInspectionCamera.instance.initY;
			
			// Side-view test on world bounds: depth along z greater than 1.375 times the width
			// along x selects ±90. Width 1 and depth 2 gives 1.375 < 2, so ±90; width 2 and depth
			// 2 gives 2.75, which fails, and the rules below apply.
			if ((item.transform.GetComponent<Renderer>().bounds.max.x - item.transform.GetComponent<Renderer>().bounds.min.x) * 1.375f <
            	(item.transform.GetComponent<Renderer>().bounds.max.z - item.transform.GetComponent<Renderer>().bounds.min.z))
            {
                // Name checks come first and are case-sensitive substring tests; "left" is tested
                // before "right", so a name containing both gets 90. With neither, a bounds centre
                // x relative to fullBody of zero or less gives 90, greater gives -90.
                if (item.name.IndexOf("left") != -1)
                {
                    CameraFunctions.instance.objAniX = 90f;
                }
                else if (item.name.IndexOf("right") != -1)
                {
                    CameraFunctions.instance.objAniX = -90f;
                }
                else if (item.transform.GetComponent<Renderer>().bounds.center.x - Main_VB.instance.fullBody.transform.position.x <= 0f)
                {
                    CameraFunctions.instance.objAniX = 90f;
                }
                else
                {
                    CameraFunctions.instance.objAniX = -90f;
                }
            }
            else
            {
                // After the "posterior" and "anterior" name checks, which win, this height of the
                // centre above fullBody picks which linear threshold the centre's relative z is
                // compared with.
                float centerHeight = item.transform.GetComponent<Renderer>().bounds.center.y - Main_VB.instance.fullBody.transform.position.y;

                if (item.name.IndexOf("posterior") != -1)
                {
                    CameraFunctions.instance.objAniX = 180f;

                }
                else if (item.name.IndexOf("anterior") != -1)
                {
                    CameraFunctions.instance.objAniX = ObjectInspectionCamera.instance.initX;
                }
                else if (centerHeight >= 3f)
                {
                    // For h = 4 the threshold is -0.3825 * 4 + 1.2 = -0.33, so a centre at
                    // relative z 0 gives 180 and one at -0.5 keeps initX.
                    if (-0.3825f * centerHeight + 1.2f <
                        item.transform.GetComponent<Renderer>().bounds.center.z - Main_VB.instance.fullBody.transform.position.z)
                    {
                        CameraFunctions.instance.objAniX = 180f;
                    }
                    else
                    {
                        CameraFunctions.instance.objAniX = ObjectInspectionCamera.instance.initX;
                    }

                }
                else
                {
                    // For h = 0 the threshold is 4 / 17, about 0.235, so relative z 0.3 gives 180
                    // and 0.1 keeps initX; just below h = 3 it is about 0.059, near the upper
                    // rule's 0.0525 at 3.
                    if ((centerHeight - 4f) / -17f <
                        item.transform.GetComponent<Renderer>().bounds.center.z - Main_VB.instance.fullBody.transform.position.z)
                    {
                        CameraFunctions.instance.objAniX = 180f;
                    }
                    else
                    {
                        CameraFunctions.instance.objAniX = ObjectInspectionCamera.instance.initX;
                    }

                }

            }

            // Distance is distanceMax times the larger of the x and y sizes over 6, with z ignored
            // and y used on a tie; a part 3 wide and 2 tall gives distanceMax * 0.5.
            if (item.transform.GetComponent<Renderer>().bounds.size.x > item.transform.GetComponent<Renderer>().bounds.size.y)
            {
                CameraFunctions.instance.objAniDistance = ObjectInspectionCamera.instance.distanceMax * item.transform.GetComponent<Renderer>().bounds.size.x / 6;
            }
            else
            {
                CameraFunctions.instance.objAniDistance = ObjectInspectionCamera.instance.distanceMax * item.transform.GetComponent<Renderer>().bounds.size.y / 6;
            }

            // The pivot is the world-space bounds centre, and the body target is fullBody's
            // current position rather than initBodyPosition, which the group branch uses.
            CameraFunctions.instance.objAniPivotPosition = item.transform.GetComponent<Renderer>().bounds.center;
            CameraFunctions.instance.zoomBodyPosition = Main_VB.instance.fullBody.transform.position;
            CameraFunctions.instance.gainPerspective = true;
            CameraFunctions.instance.animating = true;
            // The from* fields capture the camera and body as they are now; every field is
            // assigned before StartAnimateCamera is called, in the same tail as the other two
            // branches.
            CameraFunctions.instance.fromX = ObjectInspectionCamera.instance.x;
            CameraFunctions.instance.fromY = ObjectInspectionCamera.instance.y;
            CameraFunctions.instance.fromDistance = ObjectInspectionCamera.instance.distance;
            CameraFunctions.instance.fromBodyPosition = Main_VB.instance.fullBody.transform.position;
            CameraFunctions.instance.fromBodyRotation = Main_VB.instance.fullBody.transform.rotation;
            CameraFunctions.instance.fromPivotPosition = ObjectInspectionCamera.instance.pivotPosition;
            CameraFunctions.instance.animationDuration = CameraFunctions.instance.defaultDuration;
            CameraFunctions.instance.animationID = "myAnimation";
            CameraFunctions.instance.StartAnimateCamera();
        }
        else if(item == SystemLoader.instance.anatomyContainer.parent.gameObject)
		{
           	// Returns to the initial view: pivot at the origin, distanceMax, the initial angles
           	// and no gainPerspective, written to the ani* targets instead of the objAni* ones.
           	CameraFunctions.instance.aniPivotPosition = new Vector3(0f,0f,0f);
            CameraFunctions.instance.aniDistance = ObjectInspectionCamera.instance.distanceMax;
			CameraFunctions.instance.aniX = ObjectInspectionCamera.instance.initX;
			CameraFunctions.instance.aniY = ObjectInspectionCamera.instance.initY;
			CameraFunctions.instance.zoomBodyPosition = Main_VB.instance.fullBody.transform.position;
            CameraFunctions.instance.gainPerspective = false;
            CameraFunctions.instance.animating = true;
            CameraFunctions.instance.fromX = ObjectInspectionCamera.instance.x;
            CameraFunctions.instance.fromY = ObjectInspectionCamera.instance.y;
            CameraFunctions.instance.fromDistance = ObjectInspectionCamera.instance.distance;
            CameraFunctions.instance.fromBodyPosition = Main_VB.instance.fullBody.transform.position;
            CameraFunctions.instance.fromBodyRotation = Main_VB.instance.fullBody.transform.rotation;
            CameraFunctions.instance.fromPivotPosition = ObjectInspectionCamera.instance.pivotPosition;
            CameraFunctions.instance.animationDuration = CameraFunctions.instance.defaultDuration;
            CameraFunctions.instance.animationID = "myAnimation";
            CameraFunctions.instance.StartAnimateCamera();
		}
		else
        {

			// CalculateGroupCenter only lowers groupMin and raises groupMax, so these sentinels
			// must be set just before it. As bounds are taken relative to fullBody, a group lying
			// wholly beyond +100 or below -100 on an axis keeps a sentinel there; with no Renderer
			// found, every dimension is -200 and the pivot is 0.
			CameraFunctions.instance.groupMin = new Vector3(100f,100f,100f);
			CameraFunctions.instance.groupMax = new Vector3(-100f,-100f,-100f);

            CalculateGroupCenter(item.transform);

            float xDimension = CameraFunctions.instance.groupMax.x - CameraFunctions.instance.groupMin.x;
            float yDimension = CameraFunctions.instance.groupMax.y - CameraFunctions.instance.groupMin.y;
            float zDimension = CameraFunctions.instance.groupMax.z - CameraFunctions.instance.groupMin.z;

            // The pivot is the box middle, still relative to fullBody; min x -1 and max x 3 give
            // width 4 and pivot x 1.
            CameraFunctions.instance.objAniPivotPosition.x = CameraFunctions.instance.groupMin.x + xDimension / 2;
            CameraFunctions.instance.objAniPivotPosition.y = CameraFunctions.instance.groupMin.y + yDimension / 2;
            CameraFunctions.instance.objAniPivotPosition.z = CameraFunctions.instance.groupMin.z + zDimension / 2;

            if (xDimension > yDimension)
            {
                CameraFunctions.instance.objAniDistance = ObjectInspectionCamera.instance.distanceMax * xDimension / 6;
            }
            else
            {
                CameraFunctions.instance.objAniDistance = ObjectInspectionCamera.instance.distanceMax * yDimension / 6;
            }

			CameraFunctions.instance.objAniY = ObjectInspectionCamera.instance.initY;
			
			// Same 1.375 side-view rule as for a single part, but the side comes from the group
			// centre alone, already relative to the body, with no name check.
			if (xDimension * 1.375f < zDimension)
			{
				if (CameraFunctions.instance.objAniPivotPosition.x <= 0f)
				{
					CameraFunctions.instance.objAniX = 90f;
				}
				else
				{
					CameraFunctions.instance.objAniX = -90f;
				}
			}
			else
			{
				// The pivot is already relative to the body, so its y is used directly as the
				// height and its z directly in the front/back tests.
				float centerHeight = CameraFunctions.instance.objAniPivotPosition.y;
			
				if (centerHeight >= 3f)
				{
					if (-0.3825f * centerHeight + 1.2f < 
						CameraFunctions.instance.objAniPivotPosition.z)
					{
						CameraFunctions.instance.objAniX = 180f;
					} 
					else
					{
						CameraFunctions.instance.objAniX = ObjectInspectionCamera.instance.initX;
					}
				
				}
				else
				{
					if ((centerHeight - 4f) / -17f < 
						CameraFunctions.instance.objAniPivotPosition.z)
					{
						CameraFunctions.instance.objAniX = 180f;
					}
					else
					{
						CameraFunctions.instance.objAniX = ObjectInspectionCamera.instance.initX;
					}
				
				}
			}

			CameraFunctions.instance.zoomBodyPosition = Main_VB.instance.initBodyPosition;
			
			// With parentSelect set, the current camera angles are kept, the computed distance and
			// pivot are copied into the ani* targets and gainPerspective is off; clearing the flag
			// limits this to one zoom.
			if(Main_VB.instance.parentSelect)
			{
				CameraFunctions.instance.aniX = ObjectInspectionCamera.instance.x;
				CameraFunctions.instance.aniY = ObjectInspectionCamera.instance.y;
				CameraFunctions.instance.aniDistance = CameraFunctions.instance.objAniDistance;
				CameraFunctions.instance.aniPivotPosition = CameraFunctions.instance.objAniPivotPosition;
            	CameraFunctions.instance.gainPerspective = false;
				Main_VB.instance.parentSelect = false;
			}
			else
			{
            	CameraFunctions.instance.gainPerspective = true;
			}
            CameraFunctions.instance.animating = true;
            CameraFunctions.instance.fromX = ObjectInspectionCamera.instance.x;
            CameraFunctions.instance.fromY = ObjectInspectionCamera.instance.y;
            CameraFunctions.instance.fromDistance = ObjectInspectionCamera.instance.distance;
            CameraFunctions.instance.fromBodyPosition = Main_VB.instance.fullBody.transform.position;
            CameraFunctions.instance.fromBodyRotation = Main_VB.instance.fullBody.transform.rotation;
            CameraFunctions.instance.fromPivotPosition = ObjectInspectionCamera.instance.pivotPosition;
            CameraFunctions.instance.animationDuration = CameraFunctions.instance.defaultDuration;
            CameraFunctions.instance.animationID = "myAnimation";
            CameraFunctions.instance.StartAnimateCamera();
        }
	}
	
	//Calculates the tightest fitting bounding box around a group of objects.
	//As each object is found, see if its min/max bounds place it farthest from
	//any other found, and record that so we can calculate when we're finished.
	public void CalculateGroupCenter(Transform obj)
	{
        if (obj.childCount == 0)
        {
            return;
        }


        // Only descendants are measured, never obj itself. A child with a Renderer adds its world
        // bounds minus fullBody's position and its own children are skipped; a child without one
        // is searched recursively. Results build up in the shared
        // CameraFunctions.instance.groupMin and groupMax.
        foreach (Transform child in obj.transform)
        {
            if (child.GetComponent<Renderer>() != null)
            {
                // Each axis is compared on its own, so the box can combine extremes of different
                // children. With fullBody at y 10, a child spanning y 12 to 15 gives 2 and 5,
                // lowering groupMin.y to 2 if it was higher and raising groupMax.y to 5 if it was
                // lower.
                if (child.GetComponent<Renderer>().bounds.min.x - Main_VB.instance.fullBody.transform.position.x <
                    CameraFunctions.instance.groupMin.x)
                {
                    CameraFunctions.instance.groupMin.x = child.GetComponent<Renderer>().bounds.min.x -
                                                      Main_VB.instance.fullBody.transform.position.x;
                }

                if (child.GetComponent<Renderer>().bounds.min.y - Main_VB.instance.fullBody.transform.position.y <
                    CameraFunctions.instance.groupMin.y)
                {
                        CameraFunctions.instance.groupMin.y = child.GetComponent<Renderer>().bounds.min.y -
                                                       Main_VB.instance.fullBody.transform.position.y;
                }

                if (child.GetComponent<Renderer>().bounds.min.z - Main_VB.instance.fullBody.transform.position.z <
                    CameraFunctions.instance.groupMin.z)
                {
                        CameraFunctions.instance.groupMin.z = child.GetComponent<Renderer>().bounds.min.z -
                                                       Main_VB.instance.fullBody.transform.position.z;
                }

                if (child.GetComponent<Renderer>().bounds.max.x - Main_VB.instance.fullBody.transform.position.x >
                    CameraFunctions.instance.groupMax.x)
                {
                        CameraFunctions.instance.groupMax.x = child.GetComponent<Renderer>().bounds.max.x -
                                                       Main_VB.instance.fullBody.transform.position.x;
                }

                if (child.GetComponent<Renderer>().bounds.max.y - Main_VB.instance.fullBody.transform.position.y >
                    CameraFunctions.instance.groupMax.y)
                {
                        CameraFunctions.instance.groupMax.y = child.GetComponent<Renderer>().bounds.max.y -
                                                       Main_VB.instance.fullBody.transform.position.y;
                }

                if (child.GetComponent<Renderer>().bounds.max.z - Main_VB.instance.fullBody.transform.position.z >
                    CameraFunctions.instance.groupMax.z)
                {
                        CameraFunctions.instance.groupMax.z = child.GetComponent<Renderer>().bounds.max.z -
                                                       Main_VB.instance.fullBody.transform.position.z;
                }
            }
            else
            {
                CalculateGroupCenter(child);
            }

        }
	
	}
 }
