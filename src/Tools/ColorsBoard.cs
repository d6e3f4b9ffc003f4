using UnityEngine;

namespace Tools
{
    /// <summary>
    /// Colours shared by the card views.
    /// </summary>
    public static class ColorsBoard
    {
        /// <summary>
        /// A cost the player cannot pay.
        /// </summary>
        public static readonly Color NotEnoughApTextCostColor = new Color(0.85f, 0.2f, 0.2f, 1f);

        /// <summary>
        /// A cost lowered by a discount.
        /// </summary>
        public static readonly Color DiscountedApTextCostColor = new Color(0.3f, 0.8f, 0.3f, 1f);
    }
}
