/*
 * Holds a passive card's effect, passes description variable requests on to it, and in the editor
 * warns when a cost is authored or when a real card has no effect.
 */
using Cards.Passives;
using Cards.Upgrades;
using Enums;
using UnityEngine;

namespace Cards
{
    public class PassiveCardDefinition : CardDefinition
    {
        [SerializeField]
        private PassiveEffect _passiveEffect;

        public override CardTypeEnum CardType => CardTypeEnum.PASSIVE;
        public PassiveEffect PassiveEffect => _passiveEffect;

        // A passive's description variable is its effect's.
        public override bool TryGetDescriptionVariable(bool useLiveValue, out CardDescriptionVariable descriptionVariable)
        {
            // With no effect there is nothing to state, so the composer binds no description
            // variable.
            if (_passiveEffect == null)
            {
                descriptionVariable = default;

                return false;
            }

            return _passiveEffect.TryGetDescriptionVariable(useLiveValue, out descriptionVariable);
        }

        protected override void OnValidate()
        {
            base.OnValidate();
            
            // A nonzero action point cost or the life-cost flag triggers the warning; the authored
            // values themselves are left unchanged.
            if (_actionPointCost != 0 || _useHpAsCost)
            {
                Debug.LogWarning(name + ": a Passive card costs nothing; its authored cost is ignored.", this);
            }
            
            // CardId NONE and EXAMPLE are exempt from the missing-effect warning.
            if (_passiveEffect == null && _cardId != Enums.CardId.NONE && _cardId != Enums.CardId.EXAMPLE)
            {
                Debug.LogWarning(name + ": a Passive card with no effect does nothing.", this);
            }
        }
    }
}
