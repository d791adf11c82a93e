/*
 * Turns left clicks and single-finger taps into single clicks, double clicks and drags, turns
 * right or middle presses into camera panning, and starts camera zoom animations on a body model.
 * Update reads input only while displayButtons is set and the timeline singleton reports
 * initialized. The left-down branch records the position, time, camera pivot and object under the
 * cursor. The left-up branch then sorts the gesture out and calls the selection strategy, or fills
 * CameraFunctions fields and calls StartAnimateCamera. Other helpers compute bounds for an
 * isolated bone structure, zoom to it, and save and restore camera and light culling masks.
 */
using UnityEngine;
using System;

/// <summary>
/// Other code reaches this object through MonoBehaviourSingleton&lt;Main_VB&gt;.instance, and
/// SetLights uses that same route to reach its own camera.
/// </summary>
public class Main_VB: MonoBehaviourSingleton<Main_VB>
{
	[NonSerialized]
	public bool distanceOverride;
	[NonSerialized]
	public bool navigation;			//is navigation enabled
	[NonSerialized]
	public bool displayButtons;	
	[NonSerialized]
	public bool mouseDownOnBody;	//did the mouse go down on the body
	
	/// <summary>
	/// Set by a right or middle press (or TogglePan(true)) and cleared by their release or by four
	/// or more touches; while set with navigation on, Update calls CustomMouseDrag each frame.
	/// </summary>
	public bool middleMouseDown { get; private set; }
	/// <summary>
	/// Decided on each left press. While true, the matching release is ignored entirely.
	/// </summary>
	public bool mouseClickOverGUI { get; private set; }
	
	/// <summary>
	/// Update resets this to false before it leaves the release block. It can only be seen as true
	/// by code called from inside that block, such as SelectEvent.
	/// </summary>
	public bool dblClick { get; private set; }
	public bool isMouseDown { get; private set; }
	
	/// <summary>
	/// Recomputed every frame. It forces the release in the same frame to count as a double click.
	/// </summary>
	private bool dblClickOverride;
    
    [NonSerialized]
	private float dragBodySpeed = 5;
	[NonSerialized] 
	private float dblClickTime = 0.6f;
	
	/// <summary>
	/// Time of the last left press, reset to 0 on release. LateUpdate measures hold time from it.
	/// </summary>
	private float mouseDownTime;
    /// <summary>
    /// Set on a left press and cleared at the end of LateUpdate, so the camera update is skipped in
    /// the press frame.
    /// </summary>
    private bool clickedThisFrame;
	
	/// <summary>
	/// Object that the first click of a possible double click landed on. A double click only zooms
	/// if the second click's object matches it.
	/// </summary>
	private GameObject singleClickObject;
	private GameObject dblClickObject;
	/// <summary>
	/// Result of the last SetMouseDownObject lookup, or null when the current key is not in
	/// colorManager.
	/// </summary>
	private GameObject mouseDownObject;
	
	[NonSerialized]
	public bool parentSelect;
	
	/// <summary>
	/// Only assigned on a left press or touch, so it keeps the press position during the drag and
	/// at release.
	/// </summary>
	public float clickX { get; private set; }	//mouse down X coordinate
	public float clickY { get; private set; }	//mouse down Y coordinate
	
	/// <summary>
	/// receivedDown is true only after an on-screen press. receivedUp is true after a release has
	/// been processed, so a second release without a new press is ignored.
	/// </summary>
	private bool receivedDown;
	private bool receivedUp;
	
	[NonSerialized]
	public bool rightMouseDownSavePosition;

	[NonSerialized]
	public Vector3 clickVector;	//mouse down position in object space
	/// <summary>
	/// Compared with the body position at release, rounded to 0.01, to tell a click from a body
	/// drag.
	/// </summary>
	private Vector3 clickBodyPosition; //center of body when mouse first went down

	/// <summary>
	/// Captured once in Awake. Both zoom paths use the position as the body target.
	/// </summary>
	public Vector3 initBodyPosition { get; private set; }
	public Quaternion initBodyRotation { get; private set; }

	/// <summary>
	/// Together with clicked, this holds the state of the first click of a double click. clicked is
	/// true when a single click is waiting for its partner.
	/// </summary>
	private float lastClickTime = 0;
	private bool clicked = false;

	/// <summary>
	/// Position of the previous processed release, taken from the first touch when any touch is
	/// present and from the mouse otherwise.
	/// </summary>
	private float lastMouseX = 0;
	private float lastMouseY = 0;

	private float spaceDownTime = 0;
	private float spaceUpTime = 0;
	private bool spaceClicked = false;
	
