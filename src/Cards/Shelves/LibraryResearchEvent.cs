using System.Collections.Generic;
using Enums;

namespace Cards.Shelves
{
    /// <summary>
    /// What one <see cref="CardLibrary.OnCardResearched"/> notification carries - which
    /// shelf, for which hero, which card, what it cost. The cost is the one APPLIED (an
    /// override included), the same totals the spend and the telemetry record use.
    /// </summary>
    public readonly struct LibraryResearchEvent
    {
        public LibraryResearchEvent(LibraryResearchType type, LibraryShelfDefinition shelf, HeroId heroId, CardDefinition card, IReadOnlyList<(ItemId Id, int Quantity)> cost)
        {
            Type = type;
            Shelf = shelf;
            HeroId = heroId;
            Card = card;
            // Stored as passed. CardLibrary hands over the same totals list it spent and recorded,
            // so listeners see the applied cost without recomputing it.
            Cost = cost;
        }

        public LibraryResearchType Type { get; }
        public LibraryShelfDefinition Shelf { get; }
        public HeroId HeroId { get; }
        public CardDefinition Card { get; }
        public IReadOnlyList<(ItemId Id, int Quantity)> Cost { get; }
    }
}
