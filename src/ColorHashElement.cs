using UnityEngine;

/// <summary>
/// A ColorManager entry: the structure a picking colour stands for.
/// </summary>
public class ColorHashElement : BodyStructure
{
    public ColorHashElement(GameObject obj) : base(obj)
    {
    }
}
