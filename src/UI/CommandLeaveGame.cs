using Enums;
using Managers;
using TMPro;
using UnityEngine;

namespace UI
{
    // Leaves the run entirely and closes the game session, resolving the outcome
    // as a retreat first.
    public class CommandLeaveGame : MonoBehaviour
    {
        [SerializeField]
        private string _leaveLabel = "ui_menu_leave_game";
        // Shown while the run's success conditions are secured: leaving then ends the run as a victory.
        [Tooltip("Shown while the run's success conditions are secured: leaving then ends the run as a victory.")]
        [SerializeField]
        private string _leaveWithSuccessLabel = "ui_menu_leave_game_win";

        // The button's text. Left empty, the label is not managed here and the button keeps whatever it shows.
        [Tooltip("The button's text. Left empty, the label is not managed here and the button keeps whatever it shows.")]
        [SerializeField]
        private TMP_Text _label;

        public void LeaveGame()
        {
            // The outcome is resolved before EndGame so that the ending sees it. The outcome is
            // always RETREAT, even when the label reads as a win.
            GlobalManager.GameManager.ResolveEndOutcome(GameEndOutcome.RETREAT);
            GlobalManager.GameManager.EndGame();
        }

        private void OnEnable()
        {
            // Refreshed only on enable. A change to the success state while the menu is open needs
            // an explicit RefreshLabel call.
            RefreshLabel();
        }

        // The button names either an abandonment or a secured success, chosen by the run's own state.
        public void RefreshLabel()
        {
            // If any piece is missing, the label is left as it was rather than cleared.
            if (_label == null || GlobalManager.Instance == null
                || GlobalManager.LocalizationManager == null
                || GlobalManager.GameObjectiveSystem == null)
            {
                return;
            }
            bool success = GlobalManager.GameObjectiveSystem.SuccessSecured();
            _label.text = GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(
                success ? _leaveWithSuccessLabel : _leaveLabel, 0);
        }
    }
}
