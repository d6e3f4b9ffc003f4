/*
 * Card spell that asks TarotOperations.AddToDeck for one copy per loop pass and logs how many
 * calls succeeded. It is castable only when a tarot id and a positive count are set and the
 * CardDatabase holds that card flagged as Tarot. OnValidate repeats the id and count checks as
 * editor warnings.
 */
using Cards;
using Cards.Tarots;
using Cards.Upgrades;
using UnityEngine;
using Enums;

namespace PlayerSpells
{
    /// <summary>
    /// A non-tarot card that shuffles copies of a tarot card into the deck,
    /// each with the given number of charges.
    /// </summary>
    public class PlayerSpellAddTarotToDeck : PlayerSpell, ITarotProducer
    {
        private const string Tag = "PLAYER SPELL ADD TAROT TO DECK :";

        [SerializeField]
        private CardId _tarot;
        [SerializeField]
        [CardParameter("tarot_count", "ui_card_parameter_tarot_count", 0)]
        private int _count = 2;
        [SerializeField]
        private int _charges;

        /// <summary>
        /// What opens its tooltip as a Tarot card: the card that gets shuffled
        /// into the deck
        /// </summary>
        public CardId ProducedTarot
        {
            get { return _tarot; }
        }

        public override bool CanBeCasted()
        {
            // These two conditions are the same ones OnValidate warns about, so a warned asset can
            // never be cast.
            if (_tarot == CardId.NONE || _count < 1)
            {
                return false;
            }
            // Without a CardDatabase the target cannot be checked, so the spell is refused.
            CardDatabase database = Managers.GlobalManager.CardDatabase;
            if (database != null)
            {
                CardDefinition produced = database.GetPrefab(_tarot);
                // The produced card must exist and be flagged Tarot.
                return produced != null && produced.Tarot;
            }
            return false;
        }

        public override void CastLogic()
        {
            int added = 0;
            for (int i = 0; i < _count; i++)
            {
                // Failed additions are not retried; with a count of 2 and one failure the log
                // reads 1/2.
                if (TarotOperations.AddToDeck(_tarot, _charges))
                {
                    added++;
                }
            }
            Debug.Log($"{Tag} {added}/{_count} {_tarot} shuffled into the deck with {_charges} charge(s) each.");
        }

        /// <summary>
        /// Only warns in the editor; it does not change the serialized values.
        /// </summary>
        private void OnValidate()
        {
            if (_tarot == CardId.NONE)
            {
                Debug.LogWarning(
                    $"{Tag} {name} names no tarot; the card cannot be played.",
                    this);
            }
            if (_count < 1)
            {
                Debug.LogWarning(
                    $"{Tag} {name} adds {_count} copies; the card cannot be played.",
                    this);
            }
        }
    }
}
