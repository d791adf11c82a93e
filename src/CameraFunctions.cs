/*
 * Drives the orbit camera and the body model between views by writing angles, distance, pivot and
 * body pose into the ObjectInspectionCamera and Main_VB singletons. CameraMove and CameraOrbit
 * parse a comma separated string, snapshot the current state into the from fields and store the
 * goal in the ani fields. They then either apply the goal at once when the duration is zero or
 * start AnimateCamera. Each run of AnimateCamera works out one interpolation fraction from
 * animationStartTime and animationDuration, applies one step and waits a fixed update; it holds no
 * loop, so further steps come from further StartAnimateCamera calls. gainPerspective picks the
 * target: either the default view (init angles, distanceMax, initial body pose, zero pivot) or the
 * ani fields. The finishing branches clear animationID and animating, call UpdateCamera(0), raise
 * onCameraAnimationEnded and reset Main_VB.distanceOverride.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Globalization;

[System.Serializable]
public class CameraFunctions : MonoBehaviourSingleton<CameraFunctions> {

	/// <summary>
	/// Time.time when the current animation began; AnimateCamera divides the time since then by
	/// animationDuration to get its 0 to 1 fraction.
	/// </summary>
	[System.NonSerialized] public float animationStartTime;

	/// <summary>
	/// Set true when an animation starts and false when one finishes or cameraStop is called;
	/// AnimateCamera writes it but never reads it.
	/// </summary>
	[System.NonSerialized] public bool animating;

    public float defaultDuration { get; private set; }
    /// <summary>
    /// A zero duration never reaches AnimateCamera from CameraMove or CameraOrbit, because they
    /// apply the goal at once instead.
    /// </summary>
    [System.NonSerialized] public float animationDuration = 1.0f;    	// length of the camera animation in seconds
	
	/// <summary>
	/// Goal angles, distance and pivot of a move or orbit; AnimateCamera lowers aniDistance to
	/// distanceMax when it is larger.
	/// </summary>
	[System.NonSerialized] public float aniX;
	[System.NonSerialized] public float aniY;
	[System.NonSerialized] public float aniDistance;
	[System.NonSerialized] public Vector3 aniPivotPosition;
	
	/// <summary>
	/// Set to a fixed marker when an animation starts and to null when one ends; nothing in this
	/// class branches on its value.
	/// </summary>
	[System.NonSerialized] public string animationID;

	/// <summary>
	/// Snapshot of the camera and body taken when an animation starts; each lerp step interpolates
	/// from these, not from the current values, so the motion stays linear in time.
	/// </summary>
	[System.NonSerialized] public float fromX;
	[System.NonSerialized] public float fromY;
	
	[System.NonSerialized] public float fromDistance;
	
	[System.NonSerialized] public Vector3 fromBodyPosition;	
	[System.NonSerialized] public Quaternion fromBodyRotation;	
	[System.NonSerialized] public Vector3 fromPivotPosition;
	
	/// <summary>
	/// When true, AnimateCamera returns everything to the default view instead of heading for the
	/// ani fields; CameraMove and CameraOrbit clear it.
	/// </summary>
	[System.NonSerialized] public bool gainPerspective;
	
	/// <summary>
	/// When set, the next AnimateCamera run copies objAniX and objAniY into the goal angles,
	/// restarts the clock and clears the flag.
	/// </summary>
	[System.NonSerialized] public bool newZoom;
	[System.NonSerialized] public float objAniX;
	[System.NonSerialized] public float objAniY;
	[System.NonSerialized] public float objAniDistance;
	
	[System.NonSerialized] public Vector3 objAniPivotPosition;
	
	/// <summary>
	/// Body position goal of a move or orbit: the body's initial position after CameraMove, or its
	/// current position after CameraOrbit.
	/// </summary>
	[System.NonSerialized] public Vector3 zoomBodyPosition;
	/// <summary>
	/// Holds the pivot that CameraOrbit keeps unchanged.
	/// </summary>
	private Vector3 newPivotPosition;
	[System.NonSerialized] public Vector3 groupMin = new Vector3(100, 100, 100);
	[System.NonSerialized] public Vector3 groupMax = new Vector3(0, 0, 0);

    public Vector3 groupCenter { get; private set; }

    /// <summary>
    /// Raised from AnimateCamera when an animation reaches or passes its end.
    /// </summary>
    public UnityEvent onCameraAnimationEnded;

    protected override void Awake()
    {
        base.Awake();

       // Starting the clock at load gives animationStartTime a value before any move has set it.
       animationStartTime = Time.time;
       defaultDuration = 1.0f;
    }
	
	/// <summary>
	/// Treats the move as not custom, so the portrait or landscape distance factor is applied.
	/// </summary>
	public void CameraMove(string inValue)
	{
		CameraMove(inValue, false);
	}

	/// <summary>
	/// inValue is comma separated: either "px,py,pz,x,y,distance,duration" (7 values) or
	/// "x,y,distance,duration", which keeps the camera's current pivot. Values carry dot
	/// decimals whatever the device's culture; a bad or short string throws.
	/// </summary>
	public void CameraMove(string inValue, bool isCustom)
	{
		string[] splitValues = inValue.Split(',');
		Vector3 pivotPos = Vector3.zero;
        float x, y, dist, duration;
        // Exactly seven values carry their own pivot; any other count takes the first four as
        // angles, distance and duration, so five or six values drop the extras and keep the
        // current pivot.
        if (splitValues.Length == 7)
        {
            pivotPos = new Vector3(float.Parse(splitValues[0], CultureInfo.InvariantCulture), float.Parse(splitValues[1], CultureInfo.InvariantCulture), float.Parse(splitValues[2], CultureInfo.InvariantCulture));
            x = float.Parse(splitValues[3], CultureInfo.InvariantCulture);
            y = float.Parse(splitValues[4], CultureInfo.InvariantCulture);
            dist = float.Parse(splitValues[5], CultureInfo.InvariantCulture);
            duration = float.Parse(splitValues[6], CultureInfo.InvariantCulture);
        }
        else
        {
            pivotPos = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition;
            x = float.Parse(splitValues[0], CultureInfo.InvariantCulture);
            y = float.Parse(splitValues[1], CultureInfo.InvariantCulture);
            dist = float.Parse(splitValues[2], CultureInfo.InvariantCulture);
            duration = float.Parse(splitValues[3], CultureInfo.InvariantCulture);
        }

        // Custom moves keep the distance as given; other moves scale it by the screen shape.
        // Example: a distance of 10 becomes about 10.87 on a portrait screen and about 9.82 on a
        // landscape or square one.
        float screenAspectBalance = 1;
        if (!isCustom)
        {
            if (Screen.height > Screen.width)
            {
                screenAspectBalance = 1.0870588f; // balances the camera distance for portrait screens
            }
            else{
                screenAspectBalance = 0.9821896f;
            }
        }        
        dist *= screenAspectBalance;

        aniX = x;
		aniY = y;
		aniDistance = dist;
		aniPivotPosition = pivotPos;
		
		// The body's goal is its initial position, wherever it is now.
		zoomBodyPosition = MonoBehaviourSingleton<Main_VB>.instance.initBodyPosition;
		
		// Snapshot the start state that each animation step lerps from.
		fromX = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x;
		fromY = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y;
		fromDistance = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance;
		fromBodyPosition = MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position;
		fromBodyRotation = MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.rotation;
		fromPivotPosition = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition;
		
		// Any non-zero duration starts the animation; zero applies the goal at once, restores the
		// body's initial pose and rotation and redraws with UpdateCamera(0), without raising
		// onCameraAnimationEnded.
		if (duration != 0.0f)
		{
			// gainPerspective must be false so AnimateCamera heads for the ani goal rather than
			// the default view; the start time is taken after the snapshot.
			gainPerspective = false;
			animating = true;
			animationDuration = duration;
			animationStartTime = Time.time;
			animationID = "myAnimation";
			StartAnimateCamera();
		}
		else
		{
			MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition = aniPivotPosition;
			
			MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x = aniX;
			MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y = aniY;
			MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance = aniDistance;
			
			MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position = MonoBehaviourSingleton<Main_VB>.instance.initBodyPosition;
			MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.rotation = MonoBehaviourSingleton<Main_VB>.instance.initBodyRotation;
				
			MonoBehaviourSingleton<ObjectInspectionCamera>.instance.UpdateCamera(0.0f);
		}
	}
	
	/// <summary>
	/// Same layout as the four-value CameraMove, but the angles are added to the current ones, the
	/// distance is a multiplier and the pivot stays. Example: current x 10, y 20, distance 8 with
	/// "30,-5,0.5,1" gives goal x 40, y 15, distance 4 over one second.
	/// </summary>
	public void CameraOrbit(string inValue)
	{
		string[] splitValues = inValue.Split(',');
		newPivotPosition = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition;
		
		float x = float.Parse(splitValues[0], CultureInfo.InvariantCulture);
		float y = float.Parse(splitValues[1], CultureInfo.InvariantCulture);
		float dist = float.Parse(splitValues[2], CultureInfo.InvariantCulture);
		float duration = float.Parse(splitValues[3], CultureInfo.InvariantCulture);

		aniX = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x + x;
		aniY = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y + y;
		aniDistance = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance * dist;
		aniPivotPosition = newPivotPosition;
		
		// The body keeps its current position as the goal here, unlike CameraMove; only the
		// zero-duration path below moves it back to the initial pose.
		zoomBodyPosition = MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position;
		
		fromX = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x;
		fromY = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y;
		fromDistance = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance;
		fromBodyPosition = MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position;
		fromBodyRotation = MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.rotation;
		fromPivotPosition = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition;
		
		if (duration != 0.0f)
		{
			gainPerspective = false;
			animating = true;
			animationDuration = duration;
			animationStartTime = Time.time;
			animationID = "myAnimation";
			StartAnimateCamera();
		}
		else
		{	
			MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition = aniPivotPosition;
			
			MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x = aniX;
			MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y = aniY;
			MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance = aniDistance;
			
			MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position = MonoBehaviourSingleton<Main_VB>.instance.initBodyPosition;
			MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.rotation = MonoBehaviourSingleton<Main_VB>.instance.initBodyRotation;
				
			MonoBehaviourSingleton<ObjectInspectionCamera>.instance.UpdateCamera(0.0f);
		}
	}

	/// <summary>
	/// Only clears the animating flag; AnimateCamera does not check it, so a step already started
	/// still runs, and inValue is not read.
	/// </summary>
	public void cameraStop (string inValue)
	{
		Debug.Log("called camera stop!");
		animating = false;
	}
	
    /// <summary>
    /// Starts the AnimateCamera Coroutine on this monobehaviour, only way other classes can call it.
    /// </summary>
    public void StartAnimateCamera()
    {
        // Callers advance the animation by calling this again; each call starts a fresh coroutine
        // that applies one step.
        StartCoroutine(AnimateCamera());
    }

	IEnumerator AnimateCamera()
	{
		// Fraction of the animation done. Example: start 2.0, now 2.5, duration 1.0 gives 0.5;
		// past the duration it exceeds 1 and the finishing branches snap to the goal.
		float lerpTime = (Time.time - animationStartTime) / animationDuration;
		
		// clamp the animation camera distance to be under the max distance for the HL object
		if (aniDistance > MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distanceMax)
		{
			aniDistance = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distanceMax;	
		}

		// A pending re-target replaces only the goal angles, not distance or pivot, restarts the
		// clock and waits one fixed update; the step after that wait still uses the lerpTime
		// worked out above.
		if (newZoom == true)
		{
			aniX = objAniX;
			aniY = objAniY;
			
			gainPerspective = false;
			animationStartTime = Time.time;
			animating = true;
			newZoom = false;

            yield return new WaitForFixedUpdate();
		}
		
		if (gainPerspective == true)
		{
			// Past the end of the return to the default view: snap everything to the defaults and
			// finish.
			if (lerpTime > 1)
			{
				if (newZoom == true)
				{
					aniX = objAniX;
					aniY = objAniY;
					aniDistance = objAniDistance;
					
					aniPivotPosition = objAniPivotPosition;

					gainPerspective = false;
					animationStartTime = Time.time;
					animating = true;
					fromX = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x;
					fromY = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y;
					fromDistance = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance;
					
					fromBodyPosition = MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position;
					fromBodyRotation = MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.rotation;
					
					fromPivotPosition = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition;
					
					animationDuration = defaultDuration;
					newZoom = false;

                    yield return new WaitForFixedUpdate();
                    MonoBehaviourSingleton<Main_VB>.instance.distanceOverride = false;
				}
				else
				{	
					// This snap sets distance to distanceMax even while distanceOverride is set,
					// then clears the override.
					MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.initX;
					MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.initY;
					MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distanceMax;
					
					MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position = MonoBehaviourSingleton<Main_VB>.instance.initBodyPosition;
					MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.rotation = MonoBehaviourSingleton<Main_VB>.instance.initBodyRotation;
					
					MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition = new Vector3(0.0f, 0.0f, 0.0f);
					
					animationID = null;
					animating = false;

                    MonoBehaviourSingleton<ObjectInspectionCamera>.instance.UpdateCamera(0.0f);
                    onCameraAnimationEnded.Invoke();
                    MonoBehaviourSingleton<Main_VB>.instance.distanceOverride = false;
                }
			}
			else
			{			
				// Ends early when the camera and body already sit at the default view within 0.001
				// on each value. x and y go through C# %, which keeps the sign: 370 matches an
				// initX of 10, but -350 does not. Rotation is compared on the quaternion x, y and
				// z parts only.
				if (Mathf.Abs(MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x % 360.0f - MonoBehaviourSingleton<ObjectInspectionCamera>.instance.initX) < 0.001f
					&& Mathf.Abs(MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y % 360.0f - MonoBehaviourSingleton<ObjectInspectionCamera>.instance.initY) < 0.001f
					&& Mathf.Abs(MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance - MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distanceMax) < 0.001f)
				{
					
					if (Mathf.Abs(MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position.x - MonoBehaviourSingleton<Main_VB>.instance.initBodyPosition.x) < 0.001f)
					{
						if (Mathf.Abs(MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position.y - MonoBehaviourSingleton<Main_VB>.instance.initBodyPosition.y) < 0.001f)
						{
							if (Mathf.Abs(MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position.z - MonoBehaviourSingleton<Main_VB>.instance.initBodyPosition.z) < 0.001f)
							{
								if (Mathf.Abs(MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.rotation.x - MonoBehaviourSingleton<Main_VB>.instance.initBodyRotation.x) < 0.001f)
								{
									if (Mathf.Abs(MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.rotation.y - MonoBehaviourSingleton<Main_VB>.instance.initBodyRotation.y) < 0.001f)
									{
										if (Mathf.Abs(MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.rotation.z - MonoBehaviourSingleton<Main_VB>.instance.initBodyRotation.z) < 0.001f)
										{
											if (Mathf.Abs(MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition.x) < 0.001f)
											{
												if (Mathf.Abs(MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition.y) < 0.001f)
												{
													if (Mathf.Abs(MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition.z) < 0.001f)
													{
														// Snap the last small gap so the view lands exactly
														// on the defaults.
														MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.initX;
														MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.initY;

														// set the camera distance to the max distance object camera allows UNLESS there is a distanceOverride set, if there is there is only slight movement from the zoomed in distance
														if (!MonoBehaviourSingleton<Main_VB>.instance.distanceOverride)
														{
															MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distanceMax;
														}

														MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position = MonoBehaviourSingleton<Main_VB>.instance.initBodyPosition;
														MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.rotation = MonoBehaviourSingleton<Main_VB>.instance.initBodyRotation;
														
														MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition = new Vector3(0.0f, 0.0f, 0.0f);
														
														if (newZoom == true)
														{
															aniX = objAniX;
															aniY = objAniY;
															aniDistance = objAniDistance;
															
															aniPivotPosition = objAniPivotPosition;
															
															gainPerspective = false;
															animationStartTime = Time.time;
															animating = true;
															newZoom = false;

                                                            yield return new WaitForFixedUpdate();
                                                        }
														else
														{
															// Finish: clear the flags and notify listeners, then
															// redraw with the final values below.
															animating = false;
															animationID = null;
															onCameraAnimationEnded.Invoke();
														}
																	
														MonoBehaviourSingleton<ObjectInspectionCamera>.instance.UpdateCamera(0.0f);

                                                        MonoBehaviourSingleton<Main_VB>.instance.distanceOverride = false;
                                                        yield break;
                                                    }
												}
											}
										}
									}
								}
							}
						}
					}
				}

				// Choose the shorter way round for x. An absolute fromX of at most 180 heads
				// straight for initX; beyond that it heads for plus or minus 360, so fromX 300
				// moves 60 degrees up to 360 rather than 300 down, and fromX -270 moves to -360.
				if (360.0f - Mathf.Abs(fromX) >= Mathf.Abs(fromX))
				{
					MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x = Mathf.Lerp(fromX, MonoBehaviourSingleton<ObjectInspectionCamera>.instance.initX, lerpTime);
				}
				else if (fromX > 0)
				{
					MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x = Mathf.Lerp(fromX, 360.0f, lerpTime);
				}
				else
				{
					MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x = Mathf.Lerp(fromX, -360.0f, lerpTime);
				}

				// Same shorter-way rule for y.
				if (360.0f - Mathf.Abs(fromY) >= Mathf.Abs(fromY))
				{
					MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y = Mathf.Lerp(fromY, MonoBehaviourSingleton<ObjectInspectionCamera>.instance.initY, lerpTime);
				}
				else if (fromY > 0)
				{	
					MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y = Mathf.Lerp(fromY, 360.0f, lerpTime);
				}
				else
				{
					MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y = Mathf.Lerp(fromY, -360.0f, lerpTime);
				}

                // if we are supposed to be overriding the camera distance, don't change it, otherwise move it
                if (!MonoBehaviourSingleton<Main_VB>.instance.distanceOverride)
                {
                    MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance = Mathf.Lerp(fromDistance, MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distanceMax, lerpTime);
                }

                // The body slides back to its initial position along a straight line.
                MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position = Vector3.Lerp(fromBodyPosition, MonoBehaviourSingleton<Main_VB>.instance.initBodyPosition, lerpTime);
	
				// Only the body's z angle is turned back: at 180 or above it runs to 360, below
				// 180 to 0, the nearer of two equal angles. The test reads the current z while the
				// lerp starts from the snapshot's z.
				if (MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.rotation.eulerAngles.z >= 180.0f)
				{
					UtilityFunctions.ModifySingleEuler(MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform, 2, Mathf.Lerp(fromBodyRotation.eulerAngles.z, 360.0f, lerpTime));
				}
				else
				{
					UtilityFunctions.ModifySingleEuler(MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform, 2, Mathf.Lerp(fromBodyRotation.eulerAngles.z, 0.0f, lerpTime));
				}
				
				// The pivot drifts back to the origin.
				MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition = Vector3.Lerp(fromPivotPosition, new Vector3(0.0f, 0.0f, 0.0f), lerpTime);

                // Wait one fixed update; the coroutine then ends, so the next step needs another
                // StartAnimateCamera call.
                yield return new WaitForFixedUpdate();
			}
		}
		else
		{
			// Past the end of a move or orbit: snap to the ani goal and finish. Body rotation is
			// left as it is here, and distance keeps its current value while distanceOverride is
			// set.
			if (lerpTime > 1)
			{
				MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x = aniX;
				MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y = aniY;
                
                if (!MonoBehaviourSingleton<Main_VB>.instance.distanceOverride)
                {
                    MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance = aniDistance;
                }

				MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position = zoomBodyPosition;
				
				MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition = aniPivotPosition;
				
				animationID = null;
				animating = false;
				
				MonoBehaviourSingleton<ObjectInspectionCamera>.instance.UpdateCamera(0.0f);
				onCameraAnimationEnded.Invoke();
				MonoBehaviourSingleton<Main_VB>.instance.distanceOverride = false;
			}
			else
			{
				// Ends early when each goal value is already reached within 0.001, with x and y
				// through the same sign-keeping %. Here distance is compared and then set to
				// aniDistance even while distanceOverride is set.
				if (Mathf.Abs(MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x % 360.0f - aniX) < 0.001
					&& Mathf.Abs(MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y % 360.0f - aniY) < 0.001
					&& Mathf.Abs(MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance - aniDistance) < 0.001 
					&& Mathf.Abs(MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position.x - zoomBodyPosition.x) < 0.001)
				{
					if (Mathf.Abs(MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position.y - zoomBodyPosition.y) < 0.001)
					{
						if (Mathf.Abs(MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position.z - zoomBodyPosition.z) < 0.001)
						{
							if (Mathf.Abs(MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition.x - aniPivotPosition.x) < 0.001)
							{
								if (Mathf.Abs(MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition.y - aniPivotPosition.y) < 0.001)
								{
									if (Mathf.Abs(MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition.z - aniPivotPosition.z) < 0.001)
									{
										animating = false;
										
										MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x = aniX;
										MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y = aniY;
                                        MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance = aniDistance;

                                        MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position = zoomBodyPosition;
										
										MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition = aniPivotPosition;
										
										animationID = null;
										
										MonoBehaviourSingleton<ObjectInspectionCamera>.instance.UpdateCamera(0.0f);
										onCameraAnimationEnded.Invoke();	
										MonoBehaviourSingleton<Main_VB>.instance.distanceOverride = false;	
										yield break;
									}
								}
							}
						}
					}
				}

				// Straight lerps toward the goal with no shorter-way handling for the angles:
				// going from 350 to 10 sweeps through 340 degrees.
				MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x = Mathf.Lerp(fromX, aniX, lerpTime);
				MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y = Mathf.Lerp(fromY, aniY, lerpTime);

                // if the distance hasn't been overrode, lerp it
                if (!MonoBehaviourSingleton<Main_VB>.instance.distanceOverride)
                {
                    MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance = Mathf.Lerp(fromDistance, aniDistance, lerpTime);
                }	
				
				MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position = Vector3.Lerp(fromBodyPosition, zoomBodyPosition, lerpTime);
				
				MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition = Vector3.Lerp(fromPivotPosition, aniPivotPosition, lerpTime);

                // As in the return branch, one step per coroutine run.
                yield return new WaitForFixedUpdate();
            }     
		}
	}
}
