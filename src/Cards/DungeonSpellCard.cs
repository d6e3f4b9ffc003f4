/*
 * Wraps a single dungeon spell: setup takes the spell from the definition and hands it this card,
 * and after that cast checks and plays are forwarded to the spell along with the target tile.
 */
using UnityEngine;
using DungeonTiles;
using DungeonSpells;

namespace Cards
{
    public class DungeonSpellCard : Card
    {
        [SerializeField]
        private DungeonSpell _dungeonSpell;

        public override void SetupByDefinition(CardDefinition definition)
        {
            base.SetupByDefinition(definition);

            DungeonSpellCardDefinition dungeonSpellCardDefinition = definition as DungeonSpellCardDefinition;

            _dungeonSpell = dungeonSpellCardDefinition.DungeonSpell;
            // The spell gets its reference back to this card before any cast.
            _dungeonSpell.SetCardController(this);
        }

        /// <summary>
        /// Always playable here; whether a given tile accepts the spell is asked separately through
        /// CanBeCasted.
        /// </summary>
        public override bool CanBePlayed()
        {
            return true;
        }


        public bool CanBeCasted(DungeonTileController dungeonTileController)
        {
            return _dungeonSpell.CanBeCasted(dungeonTileController);
        }

        public void Play(DungeonTileController dungeonTileController)
        {
            _dungeonSpell.Cast(dungeonTileController);
        }
    }
}
