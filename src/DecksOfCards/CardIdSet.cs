using System.Collections.Generic;
using Enums;
using UnityEngine;

namespace DecksOfCards
{
    /// <summary>
    /// A named list of card ids, with repetitions: the player's run deck.
    /// </summary>
    public class CardIdSet : ScriptableObject
    {
        [SerializeField] private List<CardId> _cardIdList = new List<CardId>();

        public List<CardId> CardIdList => _cardIdList;

        /// <summary>
        /// Replaces the list in place, so every holder of this set sees the new cards.
        /// </summary>
        public void SetCardIdList(List<CardId> cardIdList)
        {
            _cardIdList = new List<CardId>(cardIdList);
        }
    }
}
