using UnityEngine;

/// <summary>
/// Pointer picking and panning for the body viewer. Picking casts a ray through the press point,
/// in place of rendering the picking colours and reading the pixel, and takes the colour the
/// active selection strategy shows there: the structure's _SecretColor, or the landmark map's
/// colour on an isolated bone. currentKey is that colour's ColorManager key, Vector3.zero (black)
/// when nothing is under the pointer.
/// </summary>
public class KeyboardMouseFunctions : MonoBehaviourSingleton<KeyboardMouseFunctions>
{
    public Vector3 currentKey { get; private set; }
    [System.NonSerialized]
    public bool keyFocus;
    private Vector3 panCameraPosition;
    private Quaternion panCameraRotation;

    public void IsMouseOverObject()
    {
        LandmarkSelection landmarks = SelectionFunctions.instance.activeSelectionStrategy as LandmarkSelection;
        Color picked = Color.black;
        // Only what the camera draws can be picked: the nearest hit on a shown renderer in its
        // culling mask.
        Camera cam = Main_VB.instance.mainCamera;
        RaycastHit[] hits = Physics.RaycastAll(cam.ScreenPointToRay(new Vector3(Main_VB.instance.clickX, Main_VB.instance.clickY, 0)), Mathf.Infinity, cam.cullingMask);
        System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        foreach (RaycastHit hit in hits)
        {
            Renderer r = hit.collider.GetComponent<Renderer>();
            if (r != null && r.enabled)
            {
                picked = landmarks != null ? LandmarkColor(hit, r) : StructureColor(hit);
                break;
            }
        }

        Vector3 key = ColorManager.ToKey(picked);
        if (landmarks != null)
            landmarks.CheckMouseDown(picked, out key);
        currentKey = key;

        if (SystemLoader.instance.colorManager.ContainsKey(currentKey))
            Main_VB.instance.mouseDownOnBody = true;
    }

    /// <summary>
    /// The colour of the bone's landmark map at the hit point.
    /// </summary>
    static Color LandmarkColor(RaycastHit hit, Renderer r)
    {
        Texture2D map = r.sharedMaterial.GetTexture("_LandmarkTex") as Texture2D;
        return map != null ? map.GetPixelBilinear(hit.textureCoord.x, hit.textureCoord.y) : Color.black;
    }

    /// <summary>
    /// The picking colour SystemLoader gave the structure that was hit.
    /// </summary>
    static Color StructureColor(RaycastHit hit)
    {
        BodyStructure structure;
        SystemLoader.instance.activeStructures.TryGetValue(hit.collider.gameObject.GetID(), out structure);
        BodyStructureWithRenderer withRenderer = structure as BodyStructureWithRenderer;
        return withRenderer != null && withRenderer.secretColor != null ? withRenderer.secretColor.GetColor("_SecretColor") : Color.black;
    }

    /// <summary>
    /// Pans while the middle or right button (or TogglePan) is on and a button or finger is down:
    /// the body follows the pointer's (the first touch's, else the mouse's) motion at the near
    /// plane since the anchor Main_VB.clickVector, times the drag speed, and the anchor moves on to
    /// the pointer. Camera moves bring the body back to its start.
    /// </summary>
    public void CustomMouseDrag()
    {
        Camera cam = Main_VB.instance.mainCamera;
        Vector3 screen = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
        Vector3 pointer = cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, cam.nearClipPlane));
        bool down = Input.touchCount > 0 || Input.GetMouseButton(0) || Input.GetMouseButton(1) || Input.GetMouseButton(2);
        // After an instant camera move the anchor is no longer under the pointer, so it is only taken again.
        if (down && cam.transform.position == panCameraPosition && cam.transform.rotation == panCameraRotation)
            Main_VB.instance.fullBody.transform.position += (pointer - Main_VB.instance.clickVector) * Main_VB.instance.GetDragBodySpeed();
        Main_VB.instance.clickVector = pointer;
        panCameraPosition = cam.transform.position;
        panCameraRotation = cam.transform.rotation;
    }
}
