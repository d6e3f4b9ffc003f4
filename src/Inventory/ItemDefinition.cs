using Enums;
using GameEntities;
using UnityEngine;

namespace Inventory
{
    /// <summary>
    /// Authored data of one item: its id and quality, and the game entity prefab that
    /// gives its name and icon.
    /// </summary>
    [CreateAssetMenu(menuName = "DcgAssets/Item")]
    public class ItemDefinition : ScriptableObject
    {
        [SerializeField] private ItemId _id;
        [SerializeField] private ItemQualityEnum _quality;
        [SerializeField] private GameEntity _gameEntityReference;
        [Tooltip("Experience the guild spends, never crafted.")]
        [SerializeField] private bool _isSpendableXp;
        [Tooltip("Sent on a mission from the guild, it comes back when the run ends.")]
        [SerializeField] private bool _returnsFromMission;
        [SerializeField][Min(1)] private int _maxStack = 999;

        public ItemId Id => _id;
        public ItemQualityEnum Quality => _quality;
        public GameEntity GameEntityReference => _gameEntityReference;
        public bool IsSpendableXp => _isSpendableXp;
        public bool ReturnsFromMission => _returnsFromMission;
        public int MaxStack => _maxStack;
    }
}
