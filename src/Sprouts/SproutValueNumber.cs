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
            _valueText.gameObject.SetActive(true);
            _valueText.SetText(value.ToString());
        }

        public void Hide()
        {
            _valueText.gameObject.SetActive(false);
        }
    }
}
