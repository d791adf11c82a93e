/*
 * Common base for 3D views. ProcessNode takes the text of the element named after the current
 * language as the asset description and passes every other element to the subclass's
 * SubProcessNode. LoadQV and LoadScene are shared helpers for qv elements and scene attributes.
 * LoadQV also keeps the quickview timeline in the static cachedTimeline so a Subview can return to
 * it.
 */
using System.Xml;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace AssetList
{
    public abstract class View : Chapter
    {
        /// <summary>
        /// A link entry passed to AssetViewerManager.AddLink; subclasses supply Execute and
        /// EverythingDeselected, plus an optional onSelect callback taking an ID and a toggle.
        /// </summary>
        public abstract class Subview
        {
            public String name { get; set; }
            public Action<string, ToggleBase> onSelect
            {
                get;
                protected set;
            }

            protected Subview()
            {
            }

            public abstract void Execute();
            public abstract void EverythingDeselected();
        }

        public View(string i, string n, string cNum, int vNum, string trgt, string thumb) : base (i, n, cNum, vNum, trgt, thumb)
        {
        }

        protected override string thumbnailPath
        {
            get
            {
                return "view/";
            }
        }

        public override int contentIconID
        {
            get
            {
                return 0;
            }
        }

        protected override string reactiveOnboarding
        {
            get
            {
                return "ob_3dmodels";
            }
        }

        /// <summary>
        /// Static, so it holds the last quickview timeline loaded by any view.
        /// </summary>
        public static string cachedTimeline
        {
            get;
            protected set;
        }

        /// <summary>
        /// Not an iterator, so interactable is cleared at call time rather than when the coroutine
        /// starts.
        /// </summary>
        public override IEnumerator Execute(Action onComplete)
        {
            GUIMisc.interactable = false;
            return base.Execute(onComplete);
        }

        protected override IEnumerator ProcessNode(XmlTextReader reader, object[] attrs)
        {
            if (reader.Name == Localizer.currentLanguage)
            {
                if (reader.Read())
                    AssetViewerManager.instance.assetDescription = reader.Value;
            }
            else
                yield return SystemLoader.instance.StartCoroutine(SubProcessNode(reader));
        }

        protected override void ReloadLanguageRelevantData(XmlTextReader reader)
        {
            // Read is called only when the name matches, and it moves the reader onto the
            // description text.
            if (reader.Name == Localizer.currentLanguage && reader.Read())
                AssetViewerManager.instance.assetDescription = reader.Value;
        }

        protected override void SendAnalytics()
        {
            SendAnalytics(name, "3D Model");
        }

        protected abstract IEnumerator SubProcessNode(XmlTextReader reader);

        /// <summary>
        /// A male attribute with any value selects MaleLayer, and its absence selects FemaleLayer.
        /// The timeline name is the next node's value, normally the element's text, and the
        /// coroutine waits for that timeline to initialise.
        /// </summary>
        protected IEnumerator LoadQV(XmlTextReader reader)
        {
            if (reader.GetAttribute("male") != null)
                Main_VB.instance.SetCullingMask("MaleLayer");
            else
                Main_VB.instance.SetCullingMask("FemaleLayer");

            if (reader.Read())
            {
                cachedTimeline = reader.Value;
                yield return TimelineManagerFunctions.instance.StartInitTimeline(cachedTimeline, true, true);
            }
        }

        protected IEnumerator LoadScene(XmlTextReader reader)
        {
            string scene = reader.GetAttribute("scene");

            // With no scene attribute, the load uses an empty scene name, as ExternalModelView
            // does.
            if (scene == null)
                yield return SystemLoader.instance.StartLoadExtraScene(string.Empty, null);
            else
                yield return SystemLoader.instance.StartLoadExtraScene(scene, null);
        }
    }
}
