/*
 * When the card enters the hand during combat, this deals the configured damage to each combat
 * encounter carrying an affliction buff and drops an optional marker on each. If an entry sequence
 * is set and CanStrike accepts it, DealDamage is handed over as the callback, so the hit lands
 * inside the staging; otherwise it is dealt at once.
 */
using System.Collections.Generic;
using Cards.Passives;
using Cards.Upgrades;
using Combat;
using Encounters;
using Enums;
using Events;
using Helpers;
using Managers;
using UnityEngine;

namespace Cards.Tarots
{
    /// <summary>
    /// Tormentum's on-hand step : soul damage to every afflicted enemy in combat - its
    /// arrival in the hand being the trigger.
    /// </summary>
    public class TarotEnterHandDamageAfflicted : MonoBehaviour, ITarotEnterHandEffect
    {
        private const string Tag = "TAROT ENTER HAND DAMAGE AFFLICTED :";

        [SerializeField]
        [CardParameter("damage", "ui_card_parameter_damage")]
        private int _damage = 1;

        [SerializeField]
        private DamageTypeEnum _damageType = DamageTypeEnum.SOUL;

        [SerializeField]
        private GameObject _targetGameEventPrefab;

        [Tooltip("Stages the card's arrival when it hits someone (GameEvent_Tormentum_Enter): it appears in the middle, rises, holds through the deaths, then goes to the hand. Empty = it enters the hand as any drawn card.")]
        [SerializeField]
        private GameObject _entrySequence;

        public void OnEnteredHand(Card card)
        {
            if (GlobalManager.CombatController == null)
            {
                return;
            }

            // Checked first so that a card arriving with no afflicted enemy never plays the
            // staging or logs the warning; it still falls through to DealDamage, which then hits
            // nobody.
            bool somebodyHasAffliction = DungeonEncounterHelper
                .GetAllCombatEncountersHavingBuffType(BuffPropertiesEnum.AFFLICTION).Count > 0;

            // A null card cannot be staged, so it takes the direct path.
            if (somebodyHasAffliction && card != null && PassiveActivationSequence.CanStrike(_entrySequence))
            {
                PassiveActivationSequence.PlayEntering(
                    _entrySequence,
                    GlobalManager.PlayerDeckManager.transform,
                    card,
                    DealDamage);
                return;
            }

            // Warns only when a sequence is set but was not used; an empty field means plain
            // entry.
            if (somebodyHasAffliction && _entrySequence != null)
            {
                Debug.LogWarning(
                    $"{Tag} {_entrySequence.name} has no PassiveActivationStateStrike: the hit is dealt at once, with no staging.",
                    this);
            }

            DealDamage();
        }

        /// <summary>
        /// The hit itself, on its own: the strike the card's entry sequence holds for.
        /// </summary>
        private void DealDamage()
        {
            var combatController = GlobalManager.CombatController;
            if (combatController == null)
            {
                return;
            }

            // Queried again instead of reused from OnEnteredHand, because the staged callback may
            // run later, after the afflicted set has changed.
            List<EncounterControllerCombat> encounters = DungeonEncounterHelper.GetAllCombatEncountersHavingBuffType(BuffPropertiesEnum.AFFLICTION);
            foreach (EncounterControllerCombat encounter in encounters)
            {
                combatController.InflictDamage(encounter, new Damage(_damageType, _damage, DamageEventSourceEnum.CARDS, null));
                SpawnTargetEvent(encounter);
            }

            Debug.Log($"{Tag} {name}: {_damage} damage to {encounters.Count} afflicted enemy(ies).");
        }

        private void SpawnTargetEvent(EncounterController encounter)
        {
            // The marker is optional and needs a room to parent to; the damage is already dealt
            // either way.
            if (_targetGameEventPrefab == null || encounter == null || encounter.ParentDungeonTileRoom == null)
            {
                return;
            }

            GameObject placedEvent = Instantiate(_targetGameEventPrefab, encounter.ParentDungeonTileRoom.transform);
            // Placed 0.1 units above the encounter's entity, under the room's transform.
            placedEvent.transform.position = encounter.EncounterGameEntity.transform.position + Vector3.up * 0.1f;
        }
    }
}
