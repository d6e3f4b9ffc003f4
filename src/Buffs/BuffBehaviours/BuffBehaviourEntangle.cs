/*
 * On apply, unblocks the target's exploration and lets exploration continue. The first time the
 * target takes damage not caused by Sprout, it deals one point of physical damage to it. Expiry
 * resets the block. The one-shot flag is saved and restored as a single charge.
 */
using Events;
using Managers;

namespace Buffs.BuffBehaviours
{
    public class BuffBehaviourEntangle : BuffBehaviour
    {
        private bool _damageDealt;

        public override void OnApply()
        {
            _buffTarget.SetBlockExploration(false);
            GlobalManager.GameManager.ProceedWithExploration();
        }

        public override void OnDamageTaken(DamageDealtEvent eventData)
        {
            // Sprout's own damage shouldn't trigger the Entangle penalty.
            if (eventData.Damage != null && eventData.Damage.Source == Events.DamageEventSourceEnum.SPROUT)
            {
                return;
            }

            if (_damageDealt)
            {
                return;
            }

            _buffTarget.Damage(this, Enums.DamageTypeEnum.PHYSICAL, 1);
            _damageDealt = true;
        }

        /// <summary>
        /// 1 once the penalty has been used, so a restored buff does not hit again.
        /// </summary>
        public override int CaptureCharges() => _damageDealt ? 1 : 0;

        public override void ApplyCharges(int charges)
        {
            _damageDealt = charges > 0;
        }

        public override void OnExpire()
        {
            _buffTarget.ResetBlockExploration();
        }
    }
}
