/*
 * The owner is expected to call SetEncounterController before EnablePanel. The controller feeds
 * the creature to the info view, and EnablePanel needs that creature to place the panel beside it
 * and passes the controller on in the opened event. Awake caches the rect and the parent canvas
 * and tags the button container once.
 */
using Encounters;
using Enums;
using Events;
using UI.Positioning;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    // The panel shown next to a creature when a combat encounter starts, holding the
    // creature's info and the Engage and Retreat buttons.
    public class CombatPanelController : MonoBehaviour
    {
        [SerializeField]
        private EntityInfoView _entityInfoView;

        [SerializeField]
        private float _offset;

        [Tooltip("The container holding Engage and Retreat. Left empty, the direct child named 'Buttons' is used.")]
        [SerializeField]
        private Transform _buttonsContainer;

        private EncounterControllerCombat _encounterControllerCombat;
        private RectTransform _rectTransform;
        private Canvas _canvas;

        /// <summary>
        /// Reads the panel's own active flag, so it stays true even while a parent object is
        /// hidden.
        /// </summary>
        public bool IsEnabled()
        {
            return gameObject.activeSelf;
        }

        private void Awake()
        {
            _rectTransform = transform as RectTransform;
            _canvas = GetComponentInParent<Canvas>();
            GateButtons();
        }

        // Tags the buttons' container so a tutorial step can suppress Engage and Retreat.
        private void GateButtons()
        {
            // An assigned container wins; otherwise Find looks only among direct children for that
            // name.
            Transform buttons = _buttonsContainer != null ? _buttonsContainer : transform.Find("Buttons");
            if (buttons == null)
            {
                Debug.LogWarning("COMBAT PANEL CONTROLLER : no 'Buttons' container - Engage and Retreat cannot be suppressed by a tutorial step", this);
                return;
            }
            // An existing group on the container is reused rather than duplicated.
            UIInteractionCategoryGroup group = buttons.GetComponent<UIInteractionCategoryGroup>();
            if (group == null)
                group = buttons.gameObject.AddComponent<UIInteractionCategoryGroup>();
            group.SetCategory(InteractionCategoryEnum.COMBAT_PANEL);
        }

        public void SetEncounterController(EncounterControllerCombat encounterControllerCombat)
        {
            _encounterControllerCombat = encounterControllerCombat;
            if (_entityInfoView != null)
            {
                _entityInfoView.SetEntity(_encounterControllerCombat.GameEntityCreature);
                return;
            }
            Debug.LogWarning("COMBAT PANEL CONTROLLER : no EntityInfoView assigned", this);
        }

        public void EnablePanel()
        {
            gameObject.SetActive(true);
            // Rebuilding the layout right after activation brings its sizes up to date before the
            // panel is positioned.
            if (_rectTransform != null)
                LayoutRebuilder.ForceRebuildLayoutImmediate(_rectTransform);
            AutoPositionPanel();
            // If SetEncounterController was never called, the event carries a null controller.
            GameEventDispatcher.InvokeOnCombatPanelOpened(new CombatPanelOpenedEvent(_encounterControllerCombat));
        }

        public void DisablePanel()
        {
            gameObject.SetActive(false);
        }

        private void AutoPositionPanel()
        {
            // Without a creature to anchor to, the panel is left wherever it already was.
            if (_rectTransform == null || _encounterControllerCombat == null
                || _encounterControllerCombat.GameEntityCreature == null)
            {
                return;
            }
            // The panel is placed relative to the creature's transform, using the serialized
            // offset and the cached parent canvas.
            UIWorldSpacePanelAutoPositioner.TryAutoPosition(
                _rectTransform,
                _encounterControllerCombat.GameEntityCreature.transform,
                _offset,
                _canvas,
                null);
        }
    }
}
