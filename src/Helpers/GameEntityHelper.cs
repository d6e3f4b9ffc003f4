/*
 * Answers small questions about entities: whether an object carries a tile element of a given
 * type, and which family an entity id belongs to by id band; it also shows the floating pickup
 * text for an item.
 */
using Enums;
using GameEntities;
using Managers;
using UnityEngine;
using Visual.DungeonTileVisual;

namespace Helpers
{
    /// <summary>
    /// Small queries on game entities and tile pieces.
    /// </summary>
    public static class GameEntityHelper
    {
        public static bool IsTileElementType(GameObject gameObject, TileElementEnum type)
        {
            // An object without a DungeonTileElementType component counts as no match rather than
            // an error.
            return gameObject.TryGetComponent(out DungeonTileElementType elementType) && elementType.Type == type;
        }

        /// <summary>
        /// Shows what a picked item gives ("+2 Gold") over the item, carried by the pickup event.
        /// </summary>
        public static void SpawnPickupMessage(GameObject eventObject, GameEntityItem item)
        {
            // Resources show only the bare amount, styled by their resource type; other items get
            // a plus sign and their localized name.
            if (item.IsResource())
            {
                DamageNumberHelper.SpawnDamageNumber(eventObject, item.Amount.ToString(), item.transform, item.ResourceTypeEnum);
                return;
            }
            string label = GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(item.Name);
            // An item with Amount 3 whose localized name is "Torch" shows "+3 Torch".
            DamageNumberHelper.SpawnDamageNumber(eventObject, "+" + item.Amount + " " + label, item.transform);
        }

        /// <summary>
        /// The family of an entity id from the GameEntityIdRange bands; ids outside every band have none.
        /// </summary>
        public static bool TryGetFamily(GameEntityId entityId, out EntityFamilyTypeEnum family)
        {
            int id = (int)entityId;
            // The out value is preset so it is always assigned; on a false return it still reads
            // KEYS and must not be used.
            family = EntityFamilyTypeEnum.KEYS;
            // Bands are tried in this order and the first one containing the id wins, so an id
            // lying in two bands gets the earlier family.
            if (In(id, GameEntityIdRange.KEY_FIRST_ID, GameEntityIdRange.KEY_LAST_ID)) { family = EntityFamilyTypeEnum.KEYS; return true; }
            if (In(id, GameEntityIdRange.COIN_FIRST_ID, GameEntityIdRange.COIN_LAST_ID)) { family = EntityFamilyTypeEnum.COINS; return true; }
            if (In(id, GameEntityIdRange.DOOR_FIRST_ID, GameEntityIdRange.DOOR_LAST_ID)) { family = EntityFamilyTypeEnum.DOORS; return true; }
            if (In(id, GameEntityIdRange.WEAPON_FIRST_ID, GameEntityIdRange.WEAPON_LAST_ID)) { family = EntityFamilyTypeEnum.WEAPONS; return true; }
            if (In(id, GameEntityIdRange.CHEST_FIRST_ID, GameEntityIdRange.CHEST_LAST_ID)) { family = EntityFamilyTypeEnum.CHESTS; return true; }
            if (In(id, GameEntityIdRange.FOUNTAIN_FIRST_ID, GameEntityIdRange.FOUNTAIN_LAST_ID)) { family = EntityFamilyTypeEnum.FOUNTAINS; return true; }
            if (In(id, GameEntityIdRange.MATERIAL_FIRST_ID, GameEntityIdRange.MATERIAL_LAST_ID)) { family = EntityFamilyTypeEnum.MATERIALS; return true; }
            if (In(id, GameEntityIdRange.QUEST_ITEM_FIRST_ID, GameEntityIdRange.QUEST_ITEM_LAST_ID)) { family = EntityFamilyTypeEnum.QUEST_ITEMS; return true; }
            if (In(id, GameEntityIdRange.CREATURE_FIRST_ID, GameEntityIdRange.CREATURE_LAST_ID)) { family = EntityFamilyTypeEnum.CREATURES; return true; }
            if (In(id, GameEntityIdRange.TRAP_FIRST_ID, GameEntityIdRange.TRAP_LAST_ID)) { family = EntityFamilyTypeEnum.TRAPS; return true; }
            if (In(id, GameEntityIdRange.ARTIFACTS_FIRST_ID, GameEntityIdRange.ARTIFACTS_LAST_ID)) { family = EntityFamilyTypeEnum.ARTIFACTS; return true; }
            if (In(id, GameEntityIdRange.SPROUT_FIRST_ID, GameEntityIdRange.SPROUT_LAST_ID)) { family = EntityFamilyTypeEnum.SPROUTS; return true; }
            // Ids in gaps between bands or beyond all of them have no family.
            return false;
        }

        private static bool In(int id, GameEntityIdRange first, GameEntityIdRange last)
        {
            // Both ends are inclusive: for a band from 100 to 199, ids 100 and 199 match and 200
            // does not.
            return id >= (int)first && id <= (int)last;
        }
    }
}
