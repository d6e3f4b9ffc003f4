using System.Collections.Generic;
using System.Linq;
using Cards.Shelves.Conditions;
using Enums;
using Player;
using UnityEngine;

namespace Cards.Shelves
{
    /// <summary>
    /// One library shelf: the cards on it, what researching and upgrading them costs, and what
    /// opens it.
    /// </summary>
    [CreateAssetMenu(menuName = "DcgAssets/Library Shelf")]
    public class LibraryShelfDefinition : ScriptableObject
    {
        [SerializeField] private LibraryShelfId _id;
        [SerializeField] private string _nameKey;
        [SerializeField] private List<CardId> _cardIds = new List<CardId>();
        [SerializeField] private LibraryCost _randomResearchCost = new LibraryCost();
        [SerializeField] private LibraryCost _targetedResearchCost = new LibraryCost();

        [Tooltip("Element 0 is the cost of level 1 (II on screen).")]
        [SerializeField] private List<LibraryCost> _upgradeCosts = new List<LibraryCost>();

        [Tooltip("Every condition must hold for the shelf to open. None: open from the start.")]
        [SerializeReference] private List<LibraryShelfUnlockCondition> _unlockConditions = new List<LibraryShelfUnlockCondition>();

        public LibraryShelfId Id => _id;
        public string NameKey => _nameKey;
        public LibraryCost RandomResearchCost => _randomResearchCost;
        public LibraryCost TargetedResearchCost => _targetedResearchCost;

        public bool Contains(CardId cardId) => _cardIds.Contains(cardId);

        /// <returns>The shelf's cost of a level, or null for a level it sets no cost for.</returns>
        public LibraryCost GetUpgradeCost(int level)
        {
            int index = level - 1;
            return index >= 0 && index < _upgradeCosts.Count ? _upgradeCosts[index] : null;
        }

        /// <summary>
        /// Whether every unlock condition holds for the account; a shelf without conditions is open.
        /// </summary>
        public bool ConditionsMet(AccountData accountData) => _unlockConditions.All(condition => condition.IsMet(accountData));
    }
}
