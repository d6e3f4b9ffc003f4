using Managers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    // The pause menu's Save and Exit action. 
    // Greyed out while the run cannot be saved right now: greying it out beats letting the button look live and fail. 
    //
    // What decides whether the run is saveable is GameManager.CanPauseRun().
    //
    // Menu_Button only tints its background image, so a disabled button left its label bright and still read as enabled.
    // The label is therefore dimmed in step.
    public class CommandPauseRun : MonoBehaviour
    {
        // The Save and Exit button. Left empty, the Button on this same object is
        // used, so the component can simply be dropped onto the button itself.
        [Tooltip("The Save and Exit button. Left empty, the Button on this same object is used.")]
        [SerializeField]
        private Button _saveButton;

        [Tooltip("Optional. Shown while the run cannot be saved, so the player is told why rather than left guessing.")]
        [SerializeField]
        private GameObject _cannotSaveMessageObject;

        [Tooltip("Dim the label along with the button. Menu_Button tints only its background image, so the text alone stays bright and a disabled button still reads as enabled.")]
        [SerializeField]
        private bool _dimLabelWhenDisabled = true;

        [SerializeField]
        [Range(0f, 1f)]
        private float _disabledLabelAlpha = 0.45f;

        private Button _resolvedButton;
        private TMP_Text _label;
        private Color _labelColorWhenEnabled;
        private bool _resolved;

        public void PauseRun()
        {
            GlobalManager.GameManager.PauseAndExitRun();
        }

        private void OnEnable()
        {
            // Availability is only re-evaluated on enable or by an explicit RefreshAvailability
            // call.
            RefreshAvailability();
        }

        public void RefreshAvailability()
        {
            bool canSave = CanSaveNow();
            Resolve();

            if (_resolvedButton != null)
                _resolvedButton.interactable = canSave;

            // The label is dimmed in step with interactable, because Menu_Button tints only its
            // background.
            ApplyLabelTint(canSave);

            if (_cannotSaveMessageObject != null)
                _cannotSaveMessageObject.SetActive(!canSave);
        }

        // Null-tolerant: outside a live game (the Menu scene, the editor) every layer above this one
        // may be absent, and the answer there is the same as in any other non-saveable moment.
        private static bool CanSaveNow()
        {
            return GlobalManager.Instance != null
                && GlobalManager.GameManager != null
                && GlobalManager.GameContext != null
                && GlobalManager.GameManager.CanPauseRun();
        }

        private void Resolve()
        {
            // Resolved once. A later change to _saveButton or to the label object is not picked
            // up.
            if (_resolved) return;
            _resolved = true;

            _resolvedButton = _saveButton != null ? _saveButton : GetComponent<Button>();
            if (_resolvedButton == null)
            {
                Debug.LogWarning("COMMAND PAUSE RUN : No Save button found - put this component on the button, or wire one into _saveButton. Without it the button cannot be greyed out while the run is unsaveable, and clicking it will look like nothing happened.");
                return;
            }

            _label = _resolvedButton.GetComponentInChildren<TMP_Text>(true);
            if (_label != null)
                _labelColorWhenEnabled = _label.color;
        }

        private void ApplyLabelTint(bool canSave)
        {
            if (!_dimLabelWhenDisabled || _label == null) return;

            Color color = _labelColorWhenEnabled;
            if (!canSave)
                color.a *= _disabledLabelAlpha;
            _label.color = color;
        }
    }
}
