using UnityEngine;
using Cards.Upgrades;

namespace Cards.CopyState
{
    /// <summary>
    /// The cost falls by a fixed amount per OTHER card in the hand, never
    /// below zero.
    /// </summary>
    public class CardCostLessPerOtherHandCard : MonoBehaviour, ICardHandCost
    {
        public int CostFor(int otherCardsInHand)
        {
            CardDefinition definition = GetComponent<CardDefinition>();
            int baseCost = definition != null ? definition.ActionPointCost : 0;

            // With base cost 5 and reduction 1, three other cards give 2 and six give 0. A
            // negative count acts as zero, and with no `CardDefinition` the cost is always 0.
            return Mathf.Max(0, baseCost - _reductionPerCard * Mathf.Max(0, otherCardsInHand));
        }

        [SerializeField]
        [CardParameter("reduction_per_card", "ui_card_parameter_reduction_per_card")]
        private int _reductionPerCard = 1;
    }
}
