/*
 * Names the tile prefab that a dungeon tile card spawns on the board at setup.
 */
using Cards.Upgrades;
using Enums;
using UnityEngine;

namespace Cards
{
    public class DungeonTileCardDefinition : CardDefinition
    {
        [SerializeField]
        private GameObject _dungeonTilePrefab;

        public override CardTypeEnum CardType => CardTypeEnum.DUNGEON_TILE;
        public GameObject DungeonTilePrefab => _dungeonTilePrefab;
    }
}
