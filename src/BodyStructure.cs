using UnityEngine;

/// <summary>
/// A registered structure of the body (an object named "Name#flags~ID"), kept by its ID.
/// </summary>
public class BodyStructure
{
    private GameObject obj;

    public BodyStructure(GameObject obj)
    {
        this.obj = obj;
    }

    public static explicit operator GameObject(BodyStructure structure)
    {
        return structure == null ? null : structure.obj;
    }
}
