/*
 * Shows an illustration with positioned text labels and a description, all read from the item's
 * XML. Execute loads the sprite named by the thumb file and then runs the Chapter flow, whose
 * parse step uses this class's own LoadAndParse. That parse passes one FontData through every
 * element: each labelStyle element overwrites it, and each label after it is created with the
 * current style and then given its text from the l_ element for the current language.
 * ReloadLanguageRelevantData later replaces the description and the label texts, numbering labels
 * from 0 in document order.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

namespace AssetList
{
    public class Image : Chapter
    {
        /// <summary>
        /// Mutable style shared by consecutive labels during one parse; RunLoadAndParse makes a new
        /// instance for each parse.
        /// </summary>
        public class FontData
        {
            public Color color;
            public Font font;
            public FontStyle style;
            public int size;
        }

        /// <summary>
        /// ReloadLanguageRelevantData is called once per element, so the label number and style
        /// have to carry over from one call to the next in these fields; both are reset by the
        /// image element.
        /// </summary>
        private static int reloadLabelCount = 0;
        private static FontStyle lastFontStyle = FontStyle.Normal;

        public Image(string i, string n, string cNum, int vNum, string trgt, string thumb) : base (i, n, cNum, vNum, trgt, thumb)
        {
        }

        public override string animTarget
        {
            get
            {
                return "imageViewer";
            }
        }

        protected override string thumbnailPath
        {
            get
            {
                return "image/";
            }
        }

        public override int contentIconID
        {
            get
            {
                return 1;
            }
        }

        protected override string reactiveOnboarding
        {
            get
            {
                return "ob_anim_illus";
            }
        }

        /// <summary>
        /// Clears interactivity and sets the sprite before the Chapter Execute flow starts.
        /// </summary>
        public override IEnumerator Execute(Action onComplete)
        {
            GUIMisc.interactable = false;
            yield return LoadAndSetImage();
            yield return SystemLoader.instance.StartCoroutine(base.Execute(onComplete));
        }

        protected override IEnumerator RunLoadAndParse()
        {
            // The FontData becomes attrs[0] in every ProcessNode call, so all labels in the
            // document share it.
            return LoadAndParse(null, new FontData());
        }

        /// <summary>
        /// Unlike the base loop, this one hands ProcessNode only the elements named labelStyle or
        /// label, or named exactly the current language code; l_ text elements are not dispatched
        /// here. If the language code were de, a de element would be processed but l_de would not.
        /// </summary>
        protected override IEnumerator LoadAndParse(Action<XmlTextReader> PreprocessNode = null, params object[] attrs)
        {
            string xmlText;

            if (GetXMLText(out xmlText))
            {
                using (StringReader sr = new StringReader(xmlText))
                {
                    using (XmlTextReader reader = new XmlTextReader(sr))
                    {
                        if (PreprocessNode != null)
                            PreprocessNode(reader);

                        while (reader.Read())
                        {
                            // The name is tested before the node type, so end tags with these
                            // names pass the first test and are then dropped by the switch.
                            if (reader.Name == "labelStyle" || reader.Name == "label" || reader.Name == Localizer.currentLanguage)
                            {
                                switch (reader.NodeType)
                                {
                                    case XmlNodeType.Element:
                                        yield return SystemLoader.instance.StartCoroutine(ProcessNode(reader, attrs));
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        protected override IEnumerator ProcessNode(XmlTextReader reader, object[] attrs)
        {
            // The element named after the current language holds the description as its text; Read
            // moves onto that text node.
            if (reader.Name == Localizer.currentLanguage)
            {
                if (reader.Read())
                {
                    AssetViewerManager.instance.assetDescription = reader.Value;
                }
            }
            else
            {
                switch (reader.Name)
                {
                    // Alpha defaults to 1 when there is no a attribute, and the font is null
                    // unless an f attribute names one under fonts/.
                    case "labelStyle":
                    {
                        (attrs[0] as FontData).color = new Color(Convert.ToSingle(reader.GetAttribute("r"), CultureInfo.InvariantCulture), Convert.ToSingle(reader.GetAttribute("g"), CultureInfo.InvariantCulture), Convert.ToSingle(reader.GetAttribute("b"), CultureInfo.InvariantCulture), 1.0f);

                        if (reader.GetAttribute("a") != null)
                            (attrs[0] as FontData).color.a = Convert.ToSingle(reader.GetAttribute("a"), CultureInfo.InvariantCulture);

                        if (reader.GetAttribute("f") != null)
                            (attrs[0] as FontData).font = Resources.Load<Font>("fonts/" + reader.GetAttribute("f"));
                        else
                            (attrs[0] as FontData).font = null;

                        // When style formatting is allowed, fstl must be present and must name a
                        // FontStyle value, since Enum.Parse rejects null; otherwise the style is
                        // forced to Normal. A missing fsz converts to size 0.
                        if (Localizer.allowStyleFormatting)
                            (attrs[0] as FontData).style = (FontStyle)Enum.Parse(typeof(FontStyle), reader.GetAttribute("fstl"));
                        else
                            (attrs[0] as FontData).style = FontStyle.Normal;

                        (attrs[0] as FontData).size = Convert.ToInt32(reader.GetAttribute("fsz"));
                        break;
                    }
                    case "label":
                    {
                        // px/py and x/y become the two Vector2 arguments, and falgn, when present,
                        // must name a TextAnchor value, with UpperLeft used otherwise. The
                        // returned number identifies the label for ChangeText.
                        int labelNum = AssetViewerManager.instance.imageView.Add(new Vector2(Convert.ToSingle(reader.GetAttribute("px"), CultureInfo.InvariantCulture), Convert.ToSingle(reader.GetAttribute("py"), CultureInfo.InvariantCulture)),
                                                                                              new Vector2(Convert.ToSingle(reader.GetAttribute("x"), CultureInfo.InvariantCulture), Convert.ToSingle(reader.GetAttribute("y"), CultureInfo.InvariantCulture)), (attrs[0] as FontData).color, (attrs[0] as FontData).font, (attrs[0] as FontData).size,
                                                                                              reader.GetAttribute("falgn") == null ? TextAnchor.UpperLeft : (TextAnchor)Enum.Parse(typeof(TextAnchor), reader.GetAttribute("falgn")),
                                                                                              delegate (UnityEngine.UI.Text newText)
                                                                                              {
                                                                                                  // The callback reads attributes from the shared
                                                                                                  // reader when it runs, so it sees this label's
                                                                                                  // attributes only if it is called before the loop
                                                                                                  // below moves the reader on. A label with just px,
                                                                                                  // py, x and y has four attributes and goes straight
                                                                                                  // to returning true.
                                                                                                  if (reader.AttributeCount > 4)
                                                                                                  {
                                                                                                      if (reader.GetAttribute("lspc") != null)
                                                                                                          newText.lineSpacing = Convert.ToSingle(reader.GetAttribute("lspc"), CultureInfo.InvariantCulture);

                                                                                                      if (reader.GetAttribute("angle") != null)
                                                                                                          newText.transform.rotation = Quaternion.Euler(0, 0, Convert.ToSingle(reader.GetAttribute("angle"), CultureInfo.InvariantCulture));

                                                                                                      // sy is read together with sx. When sx is present,
                                                                                                      // the size, overflow and best-fit settings are
                                                                                                      // applied and the callback returns false; otherwise
                                                                                                      // it returns true.
                                                                                                      if (reader.GetAttribute("sx") != null)
                                                                                                      {
                                                                                                          newText.rectTransform.sizeDelta = new Vector2(Convert.ToSingle(reader.GetAttribute("sx"), CultureInfo.InvariantCulture), Convert.ToSingle(reader.GetAttribute("sy"), CultureInfo.InvariantCulture));

                                                                                                          if (reader.GetAttribute("ovr") != null)
                                                                                                          {
                                                                                                              // ovr is a bit field: bit 1 sets horizontal overflow
                                                                                                              // and bit 2 vertical overflow, so 3 sets both, 2
                                                                                                              // only vertical and 0 neither; an unset bit leaves
                                                                                                              // that wrap mode as it was.
                                                                                                              int overflow = Convert.ToInt32(reader.GetAttribute("ovr"));

                                                                                                              if ((overflow & 1) != 0)
                                                                                                                  newText.horizontalOverflow = HorizontalWrapMode.Overflow;

                                                                                                              if ((overflow & 2) != 0)
                                                                                                                  newText.verticalOverflow = VerticalWrapMode.Overflow;
                                                                                                          }

                                                                                                          // bfMin switches best fit on; bfMax is read with it
                                                                                                          // and converts to 0 if absent.
                                                                                                          if (reader.GetAttribute("bfMin") != null)
                                                                                                          {
                                                                                                              newText.resizeTextForBestFit = true;
                                                                                                              newText.resizeTextMinSize = Convert.ToInt32(reader.GetAttribute("bfMin"));
                                                                                                              newText.resizeTextMaxSize = Convert.ToInt32(reader.GetAttribute("bfMax"));
                                                                                                          }

                                                                                                          return false;
                                                                                                      }
                                                                                                  }

                                                                                                  return true;
                                                                                              });

                        // Scans forward to the label's text element for the current language and
                        // stops just after it, consuming the nodes it passes; if none is found,
                        // the scan reaches the end of the document and the outer loop ends as
                        // well.
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element && reader.Name == ("l_" + Localizer.currentLanguage))
                            {
                                if (reader.Read())
                                {
                                    // The style applied here is whatever the most recent
                                    // labelStyle set.
                                    AssetViewerManager.instance.imageView.ChangeText(labelNum, reader.Value, (attrs[0] as FontData).style);
                                }

                                break;
                            }
                        }

                        break;
                    }
                }
            }


            // One frame is yielded after every processed element.
            yield return null;
        }

        /// <summary>
        /// Follows the parse order: image resets the counter and style, each labelStyle updates the
        /// style when formatting is allowed, and each l_ element gives the next label its new text.
        /// For example, the second l_ element after image updates label 1.
        /// </summary>
        protected override void ReloadLanguageRelevantData(XmlTextReader reader)
        {
            if (reader.Name == Localizer.currentLanguage)
            {
                if (reader.Read())
                {
                    AssetViewerManager.instance.assetDescription = reader.Value;
                }
            }
            else if (reader.Name == "image")
            {
                lastFontStyle = FontStyle.Normal;
                reloadLabelCount = 0;
            }
            else if (Localizer.allowStyleFormatting && reader.Name == "labelStyle")
            {
                // When formatting is not allowed, the style stays Normal from the image reset.
                lastFontStyle = (FontStyle)Enum.Parse(typeof(FontStyle), reader.GetAttribute("fstl"));
            }
            else if (reader.Name == "l_" + Localizer.currentLanguage)
            {
                if (reader.Read())
                {
                    AssetViewerManager.instance.imageView.ChangeText(reloadLabelCount++, reader.Value, lastFontStyle);
                }
            }
        }

        /// <summary>
        /// Loads the first sprite under images/ with the thumb file name, one frame after starting;
        /// if no sprite exists, the indexing throws.
        /// </summary>
        protected virtual IEnumerator LoadAndSetImage()
        {
            yield return null;
            AssetViewerManager.instance.imageView.sprite = Resources.LoadAll<Sprite>("images/" + thumbFileName)[0];
        }

        protected override void SendAnalytics()
        {
            SendAnalytics(name, "Illustration");
        }
    }
}
