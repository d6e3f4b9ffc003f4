namespace Events
{
    /// <summary>
    /// The engagement's cost discounts changed.
    /// </summary>
    public struct EngagementCostDiscountChangedEvent
    {
    }
}
