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
        /// The hero's localized name.
        /// </summary>
        public static string HeroName(HeroId heroId)
        {
            return GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(HeroManager.GetHeroDefinition(heroId).NameLabel);
        }
    }
}
