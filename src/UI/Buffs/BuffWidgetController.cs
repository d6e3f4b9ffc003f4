using Buffs.BuffBehaviours;
using Helpers;
using UnityEngine;
using UnityEngine.UI;
using Visual.DamageNumbers;

namespace UI.Buffs
{
    /// <summary>
    ///     Controller for a buff UI widget. Handles displaying the buff, its duration bar,
    ///     and spawning damage number visuals.
    /// </summary>
    public class BuffWidgetController : MonoBehaviour
    {
        [SerializeField] private BuffDurationBarController _buffDurationBarController;
        [SerializeField] private DamageNumberSpawner _damageNumberSpawner;
        [SerializeField]
        protected Image _illustrationImage;

        private BuffBehaviour _buffBehaviour;

        public BuffBehaviour BuffBehaviour => _buffBehaviour;

        /// <summary>
        ///     Initializes the widget with buff data and visual data.
        /// </summary>
        public void Initialize(BuffBehaviour buffBehaviour, BuffVisualData buffUiData)
        {
            _buffBehaviour = buffBehaviour;
            _illustrationImage.sprite = buffUiData.BuffIllustrationSprite;

            // The buff outlives the widget, since panels rebuild widgets on every buff update;
            // OnDestroy removes this handler.
            _buffBehaviour.MessageEvent += EmitMessage;

            // Only replaced when the buff supplies one; otherwise the spawner keeps what it has.
            if (buffUiData.DamageNumberPrefab != null)
                _damageNumberSpawner.SetDamageNumberPrefab(buffUiData.DamageNumberPrefab);

            // Fills the duration bar straight away instead of waiting for the panel's next
            // FixedUpdate.
            UpdateWidget();
        }

        private void OnDestroy()
        {
            // A widget destroyed before Initialize has no handler to remove.
            if (_buffBehaviour == null)
                return;

            _buffBehaviour.MessageEvent -= EmitMessage;
        }

        private void EmitMessage(BuffMessageEvent eventData)
        {
            Debug.Log($"BuffWidgetController: Emitting message: {eventData.Message} on {_damageNumberSpawner}");

            if (_damageNumberSpawner == null) return;

            Helpers.DamageNumberHelper.SpawnDamageNumberUI(_damageNumberSpawner, eventData.Message);
        }

        /// <summary>
        ///     Updates the duration bar to show current counter vs total turns.
        /// </summary>
        public void UpdateWidget()
        {
            if (_buffBehaviour == null) return;

            // A buff without a counter leaves the bar as it was.
            if (_buffBehaviour.TryGetCounter(out int totalTurns, out int turnRemaining))
                _buffDurationBarController.SetTurnStatus(totalTurns, turnRemaining);
        }
    }
}
