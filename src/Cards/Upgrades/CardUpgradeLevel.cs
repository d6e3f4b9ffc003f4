/*
 * Describes one upgrade level as serialized data: parameter changes, feature switches, an optional
 * text line, a cost and purchase requirements. The description composer reads DescriptionLineKey
 * for every level up to the card's resolved level and appends each line in level order.
 * RequirementsMet decides whether the level can be bought against account data, and Create builds
 * a level in code.
 */
using System;
using System.Collections.Generic;
using Cards.Shelves;
using Cards.Shelves.Conditions;
using Player;
using UnityEngine;

namespace Cards.Upgrades
{
    /// <summary>
    /// What one upgrade level of a card does: a change to a number a component on
    /// the card declared with CardParameterAttribute, and -- for a card
    /// that stops being behaviorally identical between a base card and one of its
    /// upgrades -- a switch on a feature one of those components implements.
    /// </summary>
    [Serializable]
    public class CardUpgradeLevel
    {
        /// <summary>
        /// Each entry names a component and one of its declared parameters, and either adds to or
        /// sets its value.
        /// </summary>
        [SerializeField]
        private List<CardParameterModification> _modifications = new();

        [SerializeField]
        private List<CardFeatureActivation> _features = new();

        [Tooltip("Optional. A line added to the card's text from this level on; it may print the card's parameters.")]
        [SerializeField]
        private string _descriptionLineKey;

        [Tooltip("Left empty, the shelf's cost for this level applies.")]
        [SerializeField]
        private LibraryCost _cost = new();

        /// <summary>
        /// SerializeReference lets the list hold any LibraryShelfUnlockCondition subclass.
        /// </summary>
        [Tooltip("Every requirement must hold for this level to be bought. Asked each time, never latched.")]
        [SerializeReference]
        private List<LibraryShelfUnlockCondition> _requirements = new();

        public IReadOnlyList<CardParameterModification> Modifications => _modifications;
        public IReadOnlyList<CardFeatureActivation> Features => _features;
        public string DescriptionLineKey => _descriptionLineKey;
        public LibraryCost Cost => _cost;
        public IReadOnlyList<LibraryShelfUnlockCondition> Requirements => _requirements;

        /// <summary>
        /// Counts as empty with no modifications, no features and no line; cost and requirements
        /// are not considered.
        /// </summary>
        public bool IsEmpty => (_modifications == null || _modifications.Count == 0)
                               && (_features == null || _features.Count == 0)
                               && string.IsNullOrEmpty(_descriptionLineKey);

        public bool RequirementsMet(AccountData accountData)
        {
            // A null list means there are no requirements.
            if (_requirements == null)
            {
                return true;
            }

            // Null entries are skipped: [null, met] passes, while [met, unmet] fails at the second
            // entry.
            foreach (LibraryShelfUnlockCondition requirement in _requirements)
            {
                if (requirement == null || requirement.IsMet(accountData))
                {
                    continue;
                }

                return false;
            }

            return true;
        }

        public static CardUpgradeLevel Create(IEnumerable<CardParameterModification> modifications, IEnumerable<CardFeatureActivation> features, string descriptionLineKey)
        {
            // Cost and requirements keep their field defaults, a new LibraryCost and an empty
            // list, so the built level passes RequirementsMet.
            CardUpgradeLevel level = new()
            {
                _descriptionLineKey = descriptionLineKey
            };

            // Null sequences leave the lists empty rather than null, so IsEmpty and the getters
            // still work.
            if (modifications != null)
            {
                level._modifications.AddRange(modifications);
            }

            if (features != null)
            {
                level._features.AddRange(features);
            }

            return level;
        }
    }
}
