/*
 * OnResize pins this rect to its parent's top edge and gives it the canvas height.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class ScreenHeightResizer : MonoBehaviour
{
    public void OnResize()
    {
        (transform as RectTransform).SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, 0.0f, ScaleFactor.canvasSize.y);
    }
}
