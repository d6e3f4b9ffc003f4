using Events;

namespace Buffs.BuffBehaviours
{
    public class BuffBehaviourWildForm : BuffBehaviour
    {
        public override void OnApply()
        {
            GameEventDispatcher.OnBeforePlayerDealDamage += OnBeforePlayerDealDamage;
            // Heals once, on application.
            _buffTarget.Heal(_primaryAmount);
        }


        private void OnBeforePlayerDealDamage(BeforePlayerDealDamageEvent eventData)
        {
            // Only uncancelled card damage gets the +1.
            if (eventData.IsCancelled || eventData.Source != DamageEventSourceEnum.CARDS)
            {
                return;
            }

            eventData.Damage.Amount += 1;
        }

        public override void OnExpire()
        {
            GameEventDispatcher.OnBeforePlayerDealDamage -= OnBeforePlayerDealDamage;
        }
    }
}
