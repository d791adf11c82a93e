/*
 * The standard 3D anatomy view. Execute makes a static BasicModelSelection active and sets the
 * breadcrumb from breadcrumbIsEnabled. SubProcessNode loads the scene named by a view element, the
 * quickview from qv, and a Button link for every button element. Each Button starts its own
 * timeline when executed and restores the quickview timeline cached by View when everything is
 * deselected.
 */
using System;
using System.Collections;
using System.Xml;
using UnityEngine.UI;

namespace AssetList
{
    public class StandardView : View
    {
        /// <summary>
        /// Created on the first Execute of any StandardView and then reused by all of them,
        /// subclasses included.
        /// </summary>
        public static BasicModelSelection selectionStrategy;

        public StandardView(string i, string n, string cNum, int vNum, string trgt, string thumb) : base(i, n, cNum, vNum, trgt, thumb)
        {
        }

        public override string animTarget
        {
            get
            {
                return "anatomyViewer";
            }
        }

        /// <summary>
        /// Subclasses can hide the breadcrumb, as ExternalModelView does.
        /// </summary>
        public virtual bool breadcrumbIsEnabled
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Its setup runs as soon as it is called, since it returns the base coroutine instead of
        /// yielding.
        /// </summary>
        public override IEnumerator Execute(Action onComplete)
        {
            if (selectionStrategy == null)
            {
                selectionStrategy = new BasicModelSelection();
            }

            SelectionFunctions.instance.activeSelectionStrategy = selectionStrategy;
            UIAnimator.instance.GetAnimation<ContentBoxManager>("contentBoxContent").SetBreadcrumbEnabled(breadcrumbIsEnabled);

            return base.Execute(onComplete);
        }

        protected override IEnumerator SubProcessNode(XmlTextReader reader)
        {
            switch (reader.Name)
            {
                case "view":
                    {
                        yield return TimelineManagerFunctions.instance.StartCoroutine(LoadScene(reader));
                        break;
                    }
                case "qv":
                    {
                        yield return SystemLoader.instance.StartCoroutine(LoadQV(reader));
                        break;
                    }
                case "button":
                    {
                        AssetViewerManager.instance.AddLink(new Button(reader));
                        break;
                    }
            }
        }

        /// <summary>
        /// A language change re-creates each button link so it gets the new name; the base call
        /// restores the description.
        /// </summary>
        protected override void ReloadLanguageRelevantData(XmlTextReader reader)
        {
            base.ReloadLanguageRelevantData(reader);

            if (reader.Name == "button")
                AssetViewerManager.instance.AddLink(new Button(reader));
        }

        public class Button : View.Subview
        {
            public bool male
            {
                get;
                private set;
            }

            public string timeline
            {
                get;
                private set;
            }

            /// <summary>
            /// The timeline is the value of the node after the button element's start, normally its
            /// text, so creating a Button advances the reader by one node. Without a male
            /// attribute, male is false.
            /// </summary>
            public Button(XmlTextReader reader)
            {
                name = reader.GetAttribute("name_" + Localizer.currentLanguage);
                male = reader.GetAttribute("male") != null;

                if (reader.Read())
                    timeline = reader.Value;

                // Buttons carry no selection callback, unlike Landmark.
                onSelect = null;
            }

            public override void Execute()
            {
                TimelineManagerFunctions.instance.StartInitTimeline(timeline, true, true);
            }

            public override void EverythingDeselected()
            {
                TimelineManagerFunctions.instance.StartInitTimeline(View.cachedTimeline, true, true);
            }
        }
    }
}
