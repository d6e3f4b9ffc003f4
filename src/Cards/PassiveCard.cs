using Cards.Passives;

namespace Cards
{
    public class PassiveCard : Card
    {
        private PassiveEffect _passiveEffect;

        public PassiveEffect PassiveEffect => _passiveEffect;

        public override void SetupByDefinition(CardDefinition definition)
        {
            base.SetupByDefinition(definition);
            // The effect is null when the definition is not a PassiveCardDefinition or has no
            // effect set.
            _passiveEffect = (definition as PassiveCardDefinition)?.PassiveEffect;
        }

        // Its effect is already active -- playing the card would only waste it.
        public override bool CanBePlayed()
        {
            return false;
        }

        // A passive card is never played, but it still looks playable and is not
        // dimmed.
        protected override bool LooksPlayable()
        {
            return true;
        }
    }
}
