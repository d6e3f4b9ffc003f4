/*
 * While active, every positive damage the player takes is dealt again to this buff's target, with
 * the same type and amount.
 */
using Events;
using Combat;

namespace Buffs.BuffBehaviours
{
    public class BuffBehaviourMirrorAffliction : BuffBehaviour
    {
        public override void OnApply()
        {
            // Base OnRestore calls OnApply, so a restored buff subscribes as well. OnExpire
            // removes the handler.
            GameEventDispatcher.OnDamageDealt += OnDamageDealt;
        }

        public override void OnExpire()
        {
            GameEventDispatcher.OnDamageDealt -= OnDamageDealt;
        }

        private void OnDamageDealt(DamageDealtEvent eventData)
        {
            if (!eventData.TargetIsPlayer)
            {
                return;
            }

            Damage damage = eventData.Damage;
            if (damage == null || damage.Amount <= 0)
            {
                return;
            }

            _buffTarget.Damage(this, damage.Type, damage.Amount);
        }
    }
}
