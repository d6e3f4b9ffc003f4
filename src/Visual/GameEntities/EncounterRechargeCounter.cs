using TMPro;
using UnityEngine;

namespace Visual.GameEntities
{
    /// <summary>
    /// Shows the rounds left before an interact is ready; hidden at 0.
    /// </summary>
    public class EncounterRechargeCounter : MonoBehaviour
    {
        [SerializeField] private TMP_Text _counterText;

        public void Show(int roundsLeft)
        {
            _counterText.gameObject.SetActive(roundsLeft > 0);
            _counterText.SetText(roundsLeft.ToString());
        }
    }
}
