using UnityEngine;

/// <summary>
/// Has no behaviour; both Unity messages are empty.
/// </summary>
public class SplitUIAnimation : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
