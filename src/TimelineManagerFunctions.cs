/*
 * Builds a list of timed keyframes from a timeline string and replays them on the scene's objects,
 * selection, controls and camera. InitTimeline clears all state and hands the string to
 * PrepTimeline, which splits it into entries for AddTimelineAction. That method finds or appends
 * the keyframe for each entry's time, then records object actions through AddActionToFrame and
 * AddAction, or camera and control settings directly on the frame. Each keyframe after the first
 * inherits the previous frame's controls, camera end state and set of disabled objects.
 * ExecuteKeyframe then applies one frame's camera and actions, and InitTimeline runs frame 0 at
 * once when its time is 0. The keyframes, keyHash and disabledObjects collections stay
 * index-aligned, so they are cleared and refilled together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class TimelineManagerFunctions : MonoBehaviourSingleton<TimelineManagerFunctions> 
{	
    /// <summary>
    /// Set false only in Awake and true at the end of each InitTimeline, so once a timeline has
    /// loaded it stays true through later reloads and refreshes.
    /// </summary>
    public bool initialized { get; private set; }
	/// <summary>
	/// Keyframes in the order their times first appear in the timeline string, not sorted by time;
	/// keyHash maps each time to its index here.
	/// </summary>
	public List<KeyframeObject> keyframes { get; private set; }
	/// <summary>
	/// Only ever set to 0 here; InitTimeline uses it to pick the first frame to run.
	/// </summary>
	private int currentFrame;
	/// <summary>
	/// Index of the frame ExecuteKeyframe last ran, set before its camera and actions are applied;
	/// InitTimeline resets it to 0.
	/// </summary>
	public int lastExecutedFrame { get; private set; }
	/// <summary>
	/// One dictionary per keyframe at the same index, mapping object IDs to the objects hidden as
	/// of that frame.
	/// </summary>
	public List<Dictionary<string, GameObject>> disabledObjects { get; private set; }
	/// <summary>
	/// Per-ID visibility codes (0 show, 1 transparent, 2 hide) that ExecuteKeyframe reapplies to
	/// objects in the current frame's disabled set; cleared by InitTimeline.
	/// </summary>
	public Dictionary<string, int> visibilityHash { get; private set; }
	/// <summary>
	/// Per-ID selection states (0 deselect, 1 select), reapplied the same way; ExecuteKeyframe
	/// removes an ID whenever it runs a deselect.
	/// </summary>
	public Dictionary<string, int> selectionHash { get; private set; }
	/// <summary>
	/// When false, ExecuteKeyframe leaves the controls alone and skips the animated camera calls;
	/// InitTimeline sets it false, then true just before running a frame 0 whose time is 0.
	/// </summary>
	[System.NonSerialized]
	public bool timelinePlay;
	/// <summary>
	/// The last string passed to InitTimeline with cache set, which Refresh re-parses; it is null
	/// until such a call, and PrepTimeline's Split would then throw.
	/// </summary>
	private string cachedTimeline;
	/// <summary>
	/// Maps a parsed keyframe time to its index in keyframes. Keys are exact floats, so "1" and
	/// "1.0" share a frame, while any two times that parse to different floats never do.
	/// </summary>
	private Dictionary<float, int> keyHash = new Dictionary<float, int>();
	
	protected override void Awake()
	{
		base.Awake();
		initialized = false;
		this.lastExecutedFrame = 0;
		keyframes = new List<KeyframeObject>();
		disabledObjects = new List<Dictionary<string, GameObject>>();
		visibilityHash = new Dictionary<string, int>();
		selectionHash = new Dictionary<string, int>();
	}
	
    /// <summary>
    /// Appends an action for obj stamped with the start time of keyframes[frame]. The frame is
    /// indexed first, so an out-of-range frame throws even when obj is null; a null obj adds
    /// nothing, which is how names that match no object are dropped.
    /// </summary>
    public void AddAction(List<ActionObject> myArray, GameObject obj, int visibility, int selected, int frame) 
	{		
		KeyframeObject myFrame = keyframes[frame];
		ActionObject myAction = new ActionObject(obj, visibility, selected, myFrame.startTime);
		if (obj != null) {
            myArray.Add(myAction);
        }
	}
	
	public void AddKeyframe(float t, List<ActionObject> myActions, int controls, CameraAniObject cameraData, CameraAniObject prevCameraData, bool pauseTimeline) 
	{
        KeyframeObject theFrame = new KeyframeObject(t, myActions, controls, cameraData, prevCameraData, pauseTimeline);
        // The index is stored before the Add, so it equals the new frame's position in keyframes.
        keyHash[t] = keyframes.Count;
        keyframes.Add(theFrame);
        // The first loop pads disabledObjects up to the previous frame, so the copying loop after
        // it adds the new frame's hidden set as a copy of the previous frame's.
        if (keyframes.Count >= 2) {
            while (disabledObjects.Count < keyframes.Count - 1) {
                disabledObjects.Add(new Dictionary<string, GameObject>());
            }
            // Adds one dictionary per missing frame and fills it from the one just before it. The
            // copy is taken now, so a hide added later to an earlier frame is not carried into
            // frames that already exist.
            while (keyframes.Count > disabledObjects.Count) {
                disabledObjects.Add(new Dictionary<string, GameObject>());
                Dictionary<string, GameObject> nextFrameDisabledDict = disabledObjects[disabledObjects.Count - 1];
                foreach (KeyValuePair<string, GameObject> entry in disabledObjects[disabledObjects.Count - 2])
                {
                    nextFrameDisabledDict[entry.Key] = entry.Value;
                    disabledObjects[disabledObjects.Count - 1] = nextFrameDisabledDict;
                }
            }
        } else if (disabledObjects.Count == 0) {
            while (disabledObjects.Count < keyframes.Count) {
                disabledObjects.Add(new Dictionary<string, GameObject>());
            }
        }
	}
	
	/// <summary>
	/// Resolves objName to an object and maps the command to the codes ExecuteKeyframe reads:
	/// disableRender gives visibility 3, enableRender 4, transparent 1, and select gives visibility
	/// -1 with selected 1. The visibility commands pass selected 0, which makes ExecuteKeyframe
	/// deselect the object as well.
	/// </summary>
	public void AddActionToFrame(int frame, string objName, string swapName, string fn) 
	{
		KeyframeObject theFrame = keyframes[frame];
		GameObject obj = null;
		// A name containing '~' uses the text after its first '~' as ID and is looked up among the
		// active structures, so "skull~abc" gives "abc"; a name without '~' gives an empty ID and
		// falls back to a scene search by the full name.
		string id = UtilityFunctions.GetIDWithChecking(objName);
		if (id != string.Empty) {
			obj = (GameObject)MonoBehaviourSingleton<SystemLoader>.instance.activeStructures[id];
		} else {
			obj = GameObject.Find(objName);
		}
		
		switch (fn) {
			case "disableRender":
				AddAction(theFrame.actions, obj, 3, 0, frame);
				break;
			case "enableRender":			
				AddAction(theFrame.actions, obj, 4, 0, frame);
				break;
			case "transparent":
				AddAction(theFrame.actions, obj, 1, 0, frame);
				break;
			case "select":
				AddAction(theFrame.actions, obj, -1, 1, frame);
				break;
			default:
				// Unknown command names are logged and add nothing.
				Debug.LogError("Cannot add action command: " + fn);
				break;				
		}	
	}
	
	public void PrepTimeline(string inValue) 
	{
		// Splits on '}' and drops the first character of each non-empty piece, so
		// "{0|0|d|a~x}{2|1|s|b~y}" yields "0|0|d|a~x" and "2|1|s|b~y"; the empty piece after the
		// final '}' is skipped.
		string[] keys = inValue.Split(new char[]{'}'});
		foreach(string key in keys) {
			if (key.Length > 0) {
				AddTimelineAction(key.Substring(1));
			}
		}
	}
	
	public void AddTimelineAction(string inValue) 
	{
		// parts[0] is the time and parts[2] the command. Commands d, e or enableRender, t and s
		// take an object name in parts[3]; c takes pivot x, y, z in parts[3..5], x, y and distance
		// in parts[6..8] and a duration in parts[1]; an entry with fewer fields than its command
		// reads throws IndexOutOfRangeException.
		string[] parts = inValue.Split(new char[]{'|'});
		// Times and camera values carry dot decimals whatever the device's culture.
		float t = System.Convert.ToSingle(parts[0], CultureInfo.InvariantCulture);

		// Uses the frame already keyed to time t, or marks a new one to append at the end; with no
		// frames yet the new frame is index 0.
		bool newFrame = false;
		int i = -1;
		CameraAniObject cam;
		if (keyframes.Count == 0)
		{
			i = keyframes.Count;
			newFrame = true;
		} else {
			if (keyHash.ContainsKey(t)) {
				i = keyHash[t];
			}
			if (i == -1) {
				i = keyframes.Count;
				newFrame = true;			
			} 
		}		
		
		KeyframeObject theParentFrame;
		// A new frame after the first copies the previous frame's controls and its camera end
		// state, that frame's cameraData if set and otherwise what it inherited, as both its
		// current and previous camera data.
		if (newFrame && i != 0) {
			theParentFrame = keyframes[i-1];
            int controls = theParentFrame.controls;
            if (theParentFrame.cameraData != null) {
                cam = theParentFrame.cameraData;
            } else {
                cam = theParentFrame.prevCameraData;
            }
            AddKeyframe(t, new List<ActionObject>(), controls, cam, cam, false);
		} else if (newFrame) {
            int controls = 1;
            cam = new CameraAniObject(0, MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x, MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y, MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance,
                                                    MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x, MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y, MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance,
                                                    MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition - MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position,
                                                    MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition - MonoBehaviourSingleton<Main_VB>.instance.fullBody.transform.position,
                                                    0, "cameraOrbit");
			AddKeyframe(t, new List<ActionObject>(), controls, cam, null, false);
		}
        
		// A c entry continues from this frame's own cameraData when set, so several c entries at
		// one time chain, each starting where the last ended.
		theParentFrame = keyframes[i];
		if (theParentFrame.cameraData != null) {
			cam = theParentFrame.cameraData;
		} else {
			cam = theParentFrame.prevCameraData;
		}

        // This dictionary exists because AddKeyframe keeps one per frame; hide and show entries
        // update it during parsing as well as adding their actions.
        Dictionary<string, GameObject> nextFrameDisabledDict = disabledObjects[i];
        string id;

			if (parts[2] == "d") {
                // hide
				AddActionToFrame(i, parts[3], string.Empty, "disableRender");
                // The object is resolved the same way AddActionToFrame does so its ID can join
                // this frame's hidden set; a name that finds nothing adds neither the action nor
                // the entry.
                id = UtilityFunctions.GetIDWithChecking(parts[3]);
                GameObject obj = null;
                if (id != string.Empty) {
                    obj = (GameObject)MonoBehaviourSingleton<SystemLoader>.instance.activeStructures[id];
                } else {
                    obj = GameObject.Find(parts[3]);
                }
                if(obj != null) {
                    nextFrameDisabledDict[UtilityFunctions.GetID(obj)] = obj;
                    disabledObjects[i] = nextFrameDisabledDict;
                }
			} else if(parts[2] == "e" || parts[2] == "enableRender") {
                // show
                AddActionToFrame(i, parts[3], string.Empty, "enableRender");
                id = UtilityFunctions.GetIDWithChecking(parts[3]);
                GameObject obj = null;
                if (id != string.Empty) {
                    obj = (GameObject)MonoBehaviourSingleton<SystemLoader>.instance.activeStructures[id];
                } else {
                    obj = GameObject.Find(parts[3]);
                }
                if(obj != null) {
                    // Removing an ID that is not in the set does nothing.
                    nextFrameDisabledDict.Remove(UtilityFunctions.GetID(obj));
                    disabledObjects[i] = nextFrameDisabledDict;
                }
			} else if(parts[2] == "t") {
                // transparent
				AddActionToFrame(i, parts[3], string.Empty, "transparent");
			} else if(parts[2] == "s") {
                // select
				AddActionToFrame(i, parts[3], string.Empty, "select");
			} else if(parts[2] == "c") {				
                // float.Parse throws FormatException on a malformed number.
                float toPivotX = float.Parse(parts[3], CultureInfo.InvariantCulture), toPivotY = float.Parse(parts[4], CultureInfo.InvariantCulture), toPivotZ = float.Parse(parts[5], CultureInfo.InvariantCulture);
                float toX = float.Parse(parts[6], CultureInfo.InvariantCulture), toY = float.Parse(parts[7], CultureInfo.InvariantCulture), toD = float.Parse(parts[8], CultureInfo.InvariantCulture);
                float dur = float.Parse(parts[1], CultureInfo.InvariantCulture);
                // The move starts from cam's target angles, distance and pivot, replaces any
                // cameraData the frame had, and takes t as start time and parts[1] as duration.
                theParentFrame.cameraData = new CameraAniObject(t, cam.toX, cam.toY,
                                                                              cam.toD, toX, toY,
                                                                              toD, cam.toPivot,
                                                                              new Vector3(toPivotX, toPivotY, toPivotZ),
                                                                              dur, "cameraMove");
			} else if(parts[2] == "enableControls") {
                // No entry type here turns controls off again; frames created later inherit this
                // value.
                theParentFrame.controls = 1;
			} else {
				// A frame created for this time stays in place with no actions.
				Debug.Log("Timeline command not understood: " + inValue);
			}
	}
	
	public void ButtonRefresh() 
	{
		// Reports a Refresh tool use to analytics, then reloads.
		AnalyticsWrapper.SendToolUseEvent("Refresh");
		Refresh();
	}
	
	/**
	 * Reset keyframe information and re-parse the timeline
	 */
	public void Refresh() 
	{
		// cache is false, so cachedTimeline is left as it is; events are invoked by default.
		StartCoroutine(InitTimeline(cachedTimeline, false));	
	}

	public Coroutine StartInitTimeline (string inValue, bool cache = true, bool invokeEvents = true)
	{
		// Returns the Coroutine so a caller can yield on it until loading and the first frame's
		// execution finish.
		return StartCoroutine(InitTimeline(inValue, cache, invokeEvents));
	}

	public IEnumerator InitTimeline(string inValue, bool cache = true, bool invokeEvents = true)
	{
		if(cache)
		{
			cachedTimeline = inValue;
		}

		//Deselect all if playing timeline from original
		MonoBehaviourSingleton<SelectionFunctions>.instance.DeselectAll(false, false);
		GUIFunctions.HideAll();

		// Every per-timeline collection is emptied before parsing, so nothing from a previous
		// timeline survives into the new keyframes.
		keyframes.Clear();
		keyHash.Clear();
		VisibilityFunctions.instance.addedObjects.Clear();
		
		System.GC.Collect();
		
		currentFrame = 0;			
		this.lastExecutedFrame = 0;
		timelinePlay = false;
		disabledObjects.Clear();
		visibilityHash.Clear();
		selectionHash.Clear();
		
		currentFrame = 0;
        // Parsing runs synchronously within this frame.
        PrepTimeline(inValue);

		KeyframeObject currentFrameConfig = null;
        if (keyframes.Count > 0)
        {
            currentFrameConfig = keyframes[currentFrame];
        }
		// Frame 0 runs only when its time is exactly 0, and the yield waits for ExecuteKeyframe to
		// finish, including its one-frame wait for cameraOrbit; otherwise timelinePlay stays
		// false.
		if(currentFrameConfig != null && currentFrameConfig.startTime == 0)
		{
			timelinePlay = true;
			yield return StartCoroutine(ExecuteKeyframe(currentFrame));
		}

		// Waits one more frame before callbacks fire and before initialized becomes true.
		yield return null;

		if(invokeEvents)
		{
			MonoBehaviourSingleton<SelectionFunctions>.instance.InvokeSelectCallbacksWithLastObj();
		}

		initialized = true;

		// The unload is started without waiting for it to finish.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();		
	}
	
	/**
	 * Execute Camera preset for a particular frame
	 */
	 public void ExecuteKeyframeCamera(int frame) {
 		// Applies only the camera data of a frame, with no actions and no control changes; an
 		// out-of-range frame does nothing. Unlike ExecuteKeyframe it makes no follow-up orbit and
 		// passes 0 as the last field of CameraMove.
 		if (keyframes.Count > frame) 
		{
			KeyframeObject nextFrame = keyframes[frame];

			if (nextFrame.cameraData != null) {
					float amnt = nextFrame.cameraData.duration;
					float onAmnt = amnt + nextFrame.cameraData.startTime;
					// pct works out to -startTime/duration: startTime 0 with duration 2 gives
					// onAmnt 2 and pct 0, placing the orbit at the from values; a zero duration
					// forces pct to 1, placing it at the to values.
					float pct = 1 - onAmnt/amnt; 
				
					if (pct > 1 || amnt == 0) {
						pct = 1;
					}

					switch (nextFrame.cameraData.fn) {
						case "cameraOrbit":
							// The x and y passed are the interpolated angle minus the camera's
							// present angle, and the third field is the interpolated distance over
							// the present distance, so 10 wanted from 5 gives 2. Invariant
							// formatting keeps a comma decimal from breaking the comma-separated
							// string.
							float partX = (nextFrame.cameraData.fromX + pct * (nextFrame.cameraData.toX - nextFrame.cameraData.fromX)) - MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x;
							float partY = (nextFrame.cameraData.fromY + pct * (nextFrame.cameraData.toY - nextFrame.cameraData.fromY)) - MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y;
							float partD = ((nextFrame.cameraData.fromD - pct * (nextFrame.cameraData.fromD - nextFrame.cameraData.toD))) / MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance;
							MonoBehaviourSingleton<CameraFunctions>.instance.CameraOrbit(partX.ToString(CultureInfo.InvariantCulture) + ","
																			+ partY.ToString(CultureInfo.InvariantCulture) + ","
																			+ partD.ToString(CultureInfo.InvariantCulture) + ",0");
							// The pivot is set straight to the target pivot, not interpolated.
							MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition = nextFrame.cameraData.toPivot;
							break;
						case "cameraMove":
							// cameraMove runs only while timelinePlay is set, and the pivot y
							// passed is 1.5 lower than the stored one.
							if(timelinePlay) {
								MonoBehaviourSingleton<CameraFunctions>.instance.CameraMove(nextFrame.cameraData.toPivot.x.ToString(CultureInfo.InvariantCulture) + ","
                                                                                            + (nextFrame.cameraData.toPivot.y - 1.5f).ToString(CultureInfo.InvariantCulture) + ","
                                                                                            + nextFrame.cameraData.toPivot.z.ToString(CultureInfo.InvariantCulture) + ","
                                                                                            + nextFrame.cameraData.toX.ToString(CultureInfo.InvariantCulture) + ","
                                                                                            + nextFrame.cameraData.toY.ToString(CultureInfo.InvariantCulture) + ","
                                                                                            + nextFrame.cameraData.toD.ToString(CultureInfo.InvariantCulture) + ",0");
							}
							break;
						default:
							// Unknown camera function names are logged and the camera is not
							// moved.
							Debug.Log("Cannot process camera command: " + nextFrame.cameraData.fn);
							break;				
					}
				}			
			}
		}
	 
	/**
	 * Execute state changes for a particular frame
	 */
	public IEnumerator ExecuteKeyframe(int frame) 
	{
		// An out-of-range frame skips everything in this block, but the duplicate pass after it
		// still runs.
		if (keyframes.Count > frame) 
		{
			KeyframeObject nextFrame = keyframes[frame];		
			this.lastExecutedFrame = frame;
			if (timelinePlay) {
				// While playing, controls 0 or 2 switch navigation and buttons off and any other
				// value switches them on; outside play the controls are left as they are.
				if (nextFrame.controls == 2 || nextFrame.controls == 0) {
					UtilityFunctions.DisableControls();
				} else {
					UtilityFunctions.EnableControls();
				}
			}
			if (nextFrame.cameraData != null) {
					float amnt = nextFrame.cameraData.duration;
					float onAmnt = amnt + nextFrame.cameraData.startTime;
					// pct is derived exactly as in ExecuteKeyframeCamera.
					float pct = 1 - onAmnt/amnt; 
					
					if (pct > 1 || amnt == 0) {
						pct = 1;
					}
					switch (nextFrame.cameraData.fn) {
						case "cameraOrbit":
							float partX = (nextFrame.cameraData.fromX + pct * (nextFrame.cameraData.toX - nextFrame.cameraData.fromX)) - MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x;
							float partY = (nextFrame.cameraData.fromY + pct * (nextFrame.cameraData.toY - nextFrame.cameraData.fromY)) - MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y;
							float partD = ((nextFrame.cameraData.fromD - pct * (nextFrame.cameraData.fromD - nextFrame.cameraData.toD))) / MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance;
							MonoBehaviourSingleton<CameraFunctions>.instance.CameraOrbit(partX.ToString(CultureInfo.InvariantCulture) + ","
																			+ partY.ToString(CultureInfo.InvariantCulture) + ","
																			+ partD.ToString(CultureInfo.InvariantCulture) + ",0");
							MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition = nextFrame.cameraData.toPivot;
							// The follow-up call after this one-frame wait computes its deltas
							// from the camera's values at that point.
							yield return null;

							if(timelinePlay) {								
								// While playing, a second orbit heads for the frame's to values
								// with onAmnt, duration plus startTime, as its last field where
								// the first call passed 0.
								MonoBehaviourSingleton<CameraFunctions>.instance.CameraOrbit((nextFrame.cameraData.toX - MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x).ToString(CultureInfo.InvariantCulture) + ","
                                                                                 + (nextFrame.cameraData.toY - MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y).ToString(CultureInfo.InvariantCulture) + ","
                                                                                 + (nextFrame.cameraData.toD / MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance).ToString(CultureInfo.InvariantCulture) + "," 
                                                                                 + onAmnt.ToString(CultureInfo.InvariantCulture));
							}
							break;
						case "cameraMove":
							if(timelinePlay) {
								// Same string as in ExecuteKeyframeCamera except the last field is
								// onAmnt instead of 0.
								MonoBehaviourSingleton<CameraFunctions>.instance.CameraMove(nextFrame.cameraData.toPivot.x.ToString(CultureInfo.InvariantCulture) + ","
                                                                                            + (nextFrame.cameraData.toPivot.y - 1.5f).ToString(CultureInfo.InvariantCulture) + ","
                                                                                            + nextFrame.cameraData.toPivot.z.ToString(CultureInfo.InvariantCulture) + ","
                                                                                            + nextFrame.cameraData.toX.ToString(CultureInfo.InvariantCulture) + ","
                                                                                            + nextFrame.cameraData.toY.ToString(CultureInfo.InvariantCulture) + ","
                                                                                            + nextFrame.cameraData.toD.ToString(CultureInfo.InvariantCulture) + ","
                                                                                            + onAmnt.ToString(CultureInfo.InvariantCulture));
							}
							break;
						default:
							Debug.Log("Cannot process camera command: " + nextFrame.cameraData.fn);
							break;				
					}
			}
		
			for (int i = 0; i < nextFrame.actions.Count; i++) 
			{
				ActionObject myAction = nextFrame.actions[i];
				GameObject obj = myAction.obj;
				// An action without an object is skipped. AddAction never stores such actions, so
				// this only triggers if the object was destroyed later.
				if (obj == null) 
				{
					continue;
				} 
				else 
				{
					string id = UtilityFunctions.GetID(obj);
					// Hide and show codes update the same per-frame dictionary that parsing
					// filled, keeping disabledObjects in step with what ran.
					Dictionary<string, GameObject> nextFrameDisabledDict = disabledObjects[frame];
                    
					// Every visibility action carries selected 0, so running it also deselects the
					// object and drops it from selectionHash; select actions carry 1, and only -1
					// skips this step.
					if(myAction.selected != -1)
						switch(myAction.selected) {
							case 0:
								MonoBehaviourSingleton<SelectionFunctions>.instance.DeselectObjectByID(id, false);
								selectionHash.Remove(id);
								break;
							case 1:
								MonoBehaviourSingleton<SelectionFunctions>.instance.SelectObjectByID(id, false);
								break;
						}

					// Codes 3, 4 and 5 also add or remove the ID in this frame's disabled set; -1,
					// from select actions, matches no case and leaves visibility unchanged.
					switch(myAction.visibility) {
						case 0:
							VisibilityFunctions.instance.ShowObjectByID(id);
							break;
						case 1:
							VisibilityFunctions.instance.TransparentObjectByID(id);
							break;
						case 2:
							VisibilityFunctions.instance.HideObjectByID(id);
							break;
						case 3:
							VisibilityFunctions.instance.HideObjectByID(id);
							nextFrameDisabledDict[id] = obj;
							disabledObjects[frame] = nextFrameDisabledDict;
							break;
						case 4:
							VisibilityFunctions.instance.ShowObjectByID(id);
							nextFrameDisabledDict.Remove(id);
							disabledObjects[frame] = nextFrameDisabledDict;
							break;
						case 5:
							VisibilityFunctions.instance.TransparentObjectByID(id);
							nextFrameDisabledDict.Remove(id);
							disabledObjects[frame] = nextFrameDisabledDict;
							break;
					}

					// Do anything that requires checking the disabled dictionary for an object
					// Need to do this check here because in case the disable is set later in the timeline after it has been 
					// visible or transparent earlier
					if(nextFrameDisabledDict.ContainsKey(id)) {
						// States stored in visibilityHash and selectionHash override what this
						// frame's action just did, but only for IDs in the frame's disabled set.
						if(visibilityHash.ContainsKey(id)) {
							switch(visibilityHash[id]) {
								case 0:
									VisibilityFunctions.instance.ShowObjectByID(id);
									break;
								case 1:
									VisibilityFunctions.instance.TransparentObjectByID(id);
									break;
								case 2:
									VisibilityFunctions.instance.HideObjectByID(id);
									break;
							}
						}

						if(selectionHash.ContainsKey(id)) {
							switch (selectionHash[id]) {
								case 0:
									MonoBehaviourSingleton<SelectionFunctions>.instance.DeselectObjectByID(id, false);
									break;
								case 1:
									MonoBehaviourSingleton<SelectionFunctions>.instance.SelectObjectByID(id, false);
									break;
							}
						}
					}
				}
			}
		}

		// Run through all of the duplicated objects and set the first one to hidden
		MonoBehaviourSingleton<SystemLoader>.instance.RunOnDuplicates((entryKey, dupeObject) => {
			// For each duplicate, when both it and the object GetDuplicate returns for its ID have
			// enabled renderers, the duplicate is hidden.
			GameObject currentSystemObject = MonoBehaviourSingleton<SystemLoader>.instance.GetDuplicate(UtilityFunctions.GetID(dupeObject));
			if(dupeObject.GetComponent<Renderer>().enabled && currentSystemObject.GetComponent<Renderer>().enabled) {
				VisibilityFunctions.instance.HideObjectByID(UtilityFunctions.GetID(dupeObject));
			}
		});
	}
}
