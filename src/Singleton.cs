/// <summary>
/// This is a generic class which allows us to create singleton instances of a class. This allows us to have pseudo global variables for that class.
/// 
/// Usage: public class ClassName : Singleton<ClassName> {...}
/// 
/// This is only suitable for code which does not require data instanced to an individual object. 
/// MonoBehaviours must inherit MonoBehaviourSingleton<> to make use.
/// </summary>
/// <typeparam name="T">the class of which to make a singleton, set as itself</typeparam>
public abstract class Singleton<T> where T : Singleton<T>, new()
{
    protected Singleton() { }

    /// <summary>
    /// Created once when the type is first used, so the constructor must not depend on scene state.
    /// </summary>
    public static readonly T instance = new T();
}

/// <summary>
/// The SingletonParam is handy when you need to initialize your Singleton post-instantiation
/// </summary>
[System.Serializable]
public abstract class SingletonParam<T> where T : SingletonParam<T>
{
    public SingletonParam()
    {
        // Each new instance replaces the static one, so the latest constructed object wins.
        instance = this as T;
    }
    public static T instance { get; private set; }
}
