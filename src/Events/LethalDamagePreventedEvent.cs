/*
 * Carries a lethal hit that a passive partly prevented: the passive's card, the current HP, the
 * hit's damage, the prevented amount and the spent cards. SpentCards holds the caller's list
 * itself, not a copy.
 */
using System.Collections.Generic;
using Enums;

namespace Events
{
    /// <summary>
    /// A passive prevented part of a lethal hit by spending cards.
    /// </summary>
    public struct LethalDamagePreventedEvent
    {
        public CardId PassiveCardId { get; }
        public int CurrentHp { get; }
        public int Damage { get; }
        public int Prevented { get; }
        public List<CardId> SpentCards { get; }

        public LethalDamagePreventedEvent(CardId passiveCardId, int currentHp, int damage, int prevented, List<CardId> spentCards)
        {
            PassiveCardId = passiveCardId;
            CurrentHp = currentHp;
            Damage = damage;
            Prevented = prevented;
            SpentCards = spentCards;
        }
    }
}
