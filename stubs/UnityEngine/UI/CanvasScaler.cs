// Stand-in for Unity's UI: CanvasScaler (constant pixel size mode: the canvas takes scaleFactor).
namespace UnityEngine.UI
{
    /// <summary>Applies scaleFactor to the Canvas on its object when enabled and every frame (1 when disabled),
    /// as Unity's ConstantPixelSize mode; the root canvas rect is then the screen size divided by it.</summary>
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : EventSystems.UIBehaviour
    {
        [SerializeField] float m_ScaleFactor = 1;

        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }

        protected override void OnEnable()
        {
            base.OnEnable();
            Handle();
        }

        protected override void OnDisable()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas != null)
            {
                canvas.scaleFactor = 1;
            }
            base.OnDisable();
        }

        protected virtual void Update()
        {
            Handle();
        }

        void Handle()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas != null && canvas.scaleFactor != m_ScaleFactor)
            {
                canvas.scaleFactor = m_ScaleFactor;
            }
        }
    }
}
