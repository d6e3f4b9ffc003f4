/*
 * Hook a card implements to react when a hand card is discarded, receiving itself and that card.
 */
namespace Cards.CopyState
{
    public interface ICardDiscardListener
    {
        public void OnHandCardDiscarded(Card self, Card discarded);
    }
}
