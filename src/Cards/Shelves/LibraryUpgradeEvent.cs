using System.Collections.Generic;
using Enums;

namespace Cards.Shelves
{
    /// <summary>
    /// What one <see cref="CardLibrary.OnCardUpgraded"/> notification carries: which card, the
    /// level reached and the cost applied.
    /// </summary>
    public readonly struct LibraryUpgradeEvent
    {
        public LibraryUpgradeEvent(CardDefinition card, int level, IReadOnlyList<(ItemId Id, int Quantity)> cost)
        {
            Card = card;
            Level = level;
            Cost = cost;
        }

        public CardDefinition Card { get; }
        public int Level { get; }
        public IReadOnlyList<(ItemId Id, int Quantity)> Cost { get; }
    }
}
