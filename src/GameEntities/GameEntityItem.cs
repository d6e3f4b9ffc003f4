/*
 * A pickable game entity that records its pick-up category and, for resources, which resource and
 * how much. Each Is* check compares the stored category to a single enum value, so at most one of
 * them is true.
 */
using UnityEngine;
using Enums;

namespace GameEntities
{
    public class GameEntityItem : GameEntity
    {
        [SerializeField] protected PickableTypeEnum _pickableTypeEnum;
        [SerializeField] protected ResourceTypeEnum _resourceTypeEnum;
        [SerializeField] protected int _amount;

        public PickableTypeEnum PickableTypeEnum { get => _pickableTypeEnum; }
        public ResourceTypeEnum ResourceTypeEnum { get => _resourceTypeEnum; }
        public int Amount { get { return _amount; } }

        public bool IsResource()
        {
            return _pickableTypeEnum.Equals(PickableTypeEnum.RESOURCE);
        }

        public bool IsInventory()
        {
            return _pickableTypeEnum.Equals(PickableTypeEnum.INVENTORY);
        }

        public bool IsLoot()
        {
            return _pickableTypeEnum.Equals(PickableTypeEnum.LOOT);
        }

        /// <summary>
        /// Overwrites the authored amount at runtime, with no bounds applied.
        /// </summary>
        public void SetAmount(int amount)
        {
            _amount = amount;
        }
    }
}
