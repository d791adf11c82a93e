using UnityEngine;

/// <summary>
/// A ColorManager entry: the structure a picking colour stands for.
/// </summary>
public class ColorHashElement
{
    private GameObject obj;

    public ColorHashElement(GameObject obj)
    {
        this.obj = obj;
    }

    public static explicit operator GameObject(ColorHashElement element)
    {
        return element == null ? null : element.obj;
    }
}
