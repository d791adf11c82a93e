/*
 * A recyclable list row binds one loadable asset entry to its label, corner icon, thumbnail and
 * quiz score, and wires its main button and delete button according to the static edit mode flag.
 * ResetForContentType must run before ResetWithContent, because the icon tint, the quiz score text
 * and the delete action are chosen from the content type it stores. Clicking in normal mode runs
 * the entry's Execute coroutine and then animates away from the home screen. In edit mode a click
 * renames notecards, and in the favorites list the delete button removes the entry. Deactivate
 * hides the row's graphics when it is pooled, and Activate shows them again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using AssetList;
using Image = UnityEngine.UI.Image;

public class AssetsScrollElement : AssetListScrollRectElement<AssetListObjectLoadable> {
    /// <summary>
    /// Shared by every row and read only while a row is being bound, so a change shows only after
    /// the rows are bound again.
    /// </summary>
    public static bool editModeEnabled;

    [SerializeField]
    protected Image thumbnail;
    [SerializeField]
    protected Image icon;
    [SerializeField]
    protected Image sideTab;
    [SerializeField]
    protected Text quizCompletionText;
    [SerializeField]
    protected Button deleteButton;

    private Button btn;
    private DataLoader.Orderings currContentType;
    /// <summary>
    /// Handle of the running async thumbnail load, kept so a reused row can stop the load it
    /// started for its previous entry.
    /// </summary>
    private Coroutine thumbnailLoad;

    /// <summary>
    /// Called after a rename, delete or favorite toggle so the owning list can rebuild; only
    /// outside code can assign it, and only this class can read it.
    /// </summary>
    public static System.Action refresh { private get; set; }

    public override float preferredHeight {
        get {
            return AssetScrollParameters.instance.height;
        }
    }
    public override float minHeight {
        get {
            return AssetScrollParameters.instance.height ;
        }
    }
    public override float flexibleHeight {
        get {
            // A negative value tells Unity's layout system to ignore this property, so the row
            // never stretches beyond the fixed height above.
            return -1;
        }
    }

    protected override void Awake() {
        base.Awake();
        // Takes the first Button found on this object or, depth first, in its children, so
        // hierarchy order decides which button acts as the row's main click target.
        btn = GetComponentInChildren<Button>();
    }

    /// <summary>
    /// A quiz row gets the quiz tab color. Any other row copies the button graphic's color so the
    /// tab blends in, and its score text is cleared.
    /// </summary>
    public void ResetForContentType(DataLoader.Orderings contentType) {
        if (contentType == DataLoader.Orderings.Quiz) {//if a quiz
            sideTab.color = AssetScrollParameters.instance.quizObjTabColor;//color the side display
        }
        else {
            sideTab.color = btn.targetGraphic.color;
            quizCompletionText.text = String.Empty;
        }

        currContentType = contentType;
    }

    /// <summary>
    /// Removes itself after running, so it closes the sections panel only once, on the first
    /// transition that finishes after the click.
    /// </summary>
    void CloseSectionsOnAnimationComplete() {
        SectionsPopulator.instance.SetInactive();
        UIAnimator.instance.onAnimationComplete.RemoveListener(CloseSectionsOnAnimationComplete);
    }

    public Text GetText() { return target; }

    /// <summary>
    /// With justText true only the label changes. A null obj changes nothing, so the row keeps its
    /// previous icon, thumbnail and listeners.
    /// </summary>
    public override void ResetWithContent(AssetListObjectLoadable obj, bool justText, bool useAsync) {
        if (target != null && obj != null) {
            target.text = obj.name;//set text
        }

        if (!justText && obj != null) {
            // A negative icon ID means there is no icon. The color is set to clear as well because
            // an Image with no sprite still draws a solid rectangle.
            if (obj.contentIconID < 0) {
                icon.sprite = null;
                icon.color = Color.clear;
            }
            else {
                icon.sprite = AssetScrollParameters.instance.cornerIcons[obj.contentIconID];//set icon
                icon.color = (currContentType == DataLoader.Orderings.Quiz) ? AssetScrollParameters.instance.iconColorQuiz : AssetScrollParameters.instance.iconColorStandard;
            }

            // Cleared first so a recycled row does not show the previous entry's thumbnail while
            // the async load is still running; the previous entry's load is stopped so it cannot
            // finish last.
            thumbnail.sprite = null;
            // Stopping the old load here keeps a slow load for the previous entry from finishing
            // after the new one and overwriting its thumbnail.
            if (thumbnailLoad != null) StopCoroutine(thumbnailLoad);
            if (useAsync) {//async load
                thumbnailLoad = StartCoroutine(obj.LoadThumbnailSprite((Sprite s) => { //set thumbnail
                    thumbnail.sprite = s;
                }));
            }
            else {//sync load
                thumbnail.sprite = obj.LoadThumbnailSprite();
            }

            // Rows are reused, so old listeners would otherwise still fire the previous entry's
            // action.
            btn.onClick.RemoveAllListeners();

            // In edit mode only notecards get a click action, the rename dialog. Every other
            // entry's button does nothing.
            if (editModeEnabled) {
                if (obj is Notecard) {
                    btn.onClick.AddListener(() => {
                        System.Action<DialogManager.DialogResult> callback = (DialogManager.DialogResult dialogResult) => {
                            string buttonPressed = dialogResult.buttonName;
                            string input = dialogResult.inputFieldText;
                            // The result carries the button's displayed label, so it is compared
                            // with the localized word rather than the raw key.
                            if (buttonPressed == Localizer.Get("ok")) {
                                // An empty name becomes the localized default and is then compared
                                // with the current name like any typed input.
                                if (input == String.Empty) {
                                    input = Localizer.Get("default_notecard_name");
                                    AnalyticsWrapper.SendEvent("Pop-ups", "Rename Notecard", "Default Notecard Name");
                                }
                               
                                // Save, re-sort and refresh happen only when the name actually
                                // changed.
                                if (input != (obj as Notecard).baseName) {
                                    (obj as Notecard).baseName = input;
                                    (obj as Notecard).Save();
                                    FavoritesManager.instance.Sort();
                                    refresh();
                                    AnalyticsWrapper.SendEvent("Pop-ups", "Rename Notecard", "Custom Notecard Name");
                                }
                                else {//no change, use default func
                                    AnalyticsWrapper.SendEvent("Pop-ups", "Rename Notecard", "No Notecard Name Change");
                                }
                            }
                            else {
                                AnalyticsWrapper.SendEvent("Pop-ups", "Rename Notecard", "Cancel");
                            }
                        };
                        // Here the builder receives keys and Localize() translates them, unlike
                        // the delete dialog below, which is built from strings that are already
                        // localized.
                        DialogManager.DialogConfiguration config = new DialogManager.DialogConfiguration.Builder("rename_notecard", "enter_new_name", new string[] { "cancel", "ok" }, callback)
                        .AddInputField((obj as Notecard).baseName, "default_notecard_name")
                        .HightlightButton()
                        .Localize()
                        .Build();
                        DialogManager.instance.ConfigureDialog(config);
                    });
                }
            }
            else {//normal mode, give functions
                btn.onClick.AddListener(() => {
                    Resources.UnloadUnusedAssets();//unload memory we're gonna garbage collect
                    // The UI transition and back-button registration run only after Execute's
                    // coroutine invokes this callback.
                    StartCoroutine(obj.Execute(()=> {
                        // When the sections panel is open, it is closed only after the transition
                        // animation completes.
                        if (SectionsPopulator.instance.isPopulated) {
                            UIAnimator.instance.onAnimationComplete.AddListener(CloseSectionsOnAnimationComplete);
                        }
                        UIAnimator.instance.AnimateTransition("home", obj.animTarget);
                        GUIMisc.RegisterBackFunction(obj.BackButtonFunctionality);
                    }));
                });
            }

            // Assumes every entry in a quiz list is a Quiz. For example, lastScore 7 and totalQs
            // 10 show "7/10" with PercentToInt's result in parentheses on the next line.
            if (currContentType == DataLoader.Orderings.Quiz) {
                quizCompletionText.text = string.Empty + (obj as Quiz).lastScore + "/" + (obj as Quiz).totalQs + "\n(" + UtilityFunctions.PercentToInt((obj as Quiz).lastScore, (obj as Quiz).totalQs) + "%)";
            }

            //overrite base onclick
            //settings bar stuff
            deleteButton.gameObject.SetActive(editModeEnabled);
            // The delete button is always cleared but gets an action only in the favorites list
            // while edit mode is on, so elsewhere it can be visible yet do nothing.
            deleteButton.onClick.RemoveAllListeners();
            if (currContentType == DataLoader.Orderings.Favorite && editModeEnabled) {//creates click for the delete button
                //overrite but only if in the right context in favorites
                deleteButton.onClick.AddListener(() => {
                    // Notecards are deleted only after the user picks the localized yes. Any other
                    // entry is cast to Chapter and its favorite state is toggled at once, with no
                    // dialog.
                    if (obj is Notecard) {
                        System.Action<DialogManager.DialogResult> callback = (DialogManager.DialogResult dialogResult) => {
                            string buttonPressed = dialogResult.buttonName;
                            if (buttonPressed == Localizer.Get("yes")) {
                                (obj as Notecard).Delete();
                                refresh();
                                AnalyticsWrapper.SendEvent("Pop-ups", "Delete Notecard", "Yes");
                            }
                            else {
                                AnalyticsWrapper.SendEvent("Pop-ups", "Delete Notecard", "No");
                            }
                        };

                        DialogManager.DialogConfiguration config = new DialogManager.DialogConfiguration.Builder(Localizer.Get("delete")
                                                                                                                , Localizer.Format("deletefavorite", (obj as Notecard).baseName)
                                                                                                                , new string[] { Localizer.Get("yes"), Localizer.Get("no") }
                                                                                                                , callback)
                                                                                                                .Build();
                        DialogManager.instance.ConfigureDialog(config);
                    }
                    else {
                        FavoritesManager.instance.ToggleViewIsFavorite(obj as Chapter);
                        refresh();//force refresh the list
                    }
                });
            }
        }
    }

    /// <summary>
    /// Disables graphics instead of deactivating the object. The cleared listeners mean a pooled
    /// row cannot fire a stale action.
    /// </summary>
    public override void Deactivate() {
        base.Deactivate();
        thumbnail.sprite = null;
        btn.onClick.RemoveAllListeners();//we dont want accidental button triggers
        deleteButton.gameObject.SetActive(false);

        sideTab.enabled = false;
        quizCompletionText.enabled = false;
        thumbnail.enabled = false;
        icon.enabled = false;
        target.enabled = false;
        btn.targetGraphic.enabled = false;
    }

    /// <summary>
    /// The delete button is not turned back on here. Its visibility is restored only by a full
    /// ResetWithContent call.
    /// </summary>
    public override void Activate() {
        thumbnail.enabled = true;
        icon.enabled = true;
        sideTab.enabled = true;
        quizCompletionText.enabled = true;
        target.enabled = true;
        btn.targetGraphic.enabled = true;
        base.Activate();
    }
}
