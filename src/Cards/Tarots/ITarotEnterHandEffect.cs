/*
 * Hook that runs on a card as it enters the hand.
 */
namespace Cards.Tarots
{
    public interface ITarotEnterHandEffect
    {
        public void OnEnteredHand(Card card);
    }
}
