using Cards;
using Cards.Upgrades;
using Encounters;
using Enums;
using Events;
using Managers;
using UnityEngine;

namespace CombatSpells
{
    /// <summary>
    /// Damages the foe for <c>damagePerCard</c> per card with the counted tag in the engagement;
    /// the played card counts too if it carries the tag.
    /// </summary>
    public class CombatSpellDamagePerTaggedCard : CombatSpell
    {
        [SerializeField] private DamageTypeEnum _damageType = DamageTypeEnum.PHYSICAL;
        [SerializeField] private CardTagEnum _countedTag = CardTagEnum.COMBO;
        [CardParameter("damage_per_card", "ui_card_parameter_damage_per_card", 1)]
        [SerializeField] private int _damagePerCard = 1;

        public override bool CanBeCasted(EncounterControllerCombat combatController)
        {
            return true;
        }

        public override void CastLogic(Cards.Card cardController, EncounterControllerCombat combatController)
        {
            // With no card, no tags are counted, so the played card adds nothing.
            int damageAmount = GetDamageAmount(cardController != null ? cardController.CardTag : 0);

            SpawnEventPrefab(combatController);
            GlobalManager.CombatController.InflictDamage(combatController, new Combat.Damage(_damageType, damageAmount, DamageEventSourceEnum.CARDS));
        }

        /// <summary>
        /// Outside of a live value this gives the damage per card; during combat it counts the same way
        /// <see cref="CastLogic"/> does, so the label shows the damage the card would deal now.
        /// </summary>
        public override bool TryGetDescriptionVariable(bool useLiveValue, out CardDescriptionVariable descriptionVariable)
        {
            // Without a live value the label shows the per-card rate, not a total.
            if (!useLiveValue)
            {
                descriptionVariable = new CardDescriptionVariable("spell_damage", _damagePerCard);
                return true;
            }

            // Outside an ongoing combat there is no live count, so no variable is given.
            if (GlobalManager.CombatController == null || !GlobalManager.CombatController.CombatIsOngoing)
            {
                descriptionVariable = default;
                return false;
            }

            // Uses this object's own definition tags, since no played card is known here.
            CardDefinition ownDefinition = GetComponent<CardDefinition>();
            descriptionVariable = new CardDescriptionVariable("spell_damage",
                GetDamageAmount(ownDefinition != null ? ownDefinition.CardTag : 0));
            return true;
        }

        private int GetDamageAmount(CardTagEnum ownTags)
        {
            int matchingCards = GlobalManager.CombatController.EngagementCardCount(_countedTag);
            // Tags are flags, so any shared bit counts the played card once. With 3 tagged
            // engagement cards, a tagged played card and 2 per card, this gives 2 * 4 = 8.
            if ((ownTags & _countedTag) != 0)
            {
                matchingCards += 1;
            }

            return _damagePerCard * matchingCards;
        }
    }
}