	private string lastOthersAction = "";

	public GameObject fullBody { get; private set; }	//body gameObject

    /// <summary>
    /// Camera pivot at the moment of the last left press. On release, a pivot that moved by 0.1 or
    /// more on any axis counts as a drag.
    /// </summary>
    private Vector3 lastPivotPosition = new Vector3(0, 0, 0);
        	
	public Camera mainCamera { get; private set; }
	public Camera GUICamera  { get; private set; }
	
    [SerializeField]
    private FPSCounter FPSScript;
	
	private void Start()
	{
        //Initialize before Mouse Down
        UnityEngine.Input.simulateMouseWithTouches = false;
        // Hides every layer until SetCullingMask is called. This is not saved, so lastCullingMask
        // stays 0.
        mainCamera.cullingMask = 0;
	}
	
	/// <summary>
	/// While CameraFunctions reports an animation, StartAnimateCamera is called again every physics
	/// step. Both zoom paths start an animation by setting animating to true.
	/// </summary>
	public void FixedUpdate()
    {
        // If animation state, animate camera
        if(MonoBehaviourSingleton<CameraFunctions>.instance.animating)
        {
            MonoBehaviourSingleton<CameraFunctions>.instance.StartAnimateCamera();
        }
    }
	
	/// <summary>
	/// Reads the current key from KeyboardMouseFunctions. Every caller in this class calls
	/// IsMouseOverObject first, just before this.
	/// </summary>
	public void SetMouseDownObject()
	{
		if (MonoBehaviourSingleton<SystemLoader>.instance.colorManager.ContainsKey(MonoBehaviourSingleton<KeyboardMouseFunctions>.instance.currentKey))
		{
			mouseDownObject = (GameObject)MonoBehaviourSingleton<SystemLoader>.instance.colorManager[MonoBehaviourSingleton<KeyboardMouseFunctions>.instance.currentKey];
		}
		else
		{
			mouseDownObject = null;
		}
	}

	/// <summary>
	/// Calls base.Awake before anything else, then fixes the frame rate at 30. It finds the four
	/// named scene objects and keeps them across scene loads, and records the body's starting pose
	/// and the two cameras for the other methods.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		Application.targetFrameRate = 30;
		
		// Stop Body, GUI, GUI Camera and Main Camera from being destroyed.
		DontDestroyOnLoad(GameObject.Find("Body"));
		DontDestroyOnLoad(GameObject.Find("GUI"));
		DontDestroyOnLoad(GameObject.Find("GUI Camera"));
		DontDestroyOnLoad(GameObject.Find("Main Camera"));
		
		fullBody = GameObject.Find("Body");
		
		initBodyPosition = fullBody.transform.position;
		initBodyRotation = fullBody.transform.rotation;
		
		mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
		GUICamera = GameObject.Find("GUI Camera").GetComponent<Camera>();
	}

	/// <summary>
	/// Lets outside code turn pan mode on or off as if a right or middle button had been pressed or
	/// released. Enabling it also re-anchors clickVector at the cursor, so the drag starts from
	/// where the cursor is now.
	/// </summary>
	public void TogglePan(bool enabled)
	{
		if(enabled)
		{
			middleMouseDown = true;
			clickVector = mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, mainCamera.nearClipPlane));
		}
		else
		{
			middleMouseDown = false;
		}
	}

	/// <summary>
	/// Each frame this reads the FPS, derives dblClickTime and dragBodySpeed, and then handles left
	/// presses, right or middle pans and left releases, in that order. The release can use the
	/// values the press stored in the same frame.
	/// </summary>
	public void Update()
	{
		float fps = FPSScript.GetFPS();
		if(fps <= 5.0f)
		{
			dblClickTime = 1.50f;
		}
		else if(fps <= 10.0f)
		{
			dblClickTime = 1.25f;
		}
		else if(fps <= 15.0f)
		{
			dblClickTime = 1.10f;
		}
		else if(fps < 20.0f)
		{
			dblClickTime = 0.95f;
		}
		else
		{
			dblClickTime = 0.70f;
		}
		
		if(displayButtons)
		{
			//Scale the drag speed with the camera distance.
			dragBodySpeed = (3f * MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance - 51f) / 16f + 5f;
			if (dragBodySpeed < 2.5f)
			{
				dragBodySpeed = 2.5f;
			}
			
			//Disable all functionality if the timeline is performing an action.
            if(MonoBehaviourSingleton<TimelineManagerFunctions>.instance.initialized)
            {
                //Disallow double clicks when mouse is down.
                if (Input.GetMouseButtonDown(0) && receivedDown)
                {
                    // A new left press while an earlier down is still unmatched by an up is forced
                    // to count as a double click if the up branch runs in this same frame.
                    dblClickOverride = true;
                }
                else
                {
                    // Cleared every other frame so the override never carries over to a later
                    // release.
                    dblClickOverride = false;
                }

                bool touchDown = false;
                bool touchUp = false;
                // Touch gestures are only recognised with exactly one finger. With two or more
                // fingers, touchDown and touchUp both stay false.
                if (Input.touchCount == 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        touchDown = true;
                    }
					
					if (Input.GetTouch(0).phase == TouchPhase.Ended)
					{
						touchUp = true;
					}
                }
				
                // When a mouse button or touch goes down.
                if (Input.GetMouseButtonDown(0) || touchDown)
                {
                    // These run for every press, even off-screen or over the GUI. Only the block
                    // further down needs the position to be on screen.
                    MonoBehaviourSingleton<KeyboardMouseFunctions>.instance.keyFocus = true;
                    isMouseDown = true;
                    clickedThisFrame = true;
                	mouseDownTime = Time.time;
				
                    // The rotation totals and the pivot snapshot are read back at release to
                    // decide whether the camera was rotated or dragged during the press.
                    MonoBehaviourSingleton<ObjectInspectionCamera>.instance.xRotationTotal = 0;
                    MonoBehaviourSingleton<ObjectInspectionCamera>.instance.yRotationTotal = 0;
                    lastPivotPosition = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition;

                    //Determine the click position.
                    if (Input.GetMouseButtonDown(0))
                    {
                        clickX = Input.mousePosition.x;
                        clickY = Input.mousePosition.y;
                    }
                    else
                    {
                        clickX = Input.GetTouch(0).position.x;
                        clickY = Input.GetTouch(0).position.y;
                    }

                    //Determine if the click was on a gui element.
                    if(GUIMisc.CheckTouch() || MonoBehaviourSingleton<AssetViewerManager>.instance.isDragging)
                    {
                        // The matching release block is skipped while this is true. Presses that
                        // start on the GUI or during an asset drag therefore never select or zoom.
                        mouseClickOverGUI = true;
                    }
                    else
                    {
                        mouseClickOverGUI = false;
                    }
					

                    // Cleared here so the next release is processed even if the press was
                    // off-screen and receivedDown stayed false.
                    receivedUp = false;
					
                    //Process the click if it's on the screen.
                    if (clickX >= 0 && clickX < Screen.width && clickY >= 0 && clickY < Screen.height)
                    {
                        receivedDown = true;
                        clickVector = mainCamera.ScreenToWorldPoint(new Vector3(clickX, clickY, mainCamera.nearClipPlane));
                        clickBodyPosition = fullBody.transform.position;

                        //See if what they clicked on exists.
                        MonoBehaviourSingleton<KeyboardMouseFunctions>.instance.IsMouseOverObject();
                        SetMouseDownObject();
                    }
                }
				
                // When the middle or right mouse button goes down.
                if (Input.GetMouseButtonDown(2) || Input.GetMouseButtonDown(1))
                {
                    // Four or more touches never start a pan, and a press that CheckTouch reports
                    // over the GUI does not either.
                    if((Input.touchCount < 4) && !GUIMisc.CheckTouch())
                    {
                        middleMouseDown = true;
                        clickVector = mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, mainCamera.nearClipPlane));
                    }
                }
				
                //When the middle or right mouse button goes up.
                if (Input.GetMouseButtonUp(2) || Input.GetMouseButtonUp(1) || (Input.touchCount > 3))
                {
                    middleMouseDown = false;
                }
                
				// When the middle mouse button is held down and navigation is on.
                if (middleMouseDown && navigation)
                {
                    // While the camera animates, the drag is suspended but the anchor follows the
                    // cursor. The drag therefore resumes from the current position rather than
                    // from the old anchor.
                    if (!MonoBehaviourSingleton<CameraFunctions>.instance.animating)
                    {
                        MonoBehaviourSingleton<KeyboardMouseFunctions>.instance.CustomMouseDrag();
                    }
                    else
                    {
                        clickVector = mainCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, mainCamera.nearClipPlane));
                    }
                    
                }
				
                // When the left mouse button goes up or a single touch ends.
                if (Input.GetMouseButtonUp(0) || touchUp)
                {
                    
                    //If the click was on the screen and down notification was received.
                    if (!mouseClickOverGUI && !receivedUp)
                    {
                        receivedDown = false;
                        receivedUp = true;
                        isMouseDown = false;
                        mouseDownTime = 0;
                        var x = 0.0f;
                        var y = 0.0f;
                        if (touchUp)
                        {
                            x = Input.GetTouch(0).position.x;
                            y = Input.GetTouch(0).position.y;
                        }
                        else
                        {
                            x = Input.mousePosition.x;
                            y = Input.mousePosition.y;
                        }
                        if (x >= 0 && x <= Screen.width && y >= 0 && y <= Screen.height && !mouseClickOverGUI)
                        {
                            // Determine if it's a double click
                            if (clicked)
                            {
								//Determine based on touch count what the delta should be between clicks.
								var delta = Input.touchCount > 0 ? 50f : 0.05f;

								//If theres this much time between clicks. It's a single click, otherwise it's a double click.
								if (Time.time - lastClickTime > dblClickTime)
								{
                                    //Single Click
                                    dblClick = false;
                                    clicked = true;
                                    lastClickTime = Time.time;
                                }

								//Determine if the click is also within the same place.
								else if ((Mathf.Abs(x - lastMouseX) <= delta) && (Mathf.Abs(y - lastMouseY) <= delta) && (MonoBehaviourSingleton<ObjectInspectionCamera>.instance.xRotationTotal <= 0.1) && (MonoBehaviourSingleton<ObjectInspectionCamera>.instance.yRotationTotal <= 0.1))
								{
									//Double Click
									dblClick = true;
									clicked = false;
									lastClickTime = Time.time;
                                }
								
								else
								{
                                    //Single Click
                                    dblClick = false;
                                    clicked = true;
                                    lastClickTime = Time.time;
                                }
                            }
							
							//Register a single click if the camera was not rotated.
							else if ((MonoBehaviourSingleton<ObjectInspectionCamera>.instance.xRotationTotal <= 0.1) && (MonoBehaviourSingleton<ObjectInspectionCamera>.instance.yRotationTotal <= 0.1))
							{
							    dblClick = false;
                                clicked = true;
                                lastClickTime = Time.time;
							}
				
				            // Unity's own tapCount overrides the timing test for touch. A double
				            // tap with fewer than two fingers becomes a double click on the object
				            // under the finger. singleClickObject is set to that object so the
				            // match check below passes.
				            if (Input.touches.Length > 0)
                            {
                                //Determine if it's a double tap using the API (iPad)
                                if ((Input.touches[0].tapCount == 2) && (Input.touchCount < 2))
                                {
                                    //Double Click
                                    dblClick = true;
                                    clicked = false;
                                    lastClickTime = Time.time;
					
                                    MonoBehaviourSingleton<KeyboardMouseFunctions>.instance.IsMouseOverObject();
                                    SetMouseDownObject();
                                    singleClickObject = mouseDownObject;
					
                                    MonoBehaviourSingleton<SelectionFunctions>.instance.selectionOverride = true;
                                }
                                else
                                {
                                    MonoBehaviourSingleton<SelectionFunctions>.instance.selectionOverride = false;
                                }
                            }
                            else
                            {
                                MonoBehaviourSingleton<SelectionFunctions>.instance.selectionOverride = false;
                            }
							
							//Determine if a double click was disallowed.
							if(dblClickOverride && !dblClick)
							{
								//Double Click
                                dblClick = true;
                                clicked = false;
                                lastClickTime = Time.time;
								singleClickObject = mouseDownObject;
							}

                            // Zoom in on double click
                            if (dblClick && navigation)
                            {
                                dblClickObject = mouseDownObject;

                                // The zoom only runs when both clicks hit the same object.
                                // Otherwise the second click is handled as a fresh single click on
                                // the new object, and that object becomes the next first-click
                                // target.
                                if (singleClickObject == dblClickObject)
                                {
                                    if (mouseDownOnBody && dblClickObject.transform.GetComponent<Renderer>() != null)
                                    {
                                        // The object is selected first if it is not already
                                        // selected, so the zoom target is always the selection.
                                        if (!MonoBehaviourSingleton<SelectionFunctions>.instance.IsObjectSelected(dblClickObject))
                                        {
                                            MonoBehaviourSingleton<SelectionFunctions>.instance.activeSelectionStrategy.SelectEvent();
                                        }
									
                                        MonoBehaviourSingleton<CameraFunctions>.instance.animationStartTime = Time.time;
                                        MonoBehaviourSingleton<CameraFunctions>.instance.animating = true;

                                        //Set animating values
                                        MonoBehaviourSingleton<CameraFunctions>.instance.aniX = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x;
                                        MonoBehaviourSingleton<CameraFunctions>.instance.aniY = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y;
                                        MonoBehaviourSingleton<CameraFunctions>.instance.aniPivotPosition = dblClickObject.transform.GetComponent<Renderer>().bounds.center;

                                        //Determine animating distance
                                        if (dblClickObject.transform.GetComponent<Renderer>().bounds.size.x > dblClickObject.transform.GetComponent<Renderer>().bounds.size.y)
                                        {
                                            // The distance scales with the larger of the
                                            // renderer's width and height. With distanceMax 30 and
                                            // bounds 2 by 4, aniDistance is 30*4/6 = 20.
                                            MonoBehaviourSingleton<CameraFunctions>.instance.aniDistance = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distanceMax * dblClickObject.transform.GetComponent<Renderer>().bounds.size.x / 6;
                                        }
                                        else
                                        {
                                            MonoBehaviourSingleton<CameraFunctions>.instance.aniDistance = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distanceMax * dblClickObject.transform.GetComponent<Renderer>().bounds.size.y / 6;
                                        }

                                        // Unlike ZoomIn, this path sets gainPerspective to false
                                        // and does not set newZoom or an object angle.
                                        MonoBehaviourSingleton<CameraFunctions>.instance.zoomBodyPosition = initBodyPosition;
                                        MonoBehaviourSingleton<CameraFunctions>.instance.gainPerspective = false;

                                        //Set from values
                                        MonoBehaviourSingleton<CameraFunctions>.instance.fromX = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x;
                                        MonoBehaviourSingleton<CameraFunctions>.instance.fromY = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y;
                                        MonoBehaviourSingleton<CameraFunctions>.instance.fromDistance = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance;
                                        MonoBehaviourSingleton<CameraFunctions>.instance.fromBodyPosition = fullBody.transform.position;
                                        MonoBehaviourSingleton<CameraFunctions>.instance.fromBodyRotation = fullBody.transform.rotation;
                                        MonoBehaviourSingleton<CameraFunctions>.instance.fromPivotPosition = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition;
                                        MonoBehaviourSingleton<CameraFunctions>.instance.animationDuration = MonoBehaviourSingleton<CameraFunctions>.instance.defaultDuration;
                                        MonoBehaviourSingleton<CameraFunctions>.instance.animationID = "myAnimation";

                                        MonoBehaviourSingleton<CameraFunctions>.instance.StartAnimateCamera();
                                    }
                                }
                                else
                                {
                                    dblClick = false;

                                    singleClickObject = dblClickObject;
                                    MonoBehaviourSingleton<SelectionFunctions>.instance.activeSelectionStrategy.SelectEvent();

                                }
                            }
                            else
                            {
                                // The first-click target is recorded whether or not the click ends
                                // up selecting anything, so a following double click can be
                                // compared with it.
                                if(MonoBehaviourSingleton<SystemLoader>.instance.colorManager.ContainsKey(MonoBehaviourSingleton<KeyboardMouseFunctions>.instance.currentKey))
                                {
                                    singleClickObject = mouseDownObject;
                                }
                                else
                                {
                                    singleClickObject = null;
                                }
								
	                            Vector3 v = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition - lastPivotPosition;
	                            var drag = Mathf.Abs(v.x) >= 0.1f || Mathf.Abs(v.y) >= 0.1f || Mathf.Abs(v.z) >= 0.1f;

	                            // A release only selects if the pivot did not move, the camera did
	                            // not rotate and the body did not move. Otherwise the press is
	                            // treated as a drag.
	                            if (!drag && (MonoBehaviourSingleton<ObjectInspectionCamera>.instance.xRotationTotal <= 0.1f) && (MonoBehaviourSingleton<ObjectInspectionCamera>.instance.yRotationTotal <= 0.1f))
                                {
	                                // Positions are compared after rounding to two decimals. An x
	                                // of 1.234 at press and 1.236 at release rounds to 1.23 and
	                                // 1.24, so nothing is selected.
	                                if((Mathf.Round(clickBodyPosition.x * 100f) / 100f == Mathf.Round(fullBody.transform.position.x * 100f) / 100f)
	                                   && (Mathf.Round(clickBodyPosition.y * 100f) / 100f == Mathf.Round(fullBody.transform.position.y * 100f) / 100f)
	                                   && (Mathf.Round(clickBodyPosition.z * 100f) / 100f == Mathf.Round(fullBody.transform.position.z * 100f) / 100f))
                                    {
                                        MonoBehaviourSingleton<SelectionFunctions>.instance.activeSelectionStrategy.SelectEvent();		
                                    }
                                }
                            }
                        }

                        // These resets run for every processed release, whatever branch was taken,
                        // so no double-click flag leaks into the next gesture.
                        mouseDownOnBody = false;
                        dblClickOverride = false;
                        dblClick = false;
                        if(Input.touchCount > 0)
                        {
                            lastMouseX = Input.GetTouch(0).position.x;
                            lastMouseY = Input.GetTouch(0).position.y;
                        }
                        else
                        {
                            lastMouseX = Input.mousePosition.x;
                            lastMouseY = Input.mousePosition.y;
                        }
                    }
                }
            }
		}
	}

    /// <summary>
    /// If the object has a Renderer, its bounds are returned directly. Otherwise the method
    /// recurses into each child that has a renderer somewhere below it (inactive ones included),
    /// takes the per-axis largest child size and the average child center, and raises the center by
    /// 0.2*yMultiplier. For example, children centered at (0,1,0) and (2,3,0) with sizes (1,2,1)
    /// and (3,1,1) give center (1,2.2,0) and size (3,2,1) when yMultiplier is 1.
    /// </summary>
    private Bounds DetermineObjectBounds(Transform obj, float yMultiplier)
	{
		Bounds bounds = new Bounds(Vector3.zero, Vector3.zero);
		if (obj.transform.GetComponent<Renderer>() != null)
		{
			bounds = obj.transform.GetComponent<Renderer>().bounds;
		} else {
			Vector3 csize = Vector3.zero;
			Vector3 ccenter = Vector3.zero;
			float count = 0;
			foreach (Transform child in obj)
			{
				//A child without a renderer below it has no bounds to add.
				if (child.gameObject.GetComponentInChildren<Renderer>(true) == null)
				{
					continue;
				}
				//Recursive until parent bounds are found.
				var cbounds = DetermineObjectBounds(child, yMultiplier);
				//Determine Max Size
				if (csize == Vector3.zero)
				{
					csize = cbounds.size;
				}
				else
				{
					csize.x = csize.x >= cbounds.size.x ? csize.x : cbounds.size.x;
					csize.y = csize.y >= cbounds.size.y ? csize.y : cbounds.size.y;
					csize.z = csize.z >= cbounds.size.z ? csize.z : cbounds.size.z;
				}
				//Determine Center Position
				if (ccenter == Vector3.zero)
				{
					ccenter = cbounds.center;
				}
				else
				{
					ccenter = ccenter + cbounds.center;
				}
				count = count + 1;
			}
			// The lift is applied at every level without a Renderer, so deeper hierarchies are
			// raised more than once.
			ccenter = ccenter / count;
			
			ccenter.y = ccenter.y + (0.2f * yMultiplier);
			
			bounds = new Bounds(ccenter, csize);
		}
		return bounds;
	}

    /// <summary>
    /// Fills the CameraFunctions target and start values and starts the animation. bounds sets the
    /// pivot and distance. posBounds, fullBodyYDelta and the name only choose the viewing angle
    /// when both angles are 0.
    /// </summary>
    private void ZoomIn(float anglex, float angley, Bounds bounds, Bounds posBounds, int boundsSizeDivisor, float fullBodyYDelta = 0f, string selectedObjectName = null) {
        MonoBehaviourSingleton<CameraFunctions>.instance.animationStartTime = Time.time;
        MonoBehaviourSingleton<CameraFunctions>.instance.animating = true;
        
        //Set animating values
        MonoBehaviourSingleton<CameraFunctions>.instance.aniX = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x;
        MonoBehaviourSingleton<CameraFunctions>.instance.aniY = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y;
        MonoBehaviourSingleton<CameraFunctions>.instance.aniPivotPosition = bounds.center;

        //Determine animating distance
        if (bounds.size.x > bounds.size.y)
        {
			// With distanceMax 30, a bounds size of 4 and a divisor of 8, the distance is 15.
			MonoBehaviourSingleton<CameraFunctions>.instance.aniDistance = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distanceMax * bounds.size.x / boundsSizeDivisor;
        }
        else
        {
			MonoBehaviourSingleton<CameraFunctions>.instance.aniDistance = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distanceMax * bounds.size.y / boundsSizeDivisor;
        }
		
		//Rotate if angle is defined.
		if (anglex != 0.0f || angley != 0.0f) {
			if (anglex == 360.0f) {
				anglex = 0.0f;
			}
			MonoBehaviourSingleton<CameraFunctions>.instance.objAniX = anglex > 180.0f ? anglex - 360.0f : anglex;
			if (angley == 360.0f) {
				angley = 0.0f;
			}
			MonoBehaviourSingleton<CameraFunctions>.instance.objAniY = angley > 180.0f ? angley - 360.0f : angley;
		}
		//If angle is not defined. Determine from body positioning.
		else {
			MonoBehaviourSingleton<CameraFunctions>.instance.objAniY = 0.0f;
			
			// A target much deeper in z than wide in x (depth over 1.375 times its width) is
			// viewed from the side. The name decides the side first, and failing that, which side
			// of the body's x position the target lies on.
			if ((posBounds.max.x - posBounds.min.x) * 1.375f < posBounds.max.z - posBounds.min.z) {
				// IndexOf is case-sensitive here, and "left" is checked before "right".
				if(selectedObjectName != null && selectedObjectName.IndexOf("left") != -1)
				{
					MonoBehaviourSingleton<CameraFunctions>.instance.objAniX = 90.0f;
				}
				else if (selectedObjectName != null && selectedObjectName.IndexOf("right") != -1)
				{
					MonoBehaviourSingleton<CameraFunctions>.instance.objAniX = -90.0f;
				}
				else if (posBounds.center.x - fullBody.transform.position.x <= 0) 
				{
					MonoBehaviourSingleton<CameraFunctions>.instance.objAniX = 90.0f;
				}
				else 
				{
					MonoBehaviourSingleton<CameraFunctions>.instance.objAniX = -90.0f;
				}
			}
			else {
                // Height of the target above the body origin, offset by fullBodyYDelta. The two z
                // thresholds below depend on it.
                var ytotal = posBounds.center.y - fullBody.transform.position.y + fullBodyYDelta;
				
				if(selectedObjectName != null && selectedObjectName.IndexOf("posterior") != -1)
				{
					MonoBehaviourSingleton<CameraFunctions>.instance.objAniX = 180.0f;
				}
				else if (selectedObjectName != null && selectedObjectName.IndexOf("anterior") != -1)
				{
					MonoBehaviourSingleton<CameraFunctions>.instance.objAniX = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.initX;
				}
				else if (ytotal >= 3.0f) {
					// Above a height of 3, a target whose z offset exceeds -0.3825*ytotal+1.2 is
					// viewed from behind (180). At ytotal 4 the threshold is -0.33.
					if (-0.3825f * ytotal + 1.2f < posBounds.center.z - fullBody.transform.position.z) {
						MonoBehaviourSingleton<CameraFunctions>.instance.objAniX = 180.0f;
					}
					else {
						MonoBehaviourSingleton<CameraFunctions>.instance.objAniX = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.initX;
					}
				}
				else {
					// At lower heights the threshold is (ytotal-4)/-17. At ytotal 0 a z offset
					// above about 0.235 turns the camera to 180, otherwise it uses initX.
					if ((ytotal - 4.0f) / -17.0f < posBounds.center.z - fullBody.transform.position.z) {
						MonoBehaviourSingleton<CameraFunctions>.instance.objAniX = 180.0f;
					}
					else {
						MonoBehaviourSingleton<CameraFunctions>.instance.objAniX = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.initX;
					}
				}
			}
		}

        MonoBehaviourSingleton<CameraFunctions>.instance.zoomBodyPosition = initBodyPosition;
        MonoBehaviourSingleton<CameraFunctions>.instance.newZoom = true;
        
        //Set from values
        MonoBehaviourSingleton<CameraFunctions>.instance.fromX = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.x;
        MonoBehaviourSingleton<CameraFunctions>.instance.fromY = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.y;
        MonoBehaviourSingleton<CameraFunctions>.instance.fromDistance = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.distance;
        MonoBehaviourSingleton<CameraFunctions>.instance.fromBodyPosition = fullBody.transform.position;
        MonoBehaviourSingleton<CameraFunctions>.instance.fromBodyRotation = fullBody.transform.rotation;
        MonoBehaviourSingleton<CameraFunctions>.instance.fromPivotPosition = MonoBehaviourSingleton<ObjectInspectionCamera>.instance.pivotPosition;
        MonoBehaviourSingleton<CameraFunctions>.instance.animationDuration = MonoBehaviourSingleton<CameraFunctions>.instance.defaultDuration;
        MonoBehaviourSingleton<CameraFunctions>.instance.animationID = "myAnimation";

        MonoBehaviourSingleton<CameraFunctions>.instance.StartAnimateCamera();
    }
	
	/// <summary>
	/// The bone structure to zoom on comes from activeStructures, keyed by the isolated bone ID.
	/// Its combined bounds set the pivot and distance, with a divisor of 8. landmarkBounds, a 1.5
	/// height offset and the structure's name pick the angle when both angles are 0.
	/// </summary>
	public void ZoomInOnObject(Bounds landmarkBounds, float anglex, float angley, float yMultiplier)
	{
		GameObject boneStructure = (GameObject)MonoBehaviourSingleton<SystemLoader>.instance.activeStructures[AssetList.BoneView.selectionStrategy.isolatedBoneID];
		
		var objBounds = DetermineObjectBounds(boneStructure.transform, yMultiplier);
		
		ZoomIn(anglex, angley, objBounds, landmarkBounds, 8, 1.50f, boneStructure.name);
	}
	
	/// <summary>
	/// Turns a layer name into a one-bit mask and tests it with the int overload.
	/// </summary>
	public bool CheckCullingMask(string layerName) {
		int currMask = 1 << LayerMask.NameToLayer(layerName);
		return this.CheckCullingMask(currMask);
	}
	
	public bool CheckCullingMask(int layerMask) {
		// True when the camera's mask shares at least one bit with the argument.
		return ((mainCamera.cullingMask & (layerMask)) != 0);
	}
	
	/// <summary>
	/// Hides everything on the camera and its lights without saving, so ResumeRendering brings back
	/// the last saved masks.
	/// </summary>
	public void PauseRendering()
	{
		this.SetCullingMask(0, -1, false);
	}
	
	public void ResumeRendering()
	{
		// Before any saved call, both stored values are 0, so this would render no layers.
		this.SetCullingMask(lastCullingMask, lastCamCullingMask);
	}
	
	public void SetCullingMask(string layerName) {
		// The named layer plus Default goes to the camera and the lights. SelectedLayer is added
		// only to the camera mask.
		this.SetCullingMask((1 << LayerMask.NameToLayer(layerName)) | (1 << LayerMask.NameToLayer("Default")), (1 << LayerMask.NameToLayer("SelectedLayer")));
	}
	
	/// <summary>
	/// The change check compares the camera mask with layerMask alone, not with the combined mask.
	/// A negative addlCamLayerMask means no extra camera layer, and is saved as such for
	/// ResumeRendering.
	/// </summary>
	public void SetCullingMask(int layerMask, int addlCamLayerMask = -1, bool save = true) {
		if (mainCamera.cullingMask != layerMask) {
			if (addlCamLayerMask < 0) {
				mainCamera.cullingMask = layerMask;
			} else {
				mainCamera.cullingMask = (layerMask | addlCamLayerMask);
			}
			//Set selection lights.
            var lights = mainCamera.GetComponentsInChildren<Light>();						
            foreach (Light light in lights) 
            {
                // Lights tagged selectionLight keep their own culling mask.
                if (light.tag != "selectionLight")
                {
                    light.cullingMask = layerMask;
                }
            }

            if(save)
            {
                lastCullingMask = layerMask;
                lastCamCullingMask = addlCamLayerMask;
            }
		}
	}
	
	public void SetLights(bool state) {
		// Only acts when ScaleFactor.retina is set, and leaves lights tagged selectionLight
		// untouched.
		if (ScaleFactor.retina) {
			//Set selection lights.
            var lights = MonoBehaviourSingleton<Main_VB>.instance.mainCamera.GetComponentsInChildren<Light>();						
            foreach (Light light in lights) 
            {
                if (light.tag != "selectionLight")
                {
                    light.enabled = state;
                }
            }
		}
	}

    /// <summary>
    /// The masks saved by SetCullingMask when save is true, and restored by ResumeRendering.
    /// </summary>
    int lastCullingMask = 0;
    int lastCamCullingMask = 0;
	
	void LateUpdate ()
	{
		// The inspection camera is only updated once a press has been held for dblClickTime minus
		// 0.5 s: 0.2 s at 20 FPS and above, 1.0 s at 5 FPS or less. Once released, mouseDownTime
		// is 0, so it updates every frame except in a press frame.
		if ((Time.time - mouseDownTime) >= (dblClickTime - 0.5f) && !clickedThisFrame)
		{
			MonoBehaviourSingleton<ObjectInspectionCamera>.instance.MyUpdate();
		}
        clickedThisFrame = false;
	}
	
	//Get the click drag speed.
	public float GetDragBodySpeed()
	{
		// The value last computed in Update, or 5 if Update has not yet computed one.
		return dragBodySpeed;	
	}
}
