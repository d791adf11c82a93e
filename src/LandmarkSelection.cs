/*
 * Lets the user pick landmarks on one isolated bone by colour. Init swaps the bone's materials to
 * a landmark shader with a rainbow texture and sets the selection colour to black. Callers then
 * register each landmark's colour in colorMaps, and SelectEvent compares selectionColor with the
 * material and with those colours before reporting through the SelectionFunctions callbacks. Init
 * must run before any SelectEvent, because SelectEvent looks the bone up by isolatedBoneID.
 * Unload, called on asset navigation, clears the ID and the map.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class LandmarkSelection : ISelectionStrategy
{
    /// <summary>
    /// Put on each bone renderer's material by AssignLandmarkTexture; the constructor picks it by
    /// ScaleFactor.retina.
    /// </summary>
    private Shader landmarkShader;
    private Shader secretLandmarkShader;
    /// <summary>
    /// Compared with the material's _SelectionColor and with colorMaps; black and white mean no
    /// landmark, and AssignLandmarkTexture resets it to black.
    /// </summary>
    Color selectionColor;
    const string rainbowMapPath = "landmarks/skeleton_rainbow/";
    /// <summary>
    /// Set true after a deselect. While it is true, a later select first raises
    /// onSelectOrDeselect(true), and a black or white colour does not deselect again.
    /// </summary>
    bool lastColorWasBorW;
    /// <summary>
    /// Landmark data keyed by landmark ID; AddToColorMap fills it, Unload empties it, and the
    /// colour search takes the first match it enumerates.
    /// </summary>
    Dictionary<string, AssetList.BoneView.ILandmarkData> colorMaps;

    /// <summary>
    /// Largest summed per-channel RGB difference that still counts as a match. Example: r off by
    /// 0.05, g by 0.05 and b by 0.02 sums to 0.12, a match; with b off by 0.04 the sum is 0.14, no
    /// match.
    /// </summary>
    const float maxColorDistance = 0.129f;
    /// <summary>
    /// Key into activeStructures for the bone that SelectEvent works on; null after Unload.
    /// </summary>
    public string isolatedBoneID { get; private set; }

    /// <summary>
    /// Loads the shaders once and starts with an empty map; no bone is touched until Init.
    /// </summary>
    public LandmarkSelection()
    {
        if (ScaleFactor.retina)
        {
            landmarkShader = Resources.Load<Shader>("shaders/Secret-Super-Matcap-Bump-Landmark");
        }
        else
        {
            landmarkShader = Resources.Load<Shader>("shaders/Secret-VertexLit-Landmark");
        }
        secretLandmarkShader = Resources.Load<Shader>("shaders/Secret-Landmark");
        colorMaps = new Dictionary<string, AssetList.BoneView.ILandmarkData>();
    }

    public Shader revealSecretShader { get { return secretLandmarkShader; } }

    /// <summary>
    /// Registers Unload on asset navigation so the colour map resets per bone, once however often
    /// a bone view is opened.
    /// </summary>
    public void Init(string id)
    {

        AssetViewerManager.instance.GoToNextOrPreviousAsset -= Unload;
        AssetViewerManager.instance.GoToNextOrPreviousAsset += Unload;
        isolatedBoneID = id;
        // Reworks the whole hierarchy of the bone and resets selectionColor to black, so selection
        // starts from the deselected state.
        AssignLandmarkTexture((GameObject)SystemLoader.instance.activeStructures[id]);
    }

    /// <summary>
    /// Bound to asset navigation by Init; after it, AddToColorMap must refill the map for the next
    /// bone.
    /// </summary>
    public void Unload()
    {
        isolatedBoneID = null;
        colorMaps.Clear();
    }

    public void AddToColorMap(string id, AssetList.BoneView.ILandmarkData data)
    {
        // Dictionary.Add throws on a duplicate ID, so each landmark can be added once per bone
        // until Unload.
        colorMaps.Add(id, data);
    }

    public AssetList.BoneView.ILandmarkData GetDataByID(string id)
    {
        // The indexer throws KeyNotFoundException for an ID that has not been added since the last
        // Unload.
        return colorMaps[id];
    }

    /// <summary>
    /// Passes the landmark's stored colour to CheckMouseDown, then selects by ID, which skips the
    /// colour search.
    /// </summary>
    public void SelectObjectByID(string id)
    {
        Vector3 garbage;
        CheckMouseDown(colorMaps[id].color, out garbage);
        SelectEvent(id);
    }

    public void DeselectAll()
    {
        Vector3 garbage;
        // Passes black, the colour that SelectEvent treats as no landmark.
        CheckMouseDown(Color.black, out garbage);
        SelectEvent(null);
    }

    public void SelectEvent()
    {
        // Runs only when CheckTouch is false, no drag is under way and fewer than two touches are
        // down; the landmark is then found by colour.
        if (!GUIMisc.CheckTouch() && !AssetViewerManager.instance.isDragging && MobileControlFunctions.instance.totalTouches < 2)
        {
            SelectEvent(null);
        }
    }

    /// <summary>
    /// Acts only when the sampled colour differs from the material's and is not black or white.
    /// Otherwise it deselects, unless the previous state was already black or white with a black or
    /// white sample. Without an ID, the first landmark within maxColorDistance is chosen.
    /// </summary>
    public void SelectEvent(string landmarkID)
    {
        GameObject bone = (GameObject)SystemLoader.instance.activeStructures[isolatedBoneID];
        if (bone != null)
        {
            Renderer boneRenderer = bone.GetComponentInChildren<Renderer>();
            if (boneRenderer != null)
            {
                // Select branch: the colour differs from the material's and is a real landmark
                // colour. Example: the material shows black and selectionColor is a landmark red,
                // so red is written and the landmark is looked up.
                if (boneRenderer.sharedMaterial.GetColor("_SelectionColor") != selectionColor && selectionColor != Color.black && selectionColor != Color.white)
                {
                    // After AssignLandmarkTexture has accessed .material, sharedMaterial is that
                    // renderer's own instance, so only this bone changes colour.
                    if (bone.GetComponent<Renderer>() == null)
                    {
                        foreach (Renderer render in bone.GetComponentsInChildren<Renderer>())
                        {
                            render.sharedMaterial.SetColor("_SelectionColor", selectionColor);
                        }
                    }
                    else
                    {
                        boneRenderer.sharedMaterial.SetColor("_SelectionColor", selectionColor);
                    }
                    // If no landmark is within range, the callbacks are skipped, but the material
                    // keeps the new colour.
                    if (landmarkID == null)
                    {
                        foreach (KeyValuePair<string, AssetList.BoneView.ILandmarkData> landmark in colorMaps)
                        {
                            if (Mathf.Abs(landmark.Value.color.r - selectionColor.r) + Mathf.Abs(landmark.Value.color.g - selectionColor.g) + Mathf.Abs(landmark.Value.color.b - selectionColor.b) <= maxColorDistance)
                            {
                                landmarkID = landmark.Key;
                                break;
                            }
                        }
                    }
                    if (landmarkID != null)
                    {
                        // When coming from a deselected state, listeners get a select notice
                        // before the ID.
                        if (lastColorWasBorW && SelectionFunctions.instance.onSelectOrDeselect != null)
                        {
                            SelectionFunctions.instance.onSelectOrDeselect.Invoke(true);
                        }
                        if (SelectionFunctions.instance.onSelectWithID != null)
                        {
                            SelectionFunctions.instance.onSelectWithID.Invoke(landmarkID);
                        }
                    }
                }
                else if (!lastColorWasBorW || (selectionColor != Color.black && selectionColor != Color.white))
                {
                    if (bone.GetComponent<Renderer>() == null)
                    {
                        foreach (Renderer render in bone.GetComponentsInChildren<Renderer>())
                        {
                            render.sharedMaterial.SetColor("_SelectionColor", Color.black);
                        }
                    }
                    else
                    {
                        boneRenderer.sharedMaterial.SetColor("_SelectionColor", Color.black);
                    }
                    if (SelectionFunctions.instance.onSelectOrDeselect != null)
                    {
                        SelectionFunctions.instance.onSelectOrDeselect.Invoke(false);
                    }
                    if (SelectionFunctions.instance.onSelectWithID != null)
                    {
                        // An empty ID tells onSelectWithID listeners that nothing is selected.
                        SelectionFunctions.instance.onSelectWithID.Invoke(string.Empty);
                    }
                    lastColorWasBorW = true;
                }
            }
        }
    }

    /// <summary>
    /// Maps a material name to its texture file under rainbowMapPath. Unity appends " (Instance)"
    /// to a material cloned through .material. Any other name logs an error and returns false with
    /// an empty result.
    /// </summary>
    bool GetRainbowName(string materialName, out string result)
    {

        switch (materialName)
        {
            case "Cartilage and Discs (Instance)":
                result = "Cartilage_and_Discs_rainbow_Pure";
                break;
            case "SFoot_Bones (Instance)":
                result = "Foot_Bones_rainbow_Pure";
                break;
            case "Hand_Bones (Instance)":
                result = "Hand_Bones_rainbow_Pure";
                break;
            case "Hip (Instance)":
                result = "Hip_rainbow_Pure";
                break;
            case "Leg Bones (Instance)":
                result = "Leg_Bones_rainbow_Pure";
                break;
            case "Ribcage_Mandible (Instance)":
                result = "Ribcage_Mandible_rainbow_Pure";
                break;
            case "Sacrum_Lower_Spine (Instance)":
                result = "Sacrum_Lower_Spine_rainbow_Pure";
                break;
            case "Shoulder_Arm (Instance)":
                result = "Shoulder_Arm_rainbow_Pure";
                break;
            case "Skull_Back (Instance)":
                result = "Skull_Back_rainbow_Pure";
                break;
            case "Skull_Front (Instance)":
                result = "Skull_Front_rainbow_Pure";
                break;
            case "Skull_Inner (Instance)":
                result = "Skull_Inner_rainbow_Pure";
                break;
            case "Spine_Upper (Instance)":
                result = "Spine_Upper_rainbow_Pure";
                break;
            default:
                Debug.LogError("NAME DIDN'T MATCH ANTHING: " + materialName);
                result = string.Empty;
                return false;
        }
        return true;
    }

    /// <summary>
    /// Recurses depth-first until it reaches objects that have a Renderer; the children of such an
    /// object are not visited.
    /// </summary>
    void AssignLandmarkTexture(GameObject obj)
    {

        if (obj.GetComponent<Renderer>() != null)//means you found a bone with the renderer on it
        {
            // .material clones the material for this renderer, so the shader swap and texture do
            // not reach other objects that share the asset.
            obj.GetComponent<Renderer>().material.shader = landmarkShader;

            string rainbowName;
            // An unmatched name keeps the new shader but gets no landmark texture.
            if(GetRainbowName(obj.GetComponent<Renderer>().material.name, out rainbowName))
            {
                obj.GetComponent<Renderer>().material.SetTexture("_LandmarkTex", 
                    Resources.Load<Texture2D>(rainbowMapPath + rainbowName));
            }
            // Setting both the material and the field keeps them equal, so SelectEvent's
            // comparison starts from the deselected state.
            obj.GetComponent<Renderer>().sharedMaterial.SetColor("_SelectionColor", Color.black);
            selectionColor = Color.black;
        }
        else if (obj.transform.childCount > 0)
        {
            foreach (Transform child in obj.transform)
            {
                AssignLandmarkTexture(child.gameObject);
            }
        }
    }
}
