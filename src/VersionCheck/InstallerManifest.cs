using System;

namespace VersionCheck
{
    /// <summary>
    /// The three-line manifest a Windows client reads before it downloads anything:
    ///
    /// line 1 - the installer's version (0.6.35.100);
    /// line 2 - the installer's address;
    /// line 3 - its SHA256, 64 hex digits.
    ///
    /// Every field is read and checked here, since the manifest is an answer from the website
    /// and the update must not run on a malformed one.
    /// </summary>
    public readonly struct InstallerManifest
    {
        // A manifest is three short lines - this cap only has to be comfortably above that, so a
        // hosting's error page or a login redirect fails here instead of being read as one.
        public const int MaxLength = 4096;

        // SHA256's 32 bytes as hex.
        public const int HashLength = 64;

        public readonly GameVersion Version;
        public readonly string Url;
        public readonly string Sha256;

        private InstallerManifest(GameVersion version, string url, string sha256)
        {
            Version = version;
            Url = url;
            Sha256 = sha256;
        }

        /// <summary>
        /// Reads the three lines: version, address, 64-hex SHA256 (kept lowercase).
        ///
        /// Exactly three lines - a UTF-8 BOM, CRLF or LF endings and surrounding blanks are
        /// allowed, nothing else is. Extra lines, a missing SHA256 or a lone first line all fail.
        /// </summary>
        public static bool TryParse(string text, out InstallerManifest manifest)
        {
            manifest = default;

            // The length is checked on the raw text before anything is split, so an oversized
            // answer costs no parsing.
            if (string.IsNullOrEmpty(text) || text.Length > MaxLength)
            {
                return false;
            }

            var content = text.Trim().TrimStart('\uFEFF').Trim();
            if (content.Length == 0)
            {
                return false;
            }

            var lines = content.Replace("\r\n", "\n").Split('\n');
            // Blank lines count: a blank line between two fields makes four lines, and the parse
            // fails.
            if (lines.Length != 3)
            {
                return false;
            }

            for (var i = 0; i < lines.Length; i++)
            {
                lines[i] = lines[i].Trim();
                if (lines[i].Length == 0)
                {
                    return false;
                }
            }

            if (!GameVersion.TryParse(lines[0], out var version))
            {
                return false;
            }

            // The address is read by the same reader as the alert's link file, and must pass
            // UrlIsUsable's scheme rule.
            if (!VersionCheckManager.TryReadLink(lines[1], out var url) || !VersionCheckConfig.UrlIsUsable(url))
            {
                return false;
            }

            if (!IsHash(lines[2]))
            {
                return false;
            }

            // Stored lowercase to match the hex ComputeSha256 produces.
            manifest = new InstallerManifest(version, url, lines[2].ToLowerInvariant());
            return true;
        }

        /// <summary>
        /// Whether a computed hash is the manifest's, compared ignoring case. A hash is not a
        /// secret, so the comparison's timing needs no care.
        /// </summary>
        public bool HashMatches(string sha256)
        {
            // A default manifest, whose Sha256 is null, matches nothing.
            return !string.IsNullOrEmpty(Sha256) && string.Equals(Sha256, sha256, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsHash(string value)
        {
            if (value.Length != HashLength)
            {
                return false;
            }

            foreach (var character in value)
            {
                var lowerHex = (character >= '0' && character <= '9') ||
                               (character >= 'a' && character <= 'f');
                var upperHex = character >= 'A' && character <= 'F';
                if (!lowerHex && !upperHex)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
