using System.Text;
using TMPro;

namespace Cards.Upgrades
{
    /// <summary>
    /// What the small mark printed on a card's name says about its level : nothing while
    /// the card is at its base form, the roman numeral of the level number plus one once
    /// it is upgraded : a fresh archetype definition reports 0, levels 1..16 report II..XVII.
    ///
    /// Pure helpers - no state.
    /// </summary>
    public static class CardUpgradeMark
    {
        /// <summary>The mark a card of this level wears - NONE when it is not upgraded.</summary>
        public static string Text(int level)
        {
            // Level 0 and anything below it is a base card, which wears no mark at all.
            if (level < 1)
            {
                return string.Empty;
            }

            // Shifted by one so the first upgrade already reads II : level 1 gives II, level 3
            // gives IV.
            return ToRoman(level + 1);
        }

        /// <summary>
        /// Writes the mark of a definition onto a label, hiding it when there is nothing to
        /// show.
        /// </summary>
        public static void Show(TMP_Text mark, CardDefinition definition)
        {
            if (mark == null)
            {
                return;
            }

            string text = Text(definition != null ? definition.ResolvedLevel : 0);
            mark.text = text;
            // The label shows only when there is text. A base card, or a missing definition read
            // as level 0, leaves no empty mark behind.
            mark.gameObject.SetActive(text.Length > 0);
        }

        /// <summary>
        /// Roman numerals, subtractive notation (IX, XL...); 0 and below have none.
        /// </summary>
        public static string ToRoman(int number)
        {
            if (number <= 0)
            {
                return string.Empty;
            }

            int[] values =
            {
                1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1
            };
            string[] symbols =
            {
                "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I"
            };

            StringBuilder builder = new StringBuilder();
            // Greedy over the descending table, with the pairs (900, 90, 9, 4...) giving the
            // subtractive forms : 14 takes X, then IV, for XIV.
            for (int i = 0; i < values.Length; i++)
            {
                while (number >= values[i])
                {
                    number -= values[i];
                    builder.Append(symbols[i]);
                }
            }

            return builder.ToString();
        }
    }
}
