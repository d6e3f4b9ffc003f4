/*
 * A spell that accepts any tile. When cast, it spawns the base class's event prefab just above the
 * tile. It then hits each encounter that the tile lists with a separate Damage of the configured
 * type and amount, with cards as the source.
 */
using System.Collections.Generic;
using UnityEngine;
using Cards;
using Cards.Upgrades;
using Combat;
using DungeonTiles;
using Encounters;
using Enums;
using Events;

// Deals damage to every encounter that currently sits on the target dungeon tile.
namespace DungeonSpells
{
	public class DungeonSpellDamage : DungeonSpell
	{
		[SerializeField] private DamageTypeEnum _damageType;

		[SerializeField] [CardParameter("damage", "ui_card_parameter_damage")] private int _damage;

		public override bool CanBeCasted(DungeonTileController dungeonTileController)
		{
			// There is no target check, so an empty tile is accepted and the cast loop below runs
			// zero times.
			return true;
		}

		public override void Cast(DungeonTileController dungeonTileController)
		{
			SpawnEventPrefab(dungeonTileController);
			Debug.Log($"DungeonSpellDamage.Cast: Inflicting {_damage} {_damageType} damage to all encounters on tile {dungeonTileController.Position} Count: {dungeonTileController.GetEncounterControllers().Count}");

			List<EncounterController> encounters = dungeonTileController.GetEncounterControllers();
			foreach (EncounterController encounter in encounters)
			{
				// A new Damage is built for each encounter from the same type and amount, and
				// every hit is passed with addToFifo set to true.
				encounter.InflictDamage(new Damage(_damageType, _damage, DamageEventSourceEnum.CARDS), addToFifo: true);
			}
		}
	}
}
