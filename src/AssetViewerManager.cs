/*
 * Runs the chapter viewer. Init takes a chapter from the Course ordering of DataLoader and sets up
 * the title, favorite state, Prev/Next state and the section-complete shortcuts. Update turns raw
 * touch and mouse input into fullscreen taps, double-tap zoom, pinch or scroll-wheel zoom,
 * panning, and a block on the image toggle after a horizontal drag. Swipe callbacks from
 * FingerGestures and Controls step through slideshow slides or move to a neighbouring chapter
 * through JumpToAsset. Several steps are put off until UIAnimator's onAnimationComplete fires,
 * using listeners that remove themselves. Init must run before any navigation, swipe or slide
 * method, because they all read currAsset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.EventSystems;
using QuabeVo.EventSystem.Controls;
using QuabeVo.EventSystem.Events;
using QuabeVo.EventSystem.Data;

public class AssetViewerManager : MonoBehaviourSingleton<AssetViewerManager>
{
	/// <summary>
	/// Set only by Init. Navigation, slide and swipe code reads it without a null check.
	/// </summary>
	private AssetList.Chapter currAsset {get; set;}
	/// <summary>
	/// Write-only and just sets the title text. Init and OnLanguageChange write the chapter name
	/// here.
	/// </summary>
	private string assetName {
		set{title.text = value;}
	}
	/// <summary>
	/// Besides the text, this resets the scroll view to the top. In a ScrollRect, a normalized y of
	/// 1 is the top edge.
	/// </summary>
	public string assetDescription {
		set{
			content.text = value;
			scrollRegion.normalizedPosition = new Vector2(0, 1);
		}
	}

	public LiveLabelImage imageView {
		get {return m_ImageView;}
	}

	public Image slideshowImage {
		get {return m_SlideshowImage;}
	}

	/// <summary>
	/// The explicit cast means movieScreen's target graphic must be an Image. Unload assigns null
	/// here to clear the thumbnail.
	/// </summary>
	public Sprite movieScreenSprite {
		set {((Image)movieScreen.targetGraphic).sprite = value;}
	}

	/// <summary>
	/// Set by ToggleImageFullscreen and cleared by ResetImage. While it is true, Update runs the
	/// zoom and pan branch instead of the plain tap branch.
	/// </summary>
	public bool imageIsFullscreen {get; private set;}

	/// <summary>
	/// True only while a FingerGestures drag is running and the fingers have moved at least
	/// swipeDistanceGate of the screen width from where the drag began. The drag start is (-1,-1)
	/// when no drag is running, which the non-negative checks reject. On a 1080-wide screen the
	/// gate is 378 units. It stops a drag from also opening the movie or changing fullscreen.
	/// </summary>
	public bool isDragging {
		get {
			return cachedDragStart.x >= 0 && cachedDragStart.y >= 0 && SwipeDistancePassesGate(cachedDragStart);
		}
	}

	/// <summary>
	/// Both GoToPreviousAsset and GoToNextAsset call this before they move. Start adds a handler
	/// that clears the current search query.
	/// </summary>
	public delegate void OnGoToNextOrPreviousAsset();
	private static OnGoToNextOrPreviousAsset gi;
	public OnGoToNextOrPreviousAsset GoToNextOrPreviousAsset;

	/// <summary>
	/// OnSwipe acts only when the swipe is fast enough, by this velocity, and long enough. The
	/// length is a fraction of the screen width, given by swipeDistanceGate.
	/// </summary>
	public const float swipeVelocityGate = 2000f;
	private const float swipeDistanceGate = 0.35f;

	/// <summary>
	/// Set when a press begins while the image is not zoomed. The first large horizontal move in
	/// that press clears it and makes the image toggle non-interactable, so releasing a swipe does
	/// not also toggle fullscreen.
	/// </summary>
	private bool canSwipe;
	/// <summary>
	/// Mirrors the fullscreen state, so FingerGestures swipes do not change chapters while the
	/// image is fullscreen.
	/// </summary>
	private bool pauseSwipe;
	/// <summary>
	/// Recomputed every fullscreen frame as 2048 divided by the image width. For example, a
	/// 512-wide image can zoom to 4x.
	/// </summary>
	private float maxZoomMagnitude;
	private Vector2 maxZoomScale;
	/// <summary>
	/// A single tap at scale 1 sets this. Update then exits fullscreen once the double-tap window
	/// passes with nothing pressed. A double tap, a pinch that zooms in, a slide transition or
	/// ResetImage clears it.
	/// </summary>
	private bool imageCanLeaveFullscreen;
	/// <summary>
	/// -1 marks that no tap is pending. The next tap is then always treated as a single tap, and
	/// the release check in Update passes at once.
	/// </summary>
	private float lastTapTime;
	private GameObject lastTapObject;
	private float currentScaleRatio = 1f;
	/// <summary>
	/// Two taps this many seconds apart or less, on the same selected object, count as a double
	/// tap.
	/// </summary>
	private float doubleTapThreshold = 0.35f;

	public ColorAndSpriteToggle multiSelectButton;

	[SerializeField] protected Button leaveImageFullscreenButton;
	[SerializeField] protected Text title;
	[SerializeField] protected ScrollRect scrollRegion;
	[SerializeField] protected Text content;
	[SerializeField] protected ToggleGroupOverride linkBox;
	[SerializeField] protected GameObject linkPrefab;

	[SerializeField] protected Button prevButton;
	[SerializeField] protected Button nextButton;

	[SerializeField] protected LiveLabelImage m_ImageView;
	[SerializeField] protected Image m_SlideshowImage;
	[SerializeField] protected Button movieScreen;

	[SerializeField] protected GameObject sectionCompleteRegion;
	[SerializeField] protected Button toQuizButton;
	[SerializeField] protected Button toChecklistButton;
	[SerializeField] protected Button toNextChapterButton;

	[SerializeField] protected LayoutElement rightBar;
	[SerializeField] protected LayoutElement leftBar;
	[SerializeField] protected LayoutElement mainRegion;

	/// <summary>
	/// ResetRightBar uses the parent of the first entry as the container for the whole button set,
	/// so this array must not be empty.
	/// </summary>
	[SerializeField] protected CanvasGroup[] mainButtons;
	[SerializeField] protected UIAnimationLinkReversible[] mainButtonsAnims;

	[SerializeField] protected Button toolsMenuBackBtn;
	[SerializeField] protected LocalizedText toolsMenuBackBtnText;

	[SerializeField] protected ToggleBase drawToggle;

	/// <summary>
	/// During an animated zoom-out, the image moves toward this transform's position.
	/// </summary>
	[SerializeField] private RectTransform mainCanvasRectTransform;

	[SerializeField] public GameObject SlideshowViewerUI;

	[SerializeField] protected ToggleBase favoriteButton;
	[SerializeField] protected ToggleBase noteFavoriteButton;
	[SerializeField] public ToggleBase imageLabelsToggle;
	[SerializeField] protected InputField noteFavoriteNameField;

	/// <summary>
	/// It is active whenever GUIMisc reports that input is not interactable, which blocks clicks
	/// underneath it.
	/// </summary>
	[SerializeField] private GameObject inputBlockingPanel;

	/// <summary>
	/// These are captured on the first step of an animated zoom-out, so that every later step moves
	/// the image by the same share of the starting distance. ZoomImageOverTime clears _zoomingOut
	/// when it ends.
	/// </summary>
	private bool _zoomingOut;
	private float _startingScale;
	private float _distance;

	/// <summary>
	/// While the note-favorite toggle is on, the back action turns it off. Turning it off clears
	/// the back action. The checkIfInteractable subscription keeps the input-blocking panel in step
	/// with GUIMisc's interactable state.
	/// </summary>
	protected override void Awake(){
		base.Awake();
		noteFavoriteButton.onValueChanged.AddListener((isOn) => {
			if(isOn){
				GUIMisc.RegisterBackFunction(() => noteFavoriteButton.isOn = false);
			} else {
				GUIMisc.ClearBackFunction();
			}
		});
		_zoomingOut = false;
		_startingScale = 0;
		_distance = 0;
		imageIsFullscreen = false;
		GUIMisc.checkIfInteractable += SetInputBlockingPanel;
	}

	public void ImageLabelsToggle(bool value){
		imageView.ShowHideLabels(value);
	}
	public ColorAndSpriteToggle slideshowToggle;
	public List<ColorAndSpriteToggle> slideshowToggleList;

	/// <summary>
	/// The panel is active exactly when input is not interactable.
	/// </summary>
	private void SetInputBlockingPanel(bool interactable)
	{
		inputBlockingPanel.SetActive(!interactable);
	}

	/// <summary>
	/// Puts the slideshow image one image-view width to the right in local space, clear of the
	/// current slide.
	/// </summary>
	public void RepositionSlideshowImage() {
		if (slideshowImage != null) {
			(slideshowImage.transform as RectTransform).localPosition = new Vector2((imageView.transform as RectTransform).sizeDelta.x, 0);
		}
	}

	void Start() {
		// This handler runs on every Prev or Next navigation, so the search query is cleared
		// before the chapter changes.
		GoToNextOrPreviousAsset += () => {
			Singleton<IndexAndSearchFunctions>.instance.currentSearchQuery = string.Empty;
		};
	}

	protected void Update() {
		// Fullscreen gestures are ignored while a UI animation is playing or GUIMisc has input
		// locked.
		if(imageIsFullscreen && !MonoBehaviourSingleton<UIAnimator>.instance.isAnimating && GUIMisc.interactable) {
			maxZoomMagnitude = 2048 / (imageView.transform as RectTransform).sizeDelta.x;
			maxZoomScale = new Vector2(maxZoomMagnitude, maxZoomMagnitude);
			// A new touch is checked before the mouse, so on a touch device the mouse button is
			// used only when no finger is down.
			if(Input.touchCount > 0) {
				if(Input.GetTouch(0).phase == TouchPhase.Began) {
					ExecuteClickTap();
				}
			} else if (Input.GetMouseButtonDown(0)) {
				ExecuteClickTap();
			}

			// A single tap exits fullscreen only after the double-tap window has passed with
			// nothing pressed. This lets a second tap become a zoom instead.
			if(Input.touchCount == 0 && !Input.GetMouseButton(0) && Time.time - lastTapTime > doubleTapThreshold) {
				if(imageCanLeaveFullscreen)
					ResetImage();
			}

			if(Input.touchCount > 0) {
				// The deltas of all touches are averaged, so a two-finger gesture pans by the
				// movement of its centre. Panning happens only while zoomed past 1x.
				Vector2 deltaPos = new Vector2(0, 0);
				foreach(Touch touch in Input.touches) {
					deltaPos += touch.deltaPosition;
				}
				deltaPos /= new Vector2(Input.touchCount, Input.touchCount);
				if((imageView.transform as RectTransform).localScale.x > 1) {
					PanImage(deltaPos);
				}
			} else if(Input.GetMouseButton(0)){
				if((imageView.transform as RectTransform).localScale.x > 1) {
					// The mouse axis values are multiplied by 50 to give a position delta
					// comparable to a touch delta.
					PanImage(new Vector2(Input.GetAxis("Mouse X") * 50, Input.GetAxis("Mouse Y") * 50));
				}
			}

			if(Input.touchCount == 2) {
                // Pinch zoom. The relative finger motion is normalized per axis by the screen
                // size, its sign comes from whether the fingers moved apart, and it is multiplied
                // by 4. For example, on a 1080-wide screen, fingers moving 54 units apart each
                // horizontally give 108/1080 = 0.1, and the scale then grows by 0.4.
                Vector2 zoomPos = (Input.GetTouch(0).position + Input.GetTouch(1).position) / 2;

                float deltaDistX = Input.GetTouch(0).deltaPosition.x - Input.GetTouch(1).deltaPosition.x;
                float deltaDistY = Input.GetTouch(0).deltaPosition.y - Input.GetTouch(1).deltaPosition.y;

                float magnitude = (float)Math.Sqrt(Math.Pow(deltaDistX / Screen.width, 2) + Math.Pow(deltaDistY / Screen.height, 2));
                Vector2 pos1 = Input.GetTouch(0).position;
                Vector2 pos2 = Input.GetTouch(1).position;
                Vector2 prevPos1 = Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition;
                Vector2 prevPos2 = Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition;
                
                float currentDist = (pos1 - pos2).magnitude;
                // diffDist is positive when the fingers spread apart, which means zoom in.
                float previousDist = (prevPos1 - prevPos2).magnitude;
                float diffDist = currentDist - previousDist;
                magnitude = magnitude * Math.Sign(diffDist) * 4;

                ZoomImage(magnitude, zoomPos);

                // Zooming in cancels any pending exit from fullscreen started by the first tap.
                if(magnitude > 0) {
                	imageCanLeaveFullscreen = false;
                }
            } else if(Input.GetAxis("Mouse ScrollWheel") != 0) {
            	// The scroll-wheel axis value is added straight to the scale.
            	ZoomImage(Input.GetAxis("Mouse ScrollWheel"), Input.mousePosition);
            }
		} else if (!imageIsFullscreen && !notesModeEnabled){
			if(Input.touchCount == 1) {
				if(Input.GetTouch(0).phase == TouchPhase.Ended) {
					imageView.GetComponent<ToggleBase>().interactable = true;
				}
			} else if(Input.GetMouseButtonUp(0)){
				imageView.GetComponent<ToggleBase>().interactable = true;
			}
		}

		// Swipe check at normal scale. A large horizontal move during a press disables the image
		// toggle, so the release does not open fullscreen.
		if((imageView.transform as RectTransform).localScale.x <= 1) {
			if(Input.touchCount > 0) {
				if(Input.GetTouch(0).phase == TouchPhase.Began) {
					canSwipe = true;
				}
			} else if(Input.GetMouseButtonDown(0)) {
				canSwipe = true;
			}

			if(canSwipe) {
				if(Input.touchCount == 1) {
					// The threshold is 1/50 of the screen width per frame, for example 21.6 units
					// on a 1080-wide screen. Clearing canSwipe makes this fire at most once per
					// press.
					if(Math.Abs(Input.GetTouch(0).deltaPosition.x) > (Screen.width / 50f)) {
						imageView.GetComponent<ToggleBase>().interactable = false;
						canSwipe = false;
					}
				} else if(Input.GetMouseButton(0)) {
					if(Math.Abs(Input.GetAxis("Mouse X")) > 1) {
						imageView.GetComponent<ToggleBase>().interactable = false;
						canSwipe = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Called on every new press while fullscreen. A second press within doubleTapThreshold on the
	/// same selected object toggles an animated zoom. Any other press is recorded as a single tap.
	/// </summary>
	private void ExecuteClickTap() {
		GameObject obj = EventSystem.current.currentSelectedGameObject;
		if(Time.time - lastTapTime <= doubleTapThreshold && obj == lastTapObject) { //double tap
			// Resetting the time makes a third quick tap count as a new single tap, not another
			// double tap.
			lastTapTime = -1;
			StartCoroutine(ZoomImageOverTime(Input.mousePosition));
			imageCanLeaveFullscreen = false;
			canSwipe = false;
		} else { //single tap
			lastTapTime = Time.time;

			// A single tap can lead to leaving fullscreen only when the image is within 0.01 of
			// 1x.
			if(Math.Abs((imageView.transform as RectTransform).localScale.x - 1) < 0.01f) {
				imageCanLeaveFullscreen = true;
			} else {
				imageCanLeaveFullscreen = false;
			}
			canSwipe = true;
		}
		lastTapObject = EventSystem.current.currentSelectedGameObject;
		currentScaleRatio = (imageView.transform as RectTransform).localScale.x;
	}

	/// <summary>
	/// A double tap zooms back to 1x when zoomed in, and to maxZoomMagnitude otherwise.
	/// </summary>
	private IEnumerator ZoomImageOverTime(Vector2 zoomPos) {
		if((imageView.transform as RectTransform).localScale.x > 1) {
			yield return StartCoroutine(ZoomImageOverTime(zoomPos, 1));
		} else {
			yield return StartCoroutine(ZoomImageOverTime(zoomPos, maxZoomMagnitude));
		}
	}

	private IEnumerator ZoomImageOverTime(Vector2 zoomPos, float desiredMagnitude) {
		// The step size is fixed from the first frame's deltaTime, giving about one scale unit per
		// 0.2 seconds. At 60 fps this is about 0.083 per frame. The sign is flipped when
		// shrinking.
		float zoomSpeed = Time.deltaTime / 0.2f;
		if(desiredMagnitude < (imageView.transform as RectTransform).localScale.x) {
			zoomSpeed *= -1;
		}

		// The loop relies on ZoomImage clamping the scale to exactly 1 or maxZoomMagnitude. Any
		// new press ends the animation early.
		while((imageView.transform as RectTransform).localScale.x != desiredMagnitude) {
			ZoomImage(zoomSpeed, zoomPos, true);
			yield return null;
			
			if(Input.touchCount > 0) {
				if(Input.GetTouch(0).phase == TouchPhase.Began) {
					break;
				}
			} else if(Input.GetMouseButtonDown(0)) {
				break;
			}
		}
		// The flag is cleared so that the next animated zoom-out captures a fresh starting scale
		// and distance.
		_zoomingOut = false;
	}
	
	/// <summary>
	/// Adds magnitude to the scale, clamps it, shifts the image to match, and then keeps it inside
	/// the viewport.
	/// </summary>
	private void ZoomImage(float magnitude, Vector2 zoomPos, bool doubleTapZoomOut = false) {
		if(magnitude != 0) {
			Vector3 zoom = new Vector3(magnitude, magnitude, 0f);
			RectTransform imageTransform = imageView.transform as RectTransform;
			imageTransform.localScale += zoom;

			// Shrinking below 1x exits fullscreen through ResetImage if a single tap is pending.
			// Otherwise the scale snaps back to 1.
			if((imageView.transform as RectTransform).localScale.x < 1 && magnitude < 0) {
				if(imageCanLeaveFullscreen) {
					ResetImage();
				} else {
					(imageView.transform as RectTransform).localScale = new Vector3 (1f, 1f, 0f);
				}
			} else if((imageView.transform as RectTransform).localScale.x > maxZoomMagnitude) {
				// The zoom is cut by the overshoot so that the pan below matches the zoom actually
				// applied. For example, 3.9 + 0.4 with a maximum of 4 leaves an applied zoom of
				// 0.1.
				zoom -= (imageView.transform as RectTransform).localScale - (Vector3)maxZoomScale;
				(imageView.transform as RectTransform).localScale = maxZoomScale;
			}

			// An animated zoom-out moves the image toward the canvas position in equal steps,
			// reaching it as the scale returns to 1. For example, from 4x at 0.08 per step there
			// are 37.5 steps, so a distance of 300 moves 8 per step.
			if(doubleTapZoomOut && magnitude < 0) {
				Vector3 pos = new Vector3(mainCanvasRectTransform.position.x, mainCanvasRectTransform.position.y, 0);

				if(!_zoomingOut){
					_startingScale = (imageView.transform as RectTransform).localScale.x;
					_distance = Vector3.Distance(pos, (imageView.transform as RectTransform).position);
				}
				float step = _distance/((_startingScale-1)/Math.Abs(magnitude));
				(imageView.transform as RectTransform).position = Vector3.MoveTowards((imageView.transform as RectTransform).position, pos, step);
				_zoomingOut = true;
			} else {
				// Otherwise the image pans by the zoom point's offset from the screen centre times
				// the negative zoom, so the point under the fingers stays roughly in place. For
				// example, 100 units right of centre with a zoom of +0.4 gives a pan of -40 in x.
				Vector3 delta = (Vector3)((zoomPos - new Vector2(Screen.width/2f, Screen.height/2f)) * (Vector2)(-zoom));
				PanImage(delta);
			}

			MoveImageWithinBounds();
		}
	}

	/// <summary>
	/// Every pan is followed by a clamp, so callers do not need to bound the delta.
	/// </summary>
	private void PanImage(Vector3 deltaPos) {
		RectTransform imageTransform = imageView.transform as RectTransform;
		imageTransform.position = imageTransform.position + deltaPos;
		MoveImageWithinBounds();
	}

	private void MoveImageWithinBounds() {
		// Both sizes are in ScaleFactor-scaled units. The corner is found as position minus half
		// the scaled size.
		Vector2 contentSize = (imageView.transform as RectTransform).sizeDelta * new Vector2(ScaleFactor.scale, ScaleFactor.scale);
		Vector2 imageSize = contentSize * (Vector2)(imageView.transform as RectTransform).localScale;
		Vector2 bottomLeftCorner = (Vector2)((imageView.transform as RectTransform).position - new Vector3(imageSize.x / 2, imageSize.y / 2));
		// The code keeps the bottom-left corner between contentSize - imageSize and 0 on each
		// axis. For example, with content 1000 wide at 2x, the corner's x must stay within -1000
		// to 0, and a corner at 50 is moved back by 50.
		if(bottomLeftCorner.y > 0) {
			(imageView.transform as RectTransform).position -= new Vector3(0, bottomLeftCorner.y);
		} else if(bottomLeftCorner.y < contentSize.y - imageSize.y) {
			(imageView.transform as RectTransform).position -= new Vector3(0, bottomLeftCorner.y + imageSize.y - contentSize.y);
		}

		if(bottomLeftCorner.x > 0) {
			(imageView.transform as RectTransform).position -= new Vector3(bottomLeftCorner.x, 0);
		} else if(bottomLeftCorner.x < contentSize.x - imageSize.x) {
			(imageView.transform as RectTransform).position -= new Vector3(bottomLeftCorner.x + imageSize.x - contentSize.x, 0);
		}
	}

	/// <summary>
	/// Used as the back action while fullscreen. It restores 1x, turns the image toggle off and
	/// makes it interactable again, and hides the button that leaves fullscreen.
	/// </summary>
	public void ResetImage() {
		(imageView.transform as RectTransform).localScale = new Vector2(1f, 1f);
		imageView.GetComponent<ToggleBase>().isOn = false;
		imageView.GetComponent<ToggleBase>().interactable = true;
		imageIsFullscreen = false;
		imageCanLeaveFullscreen = false;
		leaveImageFullscreenButton.gameObject.SetActive(false);
	}	

	public void TransitionToNextSlide() {
		// Wraps from the last slide to slide 0. With 5 slides, index 4 goes to 0. The as-cast
		// gives null for a chapter that is not a Slideshow. OnSwipe and MyOnSwipe check the type
		// before calling this.
		AssetList.Slideshow asset = currAsset as AssetList.Slideshow;
		if(asset.currentSlideIndex + 1 > asset.slides.Count - 1) {
			StartCoroutine(TransitionSlide(0, true));
		} else {
			StartCoroutine(TransitionSlide(asset.currentSlideIndex + 1, true));
		}
	}

	public void TransitionToPreviousSlide() {
		AssetList.Slideshow asset = currAsset as AssetList.Slideshow;
		// Wraps from slide 0 to the last slide.
		if(asset.currentSlideIndex - 1 < 0) {
			StartCoroutine(TransitionSlide(asset.slides.Count - 1, false));
		} else {
			StartCoroutine(TransitionSlide(asset.currentSlideIndex - 1, false));
		}
	}

	private IEnumerator TransitionSlide(int index, bool forward) {
		// Input stays locked for the whole animation. Any pending tap or exit from fullscreen is
		// dropped, so the slide change cannot also leave fullscreen.
		GUIMisc.interactable = false;
		lastTapTime = -1;
		imageCanLeaveFullscreen = false;

		AssetList.Slideshow slideshowAsset = currAsset as AssetList.Slideshow;

		//prevents anything from happening if transitioning to the current slide
		if(index != slideshowAsset.currentSlideIndex) {
			// The incoming slide is put one scaled image width away on the side the view moves
			// from. The view itself moves the same distance toward endPos.
			slideshowImage.gameObject.SetActive(true);
			slideshowImage.sprite = slideshowAsset.slides[index].sprite;

			float imageWidth = (imageView.transform as RectTransform).sizeDelta.x;
			Vector2 startPos = (Vector2)(imageView.transform as RectTransform).position;
			Vector2 endPos;

			if(forward) {
				endPos = startPos - (new Vector2(imageWidth, 0) * ScaleFactor.scale);
				(slideshowImage.transform as RectTransform).position = startPos + (new Vector2(imageWidth, 0) * ScaleFactor.scale);
			} else {
				endPos = startPos + (new Vector2(imageWidth, 0) * ScaleFactor.scale);
				(slideshowImage.transform as RectTransform).position = startPos - (new Vector2(imageWidth, 0) * ScaleFactor.scale);
			}

			// This call's argument is true before the slide animation starts.
			MonoBehaviourSingleton<SlideshowToggleGroupManager>.instance.PositionSlideshowButtonLayout(true);

			yield return StartCoroutine(AnimateSlide(startPos, endPos));

			// Turning on this slide's overview toggle happens only after the animation, and before
			// the view goes back to its starting position.
			slideshowToggleList[index].isOn = true;

			// Undo all the stuff we did for the slide transition animation
			(imageView.transform as RectTransform).position = startPos;
			slideshowImage.gameObject.SetActive(false);
		} else {
			yield return null;
		}

		// This runs on both branches, so input is unlocked even when the target is the current
		// slide.
		GUIMisc.interactable = true;
	}

	/// <summary>
	/// Each frame moves by the full distance times deltaTime/0.2, so the slide takes about 0.2
	/// seconds. For example, an 800-wide move at 60 fps steps about 13.3 per frame. The loop stops
	/// within 0.1 on x.
	/// </summary>
	private IEnumerator AnimateSlide(Vector2 startPos, Vector2 endPos) {
		while(Math.Abs((imageView.transform as RectTransform).position.x - endPos.x) > 0.1f) {
			Vector2 imagePos = (Vector2)(imageView.transform as RectTransform).position;
			 (imageView.transform as RectTransform).position = Vector2.MoveTowards(imagePos, endPos, (startPos - endPos).magnitude * (Time.deltaTime / 0.2f));
			yield return null;
		}
	}

	/// <summary>
	/// Rebuilds the link list in the new language and keeps the same link selected, by sibling
	/// index.
	/// </summary>
	private void OnLanguageChange() {
		assetName = currAsset.name;

		int activeChildIndex = -1;
		if(linkBox.AnyTogglesOn()) {
			activeChildIndex = linkBox.ActiveToggles().First().transform.GetSiblingIndex();
		}

		foreach(Transform child in linkBox.transform) {
			Destroy(child.gameObject);
		}
		// Destroy only takes effect at the end of the frame. Detaching now removes the old links
		// from the hierarchy, so the index lookup after the reload counts only the children that
		// exist then.
		linkBox.transform.DetachChildren();

		currAsset.ReloadForNewLanguage();

		if(activeChildIndex >= 0) {
			// The remembered index is applied to the rebuilt children, so the link order must be
			// the same after the reload.
			linkBox.transform.GetChild(activeChildIndex).GetComponent<ToggleBase>().SetNoCallback(true);
		}
	}
	
	/// <summary>
	/// Must run before any navigation. Called once for each chapter shown, so each button's
	/// listeners are cleared before new ones are added.
	/// </summary>
	public void Init(AssetList.Chapter asset){
		currAsset = asset;
		assetName = asset.name;
		
		// SetNoCallback sets the visual state without running ToggleFavorites, so opening a
		// chapter does not change its favorite.
		if(Singleton<FavoritesManager>.instance.IsAssetFavorited(asset)) {
			favoriteButton.SetNoCallback(true);
		} else {
			favoriteButton.SetNoCallback(false);
		}

		// Prev is disabled when no chapter comes before this one (the list opens with header rows).
		if(!Singleton<DataLoader>.instance.GetTopics(DataLoader.Orderings.Course).Take(asset.index).Any(t => t is AssetList.Chapter)) {
			prevButton.interactable = false;
		} else {
			prevButton.interactable = true;
		}

		// Adds ResetViewSizes to UIAnimator's onAnimationComplete.
		MonoBehaviourSingleton<UIAnimator>.instance.onAnimationComplete.AddListener(MonoBehaviourSingleton<SlideshowToggleGroupManager>.instance.ResetViewSizes);
		
		toQuizButton.onClick.RemoveAllListeners();
		toChecklistButton.onClick.RemoveAllListeners();
		toNextChapterButton.onClick.RemoveAllListeners();

		// A lastInSection of -1 or more marks the end of a section. A value of 0 or more is also
		// an index into the Quiz ordering. Values below -1 leave the completion buttons as they
		// are.
		if(currAsset.lastInSection >= -1) {
			if(currAsset.lastInSection >= 0) {
				toQuizButton.gameObject.SetActive(true);
				toQuizButton.onClick.AddListener(() => {
					// The home list is told to scroll to the topic after this chapter. The viewer
					// is then unloaded before the quiz runs.
					MonoBehaviourSingleton<SetAssetScrollTarget>.instance.targetIndex = currAsset.index + 1;
					var currQuiz = Singleton<DataLoader>.instance.GetTopics(DataLoader.Orderings.Quiz)[currAsset.lastInSection] as AssetList.Quiz;
					OnReturnHome();
					StartCoroutine(currQuiz.Execute(() => {
						GetComponent<UIAnimationCopySource>().AnimateFromActiveChildTo("quizFromViewer");
						GUIMisc.RegisterBackFunction(currQuiz.BackButtonFunctionality);
					}));
				});
			} else {
				toQuizButton.gameObject.SetActive(false);
			}

			// The review checklist opens from home. The checklist content is activated before the
			// transition animates from this chapter's animTarget to "home".
			toChecklistButton.onClick.AddListener(() => {
				MonoBehaviourSingleton<SetAssetScrollTarget>.instance.targetIndex = currAsset.index + 1;
				MonoBehaviourSingleton<SetAssetScrollTarget>.instance.targetIsReviewChecklist = true;
				MonoBehaviourSingleton<ChecklistContent>.instance.gameObject.SetActive(true);
				OnReturnHome();
				MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransition(currAsset.animTarget, "home");
			});

			// The course's last chapter has no next chapter, so that shortcut is hidden.
			if(!Singleton<DataLoader>.instance.GetTopics(DataLoader.Orderings.Course).Skip(currAsset.index + 1).Any(t => t is AssetList.Chapter)) {
				toNextChapterButton.gameObject.SetActive(false);
			} else {
				toNextChapterButton.gameObject.SetActive(true);
				toNextChapterButton.onClick.AddListener(JumpToNextAsset);
			}
		}

		// Every chapter opens with its content shown rather than the section-complete screen.
		ToggleSectionComplete(false);
	}

	/// <summary>
	/// Each link is a toggle in linkBox's group. Selecting it runs the subview. Deselecting the
	/// last selected link calls EverythingDeselected.
	/// </summary>
	public void AddLink(AssetList.View.Subview btn){
		GameObject newLink = Instantiate(linkPrefab);
		string prefix = string.Empty;
		newLink.GetComponent<Text>().text = prefix + btn.name;
		newLink.GetComponent<ToggleBase>().group = linkBox;
		newLink.GetComponent<ToggleBase>().onValueChanged.AddListener((isOn) => {
			if(isOn){
				btn.Execute();
				AnalyticsWrapper.SendEvent("Left Panel", "Hot Button");
			} else if(!linkBox.AnyTogglesOn()) {
				btn.EverythingDeselected();
			}
		});

		// A LandmarkSetToggle component carrying the callback is added only when the subview has
		// an onSelect callback.
		if(btn.onSelect != null) {
			var selectEvent = newLink.AddComponent<LandmarkSetToggle>();
			selectEvent.callback = btn.onSelect;
		}

		// Passing false keeps the prefab's local layout values, instead of keeping its world
		// position.
		newLink.transform.SetParent(linkBox.transform as RectTransform, false);
	}

	public void SetupMovieData(string thumbFileName, bool subtitlesAtBottom){
		// The click is ignored during a swipe drag or while the movie player is already active.
		// Unload removes this listener.
		movieScreen.onClick.AddListener(() => {
			if(!isDragging && !MoviePlayer.Instance.isActiveAndEnabled) {
				MoviePlayer.Instance.Load(thumbFileName, title.text, string.Empty);
			}
		});
	}

	/// <summary>
	/// When a drag is in progress, the request is ignored and the toggle is set back to its
	/// previous state without a callback.
	/// </summary>
	public void ToggleImageFullscreen(bool value){
		if(!isDragging) {
			// Both listeners remove themselves once they run, so each transition adds only one
			// pending call.
			MonoBehaviourSingleton<UIAnimator>.instance.onAnimationComplete.AddListener(MoveInputBlockingPanelToFront);
			if(value) {
				MonoBehaviourSingleton<UIAnimator>.instance.onAnimationComplete.AddListener(TurnOnImageFullscreenButton);
			}

			if(value){
				AnalyticsWrapper.SendEvent("Illustration", "Fullscreen");
			}
			// Swipes between chapters are paused while the image is fullscreen.
			pauseSwipe = value;
			MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransition("image", value);

			if(value) {
				GUIMisc.RegisterBackFunction(() => ResetImage());
			} else {
				GUIMisc.ClearBackFunction();
			}

			imageIsFullscreen = value;
			// The image toggle stays non-interactable until ResetImage, or a release outside
			// fullscreen, turns it back on.
			imageView.GetComponent<ToggleBase>().interactable = false;
		} else {
			m_ImageView.GetComponent<ToggleBase>().SetNoCallback(!value);
		}
	}

	/// <summary>
	/// After the transition, the panel becomes the last sibling, so it is drawn above the other
	/// siblings.
	/// </summary>
	private void MoveInputBlockingPanelToFront()
	{
		inputBlockingPanel.GetComponent<RectTransform>().SetAsLastSibling();
		MonoBehaviourSingleton<UIAnimator>.instance.onAnimationComplete.RemoveListener(MoveInputBlockingPanelToFront);
	}

	/// <summary>
	/// The leave-fullscreen button is shown and moved to the front only after the enter animation
	/// ends.
	/// </summary>
	private void TurnOnImageFullscreenButton() {
		leaveImageFullscreenButton.gameObject.SetActive(true);
		leaveImageFullscreenButton.GetComponent<RectTransform>().SetAsLastSibling();
		MonoBehaviourSingleton<UIAnimator>.instance.onAnimationComplete.RemoveListener(TurnOnImageFullscreenButton);
	}

	private void OnEnable() {
		// Each subscription here is matched by an unsubscription in OnDisable, so swipes and
		// language changes are handled only while the viewer is enabled.
		FingerGestures.OnSwipe += OnSwipe;
		FingerGestures.OnDragBegin += OnDragBegin;
		FingerGestures.OnDragEnd += OnDragEnd;
		Localizer.AddListener(OnLanguageChange);

		Controls.OnSwipe += SwipeHandler;
	}

	private void OnDisable() {
		MonoBehaviourSingleton<SelectionFunctions>.instance.DeselectAll();// added because items blocked out by another asset wouldnt deselect
		FingerGestures.OnSwipe -= OnSwipe;
		FingerGestures.OnDragBegin -= OnDragBegin;
		FingerGestures.OnDragEnd -= OnDragEnd;
		Localizer.RemoveListener(OnLanguageChange);

		Controls.OnSwipe -= SwipeHandler;
	}

	/*
	 * swipe gesture stuffs
	 */
	private Vector2 cachedDragStart = - Vector2.one;
	/// <summary>
	/// OnDragBegin and OnDragEnd set and reset the drag start that isDragging reads.
	/// </summary>
	public void OnDragBegin(Vector2 fingerPos, Vector2 startPos) {
		cachedDragStart = startPos;
	}
	public void OnDragEnd(Vector2 fingerPos) {
		cachedDragStart = - Vector2.one;
	}
	
	/// <summary>
	/// Returns the distance from startPos to the average position of all current touches. For
	/// example, touches at (100,0) and (300,0) average to (200,0), which is 200 from the origin.
	/// With no touches it returns 0, so mouse input never passes the distance gate.
	/// </summary>
	public static float GetSwipeDistance(Vector2 startPos) {
		var result = Vector2.zero;
		if(Input.touchCount > 0) {
			if(Input.touchCount == 1){
				result = Input.touches[0].position;
			} else {
				foreach(Touch touch in Input.touches) {
					result += touch.position;
				}

				result /= Input.touchCount;
			}

			result -= startPos;
		}

		return result.magnitude;
	}

	private bool SwipeDistancePassesGate(Vector2 startPos) {
		var swipeDistance = GetSwipeDistance(startPos);
		return swipeDistance >= Screen.width * swipeDistanceGate;
	}
	
	/// <summary>
	/// A swipe is acted on only if swipes are not paused, input is allowed, onboarding and the
	/// notecard are inactive, and both the velocity and distance gates pass. At the first or last
	/// slide, a slideshow moves on to the previous or next chapter when that button is enabled.
	/// </summary>
	public void OnSwipe(Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity) {
		Debug.Log("Swipe detected: velocity=" + velocity + "  distance=" + GetSwipeDistance(startPos));

		if( !pauseSwipe &&
			GUIMisc.interactable &&
			!OnboardingManager.instance.isActive &&
			!MonoBehaviourSingleton<NotecardManager>.instance.isActive &&
			velocity >= swipeVelocityGate &&
			SwipeDistancePassesGate(startPos))
		{
			if(direction == FingerGestures.SwipeDirection.Left) //go to the previous asset
			{
				Debug.Log("swig");
				if(currAsset is AssetList.Slideshow) {
					if((currAsset as AssetList.Slideshow).currentSlideIndex != 0) {
						TransitionToPreviousSlide();
					} else {
						if(prevButton.interactable)
							GoToPreviousAsset(true);
					}
				} else {
					if(prevButton.interactable)
						GoToPreviousAsset(true);
				}
			}
			else if(direction == FingerGestures.SwipeDirection.Right)//go to the next asset
			{
				Debug.Log("swag");
				if(currAsset is AssetList.Slideshow) {
					if((currAsset as AssetList.Slideshow).currentSlideIndex != (currAsset as AssetList.Slideshow).slides.Count - 1) {
						TransitionToNextSlide();
					} else {
						if(nextButton.interactable)
							GoToNextAsset(true);
					}
				} else {
					if(nextButton.interactable)
						GoToNextAsset(true);
				}
			}
		}
	}
	/* end swipe gesture stuffs */

	private void SwipeHandler(InputEventData eventData) {
		// This check skips handling while the viewer is hidden.
		if(gameObject.activeSelf) {
			MyOnSwipe(eventData.SwipeDirection);
		}
	}

	/// <summary>
	/// Slideshow-only swipe path. It is ignored when zoomed past 1.001x and, unlike OnSwipe, wraps
	/// around at the ends instead of changing chapter.
	/// </summary>
	public void MyOnSwipe(SwipeDirection swipeDir) {
		if (!(currAsset is AssetList.Slideshow))
			return;

		if((imageView.transform as RectTransform).localScale.x > 1.001f)
			return;

		if(GUIMisc.interactable && !OnboardingManager.instance.isActive && !MonoBehaviourSingleton<NotecardManager>.instance.isActive)
		{
			if(swipeDir == SwipeDirection.Left) //go to the previous asset
			{
				if(currAsset is AssetList.Slideshow) {
					TransitionToPreviousSlide();
				}
			}
			else if(swipeDir == SwipeDirection.Right)//go to the next asset
			{
				if(currAsset is AssetList.Slideshow) {
					TransitionToNextSlide();
				}
			}
		}
	}

	public void GoToPreviousAsset() {
		GoToPreviousAsset(false);
	}

	/// <summary>
	/// When the section-complete screen is shown, Prev only closes it. Otherwise it scans backward
	/// to the nearest chapter. For example, from index 5 with headers at 4 and 3 and a chapter at
	/// 2, it jumps to 2. The scan stops at index 0.
	/// </summary>
	private void GoToPreviousAsset(bool isSwipe) {
		if(GoToNextOrPreviousAsset != null){
			GoToNextOrPreviousAsset();
		}

		if(sectionCompleteRegion.activeSelf) {
			ToggleSectionComplete(false);
		} else {
			int prevIndex = currAsset.index - 1;
			while(prevIndex > 0 && !(Singleton<DataLoader>.instance.GetTopics(DataLoader.Orderings.Course)[prevIndex] is AssetList.Chapter)) {
				prevIndex--;
			}

			JumpToAsset(prevIndex);
		}

		// The analytics label records whether a swipe or the Prev button started the navigation.
		AnalyticsWrapper.SendEvent("Left Panel", isSwipe ? "Swipe" : "Nav Button");
	}
	
	public void GoToNextAsset() {
		GoToNextAsset(false);
	}

	/// <summary>
	/// At the end of a section, the first Next shows the section-complete screen and the second
	/// jumps ahead. Elsewhere, Next jumps straight to the next chapter.
	/// </summary>
	private void GoToNextAsset(bool isSwipe) {
		if(GoToNextOrPreviousAsset != null){
			GoToNextOrPreviousAsset();
		}

		if(currAsset.lastInSection >= -1 && !sectionCompleteRegion.activeSelf) {
			ToggleSectionComplete(true);
		} else {
			JumpToNextAsset();
		}

		AnalyticsWrapper.SendEvent("Left Panel", isSwipe ? "Swipe" : "Nav Button");
	}

	private void ToggleSectionComplete(bool state) {
		// The title and the scroll region's parent are hidden while the completion screen is
		// shown.
		title.gameObject.SetActive(!state);
		scrollRegion.transform.parent.gameObject.SetActive(!state);
		sectionCompleteRegion.SetActive(state);

		// On the course's last chapter, Next is disabled only while the section-complete screen is
		// shown. Before that, it is still needed to reach that screen.
		if(!Singleton<DataLoader>.instance.GetTopics(DataLoader.Orderings.Course).Skip(currAsset.index + 1).Any(t => t is AssetList.Chapter)) {
			nextButton.interactable = !state;
		} else {
			nextButton.interactable = true;
		}

		// On the first topic, Prev is usable only while the completion screen is shown, so that it
		// can close that screen.
		if(currAsset.index == 0) {
			prevButton.interactable = state;
		}
	}

	private void JumpToNextAsset() {
		int nextIndex = currAsset.index + 1;
		// Next is offered only while a chapter follows, so the scan ends on one.
		while(nextIndex < Singleton<DataLoader>.instance.GetTopics(DataLoader.Orderings.Course).Count - 1 && !(Singleton<DataLoader>.instance.GetTopics(DataLoader.Orderings.Course)[nextIndex] is AssetList.Chapter)) {
			nextIndex++;
		}

		JumpToAsset(nextIndex);
	}

	/// <summary>
	/// The topic at assetIndex is cast to a Chapter. The home scroll target is set, and the back
	/// action is replaced with that chapter's own. The animation flag is true when moving from a
	/// View to a topic that is not a View.
	/// </summary>
	public void JumpToAsset(int assetIndex){
		AssetList.Chapter asset = Singleton<DataLoader>.instance.GetTopics(DataLoader.Orderings.Course)[assetIndex] as AssetList.Chapter;
		MonoBehaviourSingleton<SetAssetScrollTarget>.instance.targetIndex = assetIndex;
		GUIMisc.ClearBackFunction();
		GUIMisc.RegisterBackFunction(asset.BackButtonFunctionality);
		StartCoroutine(GetComponent<UIAnimationCopySource>().AnimateBetweenChildren(asset, currAsset is AssetList.View && !(asset is AssetList.View)));
		
		// Leaving a chapter while the tools menu is open brings the main button set back.
		if(toolsMenuBackBtn.gameObject.activeInHierarchy) {
			ResetRightBar();
		}
	}

	/// <summary>
	/// Only "buttonSet1" registers a back action, and that action returns to the main buttons.
	/// </summary>
	public void TransitionToButtonSet(string btnSet) {
		MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransition("mainButtons", btnSet);
		switch(btnSet) {
		case "buttonSet1":
			GUIMisc.RegisterBackFunction(ToolsBackFunctionality);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Back from the tools menu. With an active notecard that needs saving, a yes/no dialog
	/// appears: yes opens the save panel and no discards. With nothing to save, the notecard just
	/// closes. Without an active notecard, the button set returns to the main one.
	/// </summary>
	public void ToolsBackFunctionality() {
		if (MonoBehaviourSingleton<NotecardManager>.instance.isActive) {
			if(MonoBehaviourSingleton<NotecardManager>.instance.ShouldPromptSaveOnClose()) {
				System.Action<DialogManager.DialogResult> callback = (dialogResult) => {
					string buttonPressed = dialogResult.buttonName;

					// The result is matched by its localized button label, so the comparison uses
					// the same localized "yes".
					if(buttonPressed == Localizer.Get("yes")) {
						noteFavoriteButton.isOn = true;
						AnalyticsWrapper.SendEvent("Pop-ups", "Save Before Closing (Notecard)", "Yes", -1);
					} else {
						MonoBehaviourSingleton<NotecardManager>.instance.Deactivate(true);
						AnalyticsWrapper.SendEvent("Pop-ups", "Save Before Closing (Notecard)", "No", -1);
					}
				};
				
				var popupConfig = new DialogManager.DialogConfiguration.Builder("save", "save_before_closing", new string[]{"no", "yes"}, callback).Localize().HightlightButton().Build();
				DialogManager.instance.ConfigureDialog(popupConfig);
			} else {
				MonoBehaviourSingleton<NotecardManager>.instance.Deactivate(true);
			}
		} else {
			MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransition("buttonSet1", "mainButtons");
			GUIMisc.ClearBackFunction();
		}
	}

	public void EmailButton(){
		EmailAndScreenshotFunctions.ShowEmailComposerWithLink(
			"mail_message_screenshot",
			"mail_message_screenshot_body",
			"mail_message_screenshot_link",
			string.Empty,
			true
		);
	}

	public void SaveButton(){
		EmailAndScreenshotFunctions.SaveScreenshotToDevice();
		// Saves a screenshot and records the tool use.
		AnalyticsWrapper.SendToolUseEvent("Save to Photos");
	}

	/// <summary>
	/// Update skips its plain-tap branch while this is true, so the image toggle is not turned back
	/// on in notes mode.
	/// </summary>
	public bool notesModeEnabled = false;

	/// <summary>
	/// Swaps the favorite button for the note-save button, changes the back button's label, and
	/// when leaving notes mode also turns off draw mode without a callback.
	/// </summary>
	public void ToggleNotesMode(bool isOn) {
		if(currAsset is AssetList.Slideshow && isOn) {
			// set Active to false to hide the slideshow overview images, otherwise if you toggle into telestrator mode while
			// scrolling through the loads of slides, you might mess up the layout of the Slideshow ToggleGroup because telestrator == stop gesture panel
			// stack up.
			SlideshowViewerUI.SetActive(false);
		}
		
		imageView.GetComponent<ToggleBase>().interactable = !isOn;
		favoriteButton.gameObject.SetActive(!isOn);
		noteFavoriteButton.gameObject.SetActive(isOn);

		toolsMenuBackBtnText.text = isOn ? "done" : "back";
		if(drawToggle.isOn && !isOn) {
			drawToggle.SetNoCallback(false);
		}

		notesModeEnabled = isOn;
		// The slideshow overview comes back one frame after notes mode is left.
		if(currAsset is AssetList.Slideshow && !isOn) {	
			StartCoroutine(TurnOnSlideshowUIAfterAFrame());
		}
	}

	/// <summary>
	/// Turning drawing on also enters notes mode. Turning it off brings the slideshow UI and the
	/// image toggle back only when notes mode is not on by itself.
	/// </summary>
	public void ToggleDrawMode(bool isOn) {
		if(isOn) {
			if(currAsset is AssetList.Slideshow) {
				SlideshowViewerUI.SetActive(false);
			}

			MonoBehaviourSingleton<NotecardManager>.instance.telestraterIsActive = true;
			ToggleNotesMode(true);
		} else {
			if(!notesModeEnabled) {//if we are toggling telestrator off, but we arent toggling notes mode on
				if(currAsset is AssetList.Slideshow) {// we arent toggling notes mode, so turn the overview back on correctly
					StartCoroutine(TurnOnSlideshowUIAfterAFrame());
				}
				imageView.GetComponent<ToggleBase>().interactable = true;
			}

			MonoBehaviourSingleton<NotecardManager>.instance.telestraterIsActive = false;
		}
	}

	/// <summary>
	/// Waits one frame, then turns the slideshow viewer UI back on.
	/// </summary>
	private IEnumerator TurnOnSlideshowUIAfterAFrame() {
		yield return null;
		SlideshowViewerUI.SetActive(true);
	}

	/// <summary>
	/// Notes mode is entered before the textbox is created.
	/// </summary>
	public void AddTextbox() {
		ToggleNotesMode(true);
		MonoBehaviourSingleton<NotecardManager>.instance.CreateTextbox();
	}

	/// <summary>
	/// The favorite is flipped whichever way isOn points. The banner, the analytics event and
	/// onboarding run only when turning it on.
	/// </summary>
	public void ToggleFavorites(bool isOn) {
		Debug.Log("isOn: " + isOn);
		Singleton<FavoritesManager>.instance.ToggleViewIsFavorite(currAsset);
		if (isOn) {
			MonoBehaviourSingleton<BannerMessageAnimator>.instance.AnimateWithMessage(Localizer.Get("view_saved"));
			AnalyticsWrapper.SendToolUseEvent("Favorite");
			OnboardingManager.instance.doReactiveOnboarding("ob_favorites");
		}
	}

	public void SaveNotecard() {
		StartCoroutine(SaveNotecardCoroutine());
	}

	/// <summary>
	/// Closes the name panel, then waits for the notecard to be made. The capture region is the
	/// full screen height and the width without the right bar in scaled units. For example, 2048 -
	/// 200 × 1.5 = 1748.
	/// </summary>
	private IEnumerator SaveNotecardCoroutine() {
		noteFavoriteButton.isOn = false;
		yield return StartCoroutine(Singleton<FavoritesManager>.instance.MakeNewNotecard(noteFavoriteNameField.text,
		                                                                                 currAsset,
		                                                                                 0,
		                                                                                 0,
		                                                                                 Screen.width - (int)(rightBar.minWidth * ScaleFactor.scale),
		                                                                                 Screen.height));
		
		AnalyticsWrapper.SendToolUseEvent("Note");
		OnboardingManager.instance.doReactiveOnboarding("ob_favorites");
		// Both modified flags are cleared only after the save finishes, so a later back press does
		// not prompt again.
		MonoBehaviourSingleton<NotecardManager>.instance.telestraterModifiedSinceLastSave = false;
		MonoBehaviourSingleton<NotecardManager>.instance.modifiedSinceLastSave = false;
		MonoBehaviourSingleton<BannerMessageAnimator>.instance.AnimateWithMessage(Localizer.Format("view_saved"));
		noteFavoriteNameField.text = string.Empty;
	}

	/// <summary>
	/// Unloading waits for the transition to finish, so the viewer stays filled while it animates
	/// away.
	/// </summary>
	public void OnReturnHome() {
		multiSelectButton.isOn = false; //when going home, we want to deactivate multiselect if its on
		MonoBehaviourSingleton<UIAnimator>.instance.onAnimationComplete.AddListener(UnloadOnAnimationComplete);
		GUIMisc.ClearBackFunction();
	}

	/// <summary>
	/// Runs once after the home transition, then removes itself. It unloads the models and resets
	/// the side bars, the phone content box and the slideshow sizes.
	/// </summary>
	private void UnloadOnAnimationComplete() {
		Unload(true);
		ResetRightBar();
		LeftBarResizer.instance.ResetToActive();
		
		if(DeviceManager.isPhoneVersion) {
			// we only need to reset the content box to work appropriately on phones
			MonoBehaviourSingleton<UIAnimator>.instance.GetAnimation<ContentBoxAnimation>("landmarkContentBox").active = false;
		}

		// if slideshow is expanded, then reset group size to proper width
		if(MonoBehaviourSingleton<SlideshowToggleGroupManager>.instance.ExpandedView) {
			MonoBehaviourSingleton<SlideshowToggleGroupManager>.instance.CorrectViewSizeForExpandedView();
		}

		MonoBehaviourSingleton<UIAnimator>.instance.onAnimationComplete.RemoveListener(UnloadOnAnimationComplete);
	}

	/// <summary>
	/// Runs only when the main button container is hidden. It shows the container, sets every
	/// button fully opaque with its animation forward, and hides the tools back button's parent.
	/// </summary>
	public void ResetRightBar() {
		// if main buttons are hidden, show them again
		if(!mainButtons[0].transform.parent.gameObject.activeSelf) {
			mainButtons[0].transform.parent.gameObject.SetActive(true);
			foreach(var cg in mainButtons) {
				cg.alpha = 1;
			}
			foreach(var item in mainButtonsAnims) {
				item.reverse = false;
			}
			toolsMenuBackBtn.transform.parent.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Clears everything Init, AddLink, SetupMovieData and the slideshow setup filled in. Models
	/// are unloaded only when unloadModels is true.
	/// </summary>
	public void Unload(bool unloadModels) {
		MonoBehaviourSingleton<SelectionFunctions>.instance.DeselectAll();
		foreach(Transform child in linkBox.transform) {
			Destroy(child.gameObject);
		}
		// Setting the description also scrolls the region back to the top.
		assetDescription = string.Empty;
		m_ImageView.sprite = null;
		m_ImageView.Clear();

		if(slideshowToggleList.Count > 0) {
			foreach(var item in slideshowToggleList){
				Destroy(item.gameObject); // use destroy instead of group = null, destroying game objects with a group set to something throws ugly errors
			}
			slideshowToggleList.Clear();
		}
		imageLabelsToggle.gameObject.SetActive(false);

		SlideshowViewerUI.SetActive(false);

		imageView.GetComponent<ToggleBase>().isOn = false;

		movieScreenSprite = null;
		movieScreen.onClick.RemoveAllListeners();

		if(unloadModels) {
			MonoBehaviourSingleton<SystemLoader>.instance.Unload();
		}
	}
}
