/*
 * Pickable kinds resource, inventory and loot, with NONE as 0.
 */
namespace Enums
{
    public enum PickableTypeEnum
    {
        NONE = 0,
        RESOURCE = 1,
        INVENTORY = 2,
        LOOT = 3,
    }
}
