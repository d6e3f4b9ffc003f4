/*
 * Unblocks the target's exploration while active and resets it on expiry. Restoring unblocks again
 * without advancing exploration. With WEAKEN_ATTACK, counter-attack damage is lowered by one.
 */
using Cards.Upgrades;
using Combat;
using Managers;
using UnityEngine;

namespace Buffs.BuffBehaviours
{
    [SupportsCardFeature(Enums.CardFeature.WEAKEN_ATTACK)]
    public class BuffBehaviourFear : BuffBehaviour
    {
        private const int WeakenAttackAmount = 1;

        public override void ProcessCounterAttackDamage(Damage damage)
        {
            if (!HasFeature(Enums.CardFeature.WEAKEN_ATTACK))
            {
                return;
            }

            // Example: 3 becomes 2, 1 becomes 0, and 0 stays 0.
            damage.Amount = Mathf.Max(0, damage.Amount - WeakenAttackAmount);
        }

        public override void OnApply()
        {
            _buffTarget.SetBlockExploration(false);
            GlobalManager.GameManager.ProceedWithExploration();
        }

        public override void OnRestore()
        {
            _buffTarget.SetBlockExploration(false);
        }

        public override void OnExpire()
        {
            _buffTarget.ResetBlockExploration();
        }
    }
}
