/*
 * Instantiates dungeon tile prefabs and turns them into working tiles, either rolled fresh or
 * rebuilt from a save snapshot. It can also reskin a tile by swapping typed placeholder children
 * for prefabs from the current tileset. The tileset sits in a static field, so SetTileset on any
 * builder affects every builder and the static ReplaceBaseElementWithTileset, and it must be set
 * before building or swapping. Both build paths share InstantiateDungeonTile and then call the
 * tile controller in the same order: encounters, then rooms, then doors.
 */
using System.Collections.Generic;
using UnityEngine;
using Visual.DungeonTileVisual;

namespace DungeonTiles
{
    public class DungeonTileBuilder : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by all builder instances and readable from the static
        /// replacement method; it stays null until SetTileset is called.
        /// </summary>
        private static DungeonTileset _dungeonTileset;

        public DungeonTileset DungeonTileset { get { return _dungeonTileset; } }

        public void SetTileset(DungeonTileset dungeonTileSet)
        {
            _dungeonTileset = dungeonTileSet;
        }

        public DungeonTileController BuildDungeonTile(GameObject dungeonTilePrefab, Transform parentTransform)
        {
            // Without a tileset nothing is instantiated, and the caller gets null with only a log
            // entry.
            if (_dungeonTileset == null)
            {
                Debug.LogError("DUNGEON TILE BUILDER : Tileset not set");
                return null;
            }

            var dungeonTileController = InstantiateDungeonTile(dungeonTilePrefab, parentTransform);
            if (dungeonTileController == null)
            {
                return null;
            }
            // Encounters are spawned before InitRooms and doors after it; the restore path keeps
            // the same order.
            dungeonTileController.SpawnEncounters();
            dungeonTileController.InitRooms();
            dungeonTileController.SpawnRandomDoors();
            return dungeonTileController;
        }

        // Save-restore counterpart of BuildDungeonTile: encounters and doors are
        // rebuilt from the tile snapshot instead of being rolled fresh.
        public DungeonTileController BuildDungeonTileForRestore(GameObject dungeonTilePrefab, Transform parentTransform, Game.Save.TileSnapshot tileSnapshot)
        {
            if (_dungeonTileset == null)
            {
                Debug.LogError("DUNGEON TILE BUILDER : Tileset not set");
                return null;
            }

            var dungeonTileController = InstantiateDungeonTile(dungeonTilePrefab, parentTransform);
            if (dungeonTileController == null)
            {
                return null;
            }
            dungeonTileController.SpawnEncountersFromSnapshot(tileSnapshot);
            dungeonTileController.InitRooms();
            dungeonTileController.SpawnDoorsFromSnapshot(tileSnapshot);
            return dungeonTileController;
        }

        private DungeonTileController InstantiateDungeonTile(GameObject dungeonTilePrefab, Transform parentTransform)
        {
            // worldPositionStays is true, so the tile keeps its prefab world pose under the
            // parent; its scale is forced back to one below.
            var objectBuilt = GameObject.Instantiate(dungeonTilePrefab, parentTransform, true);
            // A prefab without a DungeonTileController on its root is destroyed at once and
            // reported, so callers get either a usable controller or null.
            if (!objectBuilt.TryGetComponent(out DungeonTileController dungeonTileController))
            {
                Debug.LogError("DUNGEON TILE BUILDER : Missing DungeonTileController component : " + objectBuilt.name);
                Object.Destroy(objectBuilt);
                return null;
            }

            // Resets the scale that worldPositionStays adjusted, so the tile inherits the parent's
            // scale instead of compensating for it.
            objectBuilt.transform.localScale = Vector3.one;
            return dungeonTileController;
        }

        /// <summary>
        /// Walks each room's render object and replaces every child that has a
        /// DungeonTileElementType; children without that type are left as they are.
        /// </summary>
        public void ChangeTileset(DungeonTileController tileController)
        {
            List<GameObject> obsolete = new List<GameObject>();
            var dungeonTileRoomArray = tileController.GetRoomArray();
            foreach(var room in dungeonTileRoomArray)
            {
                Transform renderTransform = room.RenderObject.transform;
                // Iterates backwards because replacements are added to the same parent at the end
                // of its child list, so the indices still to visit do not shift.
                for(int i=renderTransform.childCount-1; i>=0; i--)
                {
                    Transform child = renderTransform.GetChild(i);
                    var replacement = ReplaceBaseElementWithTileset(child.gameObject, renderTransform);
                    if (replacement != null)
                    {
                        // The old child is hidden at once and destroyed after a one-second delay
                        // rather than immediately.
                        child.gameObject.SetActive(false);
                        obsolete.Add(child.gameObject);
                    }
                }
                foreach(var obsoleteObject in obsolete)
                {
                    Object.Destroy(obsoleteObject, 1.0f);
                }
            }
        }

        // Swaps one placeholder element for its tileset-resolved counterpart,
        // copying the node transform.
        public static GameObject ReplaceBaseElementWithTileset(GameObject placeholder, Transform parentTransform)
        {
            var elementTransform = placeholder.transform;

            // Returns null for a child without a DungeonTileElementType, which ChangeTileset reads
            // as keep this child.
            if (!placeholder.TryGetComponent(out DungeonTileElementType elementType))
            {
                return null;
            }

            var newElement = GameObject.Instantiate(_dungeonTileset.GetPrefabByType(elementType.Type), parentTransform);
             // World position and rotation are copied, but scale is copied as local scale; in
             // ChangeTileset both objects share the same parent.
             newElement.transform.position = elementTransform.position;
            newElement.transform.rotation = elementTransform.rotation;
            newElement.transform.localScale = elementTransform.localScale;
            newElement.name = elementTransform.name;
            // Copies the active state, so hidden placeholders stay hidden after the swap.
            newElement.SetActive(placeholder.activeSelf);

            if (newElement.TryGetComponent(out DungeonTileElementBuilderController elementBuilderController))
            {
                elementBuilderController.Build();
            }

            // Connection data is carried over only when the placeholder is flagged as an internal
            // connection and the new prefab also has the component.
            if (elementTransform.TryGetComponent(out DungeonTileInternalConnection connection)
                && connection.IsInternalConnection
                && newElement.TryGetComponent(out DungeonTileInternalConnection newConnection))
            {
                newConnection.Import(connection);
            }

            return newElement;
        }
    }
}
