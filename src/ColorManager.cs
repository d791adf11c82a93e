using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The picking colours: hands out a unique colour per structure and maps each colour (as a Vector3
/// key) to its object. Layered like ReplacementDict, so an extra scene's colours go with it on Clear.
/// Black (Vector3.zero) is never handed out and stands for "nothing".
/// </summary>
[Serializable]
public class ColorManager
{
    public Shader revealSecretShader;
    public Shader transSecretShader;
    /// <summary>
    /// Alpha of the transparent copy of a structure's material.
    /// </summary>
    public float transLevel = 0.3f;

    private ReplacementDict<Vector3, ColorHashElement> map;
    private List<int> layerStarts;
    private int nextColor;
    private Color lastColor;

    public static Vector3 ToKey(Color color)
    {
        return new Vector3(color.r, color.g, color.b);
    }

    public void Init()
    {
        map = new ReplacementDict<Vector3, ColorHashElement>();
        layerStarts = new List<int>();
        nextColor = 1;
    }

    public void Split()
    {
        map.Split();
        layerStarts.Add(nextColor);
    }

    /// <summary>
    /// Drops the top layer and frees its colours for reuse.
    /// </summary>
    public void Clear()
    {
        if (layerStarts.Count > 0)
        {
            map.Clear();
            nextColor = layerStarts[layerStarts.Count - 1];
            layerStarts.RemoveAt(layerStarts.Count - 1);
        }
    }

    /// <summary>
    /// The next unused colour: a counter spread over the 8-bit red, green and blue channels.
    /// </summary>
    public Color GetColor()
    {
        int n = nextColor++;
        lastColor = new Color((n & 0xFF) / 255f, ((n >> 8) & 0xFF) / 255f, ((n >> 16) & 0xFF) / 255f, 1f);
        return lastColor;
    }

    /// <summary>
    /// Registers obj under the colour last handed out by GetColor. Returns true when the shared
    /// material's colour is not yet any structure's key, so it may be overwritten with the new
    /// colour; a colour already taken by another structure sharing the material is kept.
    /// </summary>
    public bool GetKeyAndAdd(GameObject obj, Color sharedColor, out Vector3 key)
    {
        bool overwrite = !map.ContainsKey(ToKey(sharedColor));
        key = ToKey(lastColor);
        map.Add(key, new ColorHashElement(obj));
        return overwrite;
    }

    public bool ContainsKey(Vector3 key)
    {
        return map.ContainsKey(key);
    }

    public ColorHashElement this[Vector3 key]
    {
        get { return map[key]; }
    }

    public bool TryGetValue(Vector3 key, out ColorHashElement element)
    {
        return map.TryGetValue(key, out element);
    }
}
