/*
 * Base for every selectable content item. Execute disables the GUI, waits a frame and initialises
 * the asset viewer. It then sends a screen hit chosen by animTarget and runs the subclass's load
 * and parse to the end. Only after that does it call onComplete, send the item's own analytics and
 * start any reactive onboarding. ReloadForNewLanguage re-reads the same XML and hands each element
 * to ReloadLanguageRelevantData.
 */
using System;
using results;
using UnityEngine;
using System.Collections;
using System.Xml;
using UnityEngine.UI;

namespace AssetList
{
    public abstract class Chapter : ChapterOrQuiz
    {
        public bool firstInSection { get; set; }
        public int lastInSection { get; set; }

        /// <summary>
        /// Empty means no onboarding step; View and Image return their own keys.
        /// </summary>
        protected virtual string reactiveOnboarding
        {
            get
            {
                return string.Empty;
            }
        }

        protected Chapter(string i, string n, string cNum, int vNum, string trgt, string thumb) : base(i, n, cNum, vNum.ToString(), trgt, thumb)
        {
            lastInSection = -2;
        }

        public override IEnumerator Execute(Action onComplete)
        {
            RateRegisterDialogBox.IncrementRateCounter();
            GUIMisc.interactable = false;

            yield return null;
            AssetViewerManager.instance.Init(this);
            AnalyticsWrapper.SendAssectSelectEvent(this);

            // Send analytics screen hit for the type of asset that was selected.
            switch (animTarget)
            {
                case "movieViewer":
                        AnalyticsWrapper.SendAppScreenHit("Animation screen");
                        break;
                case "landmarkViewer":
                    AnalyticsWrapper.SendAppScreenHit("3D asset screen");
                    break;
                case "anatomyViewer":
                    AnalyticsWrapper.SendAppScreenHit("3D asset screen");
                    break;
                case "imageViewer":
                    AnalyticsWrapper.SendAppScreenHit("Illustration screen");
                    break;
            }

            // The parse runs to completion on SystemLoader before onComplete is called, so
            // onComplete sees the loaded content.
            yield return SystemLoader.instance.StartCoroutine(RunLoadAndParse());

            if (onComplete != null)
                onComplete();

            SlideshowToggleGroupManager.instance.SetViewRectWidths();

            SendAnalytics();

            // Reached only by subclasses that return a non-empty key, as View and Image do.
            if (reactiveOnboarding != string.Empty)
            {
                OnboardingManager.instance.doReactiveOnboarding(reactiveOnboarding);
            }
        }

        protected abstract void SendAnalytics();

        protected virtual IEnumerator RunLoadAndParse()
        {
            return LoadAndParse();
        }

        protected abstract void ReloadLanguageRelevantData(XmlTextReader reader);

        /// <summary>
        /// Every asset view event uses the category "Asset View" and a value of -1; View and Image
        /// pass the item name as the action.
        /// </summary>
        protected void SendAnalytics(string action, string label)
        {
            AnalyticsWrapper.SendEvent("Asset View", action, label, -1);
        }

        public void Delete()
        {
            FavoritesManager.instance.ToggleViewIsFavorite(this);
        }

        /// <summary>
        /// Animates from this item's viewer back to home, then notifies the asset viewer.
        /// </summary>
        public override void BackButtonFunctionality()
        {
            UIAnimator.instance.AnimateTransition(animTarget, "home");
            AssetViewerManager.instance.OnReturnHome();
        }

        /// <summary>
        /// If no XML exists for the target, nothing is reloaded.
        /// </summary>
        public void ReloadForNewLanguage()
        {
            string txt;

            if (GetXMLText(out txt))
            {
                UtilityFunctions.ReadXmlElementOnly(txt, ReloadLanguageRelevantData);
            }
        }
    }
}
