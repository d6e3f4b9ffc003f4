/*
 * Heals the target by the primary amount on apply. While active, it adds one to each uncancelled
 * damage the player deals from cards. Restoring resubscribes without healing.
 */
using Events;

namespace Buffs.BuffBehaviours
{
    public class BuffBehaviourWildForm : BuffBehaviour
    {
        public override void OnApply()
        {
            GameEventDispatcher.OnBeforePlayerDealDamage += OnBeforePlayerDealDamage;
            _buffTarget.Heal(_primaryAmount);
        }

        /// <summary>
        /// A restored buff takes up its damage bonus again without healing a second time.
        /// </summary>
        public override void OnRestore()
        {
            GameEventDispatcher.OnBeforePlayerDealDamage += OnBeforePlayerDealDamage;
        }


        private void OnBeforePlayerDealDamage(BeforePlayerDealDamageEvent eventData)
        {
            // Cancelled events and damage from sources other than cards get no bonus.
            if (eventData.IsCancelled || eventData.Source != DamageEventSourceEnum.CARDS)
            {
                return;
            }

            eventData.Damage.Amount += 1;
        }

        public override void OnExpire()
        {
            // Removes the handler added by either OnApply or OnRestore.
            GameEventDispatcher.OnBeforePlayerDealDamage -= OnBeforePlayerDealDamage;
        }
    }
}
