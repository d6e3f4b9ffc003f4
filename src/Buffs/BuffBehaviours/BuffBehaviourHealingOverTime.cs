namespace Buffs.BuffBehaviours
{
    public class BuffBehaviourHealingOverTime : BuffBehaviour
    {
        /// <summary>
        /// Heals on the turn it is applied as well as at each turn start.
        /// </summary>
        public override void OnApply()
        {
            HealTurn();
        }

        /// <summary>
        /// A restored buff already healed when it was applied.
        /// </summary>
        public override void OnRestore()
        {
        }

        public override void OnTurnStart()
        {
            HealTurn();
        }

        protected void HealTurn()
        {
            _buffTarget.Heal(_primaryAmount);
            EmitMessage("+" + _primaryAmount);
        }
    }
}
