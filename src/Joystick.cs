using UnityEngine;

/// <summary>
/// On-screen stick of the quiz screen; only held as a field, it takes no input of its own here.
/// </summary>
public class Joystick : MonoBehaviour
{
}
