/*
 * Invokes the inspector-wired callback only while the split-screen gate is open.
 */
using UnityEngine;
using UnityEngine.Events;

public class BasicSplitScreenEventGate : SplitScreenEventGate<UnityEvent>
{
    public void OnEventTriggered()
    {
        if (gateOpen)
        {
            callback.Invoke();
        }
    }
}
