/*
 * Casts the one player spell taken from its definition; CanBePlayed asks that spell, and Play
 * casts it with no target.
 */
using UnityEngine;
using PlayerSpells;

namespace Cards
{
    public class PlayerSpellCard : Card
    {
        [SerializeField]
        private PlayerSpell _playerSpell;

        public override void SetupByDefinition(CardDefinition definition)
        {
            base.SetupByDefinition(definition);

            var playerSpellCardDefinition = definition as PlayerSpellCardDefinition;

            _playerSpell = playerSpellCardDefinition.PlayerSpell;
        }

        // Playable only while its spell can be cast.
        public override bool CanBePlayed()
        {
            // With no spell, the card can never be played.
            if (_playerSpell == null)
            {
                return false;
            }

            return _playerSpell.CanBeCasted();
        }

        public void Play()
        {
            _playerSpell.Cast();
        }
    }
}
