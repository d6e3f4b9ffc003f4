using Cards.Upgrades;
using Enums;
using UnityEngine;
using DungeonSpells;

namespace Cards
{
    public class DungeonSpellCardDefinition : CardDefinition
    {
        [SerializeField]
        private DungeonSpell _dungeonSpell;

        public override CardTypeEnum CardType => CardTypeEnum.DUNGEON_SPELL;
        public DungeonSpell DungeonSpell => _dungeonSpell;

        protected override void OnValidate()
        {
            base.OnValidate();

            // A tile interaction must outlive the play: cancelling it — or changing
            // its target — restores the card to its hand, and a consumed card would
            // be lost.
            if (_consumeOnPlay && _dungeonSpell is DungeonSpellTileInteraction)
            {
                // This only warns. The consume flag stays as authored.
                Debug.LogWarning(name + ": a tile interaction card must not be consumed on play, or cancelling it loses the card.", this);
            }
        }
    }
}
