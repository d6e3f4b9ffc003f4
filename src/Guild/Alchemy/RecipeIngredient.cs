using System;
using Inventory;

namespace Guild.Alchemy
{
    /// <summary>
    /// An amount of one item, as a recipe or a library cost asks for it.
    /// </summary>
    [Serializable]
    public struct RecipeIngredient
    {
        public ItemDefinition Item;
        public int Quantity;
    }
}
