using Cards.Tarots;
using Enums;
using UnityEngine;

namespace Buffs.BuffEffects
{
    // Shuffles a tarot into the run's deck each time the carrier is paid — up to a cap, then the buff
    // spends itself.
    //
    // The cap is the buff's primary amount. Once the charges reach it, the carrier expires quietly
    // (ExpireMe). The bubble's value is the charges still owed.
    public class BuffEffectTarotToDeckOnCharge : BuffEffect, ITarotProducer
    {
        [SerializeField] private CardId _tarot;

        [Tooltip("The charges each tarot is shuffled in with. 0 for a tarot that uses none.")]
        [SerializeField] private int _tarotCharges;

        public CardId ProducedTarot => _tarot;

        // The total: the buff's primary amount, upgradeable through the buff's CardParameters like any
        // other figure of it. Zero while no controller is registered.
        private int Limit
        {
            // A negative primary amount clamps to 0.
            get { return Mathf.Max(0, _controller != null ? _controller.PrimaryAmount : 0); }
        }

        public override void OnChargeChange(int previousCharges, int currentCharges)
        {
            int limit = Limit;
            int payable = Mathf.Min(currentCharges, limit);

            // Pays only charges newly reached, up to the cap. With previous 1, current 4 and limit
            // 3, charges 2 and 3 pay, for two tarots. Falling charges pay nothing.
            for (int charge = previousCharges + 1; charge <= payable; charge++)
            {
                if (TarotOperations.AddToDeck(_tarot, _tarotCharges))
                {
                    Debug.Log($"BUFF TAROT TO DECK : charge {charge}/{limit}, {_tarot} shuffled into the deck.");
                }
            }

            // A limit of 0 expires on the first change with no tarot shuffled in.
            if (currentCharges >= limit)
            {
                ExpireMe();
            }
        }

        public override bool TryGetBubbleValue(int charges, out int value)
        {
            value = Mathf.Max(0, Limit - charges);
            return true;
        }

        public override bool TryGetCounter(int charges, out int total, out int remaining)
        {
            total = Limit;
            remaining = Mathf.Clamp(total - charges, 0, total);
            // A zero cap returns false, so no counter is shown.
            return total > 0;
        }

        // Without this warning a missing inspector value would ship silently.
        private void OnValidate()
        {
            if (_tarot == CardId.NONE)
            {
                Debug.LogWarning($"{name} : BuffEffectTarotToDeckOnCharge has no tarot set; it will add nothing.", this);
            }
        }
    }
}
