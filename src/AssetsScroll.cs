/*
 * Drives a virtualised, vertically scrolling list of topic rows built on LargeListScrollRect. Row
 * data comes either from DataLoader's topic list for the current ordering or from search results,
 * and every index-based member reads the same one of the two lists. As rows are added at the top
 * or bottom, or the list jumps to an index, currSystem and currSection are kept in step with the
 * position, and the system toggle bar and sections bar follow. Switching between course, quiz,
 * favorites and search first passes through ResetElementsStart, which decides whether a rebuild is
 * needed, then through ResetElementsBody, which sets currOrdering and rebinds every pooled row.
 * Scroll padding is built from row heights: childParams.height for items and the measured title
 * height for headers, which is why Refresh recomputes it after width, language or height changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AssetsScroll : LargeListScrollRect
{
	// Public vars

	protected override int valuesCount
	{
		get
		{
			// Searching reads searchResults, otherwise the topics for currOrdering;
			// ShouldIndexBeHeader, SetElement and GetHeaderSize make the same choice, so all of
			// them must switch together.
			return searchIsOn ? searchResults.Count : Singleton<DataLoader>.instance.GetTopics(currOrdering).Count;
		}
	}

	/// <summary>
	/// Row height for the normal layout; OnToggleSplit writes either this or altElemHeight into the
	/// shared AssetScrollParameters height.
	/// </summary>
	public const int elemHeight = 135;

	public const int altElemHeight = 106;

	private bool ignoreCategories
	{
		get
		{
			// Search results and favorites have no system or section boundaries, so the scroll
			// tracking in AddObjectToBottom and AddObjectToTop skips them.
			return searchIsOn || currOrdering == DataLoader.Orderings.Favorite;
		}
	}

	// Serialized vars
	
	[SerializeField] protected ToggleBase favoriteEditButton;
	/// <summary>
	/// Instantiated by GetCorrectChild only when headerContainer has no spare header to reuse.
	/// </summary>
	[SerializeField] protected GameObject headerPrefab;
	[SerializeField] private ScrollRect systemsToggleScroll;
	[SerializeField] private ToggleGroupOverride systemsToggleGroup;
	[SerializeField] private ToggleBase searchToggle;
	[SerializeField] private InputField searchField;
	[SerializeField] private Button searchClearBtn;
	/// <summary>
	/// Its height is the item row height used by GetBufferOffset and OnJump.
	/// </summary>
	[SerializeField] private AssetScrollParameters childParams;
	[SerializeField] private ToggleBase unitsToggle;
	[SerializeField] private ToggleBase quizToggle;
	[SerializeField] private GameObject noSearchResultsObject;
	[SerializeField] private GameObject topGradient;
	[SerializeField] private GameObject bottomGradient;

	// Private vars

	private List<AssetList.AssetListObject> searchResults = new List<AssetList.AssetListObject>();
	/// <summary>
	/// Picks the DataLoader topic list and the system and section start indices; ClearSearchAndExit
	/// sets it to None so the next ordering reset never counts as "same ordering".
	/// </summary>
	private DataLoader.Orderings currOrdering;

	/// <summary>
	/// Passed to each row's ResetWithContent; cleared before jumps and rebuilds, and set back to
	/// true by ResetElementsBody and SimpleRefresh.
	/// </summary>
	private bool asyncActive = true;
	private bool searchIsOn;
	/// <summary>
	/// Set when search is turned off and consumed once by CheckResetSystemToggle; while it is set,
	/// Search skips fetching and rebuilding.
	/// </summary>
	private bool searchWasOn;

	/// <summary>
	/// Index of the current system and section, moved one step at a time as the list scrolls or
	/// jumps.
	/// </summary>
	private int currSystem;
	private int currSection;
	/// <summary>
	/// Restored by ClearSearchAndExit when search is left.
	/// </summary>
	private ToggleBase lastActiveToggle;

	/// <summary>
	/// Parent height recorded in Awake; SetScrollContentPosition shrinks from it by
	/// favoritesContentScrollPadding and later restores it.
	/// </summary>
	private float originalContentScrollHeight;
	private float favoritesContentScrollPadding;

	private bool switchingToQuizzes;
	
	/// <summary>
	/// Measures header title heights with headerSettings, whose width is captured when the first
	/// header is created and updated in Refresh.
	/// </summary>
	private TextGenerator headerTextGenerator;
	
	private TextGenerationSettings headerSettings;

	protected override void Awake()
	{	
		base.Awake();
		headerTextGenerator = new TextGenerator();

		// The search index and favorites are loaded, and old stored views and notecards converted,
		// before the first ResetElements below builds rows.
		Singleton<IndexAndSearchFunctions>.instance.Load(false);
		Singleton<FavoritesManager>.instance.LoadFromDisk();

		// migrateConversion using new solution
		Singleton<FavoritesManager>.instance.ConvertAllOldViewsAndNotecards();

		for (int i = 0; i < systemsToggleScroll.content.childCount; i++)
		{
			// Copies the loop variable so each listener captures its own index, because a closure
			// over i would see its final value.
			int j = i;

			// When a system toggle turns on, it logs analytics and jumps the list to that system.
			// It then rebuilds the sections bar if neither checklist nor quiz state is active, or
			// scrolls the checklist to the top if the checklist is open.
			GetSystemToggle(i).onValueChanged.AddListener(delegate(bool isSelected)
			{
				if (isSelected)
				{
					AnalyticsWrapper.SendEvent("Menu Screen Buttons", "Unit",
						GetSystemToggle(j).GetComponentInChildren<TextAdjustLocalized>().text, -1);

					ScrollContentToSystem(j);

					// make sure checklist id not open
					if (!MonoBehaviourSingleton<HomeScreenAnimator>.instance.currCheckState &&
					    !MonoBehaviourSingleton<HomeScreenAnimator>.instance.currQuizState)
					{
						MonoBehaviourSingleton<SectionsPopulator>.instance.Clear();
						MonoBehaviourSingleton<SectionsPopulator>.instance.PopulateWithSections(GetSystemToggle(j).gameObject, j, ScrollContentToSection);
						MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransition("sectionsBar", true);
					}
					else if (MonoBehaviourSingleton<HomeScreenAnimator>.instance.currCheckState)
					{
						MonoBehaviourSingleton<ChecklistContent>.instance.ScrollToTop();
					}
				}
			});
		}

		// A static hook, so any AssetsScrollElement can trigger a full rebuild; the AssetsScroll
		// that ran Awake last is the one that owns it.
		AssetsScrollElement.refresh = delegate()
		{
			ResetElements(true);
		};

		ResetElements(true);
		
		// Recorded once, while no favorites inset has been applied yet.
		originalContentScrollHeight = (transform.parent as RectTransform).sizeDelta.y;
		
		// Vertical inset in layout units that makes room for the favorites edit button.
		favoritesContentScrollPadding = 50;	
	}

	protected override void Start()
	{
		base.Start();
		Refresh();

		// the last toggle the user saw
		lastActiveToggle = systemsToggleGroup.ActiveToggles().First();
	}

	public bool ShouldResetSearch()
	{
		return searchIsOn;
	}

	/*
	 * Jump-to-current-query-location stuff
	 */

	public void StartJumpToQueryLocationCoroutine()
	{
	}

	/*
	 * Localization
	 */

	private void OnLanguageChange()
	{
		// update systems toggle
		for (int i = 0; i < systemsToggleScroll.content.childCount; i++)
		{
			// Each label is the system's number string followed by its header name; the order of
			// the toggle children must match DataLoader's system order.
			systemsToggleScroll.content.GetChild(i).GetComponentInChildren<Text>().text = Singleton<DataLoader>.instance.GetNumberStringForSystem(i) + Singleton<DataLoader>.instance.GetSystemHeader(i).name;
		}

		// load new documents
		Singleton<IndexAndSearchFunctions>.instance.Load(true);

		// reset current - refresh all
		if (this.gameObject.activeInHierarchy)
			ResetTextSize();
		
		// The current query is rerun against the reloaded index; otherwise Refresh recomputes
		// padding, because header heights depend on the new text.
		if (searchIsOn)
			Search(searchField.text);
		else
			Refresh();
	}

	/*
	 * Setup and destroy
	 */

	protected override void OnEnable()
	{
		base.OnEnable();
		
		ToggleBase[] toggles = systemsToggleScroll.GetComponentsInChildren<ToggleBase>();
		// Only the first toggle is checked: if it is not interactable, the selector was disabled,
		// so the disabled fade is applied again to every toggle. Requires at least one toggle.
		if (!toggles[0].interactable)
		{
			foreach (ToggleBase tb in systemsToggleScroll.GetComponentsInChildren<ToggleBase>())
			{
				SetSystemSelectorFade(false, tb);
			}
		}

		// Subscribed only while enabled; OnDisable removes the listener.
		Localizer.AddListenerAfter(OnLanguageChange);
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		Localizer.RemoveListenerAfter(OnLanguageChange);

	}
	
	/// <summary>
	/// After base adds a row at the bottom, tracking advances currSystem once it reaches the next
	/// system's start, and advances currSection as many times as needed. Skipped during jumps,
	/// which set both values themselves.
	/// </summary>
	protected override float AddObjectToBottom(RectTransform child, LargeListScrollRectElement textElement)
	{
		float distanceAdded = base.AddObjectToBottom(child, textElement);

		// Moar challenges - Check if we should set the current system to the next system
		if (!isJumping && !ignoreCategories && currSystem != Singleton<DataLoader>.instance.systemCount - 1 && currIndex == Singleton<DataLoader>.instance.GetSystem(currOrdering, currSystem + 1) - 1)
		{
			// Example: if system 2 starts at index 40, then when currIndex reaches 39 with
			// currSystem 1, currSystem becomes 2 and its toggle is selected.
			SetSystem(++currSystem);
		}

		if ((!isJumping && !ignoreCategories))
		{
			// A loop rather than an if, so several short sections passed in one step all advance.
			while (currSection < Singleton<DataLoader>.instance.sectionCount - 1 && currIndex >= Singleton<DataLoader>.instance.GetSection(currOrdering, currSection + 1) - 1)
			{
				SetSection(++currSection);
			}
		}

		return distanceAdded;
	}

	/// <summary>
	/// The mirror of AddObjectToBottom, but the checks run before the base call, using currIndex as
	/// it stands before the row is added. Example: system 2 starts at 40, so at currIndex 39
	/// currSystem drops from 2 to 1.
	/// </summary>
	protected override float AddObjectToTop(RectTransform child, LargeListScrollRectElement textElement)
	{
		// Moar challenges - Check if we should set the current system to the last system
		if (!isJumping && !ignoreCategories && currSystem != 0 && currIndex == Singleton<DataLoader>.instance.GetSystem(currOrdering, currSystem) - 1)
		{
			SetSystem(--currSystem);
		}

		if ((!isJumping && !ignoreCategories))
		{
			while (currSection > 0 && currIndex <= Singleton<DataLoader>.instance.GetSection(currOrdering, currSection) - 1)
			{
				SetSection(--currSection);
			}
		}

		return base.AddObjectToTop(child, textElement);
	}

	/// <summary>
	/// Swaps a pooled row between kinds. With isHeader true, currChild is parked in headerContainer
	/// and the first child of extraChildContainer is returned. Otherwise currChild is parked in
	/// extraChildContainer and a header is returned from headerContainer, or a new one is
	/// instantiated when that container is empty.
	/// </summary>
	protected override RectTransform GetCorrectChild(bool isHeader, RectTransform currChild)
	{
		if (isHeader)
		{
			currChild.SetParent(headerContainer, false);
			return extraChildContainer.GetChild(0) as RectTransform;
		}
		else
		{
			currChild.SetParent(extraChildContainer, false);
			
			if (headerContainer.childCount == 0)
			{
				RectTransform newHeader = GameObject.Instantiate(headerPrefab).transform as RectTransform;
				// The first header created captures the text settings at the first row's width
				// with unbounded height; GetHeaderSize relies on them.
				headerSettings = newHeader.GetComponentInChildren<Text>().GetGenerationSettings(new Vector2((transform.GetChild(0) as RectTransform).rect.width, float.PositiveInfinity));
				return newHeader;
			}
			return headerContainer.GetChild(0) as RectTransform;
		}
	}

	protected override float GetBufferOffset()
	{
		// Counts every buffered row above the top as an item. Example: 2 rows above the top at
		// height 135 give 270.
		return m_ElementsAboveTop * childParams.height;
	}

	protected override bool ShouldIndexBeHeader(int index)
	{
		// Out-of-range indices count as items, so OnJump can probe one past the end, for example
		// at currIndex == valuesCount, without throwing.
		if (index < 0 || index >= valuesCount)
			return false;
		return ((searchIsOn) ? searchResults[index] : Singleton<DataLoader>.instance.GetTopics(currOrdering)[index]) is AssetList.Header;
	}

	protected override void SetElement(LargeListScrollRectElement textElement, int index, bool justText)
	{
		textElement.ResetWithContent((searchIsOn ? searchResults : Singleton<DataLoader>.instance.GetTopics(currOrdering))[index], justText, asyncActive);
	}

	public override void SimpleRefresh()
	{
		base.SimpleRefresh();
		asyncActive = true;
	}

	protected override void SimpleRefreshElement(int i, RectTransform child, out LargeListScrollRectElement textObj)
	{
		// For favorites, each row passes through SetCorrectChildAtIndex at absolute index i +
		// currIndex, which can swap it between item and header; other orderings use the base
		// behaviour.
		if (currOrdering == DataLoader.Orderings.Favorite)
		{
			SetCorrectChildAtIndex(i, i + currIndex, ref child, out textObj);
		}
		else
		{
			base.SimpleRefreshElement(i, child, out textObj);
		}
	}

	/*
	 * Reset elements
	 */
	
	public void ResetElementsWithCourseInstant()
	{
		// Rebuilds the Course list right away, with no animation and no fade-in.
		ResetElementsWithOrdering(true, true, DataLoader.Orderings.Course, true);

	}

	/// <summary>
	/// Closes the sections bar if it is populated, and closes the split-screen section bar only
	/// when coming from another ordering.
	/// </summary>
	public void ResetElementsWithCourse(bool shouldReset)
	{
		if (shouldReset)
		{
			if (MonoBehaviourSingleton<SectionsPopulator>.instance.isPopulated)
			{
				MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransition("sectionsBar", false);
			}

			if (currOrdering != DataLoader.Orderings.Course)
				SplitScreenManager.CloseSectionBar();
		}
		
		ResetElementsWithOrdering(shouldReset, true, DataLoader.Orderings.Course);
	}

	public void ResetElementsWithQuiz(bool shouldReset)
	{
		if (shouldReset)
		{
			if (MonoBehaviourSingleton<SectionsPopulator>.instance.isPopulated)
			{
				MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransition("sectionsBar", false);
			}
		}

		
	
		// Checks for a matching ordering, so tapping Quiz while already in Quiz only fades the
		// list in.
		ResetElementsWithOrdering(shouldReset, true, DataLoader.Orderings.Quiz);
	}

	/// <summary>
	/// With edit on, the parent moves down by the padding and shrinks by the same amount. Example:
	/// height 1000 and padding 50 give anchored y -50 and height 950. With edit off, y 0 and the
	/// recorded height are restored.
	/// </summary>
	private void SetScrollContentPosition(bool editOn) {
		RectTransform contentRectTransform = transform.parent as RectTransform;
		Debug.Log("Setting inset of " + contentRectTransform.name + "; " + contentRectTransform.position);

		if (editOn) {
			contentRectTransform.anchoredPosition = new Vector2(contentRectTransform.anchoredPosition.x, -favoritesContentScrollPadding);
			contentRectTransform.sizeDelta = new Vector2(contentRectTransform.sizeDelta.x, originalContentScrollHeight - favoritesContentScrollPadding);
		}
		else {
			contentRectTransform.anchoredPosition = new Vector2(contentRectTransform.anchoredPosition.x, 0);
			contentRectTransform.sizeDelta = new Vector2(contentRectTransform.sizeDelta.x, originalContentScrollHeight);
		}

		Debug.Log(contentRectTransform.position);

	}

	/// <summary>
	/// With shouldReset false (leaving favorites), edit mode is switched off, the system selector
	/// re-enabled and the current system toggle reselected. With shouldReset true, the selector is
	/// disabled, the section bar closed and favorites loaded; the list is rebuilt in the load
	/// callback.
	/// </summary>
	public void ResetElementsWithFavorite(bool shouldReset)
	{
		if (!shouldReset && AssetsScrollElement.editModeEnabled)
		{
			favoriteEditButton.isOn = false;
		}

		ToggleSystemSelector(!shouldReset);

		// make sure sections bar is closed
		if (shouldReset)
		{
			SplitScreenManager.CloseSectionBar();
		}
		
		if (!shouldReset)
			GetSystemToggle(currSystem).SetNoCallback(true);

		// Stops here whenever ResetElementsStart reports nothing to rebuild; with shouldReset
		// false that is every time.
		if (ResetElementsStart(shouldReset, true, true, DataLoader.Orderings.Favorite)) return;
		
		MonoBehaviourSingleton<HomeScreenAnimator>.instance.AnimateBetweenAssetLists(Singleton<FavoritesManager>.instance.Load(delegate
		{
			ResetElementsBody(DataLoader.Orderings.Favorite);

			// In a one-third split screen, neither the edit button nor the inset is shown.
			if (ScreenAspectManager.IsSplitScreenThird()) return;
			favoriteEditButton.gameObject.SetActive(true);
			SetScrollContentPosition(true);
		}));
	}

	/// <summary>
	/// After a course or quiz rebuild, jumps without rollback to the start of currSection, hides
	/// the edit button and removes the inset.
	/// </summary>
	private void ResetElementsNotFavorite()
	{
		asyncActive = false;
		JumpToIndex(Singleton<DataLoader>.instance.GetSection(currOrdering, currSection), false);
		favoriteEditButton.gameObject.SetActive(false);
		SetScrollContentPosition(false);
	}

	/// <summary>
	/// A null ordering means search results: the list is rebuilt at once, currOrdering is kept and
	/// rows use the Course layout. A non-null ordering is rebuilt either at once (forceInstant) or
	/// inside the animator coroutine.
	/// </summary>
	protected void ResetElementsWithOrdering(bool shouldReset, bool checkIsSame, DataLoader.Orderings? ordering, bool forceInstant = false)
	{
		// forceInstant also suppresses the fade-in that a skipped reset would otherwise play.
		if (ResetElementsStart(shouldReset, checkIsSame, !forceInstant, ordering)) return;

		if (ordering == null)
		{
			ResetElementsBody(ordering);
			favoriteEditButton.gameObject.SetActive(false);
			SetScrollContentPosition(false);
		}
		else
		{
			if (forceInstant)
			{
				ResetElementsBody(ordering);
				ResetElementsNotFavorite();
			}
			else
			{
				MonoBehaviourSingleton<HomeScreenAnimator>.instance.AnimateBetweenAssetLists(
					ResetElementsBodyCoroutine(ordering, ResetElementsNotFavorite));
			}
		}
	}

	public void ResetSystemToggle(bool shouldReset)
	{
		CheckResetSystemToggle(shouldReset);
	}

	/// <summary>
	/// Runs once after search is left: it reselects the current system toggle without callbacks and
	/// returns true, which makes ResetElementsStart rebuild even for the same ordering.
	/// </summary>
	private bool CheckResetSystemToggle(bool shouldReset)
	{
		if (searchWasOn && shouldReset)
		{
			searchWasOn = false;
			GetSystemToggle(currSystem).SetNoCallback(true);
			return true;
		} 

		return false;
	}
	
	private bool ResetElementsStart(bool shouldReset, bool checkIsSame, bool fadeAssetListIn, DataLoader.Orderings? ordering)
	{
		bool doesOrderingMatch = checkIsSame && currOrdering == ordering;
		
		// Returns true (skip) when no post-search reset is pending and either shouldReset is false
		// or checkIsSame finds the same ordering. With checkIsSame false, as in search, a reset
		// always goes ahead.
		if (!CheckResetSystemToggle(shouldReset) && (!shouldReset || doesOrderingMatch))
		{
			if (shouldReset && fadeAssetListIn)
			{
				MonoBehaviourSingleton<HomeScreenAnimator>.instance.AnimateAssetListIn();			
			}
			return true;
		}

		return false;
	}

	private IEnumerator ResetElementsBodyCoroutine(DataLoader.Orderings? ordering, Action OnComplete)
	{
		// Waits one frame before rebuilding, then runs OnComplete if one was given.
		yield return null;
		ResetElementsBody(ordering);
		if (OnComplete != null) OnComplete();
	}

	/// <summary>
	/// Clears the base list, moves the content to the top and rebinds each child to indices 0, 1, 2
	/// and so on of the now-current list, with asynchronous loading off for the duration.
	/// </summary>
	private void ResetElementsBody(DataLoader.Orderings? ordering)
	{
		asyncActive = false;

		ResetElements(false);

		(transform as RectTransform).anchoredPosition = Vector2.zero;

		if (ordering != null)
		{
			currOrdering = ordering.Value;
		}

		for (int i = 0; i < transform.childCount; i++)
		{
			RectTransform child = transform.GetChild(i) as RectTransform;
			AssetsScrollElement textElement = GetCorrectChild<AssetsScrollElement>(false, ref child);
			child.SetSiblingIndex(i);
			if (ordering == null)
			{
				// Search results have no ordering of their own, so their rows take the Course
				// layout.
				textElement.ResetForContentType(DataLoader.Orderings.Course);
			}
			else
			{
				textElement.ResetForContentType(ordering.Value);
			}
			
			LargeListScrollRectElement ignoreThis;
			SetCorrectChildAtIndex(i, i, ref child, out ignoreThis);
			SetElementCorrected(ignoreThis, i, false);
		}


		asyncActive = true;
		switchingToQuizzes = false;
	}

	private RectTransform GetSystemToggleRect(int index)
	{
		return systemsToggleScroll.content.GetChild(index) as RectTransform;
	}

	private ToggleBase GetSystemToggle(int index)
	{
		return systemsToggleScroll.content.GetChild(index).GetComponent<ToggleBase>();
	}

	/// <summary>
	/// Selects the toggle without firing its listener, which would otherwise jump the list again,
	/// then scrolls the toggle bar just enough to show the toggle.
	/// </summary>
	private void SetSystem(int index)
	{
		GetSystemToggle(index).SetNoCallback(true);
		// Set system for units toggle

		RectTransform sysRect = GetSystemToggleRect(index);

		// Example: a toggle at y -200 with the content at 300 moves the content to 200, so the
		// toggle's top edge is visible.
		if (-sysRect.anchoredPosition.y < systemsToggleScroll.content.anchoredPosition.y)
		{
			systemsToggleScroll.content.anchoredPosition = new Vector2(systemsToggleScroll.content.anchoredPosition.x,
				-sysRect.anchoredPosition.y);
		}
		
		// Example: with the toggle top at 200, height 80, content at 100 and a view height of 150,
		// the bottom edge 280 is past 250, so the content moves to 280 - 150 = 130.
		if (-sysRect.anchoredPosition.y + sysRect.rect.height >
		    systemsToggleScroll.content.anchoredPosition.y + (systemsToggleScroll.transform as RectTransform).rect.height)
		{
			systemsToggleScroll.content.anchoredPosition = new Vector2(systemsToggleScroll.content.anchoredPosition.x,
				(-sysRect.anchoredPosition.y + sysRect.rect.height) - (systemsToggleScroll.transform as RectTransform).rect.height);
		}
	}

	private void SetSection(int index)
	{
		if (MonoBehaviourSingleton<SectionsPopulator>.instance.isPopulated)
		{
			// A false result from SectionsPopulator.SetSection closes the sections bar.
			if (!MonoBehaviourSingleton<SectionsPopulator>.instance.SetSection(index))
			{
				MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransition("sectionsBar", false);
			}
		}
	}

	public void ScrollContentToSystem(int sysIndex)
	{
		asyncActive = false;
		JumpToIndex(Singleton<DataLoader>.instance.GetSystem(currOrdering, sysIndex), true);

		currSystem = sysIndex;
		// The section index is reset to that system's first section through GetSectionMap.
		currSection = Singleton<DataLoader>.instance.GetSectionMap(sysIndex);
	}

	public void ScrollContentToSection(int secIndex)
	{
		asyncActive = false;
		JumpToIndex(Singleton<DataLoader>.instance.GetSection(currOrdering, secIndex), true);
		currSection = secIndex;
	}

	/// <summary>
	/// An optional Refresh followed by one fixed-update wait comes first. Then currSystem and
	/// currSection are walked one step at a time toward the target, so the bars update, before the
	/// jump. Example: with systems starting at 0, 40 and 90 and currSystem 0, index 95 steps
	/// through 1 to 2.
	/// </summary>
	public IEnumerator JumpToIndexAndUpdate(int index, bool refresh)
	{
		asyncActive = false;
		scroll.velocity = Vector2.zero;

		if (refresh)
		{
			Refresh();
			yield return new WaitForFixedUpdate();
			asyncActive = false;
		}

		if (index > currIndex)
		{
			while (currSystem != Singleton<DataLoader>.instance.systemCount - 1 && index >= Singleton<DataLoader>.instance.GetSystem(currOrdering, currSystem + 1))
			{
				SetSystem(currSystem = currSystem + 1);
			}

			while (currSection != Singleton<DataLoader>.instance.sectionCount - 1 && index >= Singleton<DataLoader>.instance.GetSection(currOrdering, currSection + 1))
			{
				SetSection(currSection = currSection + 1);
			}
		}
		else if (index < currIndex)
		{
			while (currSystem != 0 && index < Singleton<DataLoader>.instance.GetSystem(currOrdering, currSystem))
			{
				SetSystem(currSystem = currSystem - 1);
			}

			while (currSection != 0 && index < Singleton<DataLoader>.instance.GetSection(currOrdering, currSection))
			{
				SetSection(currSection = currSection - 1);
			}
		}

		JumpToIndex(index);
	}

	protected override void JumpToIndex(int index, bool rollback = true)
	{
		scroll.velocity = Vector2.zero;

		if (rollback)
			RollBackToCurrentTop();

		// The upper bound is valuesCount itself, not valuesCount - 1.
		index = Mathf.Clamp(index, 0, valuesCount);
		
		if (currIndex != index)
		{
			isJumping = true;

			paddingDelta = 0;

			float distance = 0;
			
			// Forward steps measure before incrementing and backward steps after decrementing, so
			// in both directions each step measures the same row pair.
			while (currIndex < index)
			{
				OnJump(1, ref distance, ref paddingDelta);
				currIndex++;
			}
			while (currIndex > index)
			{
				currIndex--;
				OnJump(-1, ref distance, ref paddingDelta);
			}
			
			// distance collects the rows leaving the buffer above, and paddingDelta, reset just
			// above, collects the rows at the jumped-over indices.
			currPadding += distance;
			
			// Every pooled child is rebound to its new absolute index, after which the layout is
			// rebuilt.
			for (int i = 0; i < transform.childCount; i++)
			{
				RectTransform child = transform.GetChild(i) as RectTransform;
				SetCorrectChildAtIndex(i, i + currIndex, ref child, out LargeListScrollRectElement ignoreThis);
				SetElementCorrected(ignoreThis, i + currIndex, false);
			}

			LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
		}
	}

	/// <summary>
	/// pad grows by the height of the row m_ElementsAboveTop above currIndex, and padDelt by the
	/// row at currIndex, each signed by delta. Example: delta 1, an item of height 135 and spacing
	/// 10 add 145 to each.
	/// </summary>
	private void OnJump(int delta, ref float pad, ref float padDelt)
	{
		// Below m_ElementsAboveTop there is no row above the buffer, so the item height is used.
		if (currIndex >= m_ElementsAboveTop && ShouldIndexBeHeader(currIndex - m_ElementsAboveTop))
			pad += delta * (GetHeaderSize(currIndex - m_ElementsAboveTop) + m_Spacing);
		else
			pad += delta * (childParams.height + m_Spacing);

		if (ShouldIndexBeHeader(currIndex))
			padDelt += delta * (GetHeaderSize(currIndex) + m_Spacing);
		else
			padDelt += delta * (childParams.height + m_Spacing);
	}

	/// <summary>
	/// Padding is rebuilt from scratch by replaying OnJump from index 0 up to the current index.
	/// Example: currIndex 3, only items, height 135, spacing 10 and 2 rows above the top give
	/// currPadding -270 + 435 = 165.
	/// </summary>
	public override void Refresh()
	{	
		asyncActive = false;
		
		isJumping = true;
		
		int newIndex = currIndex;
		paddingDelta = 0;
		currPadding = -(GetBufferOffset());
		// Header heights are measured at the first row's current width, so a width change alters
		// the padding.
		headerSettings.generationExtents = new Vector2((transform.GetChild(0) as RectTransform).rect.width, float.PositiveInfinity);
		
		currIndex = 0;
		while (currIndex < newIndex)
		{
			OnJump(1, ref currPadding, ref paddingDelta);
			currIndex++;
		}

		// The content's current scroll offset is subtracted from the recomputed delta.
		paddingDelta -= (transform as RectTransform).anchoredPosition.y;

		LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);

		foreach (RectTransform header in headerContainer)
		{
			header.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (transform.GetChild(0) as RectTransform).rect.width);
		}
	}

	private float GetHeaderSize(int index)
	{
		// Header height is the wrapped title height at headerSettings' width plus a constant 39,
		// so it changes with both width and language.
		return headerTextGenerator.GetPreferredHeight(((searchIsOn) ? searchResults : Singleton<DataLoader>.instance.GetTopics(currOrdering))[index].name, headerSettings) + 39;
	}

	public void OnScreenResize(float oldWidth)
	{
		// A negative oldWidth skips the refresh, which otherwise runs at the end of the frame.
		if (oldWidth >= 0 && gameObject.activeInHierarchy)
			StartCoroutine(RefreshAtEndOfFrame());

		// if devices is moving from or to a third, fix the size of the scrollRect
		bool isThirdScreen;
		// Only in favorites, when moving to or from a one-third screen: edit mode is left, and the
		// edit button and inset are shown only outside the third.
		if (ScreenAspectManager.IsToFromThird(oldWidth, out isThirdScreen) && currOrdering == DataLoader.Orderings.Favorite)
		{
			if (AssetsScrollElement.editModeEnabled)
			{
				favoriteEditButton.isOn = false;
			}
			favoriteEditButton.gameObject.SetActive(!isThirdScreen);
			SetScrollContentPosition(!isThirdScreen);
		} 

		if (gameObject.activeInHierarchy)
			ResetTextSize();
	}

	private IEnumerator RefreshAtEndOfFrame()
	{
		yield return new WaitForEndOfFrame();
		Refresh();
	}

	public void ToggleSearch(bool isOn) {
		ToggleSearch(isOn, true);
	}

	public void ToggleSearch(bool isOn, bool searchNow)
	{
		// Acts only when the state changes. Turning search off clears the query and results and
		// sets searchWasOn, so the next ordering reset reselects the system toggle.
		if (isOn ^ searchIsOn) {
			// don't try to move toggles
			searchIsOn = isOn;
        
			ToggleSystemSelector(!isOn);

			// make sure sections bar is closed
			if (isOn && MonoBehaviourSingleton<SectionsPopulator>.instance.isPopulated)
			{
				MonoBehaviourSingleton<UIAnimator>.instance.AnimateTransition("sectionsBar", false);
			}

			searchClearBtn.gameObject.SetActive(isOn);
        
			if (isOn)
			{
				if (searchNow)
				{
					searchField.ActivateInputField();
					Search(searchField.text);
				} else
				{
					ResetElementsWithOrdering(true, false, null);
				}
			}
			else
			{
				Singleton<IndexAndSearchFunctions>.instance.currentSearchQuery = "";
				
				searchIsOn = false;
				searchWasOn = true;

				searchField.text = "";

				// A reference check: the list is emptied only if it is not DataLoader's own Course
				// topic list.
				if (searchResults != Singleton<DataLoader>.instance.GetTopics(DataLoader.Orderings.Course))
				{
					searchResults.Clear();
				}
			}
       	}
	}

	/// <summary>
	/// On disallows switching every toggle off; off turns them all off. Either way interactability
	/// and fade are set on every toggle.
	/// </summary>
	public void ToggleSystemSelector(bool isOn) {
		if (isOn) {
			systemsToggleScroll.GetComponentInChildren<ToggleGroupOverride>().allowSwitchOff = false;
		} else {
			systemsToggleScroll.GetComponentInChildren<ToggleGroupOverride>().SetAllTogglesOff();
		}

		ToggleBase[] allToggles = systemsToggleScroll.GetComponentsInChildren<ToggleBase>();
		foreach (ToggleBase tb in allToggles) {
			tb.interactable = isOn;
			SetSystemSelectorFade(isOn, tb);
		}
	}

	/// <summary>
	/// Only for ColorTint toggles: every child graphic except the target graphic fades to white or
	/// to the disabled colour times the multiplier, ignoring time scale and including alpha.
	/// </summary>
	public void SetSystemSelectorFade(bool isOn, ToggleBase t) {
		if (t.transition == Selectable.Transition.ColorTint) {
			Graphic[] allGraphics = t.GetComponentsInChildren<Graphic>();
			foreach (Graphic ta in allGraphics) {
				if (ta != t.targetGraphic) {
					ta.CrossFadeColor(isOn ? Color.white : t.colors.disabledColor * t.colors.colorMultiplier,
						t.colors.fadeDuration, true, true);
				}
			}
		}
	}

	public void SeachOnEndEdit(string query)
	{
		// An empty query does nothing; otherwise the section bar closes, and the search runs only
		// while the search toggle is off.
		if (query != "")
		{
			SplitScreenManager.CloseSectionBar();
			
			if (!searchToggle.isOn)
				Search(query);
		}
	}

	/// <summary>
	/// Unless searchWasOn is set, the search toggle is turned on silently, search mode is entered,
	/// results are fetched (null becomes an empty list) and rows are rebuilt. The no-results object
	/// is then set from the result count either way.
	/// </summary>
	public void Search(string query)
	{
		if (!searchWasOn)
		{
			searchToggle.SetNoCallback(true);
			ToggleSearch(true, false);
			// perform search and reset elements
			if ((searchResults = Singleton<IndexAndSearchFunctions>.instance.Search(query)) == null)
				searchResults = new List<AssetList.AssetListObject>();
			
			ResetElementsWithOrdering(true, false, null);
		}
		
		if (searchResults.Count == 0)
		{
			noSearchResultsObject.SetActive(true);
		}
		else
		{
			noSearchResultsObject.SetActive(false);
		}
	}

	public void ClearSearchAndExitIfTrue(bool state)
	{
		if (state)
		{
			ClearSearchAndExit();
		}
	}

	public void ClearSearchAndExit()
	{
		Debug.Log("CLEARSEARCHANDEXIT");
		Debug.Log("currOrdering: " + currOrdering);
		// Makes the next ResetElementsWith call see a different ordering and rebuild; setting
		// lastActiveToggle on runs its listeners.
		currOrdering = DataLoader.Orderings.None;
		
		searchField.text = "";

		lastActiveToggle.isOn = true;
		UpdateSearchInteractable();
		ToggleNoSearchResultsObject(false);
	}

	public void UpdateSearchInteractable()
	{
		// Search stays usable when no top toggle is active or when the active one is named Units
		// or SearchButton; any other active toggle disables it and hides the no-results message.
		if ((systemsToggleGroup.ActiveToggles().FirstOrDefault()) == null)
		{
			searchField.interactable = true;
			searchToggle.interactable = true;
			searchField.placeholder.color = new Color(0.615f, 0.043f, 0.23f, 0.5f);
		}
		else if (systemsToggleGroup.ActiveToggles().First().name != "Units" && systemsToggleGroup.ActiveToggles().First().name != "SearchButton")
		{
			searchField.interactable = false;
			searchToggle.interactable = false;
			searchField.placeholder.color = new Color(0.430f, 0.110f, 0.220f, 1.000f);
			ToggleNoSearchResultsObject(false);
		}
		else
		{
			searchField.interactable = true;
			searchToggle.interactable = true;
			searchField.placeholder.color = new Color(0.615f, 0.043f, 0.23f, 0.5f);
		}
	}

	public void ToggleNoSearchResultsObject(bool isActive)
	{
		noSearchResultsObject.SetActive(isActive);
	}

	public void TrackLastToggle(bool isOn) {
		if (isOn) {
			// Records the active toggle for ClearSearchAndExit and reports a screen hit for known
			// names, plus a button event for every name.
			lastActiveToggle = systemsToggleGroup.ActiveToggles().First ();
			switch (lastActiveToggle.name) {
			case "Checklist":
				AnalyticsWrapper.SendAppScreenHit ("Checklist menu");
				break;
			case "Units":
				AnalyticsWrapper.SendAppScreenHit("Units menu");
				break;
			case "Quizzes":
				AnalyticsWrapper.SendAppScreenHit("Practice quiz menu");
				break;
			case "Favorites":
				AnalyticsWrapper.SendAppScreenHit ("Favorites menu");
				break;
			default:
				break;
			}
			AnalyticsWrapper.SendEvent("Menu Screen Buttons", "Top Bar", lastActiveToggle.name, -1);
		}
	}

	public void ForceLastToggleToUnits() {
		// Makes the next ClearSearchAndExit return to the units toggle.
		lastActiveToggle = unitsToggle;
	}

	public void ToggleFavoritesEditMode(bool isOn)
	{
		// A static flag read by the rows; the label shows "done" or "edit", and SimpleRefresh
		// redraws the visible rows.
		AssetsScrollElement.editModeEnabled = isOn;
		favoriteEditButton.GetComponentInChildren<LocalizedText>().text = isOn ? "done" : "edit";
		SimpleRefresh();
	}

	public void OnToggleSplit(bool isSplit)
	{
		// Writes the row height into the AssetScrollParameters singleton, then Refresh recomputes
		// the padding.
		SingletonParam<AssetScrollParameters>.instance.height = isSplit ? altElemHeight : elemHeight;
		Refresh();
	}
	
	public void ResetTextSize()
	{
		AssetsScrollElement tempElem;

		for (int i = 0; i < transform.childCount; i++)
		{
			tempElem = transform.GetChild(i).GetComponent<AssetsScrollElement>();
			ResetTextSize(tempElem);
		}

		// Pooled rows are reached by activating their container, which is left inactive afterwards
		// whatever its state was before.
		extraChildContainer.gameObject.SetActive(true);

		for (int i = 0; i < extraChildContainer.childCount; i++)
		{
			tempElem = extraChildContainer.GetChild(i).GetComponent<AssetsScrollElement>();
			ResetTextSize(tempElem);
		}
		
		extraChildContainer.gameObject.SetActive(false);
	}
	
	private void ResetTextSize(AssetsScrollElement currElement)
	{
		if (currElement != null)
		{
			// Best fit is on only in full screen.
			if (ScreenAspectManager.IsFullScreen() != currElement.GetText().resizeTextForBestFit) currElement.GetText().resizeTextForBestFit = ScreenAspectManager.IsFullScreen();

			//mobile always set text to 18 size; reduce it else
			if (currElement.GetText().resizeTextForBestFit && DeviceManager.isPhoneVersion && Mathf.Max(Screen.width, Screen.height) < 1200) {
				if (!String.Equals(Localizer.currentLanguage, "de")) {
					currElement.GetText().resizeTextMaxSize = 18;
				}
				else {
					currElement.GetText().resizeTextMaxSize = 14;
				}
			}
		}
	}
}
