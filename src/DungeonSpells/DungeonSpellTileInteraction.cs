using UnityEngine;
using Cards;
using DungeonTileInteractions;
using DungeonTiles;
using Managers;

// Generic "pick a tile, then run this DungeonTileInteraction" spell: castable on a tile when
// the interaction accepts it - on every tile when no interaction is set.
// Casting hands the card and the tile to the DungeonTileInteractionManager.
namespace DungeonSpells
{
	public class DungeonSpellTileInteraction : DungeonSpell
	{
		[SerializeField] private DungeonTileInteraction _dungeonTileInteraction;

		public override bool CanBeCasted(DungeonTileController dungeonTileController)
		{
			// No interaction -> any tile is castable.
			return _dungeonTileInteraction == null || _dungeonTileInteraction.AcceptsTile(dungeonTileController);
		}

		public override void Cast(DungeonTileController dungeonTileController)
		{
			DungeonTileInteractionManager dungeonTileInteractionManager = GlobalManager.DungeonTileInteractionManager;
			// The card is set before the interaction starts, because StartInteraction can read it
			// (DungeonTileInteractionDamagePerCharge reads its tarot charges).
			dungeonTileInteractionManager.SetCardController(_cardController);
			// A null interaction is passed on as it is.
			dungeonTileInteractionManager.InteractWithDungeonTile(dungeonTileController, _dungeonTileInteraction);
		}
	}
}
