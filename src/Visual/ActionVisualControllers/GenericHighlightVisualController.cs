using UnityEngine;

namespace Visual.ActionVisualControllers
{
    /// <summary>
    /// The highlight shown on an entity the player can act on; suppressed while it cannot.
    /// </summary>
    public class GenericHighlightVisualController : MonoBehaviour
    {
        [SerializeField] private GameObject _highlightObject;

        private bool _suppressed;

        public bool Suppressed => _suppressed;

        public void SetSuppressed(bool suppressed)
        {
            _suppressed = suppressed;
            if (_highlightObject != null)
            {
                _highlightObject.SetActive(!suppressed);
            }
        }
    }
}
