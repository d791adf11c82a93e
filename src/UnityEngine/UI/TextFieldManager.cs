/*
 * A singleton that serves TextFieldAttributes by category ID. On Awake it edits each configured
 * entry in place. It fills a null jaFont or zhFont with the manager's defaults and, on phone
 * builds, adds phoneFontSizeModifier to each positive size unless the entry opts out. It then
 * builds a lookup dictionary.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace UnityEngine.UI
{
    public class TextFieldManager : global::MonoBehaviourSingleton<TextFieldManager>
    {
        [SerializeField]
        private Font jaFont;

        [SerializeField]
        private Font zhFont;

        [SerializeField]
        private int phoneFontSizeModifier;

        [SerializeField]
        private TextFieldAttributes[] attributesArray;
        private Dictionary<string, TextFieldAttributes> attributesDict;

        protected override void Awake()
        {
            base.Awake();

            foreach (TextFieldAttributes attr in attributesArray)
            {
                if (attr.jaFont == null)
                {
                    attr.JaFont = jaFont;
                }

                if (attr.ZhFont == null)
                {
                    attr.ZhFont = zhFont;
                }

                if (global::DeviceManager.isPhoneVersion && !attr.excludeFromFontSizeModifier)
                {
                    // Only positive sizes change: 0 stays 0, while 14 with a modifier of 2 becomes
                    // 16.
                    if (attr.fontSize > 0)
                        attr.fontSize += phoneFontSizeModifier;

                    if (attr.jaFontSize > 0)
                        attr.jaFontSize += phoneFontSizeModifier;

                    if (attr.zhFontSize > 0)
                        attr.zhFontSize += phoneFontSizeModifier;

                    if (attr.deFontSize > 0)
                        attr.deFontSize += phoneFontSizeModifier;
                }
            }

            // ToDictionary throws if two entries share an ID or an ID is null.
            attributesDict = attributesArray.ToDictionary(key => key.textFieldCategoryID, value => value);
        }

        public TextFieldAttributes GetAttributes(string id)
        {
            // Valid only after Awake; an unknown ID throws KeyNotFoundException.
            return attributesDict[id];
        }
    }
}
