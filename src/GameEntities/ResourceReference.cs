/*
 * Names a resource type and an amount to spend, both set in the inspector. SetAmount overwrites
 * the amount at runtime without bounds.
 */
using Enums;
using UnityEngine;

namespace GameEntities
{
    public class ResourceReference : MonoBehaviour
    {
        [SerializeField] private ResourceTypeEnum _resourceTypeToSpend;
        [SerializeField] private int _amountToSpend;

        public ResourceTypeEnum ResourceType => _resourceTypeToSpend;
        public int Amount => _amountToSpend;

        public void SetAmount(int amount)
        {
            _amountToSpend = amount;
        }
    }
}
