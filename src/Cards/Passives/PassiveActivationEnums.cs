/*
 * Chooses the centre of a passive activation row and whether the activation targets the passive
 * card or the paid cards.
 */
namespace Cards.Passives
{
    public enum PassiveActivationRowCentre
    {
        PASSIVE_CARD,
        HAND_CENTRE,
        CARDS_CENTRE
    }

    public enum PassiveActivationTarget
    {
        PASSIVE_CARD,
        PAID_CARDS
    }
}
