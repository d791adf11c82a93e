// Stand-in for Unity's UI: UIBehaviour, the base of UI components (messages as overridable methods).
namespace UnityEngine.EventSystems
{
    /// <summary>MonoBehaviour whose Unity messages are protected virtual methods, as in Unity's UI.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }

        protected virtual void OnTransformParentChanged()
        {
        }
    }
}
