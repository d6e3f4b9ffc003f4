using Enums;
using Inventory;

namespace Helpers
{
    /// <summary>
    /// The colour of an item's quality, for its name in rich text.
    /// </summary>
    public static class ItemQualityHelper
    {
        private static string GetColorHex(ItemQualityEnum quality)
        {
            switch (quality)
            {
                case ItemQualityEnum.RARE: return "#4A90E2";
                case ItemQualityEnum.MAGIC: return "#7ED321";
                case ItemQualityEnum.ARCANE: return "#9B59B6";
                case ItemQualityEnum.ARTIFACT: return "#E67E22";
                case ItemQualityEnum.LEGENDARY: return "#F1C40F";
                default: return "#FFFFFF";
            }
        }

        /// <summary>
        /// The name wrapped in the colour of the item's quality.
        /// </summary>
        public static string ColorName(string itemName, ItemDefinition definition)
        {
            return $"<color={GetColorHex(definition.Quality)}>{itemName}</color>";
        }
    }
}
