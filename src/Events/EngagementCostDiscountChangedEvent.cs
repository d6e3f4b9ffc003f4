using Enums;

namespace Events
{
    /// <summary>
    /// The engagement's cost discount of a tag changed (0 when all were cleared).
    /// </summary>
    public struct EngagementCostDiscountChangedEvent
    {
        public CardTagEnum Tag { get; }
        public int Discount { get; }

        public EngagementCostDiscountChangedEvent(CardTagEnum tag, int discount)
        {
            Tag = tag;
            Discount = discount;
        }
    }
}
