/*
 * Supplies named integer values, through a name-and-value callback, from a card's copy counters.
 */
using Cards.CopyState;

namespace Cards.CopyState
{
    public interface ICardCopyDescriptionValues
    {
        public bool TryWriteCopyValues(CardCopyCounters counters, System.Action<string, int> write);
    }
}
