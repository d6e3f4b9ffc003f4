using UnityEngine;

namespace Visual.ActionVisualControllers
{
    /// <summary>
    /// The highlight shown on an entity the player can act on; suppressed while it cannot.
    /// </summary>
    public class GenericHighlightVisualController : MonoBehaviour
    {
        [SerializeField] private GameObject _highlightObject;

        public void SetSuppressed(bool suppressed)
        {
            _highlightObject.SetActive(!suppressed);
        }
    }
}
