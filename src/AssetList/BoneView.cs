/*
 * Loads a bone landmark view from its XML and drives landmark selection in the 3D viewer.
 * SubProcessNode handles three elements. A bone element records the bone ID and loads its scene. A
 * qv element loads the quickview and then initialises the shared LandmarkSelection with that ID.
 * Each landmark element becomes either a clickable Landmark link or a colour-only NonKeyLandmark
 * in the selection's colour map. The LandmarkSelection is static, is shared by every BoneView and
 * is created in Execute, so Execute must run before any parsing; a language change renames the
 * stored landmark data and re-adds key landmarks as links.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace AssetList
{
    public class BoneView : View
    {
        /// <summary>
        /// Common shape of the entries in the selection colour map, so key and non-key landmarks
        /// can be looked up by ID and renamed together on a language change.
        /// </summary>
        public interface ILandmarkData
        {
            String name
            {
                get;
                set;
            }

            Color color
            {
                get;
            }
        }

        public class NonKeyLandmark : ILandmarkData
        {
            public String name
            {
                get;
                set;
            }

            public Color color
            {
                get;
                private set;
            }

            /// <summary>
            /// The name comes from an attribute called name_ followed by the current language code;
            /// a missing red, green or blue attribute gives 0 for that channel, because
            /// Convert.ToSingle returns 0 for a null string.
            /// </summary>
            public NonKeyLandmark(XmlTextReader reader)
            {
                name = reader.GetAttribute("name_" + Localizer.currentLanguage);
                color = new Color(Convert.ToSingle(reader.GetAttribute("red"), CultureInfo.InvariantCulture), Convert.ToSingle(reader.GetAttribute("green"), CultureInfo.InvariantCulture), Convert.ToSingle(reader.GetAttribute("blue"), CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// A key landmark: listed as a link, selectable by its ID, and able to zoom the camera onto
        /// its bounding box.
        /// </summary>
        public class Landmark : View.Subview, ILandmarkData
        {
            public float yMod
            {
                get;
                private set;
            }

            public float angleX
            {
                get;
                private set;
            }

            public float angleY
            {
                get;
                private set;
            }

            public String id
            {
                get;
                private set;
            }

            public Color color
            {
                get;
                private set;
            }

            public Bounds bounds
            {
                get;
                private set;
            }

            /// <summary>
            /// Parses everything from the attributes of the element the reader is on and does not
            /// advance the reader.
            /// </summary>
            public Landmark(XmlTextReader reader)
            {
                name = reader.GetAttribute("name_" + Localizer.currentLanguage);
                color = new Color(Convert.ToSingle(reader.GetAttribute("red"), CultureInfo.InvariantCulture), Convert.ToSingle(reader.GetAttribute("green"), CultureInfo.InvariantCulture), Convert.ToSingle(reader.GetAttribute("blue"), CultureInfo.InvariantCulture));
                id = reader.GetAttribute("id");
                string angleXAttr = reader.GetAttribute("anglex");
                string angleYAttr = reader.GetAttribute("angley");
                string yModAttr = reader.GetAttribute("yMod");

                // An absent anglex, angley or yMod attribute leaves the matching property at 0.
                if (angleXAttr != null)
                    angleX = Convert.ToSingle(angleXAttr, CultureInfo.InvariantCulture);

                if (angleYAttr != null)
                    angleY = Convert.ToSingle(angleYAttr, CultureInfo.InvariantCulture);

                if (yModAttr != null)
                    yMod = Convert.ToSingle(yModAttr, CultureInfo.InvariantCulture);

                // bcx, bcy and bcz give the box centre, and bex, bey and bez are doubled because
                // Bounds takes a full size; for example bex = 0.5 gives a size of 1 on x, which is
                // extents of 0.5 again.
                bounds = new Bounds(new Vector3(Convert.ToSingle(reader.GetAttribute("bcx"), CultureInfo.InvariantCulture), Convert.ToSingle(reader.GetAttribute("bcy"), CultureInfo.InvariantCulture), Convert.ToSingle(reader.GetAttribute("bcz"), CultureInfo.InvariantCulture)),
                                    new Vector3(Convert.ToSingle(reader.GetAttribute("bex"), CultureInfo.InvariantCulture) * 2.0f, Convert.ToSingle(reader.GetAttribute("bey"), CultureInfo.InvariantCulture) * 2.0f, Convert.ToSingle(reader.GetAttribute("bez"), CultureInfo.InvariantCulture) * 2.0f));

                // Keeps a toggle in step with the current selection: the toggle whose landmark has
                // the selected ID is switched on and every other one off, through SetNoCallback
                // and only when its state actually differs.
                onSelect = delegate (string selectedID, ToggleBase tog)
                {
                    if (id == selectedID)
                    {
                        if (!tog.isOn)
                            tog.SetNoCallback(true);
                    }
                    else
                    {
                        if (tog.isOn)
                            tog.SetNoCallback(false);
                    }
                };
            }

            /// <summary>
            /// Marks this landmark in the shared selection strategy first, then zooms onto its
            /// bounds using its two angles and vertical offset.
            /// </summary>
            public override void Execute()
            {
                selectionStrategy.SelectObjectByID(id);
                Main_VB.instance.ZoomInOnObject(bounds, angleX, angleY, yMod);
            }

            public override void EverythingDeselected()
            {
                selectionStrategy.DeselectAll();
            }
        }

        /// <summary>
        /// Set by the bone element and read when the following qv element initialises the
        /// selection, so bone must come before qv in the XML.
        /// </summary>
        private string boneID;

        public BoneView(string i, string n, string cNum, int vNum, string trgt, string thumb) : base(i, n, cNum, vNum, trgt, thumb)
        {
        }

        /// <summary>
        /// Static, so one instance is kept across all BoneView objects and between views;
        /// SubProcessNode and ReloadLanguageRelevantData use it without a null check.
        /// </summary>
        public static LandmarkSelection selectionStrategy
        {
            get;
            private set;
        }

        public override string animTarget
        {
            get
            {
                return "landmarkViewer";
            }
        }

        /// <summary>
        /// Not an iterator, so the strategy is created and made active as soon as this is called,
        /// before the returned base coroutine starts.
        /// </summary>
        public override IEnumerator Execute(Action onComplete)
        {
            if (selectionStrategy == null)
            {
                selectionStrategy = new LandmarkSelection();
            }

            SelectionFunctions.instance.activeSelectionStrategy = selectionStrategy;

            return base.Execute(onComplete);
        }

        protected override IEnumerator SubProcessNode(XmlTextReader reader)
        {
            switch (reader.Name)
            {
                case "bone":
                    {
                        boneID = reader.GetAttribute("boneID");
                        UIAnimator.instance.GetAnimation<LandmarkBoxManager>("landmarkBoxContent").Init(boneID);
                        yield return TimelineManagerFunctions.instance.StartCoroutine(LoadScene(reader));
                        break;
                    }
                case "qv":
                    {
                        yield return SystemLoader.instance.StartCoroutine(LoadQV(reader));
                        selectionStrategy.Init(boneID);
                        break;
                    }
                case "landmark":
                    {
                        // Only key="true" makes a link; any other value or a missing attribute
                        // gives a colour-only entry.
                        if (reader.GetAttribute("key") == "true")
                        {
                            Landmark l = new Landmark(reader);
                            AssetViewerManager.instance.AddLink(l);
                            selectionStrategy.AddToColorMap(l.id, l);
                        }
                        else
                        {
                            NonKeyLandmark nonKeyLandmark = new NonKeyLandmark(reader);
                            selectionStrategy.AddToColorMap(reader.GetAttribute("id"), nonKeyLandmark);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Expects each landmark ID to have been registered by an earlier parse, because
        /// GetDataByID is looked up with the same id attribute; key landmarks are added as links
        /// again after renaming.
        /// </summary>
        protected override void ReloadLanguageRelevantData(XmlTextReader reader)
        {
            base.ReloadLanguageRelevantData(reader);

            if (reader.Name == "landmark")
            {
                ILandmarkData l = selectionStrategy.GetDataByID(reader.GetAttribute("id"));
                l.name = reader.GetAttribute("name_" + Localizer.currentLanguage);

                if (reader.GetAttribute("key") == "true")
                {
                    AssetViewerManager.instance.AddLink(l as Landmark);
                }
            }
        }
    }
}
