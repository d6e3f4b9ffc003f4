// Stand-in of UnityEngine.UI's Graphic, Image and UIBehaviour (state only) for this game's console player.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        /// <summary>
        /// Setting color only stores the value here; Unity's Graphic also marks its vertices dirty
        /// when the color changes, so no redraw is asked for.
        /// </summary>
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] private Sprite m_Sprite;

        /// <summary>
        /// The setter only stores the sprite; Unity's Image also marks its layout and vertices
        /// dirty when the sprite changes.
        /// </summary>
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }
}
