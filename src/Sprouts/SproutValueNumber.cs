using TMPro;
using UnityEngine;

namespace Sprouts
{
    /// <summary>
    /// The number floating over a sprout: what its current stage would give.
    /// </summary>
    public class SproutValueNumber : MonoBehaviour
    {
        [SerializeField] private TMP_Text _valueText;

        public void Show(int value)
        {
            if (_valueText == null)
            {
                return;
            }
            _valueText.gameObject.SetActive(true);
            _valueText.SetText(value.ToString());
        }

        public void Hide()
        {
            if (_valueText != null)
            {
                _valueText.gameObject.SetActive(false);
            }
        }
    }
}
