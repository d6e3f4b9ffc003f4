/*
 * Turns a tile card into a live board tile plus card art. Setup spawns the tile from the
 * definition's prefab and then places one icon on the card illustration for each encounter and
 * each pre-spawned door of that tile. Loading a save tears down those icons and the tile's
 * encounters, rebuilds the encounters and doors from a snapshot, and draws the icons again, so the
 * icons match the tile's current encounters.
 */
using Managers;
using UnityEngine;
using DungeonTiles;
using Encounters;
using Game.Save;
using GameEntities;
using System.Linq;
using Visual.Cards;
using Helpers;

namespace Cards
{
    public class DungeonTileCard : Card
    {
        [SerializeField]
        private GameObject _dungeonTilePrefab;
        /// <summary>
        /// Divisors for mapping encounter offsets onto the card art, each multiplied by the board
        /// parent's x scale in AddEncounterIcons; the door pair applies only to door icons.
        /// </summary>
        [SerializeField]
        private float _iconOffsetScale = 1f;
        [SerializeField]
        private float _iconLocalScale = 0.9f;
        [SerializeField]
        private float _iconDoorOffsetScale = 1f;
        [SerializeField]
        private float _iconDoorLocalScale = 0.9f;

        /// <summary>
        /// Stays null when the definition has no prefab; icon building and snapshot restore are
        /// then skipped.
        /// </summary>
        private DungeonTileController _dungeonTileController;

        public GameObject DungeonTilePrefab => _dungeonTilePrefab;
        public DungeonTileController DungeonTileController => _dungeonTileController;

        public override bool CanBePlayed()
        {
            return true;
        }

        public override void SetupByDefinition(CardDefinition definition)
        {
            base.SetupByDefinition(definition);

            DungeonTileCardDefinition dungeonTileCardDefinition = definition as DungeonTileCardDefinition;

            // The tile must exist before icons can be built from its encounters; a missing prefab
            // leaves the controller null and the card without icons.
            InstantiateDungeonTile(dungeonTileCardDefinition);
            if (_dungeonTileController != null)
            {
                AddEncounterIcons();
            }
            // Overwrites any prefab serialized on the card with the definition's prefab.
            _dungeonTilePrefab = dungeonTileCardDefinition.DungeonTilePrefab;
        }

        // Loading replaces the card's authored encounters with the saved ones: the
        // spawned encounters are discarded, their snapshots are restored into
        // freshly spawned ones, and the card icons are rebuilt once.
        public void RestoreEncountersFromSnapshot(TileSnapshot snapshot)
        {
            if (_dungeonTileController == null || snapshot == null)
            {
                return;
            }

            // Icons are cleared first because they were set up from the encounters about to be
            // discarded; encounters and doors are then spawned from the snapshot, its saved state
            // reapplied, and icons rebuilt from the new set.
            ClearEncounterIcons();
            _dungeonTileController.DiscardLiveEncounters();
            _dungeonTileController.SpawnEncountersFromSnapshot(snapshot);
            _dungeonTileController.SpawnDoorsFromSnapshot(snapshot);
            _dungeonTileController.ReapplyEncounterSnapshots();
            AddEncounterIcons();
        }

        private void ClearEncounterIcons()
        {
            // Only children carrying a CardEncounterIconController are destroyed, so the rest of
            // the illustration stays in place.
            for (int i = _IllustrationObject.transform.childCount - 1; i >= 0; i--)
            {
                Transform child = _IllustrationObject.transform.GetChild(i);

                if (child.GetComponent<CardEncounterIconController>() != null)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        private void InstantiateDungeonTile(DungeonTileCardDefinition dungeonTileCardDefinition)
        {
            // Without a prefab an error is logged and no tile is spawned.
            if(dungeonTileCardDefinition.DungeonTilePrefab ==  null)
            {
                Debug.LogError("DungeonTileCard " + this.gameObject.name +" : DungeonTilePrefab is null in definition " + dungeonTileCardDefinition.Title);
                return;
            }

            _dungeonTileController = GlobalManager.DungeonBoardController.SpawnDungeonTile(dungeonTileCardDefinition.DungeonTilePrefab);
            // The spawned tile is placed at local position (0, -15, 0) under the parent the board
            // gives it.
            _dungeonTileController.transform.localPosition = new Vector3(0, -15, 0);
        }

        private void AddEncounterIcons()
        {
            // Offsets are divided by the board parent's x scale times the authored factor: with a
            // parent scale of 2 and _iconOffsetScale of 1, an encounter at offset (4, 6) lands at
            // icon position (2, 0, 3).
            float dungeonCardScale = GlobalManager.DungeonBoardController.transform.parent.localScale.x;
            float iconOffsetScale = dungeonCardScale * _iconOffsetScale;
            float iconDoorOffsetScale = dungeonCardScale * _iconDoorOffsetScale;

            foreach (EncounterController encounterController in _dungeonTileController.GetEncounterControllers())
            {
                // The encounter's first GameEntity supplies the icon prefab; the offset's x and y
                // become the icon's x and z, with y held at 0.
                GameEntity encounterGameEntity = encounterController.EncounterGameEntity.GetComponents<GameEntity>().First();
                GameObject encounterIcon = Instantiate(encounterGameEntity.CardIconPrefab, _IllustrationObject.transform);

                encounterIcon.GetComponent<CardEncounterIconController>().SetupByEncounterController(encounterController);

                Vector3 iconPos = new Vector3(encounterController.EncounterOffset.x / iconOffsetScale, 0, encounterController.EncounterOffset.y / iconOffsetScale);

                // Encounter icons get identity rotation, unlike door icons below, which copy their
                // entity's rotation.
                encounterIcon.transform.SetLocalPositionAndRotation(iconPos, Quaternion.identity);
                encounterIcon.transform.localScale = Vector3.one * _iconLocalScale;

                // Sets the icon and all of its children to the illustration's layer.
                LayerHelper.SetLayerRecursively(encounterIcon, _IllustrationObject.layer);
            }

            // Doors repeat the same steps with their own offset and scale pair, and take the door
            // entity's world rotation so the icon faces the way the door does.
            foreach (EncounterControllerDoor encounterControllerDoor in _dungeonTileController.GetPreSpawnedDoors())
            {
                GameEntity encounterGameEntity = encounterControllerDoor.EncounterGameEntity.GetComponents<GameEntity>().First();
                GameObject encounterIcon = Instantiate(encounterGameEntity.CardIconPrefab, _IllustrationObject.transform);

                encounterIcon.GetComponent<CardEncounterIconController>().SetupByEncounterController(encounterControllerDoor);

                Vector3 iconPos = new Vector3(encounterControllerDoor.EncounterOffset.x / iconDoorOffsetScale, 0, encounterControllerDoor.EncounterOffset.y / iconDoorOffsetScale);

                encounterIcon.transform.SetLocalPositionAndRotation(iconPos, encounterControllerDoor.EncounterGameEntity.transform.rotation);
                encounterIcon.transform.localScale = Vector3.one * _iconDoorLocalScale;

                LayerHelper.SetLayerRecursively(encounterIcon, _IllustrationObject.layer);
            }
        }
    }
}
