/*
 * Damages the buff's target once its charges reach _chargesBeforeDamage, optionally expiring the
 * buff first.
 */
using Enums;
using UnityEngine;

namespace Buffs.BuffEffects
{
    public class BuffEffectDealDamageOnCharge : BuffEffect
    {
        [SerializeField] private DamageTypeEnum _damageType;
        [SerializeField] private int _chargesBeforeDamage = 1;
        [SerializeField] private int _damageAmount = 1;
        [SerializeField] private bool _expireOnDamageDealt;

        public override bool TryGetBubbleValue(int charges, out int value)
        {
            // Shows the charges still needed: with 3 required and 1 held it shows 2, never below
            // 0.
            value = Mathf.Max(0, _chargesBeforeDamage - charges);
            return true;
        }

        public override void OnChargeChange(int previousCharges, int currentCharges)
        {
            // Any change that leaves the total at or above the threshold deals damage, not only
            // the one that crosses it.
            if (currentCharges < _chargesBeforeDamage)
            {
                return;
            }

            if (_expireOnDamageDealt)
            {
                ExpireMe();
            }

            _controller.BuffTarget.Damage(_controller, _damageType, _damageAmount);
        }
    }
}
