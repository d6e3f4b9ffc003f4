/*
 * Halves the first positive hit the player takes while active, shows the absorbed amount, and then
 * expires itself. The handler is added on apply and removed on expiry.
 */
using Events;
using UnityEngine;

namespace Buffs.BuffBehaviours
{
    public class BuffBehaviourNatureshield : BuffBehaviour
    {
        private bool _hasAbsorbedDamage;

        public override void OnApply()
        {
            GameEventDispatcher.OnBeforePlayerTakeDamage += OnBeforePlayerTakeDamage;
        }

        public override void OnExpire()
        {
            GameEventDispatcher.OnBeforePlayerTakeDamage -= OnBeforePlayerTakeDamage;
        }

        private void OnBeforePlayerTakeDamage(BeforePlayerTakeDamageEvent eventData)
        {
            // A hit of no damage leaves the shield up.
            if (_hasAbsorbedDamage || eventData.Damage.Amount <= 0)
            {
                return;
            }

            // Integer division rounds down, and at least 1 gets through. Example: 7 deals 3 and
            // absorbs 4, while 1 deals 1 and absorbs nothing but still spends the shield.
            int reducedDamage = eventData.Damage.Amount / 2;

            if (reducedDamage < 1)
            {

                reducedDamage = 1;
            }

            int absorbedDamage = eventData.Damage.Amount - reducedDamage;
            if (absorbedDamage > 0)
            {
                EmitMessage("[" + absorbedDamage + "]");
            }

            Debug.Log($"Nature Shield reduces incoming damage from {eventData.Damage.Amount} to {reducedDamage}");
            eventData.Damage.Amount = reducedDamage;
            // ExpireMe only schedules removal, so this flag blocks further hits while the handler
            // is still subscribed.
            _hasAbsorbedDamage = true;
            ExpireMe();
        }
    }
}
