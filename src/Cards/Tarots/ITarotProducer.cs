/*
 * Exposes which tarot card, by CardId, an implementer produces.
 */
using Enums;

namespace Cards.Tarots
{
    public interface ITarotProducer
    {
        public CardId ProducedTarot { get; }
    }
}
