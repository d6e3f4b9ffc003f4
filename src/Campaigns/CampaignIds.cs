/*
 * Creates and checks campaign ids: random 128-bit values written as 32 lowercase hex characters,
 * which later serve as folder names.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Campaigns
{
    /// <summary>
    /// A campaign's identity: a 128-bit random value, thirty-two lowercase hex
    /// characters. It names the campaign's folder.
    /// </summary>
    public static class CampaignIds
    {
        public const int Length = 32;

        public static string NewId()
        {
            // Sixteen bytes from a cryptographic generator, each written as two hex digits in the
            // invariant culture, give exactly Length characters.
            byte[] bytes = new byte[Length / 2];

            using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
            {
                generator.GetBytes(bytes);
            }

            StringBuilder builder = new StringBuilder(Length);

            foreach (byte value in bytes)
            {
                builder.Append(value.ToString("x2", CultureInfo.InvariantCulture));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Accepts only the exact form NewId produces. Uppercase hex, separators or any other
        /// length are rejected, so only such names count as campaign folders.
        /// </summary>
        public static bool IsValid(string id)
        {
            if (string.IsNullOrEmpty(id) || id.Length != Length)
            {
                return false;
            }

            foreach (char character in id)
            {
                bool digit = character >= '0' && character <= '9';
                bool hex = character >= 'a' && character <= 'f';

                if (!digit && !hex)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
