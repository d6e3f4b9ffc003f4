using System.Collections.Generic;
using Cards.Shelves;
using Enums;
using UnityEngine;

namespace Cards
{
    /// <summary>
    /// Every card definition of the game and the library shelves they sit on, looked up by id,
    /// hero or shelf. The list order is the database order every caller keeps.
    /// </summary>
    public class CardDatabase : MonoBehaviour
    {
        [SerializeField] private List<CardDefinition> _cards = new List<CardDefinition>();
        [SerializeField] private List<LibraryShelfDefinition> _shelves = new List<LibraryShelfDefinition>();

        public IReadOnlyList<LibraryShelfDefinition> GetShelves() => _shelves;

        /// <summary>
        /// The archetype (level 0) definition of a card, or null for an id the database does not hold.
        /// </summary>
        public CardDefinition GetPrefab(CardId cardId) => _cards.Find(card => card.CardId == cardId);

        public List<CardDefinition> GetCardsByHero(HeroId heroId)
        {
            return _cards.FindAll(card => card.HeroId == heroId);
        }

        /// <summary>
        /// The cards a shelf lists, in database order.
        /// </summary>
        public List<CardDefinition> GetCardsByShelf(LibraryShelfId shelfId)
        {
            return _cards.FindAll(card => GetShelfOf(card.CardId) is LibraryShelfDefinition shelf && shelf.Id == shelfId);
        }

        /// <summary>
        /// The first shelf listing the card, or null when the card is on no shelf.
        /// </summary>
        public LibraryShelfDefinition GetShelfOf(CardId cardId)
        {
            return _shelves.Find(shelf => shelf.Contains(cardId));
        }
    }
}
