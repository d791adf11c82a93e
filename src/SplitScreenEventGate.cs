using UnityEngine;
using UnityEngine.Events;


/// <summary>
/// An abstract class which allows for other objects to be connected to a callback,
/// and to set the triggering of that callback to depend on its state. 
/// </summary>
public abstract class SplitScreenEventGate<T> : MonoBehaviour where T : UnityEventBase
{
    /// <summary>
    /// This determins what when to trigger callbacks.
    /// If false, will trigger when in split screen mode.
    /// If true, will trigger when not in split screen mode.
    /// </summary>
    [SerializeField]
    private bool gateClosedInSplitScreen;

    /// <summary>
    /// The callback game objects are to connect to which triggers
    /// the actions. Connected in inspector.
    /// </summary>
    [SerializeField]
    protected T callback;

    /// <summary>
    /// Wether or not the event will be fired when callback is triggered.
    /// </summary>
    protected bool gateOpen
    {
        // Read on every access, so the gate follows the current screen mode rather than the mode
        // at startup.
        get
        {
            // XOR truth table: split screen with the flag false opens the gate, split screen with
            // the flag true closes it, and outside split screen the flag's value is the result.
            return (gateClosedInSplitScreen ^ ScreenAspectManager.IsSplitScreenMode(-1f));
        }
    }
}
