using System;
using System.Globalization;

namespace VersionCheck
{
    /// <summary>
    /// A release version split into its dot- and plus-separated numeric groups, compared group
    /// by group.
    ///
    /// <see cref="TryParse"/> reads the published version file and the build id carried by
    /// <see cref="UnityEngine.Application.version"/> alike, so the running version and the
    /// published one are compared in the same terms whatever separator either holds.
    ///
    /// Comparison is by value rather than as text: "0.7.71.30" is newer than "0.7.71.2", which a
    /// string comparison would get exactly backwards.
    /// </summary>
    public readonly struct GameVersion : IComparable<GameVersion>
    {
        // The most groups a version may have.
        public const int MaxGroups = 6;

        // null - not an empty array - is an unparseable version, so a default-constructed value
        // and a failed TryParse are the same thing.
        private readonly int[] _groups;

        private GameVersion(int[] groups)
        {
            _groups = groups;
        }

        /// <summary>
        /// A default value counts as having zero groups.
        /// </summary>
        private int GroupCount => _groups?.Length ?? 0;

        /// <summary>
        /// Missing groups read as 0, so 1.2 and 1.2.0 compare equal.
        /// </summary>
        private int GroupAt(int index) => index < GroupCount ? _groups[index] : 0;

        /// <summary>
        /// Reads a version such as 0.7.70.310 or the plus-separated build id of
        /// <see cref="UnityEngine.Application.version"/>.
        ///
        /// Only digits and '.'/'+' separators are read, so trailing notes or a web server's error
        /// page makes the parse fail rather than yield a number from the middle of the text.
        /// </summary>
        public static bool TryParse(string text, out GameVersion version)
        {
            version = default;

            // Only the first line is read, so a version file with notes below it still parses.
            var first = FirstLine(text);
            if (first.Length == 0)
            {
                return false;
            }

            // '.' and '+' are interchangeable, so 0.7+71 and 0.7.71 are the same version.
            var parts = first.Split('.', '+');
            // Seven groups fail outright instead of being cut down to six.
            if (parts.Length > MaxGroups)
            {
                return false;
            }

            var groups = new int[parts.Length];
            for (var i = 0; i < parts.Length; i++)
            {
                // int.TryParse also fails on a group too large for int, such as 99999999999, so
                // the whole parse fails instead of wrapping.
                if (!IsAsciiDigits(parts[i]) ||
                    !int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out groups[i]))
                {
                    return false;
                }
            }

            version = new GameVersion(groups);
            return true;
        }

        /// <summary>
        /// The first line of a fetched text file, with the BOM and surrounding whitespace taken
        /// off - the one reading every file this check fetches shares.
        /// </summary>
        public static string FirstLine(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }

            // The BOM gets its own TrimStart, followed by another for any blanks it hid, so it is
            // removed whether or not Trim counts it as whitespace.
            var value = text.Trim().TrimStart('\uFEFF').TrimStart();

            var breakAt = value.IndexOfAny(new[] {'\r', '\n'});
            if (breakAt >= 0)
            {
                value = value.Substring(0, breakAt);
            }

            return value.Trim();
        }

        private static bool IsAsciiDigits(string value)
        {
            if (value.Length == 0)
            {
                return false;
            }

            foreach (var character in value)
            {
                if (character < '0' || character > '9')
                {
                    return false;
                }
            }

            return true;
        }

        public int CompareTo(GameVersion other)
        {
            // Runs over the longer of the two versions, padding the shorter with zeros, so 0.7.71
            // is older than 0.7.71.1.
            var groups = Math.Max(GroupCount, other.GroupCount);
            for (var i = 0; i < groups; i++)
            {
                var comparison = GroupAt(i).CompareTo(other.GroupAt(i));
                if (comparison != 0)
                {
                    return comparison;
                }
            }

            return 0;
        }

        /// <summary>
        /// The numeric groups joined by dots (a default value is an empty string).
        /// </summary>
        public override string ToString()
        {
            if (GroupCount == 0)
            {
                return string.Empty;
            }

            var text = new System.Text.StringBuilder();
            for (var i = 0; i < _groups.Length; i++)
            {
                if (i > 0)
                {
                    text.Append('.');
                }

                text.Append(_groups[i].ToString(CultureInfo.InvariantCulture));
            }

            return text.ToString();
        }
    }
}
