/*
 * Card spell that heals the player when their action points are already at maximum and otherwise
 * grants action points. CastLogic stores which branch ran and the amount, because Cast calls
 * SpawnEventPrefab right after it and that override picks the visual and its number from these
 * fields. A dedicated heal event is used when set and the spell healed; otherwise the base event
 * carries either the heal or the action point number.
 */
using Cards.Upgrades;
using Enums;
using Player;
using UnityEngine;

namespace PlayerSpells
{
    public class PlayerSpellGainActionPointsOrHeal : PlayerSpell
    {
        [SerializeField]
        [CardParameter("resource_gain", "ui_card_parameter_resource_gain", 0)]
        private int _actionPointGain = 1;
        [SerializeField]
        [CardParameter("heal", "ui_card_parameter_heal", 0)]
        private int _healAtFullActionPoints = 1;
        [Tooltip("Played instead of the card's event when it heals: " +
                 "the healing cards' event (GameEvent_Healing), whose number spawner shows the green +x. " +
                 "Empty falls back to the card's own event.")]
        [SerializeField]
        private GameObject _healGameEventPrefab;
        /// <summary>
        /// Written by CastLogic and read by SpawnEventPrefab within the same Cast.
        /// </summary>
        private bool _lastCastHealed;
        private int _lastAmount;

        public override bool  CanBeCasted()
        {
            return true;
        }

        public override void CastLogic()
        {
            PlayerInstance player = Managers.GlobalManager.GameContext.PlayerInstance;
            // At full action points the spell heals instead, and the shown amount is the
            // configured heal, not the HP actually gained.
            if (player.HasMaxActionPoints())
            {
                _lastCastHealed = true;
                _lastAmount = _healAtFullActionPoints;
                Combat.HealingLogic.HealUnit(player, _healAtFullActionPoints);
            }
            else
            {
                int apBefore = player.GetActionPoints();
                player.AddActionPoints(_actionPointGain);
                _lastCastHealed = false;
                // The gain is measured as the difference, so the number shown is what
                // AddActionPoints actually changed, not the configured gain.
                _lastAmount = player.GetActionPoints() - apBefore;
            }
        }

        protected override GameObject SpawnEventPrefab()
        {
            // This path covers action point gains and heals without a heal prefab; if the base
            // event prefab is also unset, no number is shown at all.
            if (!_lastCastHealed || _healGameEventPrefab == null)
            {
                GameObject spawned = base.SpawnEventPrefab();
                if (spawned == null)
                {
                    return null;
                }
                if (_lastCastHealed)
                {
                    SpawnHealNumber(spawned);
                }
                else
                {
                    Helpers.DamageNumberHelper.SpawnDamageNumber(spawned,
                        _lastAmount.ToString(), spawned.transform, ResourceTypeEnum.ACTION_POINTS);
                }
                return spawned;
            }
            // Mirrors the base placement: at the dragged card's position, moved to the card table
            // layer.
            GameObject healEvent = Instantiate(_healGameEventPrefab);
            healEvent.transform.position = Managers.GlobalManager
                .DragController.DraggingObject.transform.position;
            Helpers.LayerHelper.MoveToCardTable(healEvent);
            SpawnHealNumber(healEvent);
            return healEvent;
        }

        private void SpawnHealNumber(GameObject eventGameObject)
        {
            Helpers.DamageNumberHelper.SpawnDamageNumber(eventGameObject,
                "+" + _lastAmount + " " + Stats.GlobalLabels.GetTranslatedLabel(
                    Stats.StatID.HP_CURRENT), eventGameObject.transform);
        }
    }
}
