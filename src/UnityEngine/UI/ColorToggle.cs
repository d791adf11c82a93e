/*
 * Abstract toggle base that adds two serialized colors, white and black by default, for subclasses
 * to use.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    public abstract class ColorToggle : ToggleBase {
        [SerializeField]
        protected Color upColor = UnityEngine.Color.white;
        [SerializeField]
        protected Color downColor = UnityEngine.Color.black;
    }
}
