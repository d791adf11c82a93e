using UnityEngine;

/// <summary>
/// A structure with a renderer, and its materials: the picking copy (secretColor), the
/// see-through copy (transparent, null for shaders that are already see-through) and the base one.
/// </summary>
public class BodyStructureWithRenderer : BodyStructure
{
    public Material secretColor;
    public Material transparent;
    public Material baseMaterial;

    public BodyStructureWithRenderer(GameObject obj) : base(obj)
    {
    }
}
