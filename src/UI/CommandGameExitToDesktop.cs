using Managers;
using UI.Dialogs;
using UnityEngine;

namespace UI
{
    // Quits the game entirely, after asking the player to confirm.
    public class CommandGameExitToDesktop : MonoBehaviour
    {
        public const string QuestionKey = "ui_exit_game_question";
        public const string ConfirmKey = "ui_exit_game_confirm";

        /// <summary>
        /// Quits at Start without ever asking.
        /// </summary>
        [SerializeField] private bool _exitOnStart = false;

        void Start()
        {
            if (_exitOnStart)
                QuitNow();
        }
        
        public void ExitToDesktop()
        {
            // Instance is checked first, so outside a game this falls through to an unconfirmed
            // quit.
            ConfirmationDialogController dialog =
                GlobalManager.Instance != null ? GlobalManager.ConfirmationDialogController : null;
            // No dialog to ask through: quit straight away rather than doing nothing.
            if (dialog == null)
            {
                QuitNow();
                return;
            }
            if (dialog.IsOpen)
                return; // Already asking; ignore the extra press.
            // QuitNow is the confirm callback, so saying yes quits without reopening the dialog.
            dialog.Open(QuestionKey, QuitNow, confirmKey: ConfirmKey);
        }

        // Quits, confirmed or not — the direct entry point, bypassing the ask. Kept separate from
        // ExitToDesktop so nothing is asked a second time once the player has already said yes.
        public void QuitNow()
        {
            Application.Quit();
        }
    }
}
