using Combat;

namespace Events
{
    /// <summary>
    /// Raised before a hit reaches an enemy; handlers change the hit itself.
    /// </summary>
    public struct BeforePlayerDealDamageEvent
    {
        public Damage Damage { get; }
        public bool IsCancelled => false;
        public DamageEventSourceEnum Source => Damage.Source;

        public BeforePlayerDealDamageEvent(Damage damage)
        {
            Damage = damage;
        }
    }
}
