using Buffs;
using Buffs.BuffBehaviours;
using Events;
using UnityEngine;

namespace Buffs.BuffEffects
{
    /// <summary>
    /// Register must run before any hook that touches _controller, ExpireMe included.
    /// </summary>
    public abstract class BuffEffect : MonoBehaviour
    {
        protected BuffBehaviourEffectController _controller;

        public void Register(BuffBehaviourEffectController controller)
        {
            _controller = controller;
        }

        public void ExpireMe()
        {
            _controller.ExpireMe();
        }

        // Primary behavior hook: called once, right after this buff's data and duration are
        // fully set — before OnApply or any other hook below. Same fire-once guarantee as
        // OnApply, but ready to act on the buff's own data (still triggered by Apply; the
        // controller fires this there immediately after SetData, then OnApply follows).
        public virtual void OnBuffInitialized()
        {
        }

        // Fires when the owning manager adopts this buff, before OnApply. Any effect that must
        // reach outside the buff's own carrier (a per-encounter module, the global registry)
        // registers there.
        public virtual void OnBuffManagerSet()
        {
        }

        public virtual void OnApply()
        {
            // Called when the buff is applied to its target.
        }

        public virtual void OnTurnStart()
        {
            // Called at the start of the target's turn.
        }

        public virtual void OnDamageTaken(DamageDealtEvent eventData)
        {
            // Called when the target takes damage.
        }

        public virtual void OnChargeChange(int previousCharges, int currentCharges)
        {
            // Called when this buff's charges change — either added directly (a spawned buff
            // applying its setup data) or serialized on the buff prefab and applied through
            // the controller. previousCharges is the value before the change, currentCharges
            // the new total.
        }

        public virtual void OnExpire()
        {
            // Called when the owning buff expires.
        }

        /// <summary>
        /// Returning false means this effect contributes no bubble value; value is then 0.
        /// </summary>
        public virtual bool TryGetBubbleValue(int charges, out int value)
        {
            value = 0;
            return false;
        }

        // Counters only — the bubble's possible range. Buffs need none; they are
        // polarity-clamped to BubbleRange. The total need not equal the charge
        // ceiling (anger's can sit below the highest value its ladder reaches).
        public virtual bool TryGetCounter(int charges, out int total, out int remaining)
        {
            total = 0;
            remaining = 0;
            return false;
        }
    }
}
