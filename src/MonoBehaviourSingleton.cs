using UnityEngine;

/// <summary>
/// Singleton base for MonoBehaviours: the component that wakes up last becomes the instance.
/// Subclasses declare their own Start and Update; those that override Awake call base.Awake().
/// </summary>
/// <typeparam name="T">the class of which to make a singleton, set as itself</typeparam>
public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviourSingleton<T>
{
    public static T instance { get; private set; }

    protected virtual void Awake()
    {
        instance = (T)this;
    }
}
