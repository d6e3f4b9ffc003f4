using Cards;
using DungeonTiles;
using Encounters;
using Enums;
using Helpers;
using Managers;
using UnityEngine;

namespace DungeonTileInteractions
{
    /// <summary>
    /// Runs the tile interaction a dungeon spell card started: the player clicks a target on the board, which
    /// completes it and consumes the card, or cancels it, which leaves the card in the hand.
    /// </summary>
    public class DungeonTileInteractionManager : MonoBehaviour
    {
        private Card _cardController;
        private DungeonTileInteraction _interaction;
        private DungeonTileController _tile;
        private GamePhaseEnum _previousPhase;

        public Card CardController => _cardController;
        public bool IsInteracting => _interaction != null;

        public void SetCardController(Card cardController)
        {
            _cardController = cardController;
        }

        /// <summary>
        /// Starts the interaction on the tile. A new interaction replaces a running one, whose card stays in the hand;
        /// with no interaction the card is consumed at once.
        /// </summary>
        public void InteractWithDungeonTile(DungeonTileController dungeonTileController, DungeonTileInteraction dungeonTileInteraction)
        {
            Card card = _cardController;
            if (IsInteracting)
            {
                CancelInteraction();
                _cardController = card;
            }
            if (dungeonTileInteraction == null)
            {
                Complete();
                return;
            }

            _interaction = dungeonTileInteraction;
            _tile = dungeonTileController;
            _previousPhase = GlobalManager.GameContext.GamePhase;
            GlobalManager.GameContext.SetGamePhase(GamePhaseEnum.DUNGEON_TILE_INTERACTION);
            _interaction.StartInteraction(dungeonTileController);
            Debug.Log("DUNGEON TILE INTERACTION MANAGER : " + _interaction.GetType().Name + " started on " + dungeonTileController.name + ", click a target or cancel");
        }

        /// <summary>
        /// A click on the board while the interaction runs: a valid target completes it.
        /// </summary>
        public bool TryActivate(GameObject target)
        {
            if (!IsInteracting)
            {
                return false;
            }
            // An encounter is picked on the 3x3 block around the cast tile, the block the interactions open to clicks.
            if (!_interaction.IsInteractable(target) || (target.TryGetComponent(out EncounterController encounter)
                && !DungeonTileHelper.Get3x3TileBlock(_tile).Exists(tile => tile.GetEncounterControllers().Contains(encounter))))
            {
                Debug.Log("DUNGEON TILE INTERACTION MANAGER : " + target.name + " is not a target of " + _interaction.GetType().Name);
                return false;
            }
            _interaction.ActivateAction(target);
            Debug.Log("DUNGEON TILE INTERACTION MANAGER : " + _interaction.GetType().Name + " done on " + target.name);
            Complete();
            return true;
        }

        public void CancelInteraction()
        {
            if (!IsInteracting)
            {
                return;
            }
            Debug.Log("DUNGEON TILE INTERACTION MANAGER : " + _interaction.GetType().Name + " cancelled, " + _cardController.name + " goes back to the hand");
            Stop();
            _cardController = null;
        }

        private void Complete()
        {
            Stop();
            Card card = _cardController;
            _cardController = null;
            if (card != null)
            {
                card.ConsumeCardOnInteractionComplete();
                // A board spell from the player's hand (a tarot) leaves the table here; the dungeon deal despawns its own.
                if (card.TryGetComponent(out CardController controller) && controller.DeckOfCardsId == DeckOfCardsId.PLAYER_DECK)
                {
                    GlobalManager.CardManager.DespawnCard(card.gameObject);
                }
            }
        }

        private void Stop()
        {
            if (_interaction == null)
            {
                return;
            }
            DungeonTileInteraction interaction = _interaction;
            _interaction = null;
            interaction.StopInteraction();
            if (GlobalManager.GameContext.GamePhase == GamePhaseEnum.DUNGEON_TILE_INTERACTION)
            {
                GlobalManager.GameContext.SetGamePhase(_previousPhase);
            }
        }
    }
}
