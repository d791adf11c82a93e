/*
 * A checklist row whose body Text is target, with clickable link Texts laid out inline after the
 * last line of that text. Links are appended as children after the row's original children, whose
 * count is recorded in Awake to mark where links begin. During vertical layout RepositionLinks
 * measures the body text with a TextGenerator, continues links after its final line, and wraps
 * them onto new lines when they pass the row's width. The extra height from wrapped lines and a
 * fixed spacing are added to the row's min and preferred heights.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

using AssetList;

namespace UnityEngine.UI {
    [RequireComponent(typeof(ToggleBase))]
    public class ChecklistScrollElement : ScrollRectElement {
        private const float OVERRIDE_SPACING = 16.0f;

        private int baseChildren;
        /// <summary>
        /// Height in units added by wrapped link lines. It is recomputed on each RepositionLinks
        /// call, so the heights reflect the most recent layout pass.
        /// </summary>
        private float extraLineDelta = 0.0f;

        /// <summary>
        /// TextGenerator measures in pixels, and dividing by this converts measurements into layout
        /// units.
        /// </summary>
        public float scaleFactor {
            get {
                return target.pixelsPerUnit;
            }
        }

        protected override void Awake() {
            base.Awake();
            baseChildren = transform.childCount;
        }

        #region PUBLIC METHODS

        public void InitToggle(bool startState, UnityAction<bool> callback) {
            ToggleBase tog = GetComponent<ToggleBase>();
            // The listener is attached only after the start state is set, so that assignment
            // cannot reach callback.
            tog.isOn = startState;
            tog.onValueChanged.AddListener(callback);
        }
        #endregion

        #region OVERRIDES

        public override float minHeight {
            get {
                return base.minHeight + extraLineDelta + OVERRIDE_SPACING;
            }
        }
        public override float preferredHeight {
            get {
                return base.preferredHeight + extraLineDelta + OVERRIDE_SPACING;
            }
        }
        public override void CalculateLayoutInputVertical() {
            base.CalculateLayoutInputVertical();
            RepositionLinks();
        }

        #endregion

        #region LINKS

        public void GenerateLinks(ChecklistElement element) {
            //add in the links!
            Text result;
            for (int i = 0; i < element.links.Count; i++) {
                var currlink = element.links[i];
                result = SingletonParam<ChecklistScrollParameters>.instance.GetLinkObject(transform).GetComponent<Text>();
                // Every link but the last gets a trailing comma. For example, links numbered 3 and
                // 7 become " 3," and " 7".
                result.text = " " + currlink.numberID + ((i == element.links.Count - 1) ? string.Empty : ",");

                result.GetComponent<Button>().onClick.AddListener(() => {
                    AnalyticsWrapper.SendEvent("Checklist", "Asset Number", null);
                    // currlink is declared inside the loop, so each button runs its own chapter's
                    // Execute and then its transition.
                    StartCoroutine(currlink.Execute(() => {
                        UIAnimator.instance.AnimateTransition("home", currlink.animTarget);
                        GUIMisc.RegisterBackFunction(currlink.BackButtonFunctionality);
                    }));
                });
            }
        }

        public void RepositionLinks() {
            Text result;

            //Initial prepass for spacing
            TextGenerator generator = new TextGenerator();
            TextGenerationSettings settings = target.GetGenerationSettings(new Vector2(((target.transform as RectTransform).rect.width), LayoutUtility.GetPreferredSize(target.transform as RectTransform, 1)));

            // The body text is rewritten with the language-ending result before any measurement,
            // so the links are placed against the text as it will be shown.
            text = TextLocalizedModifyEndings.ModifyLanguageEndings(text, generator, settings);

            generator.Populate(text, settings);//bake the first pass

            float currY = 0;
            extraLineDelta = 0;
            // Adding the heights of every line except the last gives the downward offset of the
            // last line's top.
            for (int i = 0; i < generator.lineCount - 1; i++) {
                currY -= generator.lines[i].height;
            }

            // When the last line closes a bold or italic tag opened on an earlier line, the
            // opening tag is added back so the width is measured with that style.
            string finalLineSubstring = text.Substring(generator.lines[generator.lineCount - 1].startCharIdx);
            if (finalLineSubstring.Contains("</b>") && !finalLineSubstring.Contains("<b>")) {
                finalLineSubstring = "<b>" + finalLineSubstring;
            }
            if (finalLineSubstring.Contains("</i>") && !finalLineSubstring.Contains("<i>")) {
                finalLineSubstring = "<i>" + finalLineSubstring;
            }

            // Links start where the last line of body text ends.
            float currX = generator.GetPreferredWidth(finalLineSubstring, settings) / scaleFactor;

            for (int i = baseChildren; i < transform.childCount; i++) {
                result = transform.GetChild(i).GetComponent<Text>();

                //determine size
                float sizeX = generator.GetPreferredWidth(result.text, settings) / scaleFactor;

                // A link that would pass the right edge moves to a new line at x 0, one first-line
                // height lower, and drops its leading space. For example, with a width of 300,
                // currX 280 and a link 30 wide, the link wraps. A link that stays on the line gets
                // a leading space if it lacks one.
                if (currX + sizeX > target.cachedTextGeneratorForLayout.rectExtents.width / scaleFactor) {//if were past boundary
                    if (result.text.StartsWith(" ")) {//remove padding requirement
                        result.text = result.text.Substring(1);
                        sizeX = generator.GetPreferredWidth(result.text, settings) / scaleFactor;
                    }
                    currY -= generator.lines[0].height;
                    extraLineDelta += generator.lines[0].height / scaleFactor;
                    currX = 0;
                }
                else if (!result.text.StartsWith(" ")) {
                    result.text = " " + result.text;
                    sizeX = generator.GetPreferredWidth(result.text, settings) / scaleFactor;
                }

                result.rectTransform.sizeDelta = new Vector2(sizeX, generator.GetPreferredHeight(result.text, settings) / scaleFactor);
                // currY is still in pixels and is converted here, while currX is already in units.
                result.rectTransform.anchoredPosition = new Vector2(currX, currY / scaleFactor);
                currX += sizeX;
            }
        }
        #endregion
    }
}
