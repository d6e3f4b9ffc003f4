/*
 * Lets a card compute its cost from how many other cards are in hand.
 */
namespace Cards.CopyState
{
    public interface ICardHandCost 
    {
        public int CostFor(int otherCardsInHand);
    }
}
