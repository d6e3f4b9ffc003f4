using System;
using UnityEngine;

namespace Campaigns
{
    /// <summary>
    /// The settings of the root menu's extra entries and the addresses they open.
    /// </summary>
    [CreateAssetMenu(fileName = "MainMenuConfig", menuName = "Create/DcgAssets/Main Menu Config")]
    public class MainMenuConfig : ScriptableObject
    {
        [Tooltip("The alpha entries: Discord/Feedback and Guild Roll.")]
        [SerializeField] private bool _showAlphaEntries = true;
        public bool ShowAlphaEntries => _showAlphaEntries;

        [SerializeField] private string _discordUrl;
        public string DiscordUrl => _discordUrl;

        [Tooltip("The public site's Albo delle Gilde.")]
        [SerializeField] private string _guildRollUrl;
        public string GuildRollUrl => _guildRollUrl;

        /// <summary>Whether the address is an absolute http or https link that can be opened.</summary>
        public static bool IsOpenableLink(string address)
        {
            // Null, empty or whitespace-only addresses are never openable.
            if (string.IsNullOrWhiteSpace(address))
                return false;

            // Surrounding whitespace is ignored. An absolute address with another scheme, such as
            // mailto or file, is rejected.
            return Uri.TryCreate(address.Trim(), UriKind.Absolute, out Uri uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
