using Cards;
using DungeonTiles;
using Dungeon;
using Encounters;
using Managers;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Interaction
{
    /// <summary>
    /// Holds the card being dragged and plays it where it is dropped: a tile card on a board cell,
    /// a dungeon spell on a tile, a combat spell on a combat encounter, a player spell anywhere.
    /// A refused drop leaves the card in its hand.
    /// </summary>
    public class DragController : MonoBehaviour
    {
        private GameObject _draggingObject;
        private GameObject _hoveredCard;

        public GameObject DraggingObject => _draggingObject;

        public bool IsDragging => _draggingObject != null;

        /// <summary>
        /// Picks the card up when its pickup action allows it.
        /// </summary>
        public void BeginDrag(GameObject cardObject)
        {
            if (!IsDragging && cardObject.GetComponent<Card>() != null
                && cardObject.GetComponent<Interaction.Actions.ActionPickupCard>().CanPickup())
            {
                _draggingObject = cardObject;
                _hoveredCard = cardObject;
            }
        }

        /// <summary>
        /// The pointer is over an object: a dragged tile card previews its tile on a board cell; a
        /// card hovered without a drag becomes the one the rotate key turns.
        /// </summary>
        public void Hover(GameObject target)
        {
            if (!IsDragging)
            {
                if (target.GetComponent<Card>() != null)
                {
                    _hoveredCard = target;
                }
                return;
            }

            DungeonBoardController board = GlobalManager.DungeonBoardController;
            if (_draggingObject.TryGetComponent(out DungeonTileCard tileCard)
                && tileCard.DungeonTileController != null && board.TryGetCell(target, out TilePosition cell))
            {
                board.PreviewTile(tileCard.DungeonTileController, cell);
            }
        }

        /// <summary>
        /// Drops the dragged card on the target and plays it there.
        /// </summary>
        public void EndDrag(GameObject target)
        {
            GameObject cardObject = _draggingObject;
            // The card stays the dragged object while it is played: player spells read it.
            bool played = target != null && Play(cardObject.GetComponent<Card>(), target);
            _draggingObject = null;
            if (!played)
            {
                Debug.Log($"CARD PLAY : {cardObject.name} goes back to the hand");
                if (cardObject.TryGetComponent(out DungeonTileCard tileCard) && tileCard.DungeonTileController != null)
                {
                    GlobalManager.DungeonBoardController.CancelPreview(tileCard.DungeonTileController);
                }
            }
        }

        private bool Play(Card card, GameObject target)
        {
            switch (card)
            {
                case DungeonTileCard tileCard:
                    return PlayTile(tileCard, target);
                case DungeonSpellCard spellCard:
                    return PlayDungeonSpell(spellCard, target);
                case CombatSpellCard combatSpellCard:
                    return GlobalManager.CombatController.TryPlayCard(combatSpellCard, target.GetComponentInParent<EncounterControllerCombat>());
                case PlayerSpellCard playerSpellCard:
                    return GlobalManager.CombatController.TryPlayCard(playerSpellCard, null);
                default:
                    return false;
            }
        }

        private static bool PlayTile(DungeonTileCard tileCard, GameObject target)
        {
            DungeonBoardController board = GlobalManager.DungeonBoardController;
            DungeonTileController tile = tileCard.DungeonTileController;
            if (tile == null || !board.TryGetCell(target, out TilePosition cell))
            {
                Debug.Log($"CARD PLAY : {tileCard.name} must be dropped on a board cell, not on {target.name}");
                return false;
            }

            if (!board.CanPlaceTile(tile, cell))
            {
                Debug.Log($"CARD PLAY : {tileCard.name} cannot be placed at {new TilePosition(cell.x, cell.y, tile.Position.Rotation)}");
                return false;
            }

            // The card is paid and leaves the deal before the placement explores the board.
            tileCard.ConsumeCardOnPlay();
            board.PlaceTile(tile, cell);
            return true;
        }

        private static bool PlayDungeonSpell(DungeonSpellCard spellCard, GameObject target)
        {
            if (!GlobalManager.DungeonBoardController.TryGetTile(target, out DungeonTileController tile))
            {
                Debug.Log($"CARD PLAY : {spellCard.name} must be dropped on a placed tile, not on {target.name}");
                return false;
            }

            if (!spellCard.CanBeCasted(tile))
            {
                Debug.Log($"CARD PLAY : {spellCard.name} cannot be cast on {tile.name}");
                return false;
            }

            spellCard.Play(tile);
            spellCard.ConsumeCardOnPlay();
            return true;
        }

        /// <summary>
        /// The cancel key: stops a running tile interaction, which gives its card back.
        /// </summary>
        public void OnCancel(InputAction.CallbackContext context)
        {
            GlobalManager.DungeonTileInteractionManager.CancelInteraction();
        }

        /// <summary>
        /// The rotate key: turns the tile of the dragged, or last hovered, tile card.
        /// </summary>
        public void OnRotate(InputAction.CallbackContext context)
        {
            GameObject cardObject = _draggingObject != null ? _draggingObject : _hoveredCard;
            if (cardObject != null && cardObject.TryGetComponent(out DungeonTileCard tileCard) && tileCard.DungeonTileController != null)
            {
                GlobalManager.DungeonBoardController.RotatePreview(tileCard.DungeonTileController);
            }
        }
    }
}
