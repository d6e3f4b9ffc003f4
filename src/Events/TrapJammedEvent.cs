/*
 * Carries the data of a trap being jammed by a card: the card's id, the target's id, the trap's
 * damage and the duration, all fixed when the event is built.
 */
using Enums;

namespace Events
{
    /// <summary>
    /// Raised when a card jams a trap.
    /// </summary>
    public struct TrapJammedEvent
    {
        public CardId SourceCardId { get; }
        public string TargetId { get; }
        public int TrapDamage { get; }
        public int Duration { get; }

        public TrapJammedEvent(CardId sourceCardId, string targetId, int trapDamage, int duration)
        {
            SourceCardId = sourceCardId;
            TargetId = targetId;
            TrapDamage = trapDamage;
            Duration = duration;
        }
    }
}
