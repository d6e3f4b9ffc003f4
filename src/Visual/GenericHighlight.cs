using UnityEngine;

namespace Visual
{
    /// <summary>
    /// Shows a highlight object over its owner, e.g. a card the pointer rests on.
    /// </summary>
    public class GenericHighlight : MonoBehaviour
    {
        [SerializeField] private GameObject _highlightObject;

        public bool Highlighted => _highlightObject != null && _highlightObject.activeSelf;

        public void SetHighlighted(bool highlighted)
        {
            if (_highlightObject != null)
            {
                _highlightObject.SetActive(highlighted);
            }
        }
    }
}
