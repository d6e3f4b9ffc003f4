using Enums;
using Heroes;
using Managers;

namespace UI.GuildLibrary
{
    /// <summary>
    /// The library's localized texts.
    /// </summary>
    public static class LibraryTexts
    {
        /// <summary>
        /// The hero's localized name; the guild's label for COMMON, which names no hero.
        /// </summary>
        public static string HeroName(HeroId heroId)
        {
            HeroDefinition definition = HeroManager.GetHeroDefinition(heroId);
            string key = definition != null && !string.IsNullOrEmpty(definition.NameLabel)
                ? definition.NameLabel
                : heroId == HeroId.COMMON ? "ui_library_guild" : heroId.ToString();
            return GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(key);
        }
    }
}
