using Combat;

namespace Events
{
    /// <summary>
    /// Raised before a hit reaches the player; handlers change the hit itself.
    /// </summary>
    public struct BeforePlayerTakeDamageEvent
    {
        public Damage Damage { get; }

        public BeforePlayerTakeDamageEvent(Damage damage)
        {
            Damage = damage;
        }
    }
}
