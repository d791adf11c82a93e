/*
 * Models a slideshow asset made of a fixed number of slides, each with a sprite, title, text and
 * positioned labels. LoadAndParse walks the localized XML and passes each element to ProcessNode,
 * which fills slides by their index attribute and carries the current label style in attrs[0].
 * LoadAndSetImage loads each slide's own sprite by number. Execute then builds one toggle per
 * slide and picks the starting slide from the search query. SetSlide pushes the chosen slide's
 * sprite, description and labels into AssetViewerManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml;

namespace AssetList {
	
	public class Slideshow : Image {

		/// <summary>
		/// One slide's content. Its labels are cleared before each parse, so a second parse does
		/// not append to the labels from the first.
		/// </summary>
		public class Slide {
			public List<LabelData> labels { get; private set; }
			public Sprite sprite;
			public string title;
			public string text;

			public Slide () {
				labels = new List<LabelData>();
			}
		}

		/// <summary>
		/// One label of a slide. fontData is the style that was current when the label was parsed,
		/// and it is shared with other labels parsed under the same labelStyle.
		/// </summary>
		public class LabelData {
			public readonly FontData fontData;

			public string text;
			public Vector2 pivot;
			public Vector2 anchor;
			public Color color;
			public Font font;
			public int fSize;
			public readonly TextAnchor fAlignment;
			public readonly OptionalLabelData optionalLabelData;

			public LabelData (FontData fontData, Vector2 pivot, Vector2 anchor, TextAnchor fAlignment, OptionalLabelData optionalLabelData) {
				this.fontData = fontData;
				this.pivot = pivot;
				this.anchor = anchor;
				this.fAlignment = fAlignment;
				this.optionalLabelData = optionalLabelData;
			}
		}

		/// <summary>
		/// Optional layout values of a label, each 0 or empty when its attribute is absent.
		/// attributeCount is the label element's total attribute count.
		/// </summary>
		public class OptionalLabelData {
			public readonly int attributeCount;
			public readonly bool toggleable;
			public readonly float lineSpacing;
			public readonly float angle;
			public readonly float sizeDeltaX;
			public readonly float sizeDeltaY;
			public readonly float overflowValue;
			public readonly float resizeTextMinSize;
			public readonly float resizeTextMaxSize;
			public readonly string sprite;
			public readonly float bracketWidth;
			public readonly float bracketHeight;
			public readonly Vector2 bracketOffset;
			public readonly float circleWidth;
			public readonly float circleHeight;

			public OptionalLabelData (int attributeCount, bool toggleable, float lineSpacing, float angle, float sizeDeltaX, float sizeDeltaY, float overflowValue,
									  float resizeTextMinSize, float resizeTextMaxSize, string sprite, float bracketWidth, float bracketHeight, Vector2 bracketOffset,
									  float circleWidth, float circleHeight) {
				this.attributeCount = attributeCount;
				this.toggleable = toggleable;
				this.lineSpacing = lineSpacing;
				this.angle = angle;
				this.sizeDeltaX = sizeDeltaX;
				this.sizeDeltaY = sizeDeltaY;
				this.overflowValue = overflowValue;
				this.resizeTextMinSize = resizeTextMinSize;
				this.resizeTextMaxSize = resizeTextMaxSize;
				this.sprite = sprite;
				this.bracketWidth = bracketWidth;
				this.bracketHeight = bracketHeight;
				this.bracketOffset = bracketOffset;
				this.circleWidth = circleWidth;
				this.circleHeight = circleHeight;
			}
		}

		/// <summary>
		/// Index of the slide last shown by SetSlide.
		/// </summary>
		public int currentSlideIndex;

		public List<Slide> slides = new List<Slide>();
		
		/// <summary>
		/// Creates sCount empty slides up front, so slide index attributes in the XML must fall
		/// between 0 and sCount-1.
		/// </summary>
		public Slideshow(string i, string n, string cNum, int vNum, string trgt, string thumb, string sCount) :
		base(i, n, cNum, vNum, trgt, thumb) {
			for(int k = 0; k < System.Convert.ToInt32(sCount); k++) {
				slides.Add(new Slide());
			}
		}

		public override string animTarget { get { return "imageViewer"; } }
		protected override string thumbnailPath { get { return "slideshow/"; } }
		/// <summary>
		/// Icon 4 for a show with several slides, 1 for a single slide.
		/// </summary>
		public override int contentIconID { get { return slides.Count > 1 ? 4 : 1; } }
		protected override string reactiveOnboarding { get { return "ob_anim_illus"; } }

		protected override string targetPath {
			get {
				return base.targetPath + "_" + Localizer.currentLanguage;
			}
		}

		protected override IEnumerator LoadAndParse(System.Action<XmlTextReader> PreprocessNode = null, params object[] attrs) {
			foreach(var slide in slides) {
				slide.labels.Clear();
			}

			string xmlText;
			if(GetXMLText(out xmlText)) {
				using(var file = new StringReader(xmlText)) {
					using(var reader = new XmlTextReader(file)) {
						// A null resolver stops the reader from fetching external entities or
						// DTDs.
						reader.XmlResolver = null;
						if(PreprocessNode != null) {
							PreprocessNode(reader);
						}
						while(reader.Read()) {
							switch(reader.NodeType) {
								case XmlNodeType.Element:
									// Each element is handed to ProcessNode and waited on.
									// ProcessNode reads a slide element through to its end tag, so
									// this loop resumes after that slide.
									yield return MonoBehaviourSingleton<SystemLoader>.instance.StartCoroutine(ProcessNode(reader, attrs));
									break;
							}
						}
					}
				}
			}
		}

		public override IEnumerator Execute(System.Action onComplete) {
			// Yielding the base enumerator runs it to completion inside this coroutine before any
			// toggles are built.
			yield return base.Execute (onComplete);

			for(int i = 0; i < slides.Count; i++) {
				// Copies i so that each listener keeps its own slide index rather than the shared
				// loop variable.
				int index = i;
				var toggle = GameObject.Instantiate(MonoBehaviourSingleton<AssetViewerManager>.instance.slideshowToggle);
				toggle.onValueChanged.AddListener(delegate (bool isOn) {
					// Only the toggle being turned on changes the slide; the one being turned off
					// in the group is ignored.
					if(toggle.isOn) {
						SetSlide(index);
					}
				});
				toggle.transform.SetParent(MonoBehaviourSingleton<SlideshowToggleGroupManager>.instance.slideshowToggleLayout.transform);
				toggle.group = MonoBehaviourSingleton<SlideshowToggleGroupManager>.instance.slideshowToggleLayout.GetComponent<ToggleGroupOverride>();
				float lowResScaleFactor = MonoBehaviourSingleton<SlideshowToggleGroupManager>.instance.lowResTabletScaleFactor;
				// A nonzero low-resolution factor overrides the general ScaleFactor.scale.
				if(lowResScaleFactor != 0) {
					toggle.transform.localScale = new Vector3(lowResScaleFactor, lowResScaleFactor);
				} else {
					toggle.transform.localScale = new Vector3(ScaleFactor.scale, ScaleFactor.scale);
				}
				// Toggles are appended in slide order, and below, list position i is used as slide
				// i.
				MonoBehaviourSingleton<AssetViewerManager>.instance.slideshowToggleList.Add(toggle);
			}

			string searchString = Singleton<IndexAndSearchFunctions>.instance.currentSearchQuery;
			// With a query, the first toggle is chosen if the slideshow name matches or there is
			// only one slide. Otherwise the first slide whose title, text or any label text
			// contains the query is chosen. If nothing matches, no toggle is turned on here.
			if(searchString != string.Empty) {
				bool slideFound = false;
				if(Singleton<IndexAndSearchFunctions>.instance.FormatSearchString(name).Contains(searchString) || (slides.Count == 1)) {
					// Turning isOn on fires the toggle's listener, which calls SetSlide.
					MonoBehaviourSingleton<AssetViewerManager>.instance.slideshowToggleList[0].isOn = true;
				} else {
					for(int i = 0; i < slides.Count; i++) {
						if(Singleton<IndexAndSearchFunctions>.instance.FormatSearchString(slides[i].title).Contains(searchString) || Singleton<IndexAndSearchFunctions>.instance.FormatSearchString(slides[i].text).Contains(searchString)) {
							MonoBehaviourSingleton<AssetViewerManager>.instance.slideshowToggleList[i].isOn = true;
							slideFound = true;
						} else {
							foreach(LabelData label in slides[i].labels) {
								if(Singleton<IndexAndSearchFunctions>.instance.FormatSearchString(label.text).Contains(searchString)) {
									MonoBehaviourSingleton<AssetViewerManager>.instance.slideshowToggleList[i].isOn = true;
									slideFound = true;
									break;
								}
							}
						}
						// Stops at the first matching slide so that only one toggle is set.
						if(slideFound) { break; }
					}
				}
			} else {
				MonoBehaviourSingleton<AssetViewerManager>.instance.slideshowToggleList[0].isOn = true;
			}

			// The viewer controls are shown only when there is more than one slide.
			if(slides.Count > 1) {
				MonoBehaviourSingleton<AssetViewerManager>.instance.SlideshowViewerUI.SetActive(true);
			}

			MonoBehaviourSingleton<AssetViewerManager>.instance.RepositionSlideshowImage();
		}

		protected override IEnumerator ProcessNode(XmlTextReader reader, object[] attrs) {
			if(reader.Name == "slide") {
				// A missing index attribute converts to 0.
				int idx = System.Convert.ToInt32(reader.GetAttribute("index"));
				var DuplicateImageAttribute = reader.GetAttribute("duplicateImage");
				if(DuplicateImageAttribute != null) {
					Debug.Log("duplicateImage for slide index " + idx + ": " + DuplicateImageAttribute);
					// A duplicateImage that names this slide's own image is ignored, for example
					// "heart2" for thumbFileName "heart" and index 2. Any other name loads images/
					// plus that name, but only if the slide has no sprite yet.
					if(DuplicateImageAttribute != thumbFileName + System.Convert.ToString(idx)) {
						//if duplicateImage attribute is not the thumbnail, then find and use the duplicate image sprite
						if(slides[idx].sprite == null) {
							slides[idx].sprite = Resources.LoadAll<Sprite>("images/" + DuplicateImageAttribute)[0];
						}
					}
				}
				// Only logs the problem; parsing continues with a null sprite.
				if(slides[idx].sprite == null) {
					Debug.LogError("Slide " + idx + " has no sprite.");
				}

				
				// Reads until this slide's end tag, acting only on child elements, and stores
				// everything it finds under idx.
				while(reader.Read()) {
					if(reader.Name == "slide" && reader.NodeType == XmlNodeType.EndElement) {
						break;
					} else if(reader.NodeType != XmlNodeType.Element) {
						continue;

					} else if(reader.Name == "title") {
						// Steps onto the text node; an empty title leaves the previous title
						// unchanged. Index 0 with text "Valves" gives the slide prefix followed by
						// " 1 - Valves".
						reader.Read();
						if(reader.Value != string.Empty) {
							slides[idx].title = Localizer.Get("slide_prefix") + " " + (idx + 1) + " - " + reader.Value;
						}

					} else if(reader.Name == "text") {
						reader.Read();
						slides[idx].text = reader.Value;

					} else if(reader.Name == "labelStyle") {
						// The new style replaces attrs[0] and stays current for all following
						// labels, including those of later slides, until the next labelStyle.
						// Labels already parsed keep the old instance.
						attrs[0] = new FontData();
						(attrs[0] as FontData).color = new Color(System.Convert.ToSingle(reader.GetAttribute("r"), CultureInfo.InvariantCulture), System.Convert.ToSingle(reader.GetAttribute("g"), CultureInfo.InvariantCulture),
														  System.Convert.ToSingle(reader.GetAttribute("b"), CultureInfo.InvariantCulture), 1f);
						if(reader.GetAttribute("a") != null) {
							(attrs[0] as FontData).color.a = System.Convert.ToSingle(reader.GetAttribute("a"), CultureInfo.InvariantCulture);
						}

						if(reader.GetAttribute("f") != null) {
							(attrs[0] as FontData).font = Resources.Load<Font>("fonts/" + reader.GetAttribute("f"));
						} else {
							(attrs[0] as FontData).font = null;
						}
						// When style formatting is allowed, fstl must name a FontStyle member,
						// because Enum.Parse rejects null or unknown names.
						if(Localizer.allowStyleFormatting) {
							(attrs[0] as FontData).style = (FontStyle)System.Enum.Parse(typeof(FontStyle), reader.GetAttribute("fstl"));
						} else {
							(attrs[0] as FontData).style = FontStyle.Normal;
						}
						(attrs[0] as FontData).size = System.Convert.ToInt32(reader.GetAttribute("fsz"));

					} else if(reader.Name == "label") {
						// Each optional value starts at zero or empty and is overwritten only when
						// its attribute is present.
						bool toggleable = false;
						float lineSpacing = 0f;
						float angle = 0f;
						float sizeDeltaX = 0f;
						float sizeDeltaY = 0f;
						float overflowValue = 0f;
						float resizeTextMinSize = 0f;
						float resizeTextMaxSize = 0f;
						float bracketWidth = 0f;
						float bracketHeight = 0f;
						float circleWidth = 0f;
						float circleHeight = 0f;
						string sprite = string.Empty;
						Vector2 bracketOffset = Vector2.zero;

						// The attribute's presence alone makes a label toggleable; its value is
						// not read.
						if(reader.GetAttribute("toggleable") != null) {
							toggleable = true;
						}

						if(reader.GetAttribute("lspc") != null) {
							lineSpacing = System.Convert.ToSingle(reader.GetAttribute("lspc"), CultureInfo.InvariantCulture);
						}

						if(reader.GetAttribute("angle") != null) {
							angle = System.Convert.ToSingle(reader.GetAttribute("angle"), CultureInfo.InvariantCulture);
						}

						if(reader.GetAttribute("sx") != null) {
							sizeDeltaX = System.Convert.ToSingle(reader.GetAttribute("sx"), CultureInfo.InvariantCulture);
						}
						if(reader.GetAttribute("sy") != null) {
							sizeDeltaY = System.Convert.ToSingle(reader.GetAttribute("sy"), CultureInfo.InvariantCulture);
						}

						if(reader.GetAttribute("ovr") != null) {
							overflowValue = System.Convert.ToSingle(reader.GetAttribute("ovr"), CultureInfo.InvariantCulture);
						}
						if(reader.GetAttribute("bfMin") != null) {
							resizeTextMinSize = System.Convert.ToSingle(reader.GetAttribute("bfMin"), CultureInfo.InvariantCulture);
						}
						if(reader.GetAttribute("bfMax") != null) {
							resizeTextMaxSize = System.Convert.ToSingle(reader.GetAttribute("bfMax"), CultureInfo.InvariantCulture);
						}

						if(reader.GetAttribute("sprite") != null) {
							sprite = reader.GetAttribute("sprite");
						}
						if(reader.GetAttribute("bracketWidth") != null) {
							bracketWidth = System.Convert.ToSingle(reader.GetAttribute("bracketWidth"), CultureInfo.InvariantCulture);
						}
						if(reader.GetAttribute("bracketHeight") != null) {
							bracketHeight = System.Convert.ToSingle(reader.GetAttribute("bracketHeight"), CultureInfo.InvariantCulture);
						}
						// bracketX and bracketY each fill their own axis of the offset, so either
						// one may be given alone.
						if(reader.GetAttribute("bracketX") != null) {
							bracketOffset += new Vector2(System.Convert.ToSingle(reader.GetAttribute("bracketX"), CultureInfo.InvariantCulture), 0f);
						}
						if(reader.GetAttribute("bracketY") != null) {
							bracketOffset += new Vector2(0f, System.Convert.ToSingle(reader.GetAttribute("bracketY"), CultureInfo.InvariantCulture));
						}
						if(reader.GetAttribute("circlex") != null) {
							circleWidth = System.Convert.ToSingle(reader.GetAttribute("circlex"), CultureInfo.InvariantCulture);
						}
						if(reader.GetAttribute("circley") != null) {
							circleHeight = System.Convert.ToSingle(reader.GetAttribute("circley"), CultureInfo.InvariantCulture);
						}

						OptionalLabelData optionalLabelData = new OptionalLabelData(reader.AttributeCount, toggleable, lineSpacing, angle, sizeDeltaX, sizeDeltaY,
																					overflowValue, resizeTextMinSize, resizeTextMaxSize, sprite, bracketWidth, bracketHeight,
																					bracketOffset, circleWidth, circleHeight);

						// Pivot comes from px/py and anchor from x/y, each 0 when absent.
						// Alignment falls back to UpperLeft when falgn is missing.
						slides[idx].labels.Add(new LabelData(attrs[0] as FontData,
															 new Vector2(System.Convert.ToSingle(reader.GetAttribute("px"), CultureInfo.InvariantCulture), System.Convert.ToSingle(reader.GetAttribute("py"), CultureInfo.InvariantCulture)),
															 new Vector2(System.Convert.ToSingle(reader.GetAttribute("x"), CultureInfo.InvariantCulture), System.Convert.ToSingle(reader.GetAttribute("y"), CultureInfo.InvariantCulture)),
															 (reader.GetAttribute("falgn") == null ? TextAnchor.UpperLeft :
																 (TextAnchor)System.Enum.Parse(typeof(TextAnchor), reader.GetAttribute("falgn"))),
															 optionalLabelData));
						// The label's text is the node after the element, and it is assigned to
						// the label just added.
						if(reader.Read()) {
							slides[idx].labels[slides[idx].labels.Count - 1].text = reader.Value;
						}
					}
				}
			}
			yield return null;
		}

		/// <summary>
		/// Yields a frame before each load, then takes the first sprite at images/ plus
		/// thumbFileName plus the index, such as "heart0" and "heart1" for two slides. A slide with
		/// no such sprite keeps whatever it already had.
		/// </summary>
		protected override IEnumerator LoadAndSetImage() {
			for(int i = 0; i < slides.Count; i++) {
				yield return null;
				var sprites = Resources.LoadAll<Sprite>("images/" + thumbFileName + i);
				if(sprites.Count() > 0) {
					slides[i].sprite = sprites[0];
				}
			}
		}

		/// <summary>
		/// Called from a toggle's listener. It shows the slide's sprite and description, then
		/// rebuilds the slide's labels.
		/// </summary>
		private void SetSlide(int index) {
			currentSlideIndex = index;
			MonoBehaviourSingleton<AssetViewerManager>.instance.imageView.sprite = slides[index].sprite;

			if(!string.IsNullOrEmpty(slides[index].title)) {
				// For ja and zh-Hans the title is wrapped in a black color tag instead of bold. A
				// slide without a title shows only its text.
				if(Localizer.currentLanguage == "ja" || Localizer.currentLanguage == "zh-Hans") {
					MonoBehaviourSingleton<AssetViewerManager>.instance.assetDescription = "<color=black>" + slides[index].title + "</color>\n" + slides[index].text;
				} else {
					MonoBehaviourSingleton<AssetViewerManager>.instance.assetDescription = "<b>" + slides[index].title + "</b>\n" + slides[index].text;
				}
			} else {
				MonoBehaviourSingleton<AssetViewerManager>.instance.assetDescription = slides[index].text;
			}

			MonoBehaviourSingleton<SlideshowToggleGroupManager>.instance.PositionSlideshowButtonLayout(true);

			// Clears the previous slide's labels and hides the labels toggle, which reappears only
			// if at least one label is toggleable.
			MonoBehaviourSingleton<AssetViewerManager>.instance.imageView.Clear();
			MonoBehaviourSingleton<AssetViewerManager>.instance.imageLabelsToggle.gameObject.SetActive(false);
			foreach(LabelData label in slides[index].labels) {
				MonoBehaviourSingleton<AssetViewerManager>.instance.imageView.AddSlideshowLabel(label);
				if(label.optionalLabelData.toggleable) {
					MonoBehaviourSingleton<AssetViewerManager>.instance.imageLabelsToggle.gameObject.SetActive(true);
				}
			}
			// Leaves the labels toggle on after every slide change.
			MonoBehaviourSingleton<AssetViewerManager>.instance.imageLabelsToggle.isOn = true;
		}
	}
}
