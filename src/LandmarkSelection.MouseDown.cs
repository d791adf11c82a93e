using UnityEngine;

public partial class LandmarkSelection
{
    /// <summary>
    /// Takes the colour sampled under the pointer (or given for a landmark) as the selection colour
    /// and returns its picking key.
    /// </summary>
    public void CheckMouseDown(Color sampled, out Vector3 key)
    {
        selectionColor = sampled;
        key = ColorManager.ToKey(sampled);
    }
}
