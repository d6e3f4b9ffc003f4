/*
 * Forwards a buff's lifecycle hooks to the BuffEffect components on the same GameObject and holds
 * a charge count they share. Effects are collected in Awake, or on demand when the list is empty.
 * Each hook visits them in component order and skips null entries. For the bubble and the ring,
 * the first effect that claims the value decides it, and otherwise the duration countdown applies.
 * A charge change tells every effect the old and new counts and refreshes the bubble.
 */
using System.Collections.Generic;
using Buffs.BuffEffects;
using Events;
using UnityEngine;

namespace Buffs.BuffBehaviours
{
    public class BuffBehaviourEffectController : BuffBehaviour
    {
        /// <summary>
        /// Effects in GetComponents order, filled by RegisterEffects.
        /// </summary>
        private readonly List<BuffEffect> _effects = new List<BuffEffect>();

        /// <summary>
        /// Charge count shared by all effects. CaptureCharges saves it and ApplyCharges restores
        /// it.
        /// </summary>
        protected int _charges;

        public int Charges => _charges;

        private void Awake()
        {
            RegisterEffects();
        }

        public void AddCharge(int amount = 1)
        {
            // Zero amounts and expired buffs change nothing. A negative amount subtracts.
            if (amount == 0 || _expired)
            {
                return;
            }

            int previousCharges = _charges;
            _charges += amount;
            OnChargeChange(previousCharges, _charges);
            RaiseBubbleValueChanged();
        }

        public override bool TryGetBubbleValue(out int value)
        {
            // Fills the list if it is empty, for queries that can arrive outside the normal setup
            // order.
            EnsureEffectsRegistered();

            for (int i = 0; i < _effects.Count; i++)
            {
                // The first effect in component order that reports a value decides it. Later
                // effects are not asked.
                if (_effects[i] != null && _effects[i].TryGetBubbleValue(_charges, out value))
                {
                    return true;
                }
            }

            return base.TryGetBubbleValue(out value);
        }

        public override bool TryGetCounter(out int total, out int remaining)
        {
            EnsureEffectsRegistered();

            for (int i = 0; i < _effects.Count; i++)
            {
                if (_effects[i] != null && _effects[i].TryGetCounter(_charges, out total, out remaining))
                {
                    return true;
                }
            }

            return base.TryGetCounter(out total, out remaining);
        }

        public override void Initialize(IBuffTarget buffTarget, BuffSetupData setupData)
        {
            base.Initialize(buffTarget, setupData);
            // Effects hear OnBuffInitialized after the base fields (target, duration, amount,
            // tags) are set, so they can read them.
            EnsureEffectsRegistered();

            for (int i = 0; i < _effects.Count; i++)
            {
                BuffEffect effect = _effects[i];
                if (effect == null)
                {
                    continue;
                }

                effect.OnBuffInitialized();
            }
        }

        public override void SetBuffManager(BuffManager buffManager)
        {
            base.SetBuffManager(buffManager);
            // Effects are notified after _buffManager is stored.
            EnsureEffectsRegistered();

            for (int i = 0; i < _effects.Count; i++)
            {
                BuffEffect effect = _effects[i];
                if (effect == null)
                {
                    continue;
                }

                effect.OnBuffManagerSet();
            }
        }

        /// <summary>
        /// This hook and the turn-start and expire hooks use the list as Awake or an earlier call
        /// left it.
        /// </summary>
        public override void OnApply()
        {
            for (int i = 0; i < _effects.Count; i++)
            {
                BuffEffect effect = _effects[i];
                if (effect == null)
                {
                    continue;
                }

                effect.OnApply();
            }
        }

        public override void OnTurnStart()
        {
            for (int i = 0; i < _effects.Count; i++)
            {
                BuffEffect effect = _effects[i];
                if (effect == null)
                {
                    continue;
                }

                effect.OnTurnStart();
            }
        }

        public override void OnDamageTaken(DamageDealtEvent eventData)
        {
            // Once expired, damage no longer reaches the effects, including during the delay
            // before removal.
            if (_expired)
            {
                return;
            }

            for (int i = 0; i < _effects.Count; i++)
            {
                BuffEffect effect = _effects[i];
                if (effect == null)
                {
                    continue;
                }

                effect.OnDamageTaken(eventData);
            }
        }

        public override void OnExpire()
        {
            for (int i = 0; i < _effects.Count; i++)
            {
                BuffEffect effect = _effects[i];
                if (effect == null)
                {
                    continue;
                }

                effect.OnExpire();
            }
        }

        public override int CaptureCharges() => _charges;

        /// <summary>
        /// Restores a saved count directly, with no OnChargeChange and no bubble event.
        /// </summary>
        public override void ApplyCharges(int charges)
        {
            _charges = charges;
        }

        protected virtual void OnChargeChange(int previousCharges, int currentCharges)
        {
            for (int i = 0; i < _effects.Count; i++)
            {
                BuffEffect effect = _effects[i];
                if (effect == null)
                {
                    continue;
                }

                effect.OnChargeChange(previousCharges, currentCharges);
            }
        }

        private void EnsureEffectsRegistered()
        {
            // A non-empty list means registration already happened. With no BuffEffect components,
            // each call scans again.
            if (_effects.Count > 0)
            {
                return;
            }

            RegisterEffects();
        }

        private void RegisterEffects()
        {
            // Cleared first so that registering again does not duplicate entries.
            _effects.Clear();

            BuffEffect[] components = GetComponents<BuffEffect>();
            for (int i = 0; i < components.Length; i++)
            {
                BuffEffect effect = components[i];
                if (effect == null)
                {
                    continue;
                }

                // Each effect receives this controller before it is listed.
                effect.Register(this);
                _effects.Add(effect);
            }
        }
    }
}
