using System.Collections.Generic;
using Enums;
using Managers;
using UnityEngine;

namespace Cards.Tarots
{
    /// <summary>
    /// The tarots a card definition can produce - declared on the side of the card that
    /// has the effect, not as a list kept on the tarot's own definition.
    /// </summary>
    public static class TarotProducers
    {
        /// <summary>
        /// A shared list, reused so that each Collect doesn't allocate. It is cleared before and
        /// after, so it never holds components between calls.
        /// </summary>
        private static readonly List<ITarotProducer> _buffer = new List<ITarotProducer>();

        /// <summary>
        /// The tarots declared anywhere on a definition - a tarot's own effect included.
        /// Each one resolved through the card database : a tarot the database doesn't know
        /// is skipped rather than offered.
        /// </summary>
        public static List<CardDefinition> Collect(CardDefinition definition)
        {
            var tarots = new List<CardDefinition>();
            CardDatabase database = GlobalManager.CardDatabase;
            if (definition == null || database == null)
            {
                return tarots;
            }

            _buffer.Clear();
            // Inactive children are included, so a producer counts even while its GameObject is
            // disabled.
            definition.GetComponentsInChildren(true, _buffer);
            foreach (ITarotProducer producer in _buffer)
            {
                CardId tarotId = producer.ProducedTarot;
                if (tarotId == CardId.NONE)
                {
                    continue;
                }

                CardDefinition tarot = database.GetPrefab(tarotId);
                // A tarot reached by several producers is listed once, in the order it was first
                // met. An id resolving to a non-tarot card is skipped.
                if (tarot == null || !tarot.Tarot || tarots.Contains(tarot))
                {
                    continue;
                }

                tarots.Add(tarot);
            }
            _buffer.Clear();

            return tarots;
        }

        /// <summary>
        /// The tarot an effect component produces, the first in the holder - NONE when it
        /// produces none. For a display that needs ONE figure for a whole set of behaviours.
        /// </summary>
        public static CardId FirstIn(Component holder)
        {
            if (holder == null)
            {
                return CardId.NONE;
            }

            // Inactive children are included here too. The first producer in hierarchy order that
            // names a tarot wins.
            foreach (ITarotProducer producer in holder.GetComponentsInChildren<ITarotProducer>(true))
            {
                if (producer.ProducedTarot != CardId.NONE)
                {
                    return producer.ProducedTarot;
                }
            }

            return CardId.NONE;
        }
    }
}
