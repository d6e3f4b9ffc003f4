using UnityEngine;
using Cards;
using DungeonTiles;
using Managers;

// Base for spells cast on a dungeon tile: subclasses decide whether a tile is a valid
// target and what casting on it does.
namespace DungeonSpells
{
	public abstract class DungeonSpell : MonoBehaviour
	{
		[SerializeField] protected GameObject _gameEventPrefab;
		/// <summary>
		/// Set through SetCardController; DungeonSpellTileInteraction passes it on to the
		/// interaction manager.
		/// </summary>
		protected Card _cardController; 
		
		public abstract bool CanBeCasted(DungeonTileController dungeonTileController);
		public abstract void Cast(DungeonTileController dungeonTileController);

		public void SetCardController(Card cardController) => _cardController = cardController;

		protected void SpawnEventPrefab(DungeonTileController dungeonTileController)
		{
			if (_gameEventPrefab != null)
			{
				GameObject spawnedEvent = Instantiate(_gameEventPrefab);
				// Placed 0.1 above the tile; with no prefab set nothing spawns.
				spawnedEvent.transform.position = dungeonTileController.transform.position + Vector3.up * 0.1f;
			}
		}
	}
}
