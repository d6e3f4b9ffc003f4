using Cards.CopyState;
using Cards.Upgrades;
using Encounters;
using Enums;
using Events;
using Managers;
using UnityEngine;

namespace CombatSpells
{
    /// <summary>
    /// Deals the damage carried by the card copy. If the hit overkills and the copy has uses left, the card
    /// returns to hand with its damage ceiling lowered by <c>max_drop</c> and its damage set to the overkill,
    /// capped at that ceiling. Each card discarded from hand raises its damage, up to the ceiling.
    ///
    /// The damage, the ceiling and the uses all live on the copy itself (<see cref="CardCopyCounters"/>).
    /// </summary>
    public class CombatSpellDevour : CombatSpell, ICardDiscardListener, ICardCopyDescriptionValues
    {
        /// <summary>
        /// Keys into the copy's counters. The getters and the counters built for a return must use
        /// the same strings.
        /// </summary>
        public const string DamageKey = "damage";
        public const string MaxDamageKey = "max_damage";
        public const string UsesKey = "uses";

        /// <summary>
        /// The description variables a copy publishes from its counters: its damage, its damage ceiling,
        /// its uses and the uses limit.
        /// </summary>
        public const string DamageVariable = "card_copy_damage";
        public const string MaxDamageVariable = "card_copy_max_damage";
        public const string UsesVariable = "card_copy_uses";
        public const string UsesLimitVariable = "card_copy_uses_limit";

        [SerializeField] private DamageTypeEnum _damageType = DamageTypeEnum.PHYSICAL;
        [CardParameter("max_damage", "ui_card_parameter_max_damage")]
        [SerializeField] private int _maxDamage = 5;
        [CardParameter("damage_per_discard", "ui_card_parameter_damage_per_discard", 1)]
        [SerializeField] private int _damagePerDiscard = 1;
        [CardParameter("max_drop", "ui_card_parameter_max_drop")]
        [SerializeField] private int _maxDrop = 1;
        [CardParameter("uses_before_exhaust", "ui_card_parameter_uses_before_exhaust", 1)]
        [SerializeField] private int _usesBeforeExhaust = 3;

        /// <summary>The damage the next play deals; 0 when nothing is stored on the copy.</summary>
        public int GetDamage(CardCopyCounters counters) => counters.Get(DamageKey, 0);

        /// <summary>The damage ceiling of this copy; <c>max_damage</c> when nothing is stored on the copy.</summary>
        public int GetMaxDamage(CardCopyCounters counters) => counters.Get(MaxDamageKey, _maxDamage);

        /// <summary>How many times this copy has been played.</summary>
        public int GetUses(CardCopyCounters counters) => counters.Get(UsesKey, 0);

        public override bool CanBeCasted(EncounterControllerCombat combatController)
        {
            return true;
        }

        public override void CastLogic(Cards.Card cardController, EncounterControllerCombat combatController)
        {
            if (cardController == null)
            {
                Debug.LogWarning("CombatSpellDevour : no card to read the copy's counters from.");
                return;
            }

            CardCopyCounters counters = cardController.CopyCounters;
            // A copy with nothing stored deals 0, so damage comes only from discards or from a
            // return's overkill.
            int damage = GetDamage(counters);
            int maxDamage = GetMaxDamage(counters);
            // Counts this play, so the first play is use 1.
            int uses = GetUses(counters) + 1;

            SpawnEventPrefab(combatController);
            Combat.Damage hit = new Combat.Damage(_damageType, damage, DamageEventSourceEnum.CARDS);
            GlobalManager.CombatController.InflictDamage(combatController, hit);

            // Read from the same hit after it has been dealt.
            int overkill = hit.Overkill;
            // Returns only on overkill and while uses stays below the limit. With a limit of 3,
            // plays 1 and 2 can return; play 3 never does.
            if (overkill > 0 && uses < _usesBeforeExhaust)
            {
                // Each return lowers the ceiling by _maxDrop, never below 0.
                int tieredMax = Mathf.Max(0, maxDamage - _maxDrop);
                // A fresh set, so only uses, ceiling and damage carry into the returned card.
                CardCopyCounters returnCounters = new CardCopyCounters();
                returnCounters.Set(UsesKey, uses);
                returnCounters.Set(MaxDamageKey, tieredMax);
                // Damage is the overkill capped at the new ceiling. With ceiling 5, drop 1 and
                // overkill 6, the card returns at 4/4; with overkill 2 it returns at 2/4.
                returnCounters.Set(DamageKey, Mathf.Min(overkill, tieredMax));
                cardController.RequestReturnToHand(returnCounters);
                Debug.Log($"CombatSpellDevour : {damage} damage, overkill {overkill} on use {uses}; returns with " +
                          $"{Mathf.Min(overkill, tieredMax)}/{tieredMax}.");
            }
            else
            {
                Debug.Log($"CombatSpellDevour : {damage} damage, overkill {overkill} on use {uses}/{_usesBeforeExhaust}; " +
                          "does not return.");
            }
        }

        /// <summary>
        /// Each card discarded from hand raises this copy's damage by <c>damage_per_discard</c>, up to its ceiling.
        /// </summary>
        public void OnHandCardDiscarded(Cards.Card self, Cards.Card discarded)
        {
            if (self == null)
            {
                return;
            }

            CardCopyCounters counters = self.CopyCounters;
            int maxDamage = GetMaxDamage(counters);
            // Clamped at the ceiling. At 3 damage, +2 per discard and ceiling 4, it becomes 4.
            counters.Set(DamageKey, Mathf.Min(GetDamage(counters) + _damagePerDiscard, maxDamage));
        }

        /// <summary>
        /// Writes the copy's damage, its ceiling, its uses and the uses limit as description variables.
        /// </summary>
        public bool TryWriteCopyValues(CardCopyCounters counters, System.Action<string, int> write)
        {
            // Always writes all four values and always reports success.
            write(DamageVariable, GetDamage(counters));
            write(MaxDamageVariable, GetMaxDamage(counters));
            write(UsesVariable, GetUses(counters));
            write(UsesLimitVariable, _usesBeforeExhaust);
            return true;
        }
    }
}
