using UnityEngine;
using DungeonTiles;

namespace DungeonTileInteractions
{
    /// <summary>
    /// Base class for a tile interaction activated from a card by the player
    /// </summary>
    public abstract class DungeonTileInteraction : MonoBehaviour
    {
        [SerializeField]
        protected GameObject _gameEventPrefab;

        /// <summary>
        /// Decides whether the interaction applies to the given object.
        /// </summary>
        public abstract bool IsInteractable(GameObject interactableObject);

        /// <summary>
        /// Whether the interaction can be hosted by a component on the
        /// given tile. Defaults to any tile.
        /// </summary>
        public virtual bool AcceptsTile(DungeonTileController dungeonTileController)
        {
            return true;
        }

        /// <summary>
        /// No-op hooks by default.
        /// </summary>
        public virtual void StartInteraction(DungeonTileController dungeonTileController) { }
        public virtual void StopInteraction() { }
        public abstract void ActivateAction(GameObject interactWithObject);

        /// <summary>
        /// Spawns slightly above the reference and matches its rotation without parenting to it.
        /// Nothing spawns when no prefab is set.
        /// </summary>
        protected void SpawnEventPrefab(Transform transformReference)
        {
            if (_gameEventPrefab != null)
            {
                GameObject spawnedEventPrefab = GameObject.Instantiate(_gameEventPrefab);
                spawnedEventPrefab.transform.position = transformReference.position + Vector3.up * 0.1f;
                spawnedEventPrefab.transform.rotation = transformReference.rotation;
            }
        }
    }
}
