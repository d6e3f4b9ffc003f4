/*
 * Holds the player spell a player spell card casts and reports the player spell card type.
 */
using Cards.Upgrades;
using Enums;
using PlayerSpells;
using UnityEngine;

namespace Cards
{
    public class PlayerSpellCardDefinition : CardDefinition
    {
        [SerializeField]
        private PlayerSpell _playerSpell;

        public override CardTypeEnum CardType => CardTypeEnum.PLAYER_SPELL;

        public PlayerSpell PlayerSpell => _playerSpell;

        // Its counted value is its spell's.
        public override bool TryGetDescriptionVariable(bool useLiveValue, out CardDescriptionVariable descriptionVariable)
        {
            // A missing spell yields default and false, so no description variable is bound.
            if (_playerSpell == null)
            {
                descriptionVariable = default;

                return false;
            }

            return _playerSpell.TryGetDescriptionVariable(useLiveValue, out descriptionVariable);
        }
    }
}
