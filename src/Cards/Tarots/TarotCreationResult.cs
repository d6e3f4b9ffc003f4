/*
 * Outcome of creating a tarot; Created is first, so it is the default value 0.
 */
namespace Cards.Tarots
{
    public enum TarotCreationResult
    {
        Created,
        Charged,
        LostHandFull,
        Refused,
    }
}
