using Enums;
using Managers;

namespace Stats
{
    /// <summary>
    /// Short localized labels of the game's enums, read from keys made of a prefix and the
    /// member's name in lower case (CardTypeEnum.PASSIVE reads "card_type_passive").
    /// </summary>
    public static class GlobalLabels
    {
        public static string GetTranslatedLabel(CardTypeEnum cardType) => Translate("card_type_", cardType.ToString());

        public static string GetTranslatedLabel(CardTagEnum cardTag) => Translate("card_tag_", cardTag.ToString());

        public static string GetTranslatedLabel(StatID statId) => Translate("stat_", statId.ToString());

        /// <summary>
        /// The amount is bound as the global variable "amount" first, so a label may agree with it.
        /// </summary>
        public static string GetTranslatedLabel(ResourceTypeEnum resourceType, int amount)
        {
            GlobalManager.LocalizationManager.SetGlobalVariable("amount", amount);
            return Translate("resource_", resourceType.ToString());
        }

        private static string Translate(string prefix, string name)
        {
            return GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(prefix + name.ToLowerInvariant());
        }
    }
}
