using System;
using System.Collections.Generic;
using Enums;
using Guild.Alchemy;

namespace Cards.Shelves
{
    /// <summary>
    /// What a research or an upgrade asks for, as a list of RecipeIngredient (item +
    /// quantity).
    /// </summary>
    [Serializable]
    public class LibraryCost
    {
        public List<RecipeIngredient> Ingredients = new List<RecipeIngredient>();

        /// <summary>
        /// Every row at once, never null.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<RecipeIngredient> Entries => (IReadOnlyList<RecipeIngredient>)Ingredients ?? System.Array.Empty<RecipeIngredient>();

        /// <summary>
        /// Whether this cost holds at least one ingredient with a positive quantity. An
        /// unset cost is a configuration mistake to surface, never a free research.
        /// </summary>
        public bool IsSet
        {
            get
            {
                if (Ingredients == null)
                {
                    return false;
                }

                foreach (RecipeIngredient ingredient in Ingredients)
                {
                    // A row counts only with both an item and a positive quantity. This is the
                    // same filter as GetTotals, so IsSet is true exactly when GetTotals isn't
                    // empty.
                    if (ingredient.Item != null && ingredient.Quantity > 0)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// The ingredients summed by item, in the order they appear - the same item reached
        /// by two rows is ONE bill, not two.
        /// </summary>
        public List<(ItemId Id, int Quantity)> GetTotals()
        {
            var totals = new List<(ItemId Id, int Quantity)>();
            if (Ingredients == null)
            {
                return totals;
            }

            foreach (RecipeIngredient ingredient in Ingredients)
            {
                if (ingredient.Item == null || ingredient.Quantity <= 0)
                {
                    continue;
                }

                // Merged by item id : rows (A, 2), (B, 1), (A, 3) give (A, 5), (B, 1), with A
                // keeping its first position.
                int index = totals.FindIndex(total => total.Id == ingredient.Item.Id);
                if (index < 0)
                {
                    totals.Add((ingredient.Item.Id, ingredient.Quantity));
                }
                else
                {
                    // List elements are tuple copies, so the entry is replaced rather than edited
                    // in place.
                    totals[index] = (ingredient.Item.Id, totals[index].Quantity + ingredient.Quantity);
                }
            }

            return totals;
        }
    }
}
