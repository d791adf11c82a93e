using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    /// <summary>
    /// Layout child widths based on relative size within a list
    /// </summary>
    public abstract class FlexibleLayoutGroup : LayoutGroup {
        /// <summary>
        /// Defines the layout behavior of an object when it is a child of a flexible layout manager
        /// </summary>
        public enum LayoutType : int {
            /// <summary>
            /// The object will not be affected by size manager
            /// </summary>
            None = 0,
            /// <summary>
            /// The element will be relative to the layout
            /// i.e. if there are 4 relative elements of sizes 1:2:3:4, their actual widths will be 0.1 * layoutWidth, 0.2 * layoutWidth, 0.3 * layoutWidth, 0.4 * layoutWidth
            /// </summary>
            UseLayout = 1,
            /// <summary>
            /// The element will be equal to the section of the width it's supposed to take
            /// i.e. if there are 4 elements of widths 1:2:3:4, they will all get layoutWidth / 4 as their width
            /// </summary>
            ForceExpand = 2,
            Fixed = None // the name the layout code uses for an axis it leaves alone
        }

        /// <summary>
        /// Derived groups decide how these settings apply per axis.
        /// </summary>
        public abstract LayoutType childWidthLayoutBehavior { get; set; }
        public abstract LayoutType childHeightLayoutBehavior { get; set; }
    }
}
