using System.Collections.Generic;
using Buffs;
using Buffs.BuffBehaviours;
using Cards;
using Combat;
using DecksOfCards;
using Encounters;
using Enums;
using Events;
using Game.Save;
using Managers;
using Player;
using Sound;
using Telemetry;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Runs a dungeon run: starts or resumes it, deals the dungeon cards, moves the turns on,
    /// hands exploration to the board, changes floors, and ends, saves or leaves the run.
    /// Turn and floor changes wait for the next frame, so they never run inside a card play.
    /// </summary>
    public class GameManager : MonoBehaviour
    {
        [Tooltip("The run screen, shown while a run is on.")]
        [SerializeField] private GameObject _runRoot;
        [Tooltip("The campaign hub, hidden while a run is on.")]
        [SerializeField] private GameObject _hubRoot;
        [SerializeField] private CardHandLayout _dungeonCardLayout;
        [SerializeField] private DungeonBoardManager _dungeonBoardManager;
        [SerializeField] private MusicTrack _victoryTrack;
        [SerializeField] private MusicTrack _defeatTrack;

        private GameSetupData _currentGameSetupData;
        /// <summary>Indexes into the dungeon deck of the cards still to deal, next first.</summary>
        private readonly List<int> _dungeonDeckOrder = new List<int>();
        /// <summary>The dungeon deck index of each dealt card.</summary>
        private readonly Dictionary<GameObject, int> _dealtDeckIndex = new Dictionary<GameObject, int>();
        private bool _runIsOnScreen;
        private bool _nextTurnPending;
        private bool _floorEndPending;
        private bool _endPending;

        public GameSetupData CurrentGameSetupData => _currentGameSetupData;
        public bool RunIsOnScreen => _runIsOnScreen;

        private static GameContext Context => GlobalManager.GameContext;

        private void OnEnable()
        {
            GameEventDispatcher.OnPlayedCard += OnPlayedCard;
            GameEventDispatcher.OnDungeonExplorationEnd += OnDungeonExplorationEnd;
            GameEventDispatcher.OnDungeonTilePlaced += OnDungeonTilePlaced;
            GameEventDispatcher.OnTurnSkipRequested += OnTurnSkipRequested;
            GameEventDispatcher.OnPlayerDefeat += OnPlayerDefeat;
            GameEventDispatcher.OnEncounterEnd += OnEncounterEnd;
        }

        private void OnDisable()
        {
            GameEventDispatcher.OnPlayedCard -= OnPlayedCard;
            GameEventDispatcher.OnDungeonExplorationEnd -= OnDungeonExplorationEnd;
            GameEventDispatcher.OnDungeonTilePlaced -= OnDungeonTilePlaced;
            GameEventDispatcher.OnTurnSkipRequested -= OnTurnSkipRequested;
            GameEventDispatcher.OnPlayerDefeat -= OnPlayerDefeat;
            GameEventDispatcher.OnEncounterEnd -= OnEncounterEnd;
        }

        private void Update()
        {
            if (!_runIsOnScreen)
            {
                return;
            }

            if (_endPending)
            {
                _endPending = false;
                EndGame();
            }
            else if (_floorEndPending)
            {
                _floorEndPending = false;
                EndFloor();
            }
            else if (_nextTurnPending)
            {
                StartNextTurn();
            }
            else if (Context.GamePhase == GamePhaseEnum.DUNGEON_TILE_PLACEMENT && GlobalManager.DungeonBoardController.IsExplorationBlocked)
            {
                Context.SetGamePhase(GamePhaseEnum.BLOCKED_EXPLORATION);
            }
        }

        // ------------------------------------------------------------ start and resume

        /// <summary>
        /// Starts a new run of the dungeon: a fresh board, the hero's deck shuffled and the hand
        /// drawn, the dungeon cards dealt, turn 1.
        /// </summary>
        public void StartRun(GameSetupData gameSetupData)
        {
            GameContext context = Context;
            Debug.Log($"GAME MANAGER : New run in {gameSetupData.DungeonTag}");
            OpenRun(gameSetupData);
            SetRunOnScreen(true);
            context.PlayerInstance.SetupForRun(context.SelectedHeroId, CardEvents.GetHeroDeck(context.SelectedHeroId));

            _dungeonBoardManager.Initialize(gameSetupData.DungeonSource);
            context.GameIsInitialized = true;
            GlobalManager.PlayerDeckManager.ClearTarots();
            GlobalManager.PlayerDeckManager.Initialize(context.PlayerInstance.CardSet);
            GlobalManager.PlayerDeckManager.PrepareHand();
            ShuffleDungeonDeck();
            StartNextTurn();
        }

        /// <summary>
        /// Resumes a saved run where it was saved: board, decks, hand, dealt dungeon cards,
        /// player, buffs and spawn ledger. No new turn starts.
        /// </summary>
        public void ResumeRun(GameSetupData gameSetupData, RunSnapshot snapshot)
        {
            GameContext context = Context;
            Debug.Log($"GAME MANAGER : Resuming the run in {gameSetupData.DungeonTag} at turn {snapshot.GameTurnNumber}");
            OpenRun(gameSetupData);
            context.SelectHeroId(snapshot.HeroId);
            context.RunPrestigeLevel = snapshot.RunPrestigeLevel;
            context.GameTurnNumber = snapshot.GameTurnNumber;
            context.DungeonLevel = snapshot.DungeonLevel;
            context.CompletedFloorCount = snapshot.CompletedFloorCount;
            context.DungeonShiftCount = snapshot.DungeonShiftCount;
            // On screen once the depth is back, which the depth widget shows as it is enabled.
            SetRunOnScreen(true);
            RestoreMetrics(snapshot);

            PlayerInstance player = context.PlayerInstance;
            player.SetupForRun(snapshot.HeroId, snapshot.Deck.PlayerDeckSource);
            player.SetUnitHP(snapshot.UnitHP);
            foreach (ResourceAmount resource in snapshot.Resources)
            {
                player.SetResources((ResourceTypeEnum)resource.Key, resource.Amount);
            }
            player.SetActionPoints(snapshot.ActionPoints);

            _dungeonBoardManager.InitializeFromSnapshot(snapshot.Board);
            context.GameIsInitialized = true;
            GlobalManager.PlayerDeckManager.ClearTarots();
            GlobalManager.PlayerDeckManager.RestoreFromSnapshot(snapshot.Deck);
            RestoreDungeonCards(snapshot);
            // After the tiles, whose rebuilt encounters count as spawns, so the saved counts stand.
            context.EncounterSpawnLedger.ApplySnapshot(snapshot.SpawnLedger, snapshot.GameTurnNumber);
            RestoreBuffs(player.GetComponent<BuffManager>(), snapshot.PlayerBuffs);
            RestoreBag(snapshot);
            RestoreObjectives(snapshot.ObjectiveCounts);
            EncounterControllerSprout.RefreshAllVisuals();
            EncounterControllerInteract.RefreshAllRecharges();
            context.SetGamePhase(GamePhaseEnum.DUNGEON_CARD_TURN);
        }

        private void OpenRun(GameSetupData gameSetupData)
        {
            GameContext context = Context;
            _currentGameSetupData = gameSetupData;
            _nextTurnPending = false;
            _floorEndPending = false;
            _endPending = false;
            context.ResetRun(gameSetupData.DungeonTag, gameSetupData.DungeonSource.GameMode, context.AccountData.GuildLevel);
            RunTelemetryCollector.Current = new RunTelemetryCollector();
            GlobalManager.GameObjectiveSystem.Setup(gameSetupData.Objectives);
        }

        private void SetRunOnScreen(bool onScreen)
        {
            _runIsOnScreen = onScreen;
            _hubRoot.SetActive(!onScreen);
            _runRoot.SetActive(onScreen);
        }

        // ------------------------------------------------------------ turns

        /// <summary>
        /// A new turn: the counter moves on, action points and the hand are refilled, the dungeon
        /// cards are dealt, TurnStartEvent is raised and every-round sprouts act.
        /// </summary>
        private void StartNextTurn()
        {
            GameContext context = Context;
            _nextTurnPending = false;
            context.GameTurnNumber++;
            context.SetGamePhase(GamePhaseEnum.DUNGEON_CARD_TURN);
            context.PlayerInstance.RefillActionPoints();
            if (context.GameTurnNumber > 1)
            {
                RefillHand();
            }

            DealDungeonCards();
            Debug.Log($"GAME MANAGER : Turn {context.GameTurnNumber} starts");
            GameEventDispatcher.InvokeOnTurnStart(new TurnStartEvent());
            EncounterControllerSprout.ActAllAtRoundStart();
        }

        private static void RefillHand()
        {
            PlayerDeckManager deckManager = GlobalManager.PlayerDeckManager;
            int handSize = Context.PlayerInstance.CardHandSize;
            for (int i = 0; i < handSize && !deckManager.HandIsFull(); i++)
            {
                deckManager.TurnOneCard();
            }
        }

        /// <summary>
        /// Ends the player's card turn; the next turn starts with the next frame.
        /// </summary>
        private void EndCardTurn()
        {
            if (_runIsOnScreen && Context.GameIsInitialized)
            {
                _nextTurnPending = true;
            }
        }

        /// <summary>
        /// Resumes the exploration a blocking encounter held.
        /// </summary>
        public void ProceedWithExploration()
        {
            if (!_runIsOnScreen)
            {
                return;
            }

            // Only a held exploration goes back to the placement's phase; in the card turn (a creature met by a click
            // lets the hero by) the rooms it opened are explored and the card turn goes on.
            if (GlobalManager.DungeonBoardController.IsExplorationBlocked)
            {
                Context.SetGamePhase(GamePhaseEnum.DUNGEON_TILE_PLACEMENT);
            }
            GlobalManager.DungeonBoardController.ContinueExploration();
        }

        private void OnDungeonTilePlaced(DungeonTilePlacedEvent eventData)
        {
            if (eventData.OnBuild || !_runIsOnScreen)
            {
                return;
            }

            Context.GameMetricsCollector.GameMetrics.TotalTilePlaced++;
            Context.SetGamePhase(GamePhaseEnum.DUNGEON_TILE_PLACEMENT);
        }

        private void OnDungeonExplorationEnd(DungeonExplorationEndEvent eventData)
        {
            // Only the exploration of a placed tile ends the card turn.
            if (_runIsOnScreen && (Context.GamePhase & (GamePhaseEnum.DUNGEON_TILE_PLACEMENT | GamePhaseEnum.BLOCKED_EXPLORATION)) != 0)
            {
                EndCardTurn();
            }
        }

        private void OnTurnSkipRequested(TurnSkipRequestedEvent eventData)
        {
            Debug.Log($"GAME MANAGER : Turn skipped by {eventData.CardId}");
            EndCardTurn();
        }

        private void OnPlayerDefeat(PlayerDefeatEvent eventData)
        {
            if (!_runIsOnScreen || !Context.GameIsInitialized)
            {
                return;
            }

            ResolveEndOutcome(GameEndOutcome.DEFEAT);
            _endPending = true;
        }

        private void OnEncounterEnd(EncounterEndEvent eventData)
        {
            if (!_runIsOnScreen)
            {
                return;
            }

            GameEntityId entityId = eventData.EncounterController.EncounterGameEntity.ID;
            if (entityId == GameEntityId.EXIT_DOOR || entityId == GameEntityId.EXIT_STAIRS_UP)
            {
                Debug.Log("GAME MANAGER : Exit reached");
                _floorEndPending = true;
            }
        }

        // ------------------------------------------------------------ dungeon cards

        private void ShuffleDungeonDeck()
        {
            _dungeonDeckOrder.Clear();
            IReadOnlyList<CardDefinition> deck = _currentGameSetupData.DungeonDeck;
            for (int i = 0; i < deck.Count; i++)
            {
                _dungeonDeckOrder.Insert(Random.Range(0, _dungeonDeckOrder.Count + 1), i);
            }
        }

        /// <summary>
        /// Deals dungeon cards until the dungeon hand is full, then on until it holds a tile card, whose
        /// placing ends the turn (for at most the rest of this loop of the deck and one whole loop more);
        /// a new shuffled loop of the deck starts when it runs out.
        /// </summary>
        private void DealDungeonCards()
        {
            int extraDeals = _dungeonDeckOrder.Count + _currentGameSetupData.DungeonDeck.Count;
            while (_dungeonCardLayout.CardCount < _currentGameSetupData.DungeonHandSize
                   || (!_dungeonCardLayout.Cards.Exists(card => card.GetComponent<DungeonTileCard>() != null) && extraDeals-- > 0))
            {
                if (_dungeonDeckOrder.Count == 0)
                {
                    ShuffleDungeonDeck();
                }

                SpawnDungeonCard(_dungeonDeckOrder[0]);
                _dungeonDeckOrder.RemoveAt(0);
            }
        }

        private GameObject SpawnDungeonCard(int deckIndex)
        {
            GameObject cardObject = GlobalManager.CardManager.SpawnCard(_currentGameSetupData.DungeonDeck[deckIndex], _dungeonCardLayout.transform, DeckOfCardsId.DUNGEON_DECK);
            _dealtDeckIndex[cardObject] = deckIndex;
            _dungeonCardLayout.AddCard(cardObject);
            return cardObject;
        }

        /// <summary>
        /// A played dungeon card leaves the deal.
        /// </summary>
        private void OnPlayedCard(PlayedCardEvent eventData)
        {
            if (eventData.DeckOfCardsId != DeckOfCardsId.DUNGEON_DECK || eventData.PlayedCardObject == null)
            {
                return;
            }

            _dungeonCardLayout.RemoveCard(eventData.PlayedCardObject);
            _dealtDeckIndex.Remove(eventData.PlayedCardObject);
            GlobalManager.CardManager.DespawnCard(eventData.PlayedCardObject);
        }

        private void ClearDungeonCards()
        {
            _dungeonCardLayout.Purge();
            _dealtDeckIndex.Clear();
        }

        // ------------------------------------------------------------ floors

        /// <summary>
        /// The exit was reached: a FLOORS dungeon builds the next floor, an INFINITE one shifts its
        /// board, a single-floor dungeon ends the run. The next turn starts with the next frame, once
        /// the encounters of the floor or tiles that are gone have left.
        /// </summary>
        private void EndFloor()
        {
            GameContext context = Context;
            switch (context.GameMode)
            {
                case GameModeEnum.FLOORS:
                    NextFloor();
                    break;
                case GameModeEnum.INFINITE:
                    context.DungeonShiftCount++;
                    Debug.Log($"GAME MANAGER : The board shifts, depth {context.DungeonShiftCount}");
                    GlobalManager.DungeonBoardController.ShiftBoard();
                    _nextTurnPending = true;
                    break;
                default:
                    ResolveEndOutcome(GameEndOutcome.RETREAT);
                    EndGame();
                    break;
            }
        }

        /// <summary>
        /// Builds the next floor: tarots in the hand are lost, the deck starts again from the run
        /// deck (tarots waiting in it are kept), and a fresh board and deal come with a new turn.
        /// </summary>
        private void NextFloor()
        {
            GameContext context = Context;
            context.CompletedFloorCount++;
            context.DungeonLevel++;
            Debug.Log($"GAME MANAGER : Floor {context.DungeonLevel}");
            PlayerDeckManager deckManager = GlobalManager.PlayerDeckManager;
            deckManager.DestroyTarotsInHand();
            ClearDungeonCards();
            _dungeonBoardManager.ShutDown();
            context.EncounterSpawnLedger.ResetFloorCounts();
            _dungeonBoardManager.Initialize(_currentGameSetupData.DungeonSource);
            deckManager.Initialize(context.PlayerInstance.CardSet);
            deckManager.PrepareHand();
            ShuffleDungeonDeck();
            _nextTurnPending = true;
        }

        // ------------------------------------------------------------ end, save, leave

        /// <summary>
        /// Sets how the run ends. Leaving once every objective is secured is a victory.
        /// </summary>
        public void ResolveEndOutcome(GameEndOutcome outcome)
        {
            if (outcome == GameEndOutcome.RETREAT && GlobalManager.GameObjectiveSystem.SuccessSecured())
            {
                outcome = GameEndOutcome.VICTORY;
            }

            Context.EndOutcome = outcome;
            Debug.Log($"GAME MANAGER : Run outcome {outcome}");
        }

        /// <summary>
        /// Ends the run: banks it into the account and saves it, raises GameEndEvent, plays the victory or
        /// defeat track, deletes the run snapshot and returns to the hub.
        /// </summary>
        public void EndGame()
        {
            GameContext context = Context;
            if (!_runIsOnScreen || !context.GameIsInitialized)
            {
                return;
            }

            Debug.Log($"GAME MANAGER : End of the run ({context.EndOutcome})");
            GameEndLogic.ManageGameEnd();
            context.AccountData.Save();
            GameEventDispatcher.InvokeOnGameEnd(new GameEndEvent());
            if (context.EndOutcome == GameEndOutcome.VICTORY)
            {
                MusicPlayer.Play(_victoryTrack, this);
            }
            else if (context.EndOutcome == GameEndOutcome.DEFEAT)
            {
                MusicPlayer.Play(_defeatTrack, this);
            }

            RunSnapshotStore.Delete(context.CurrentDungeonTag);
            CloseRun();
        }

        /// <summary>
        /// Whether the run can be saved now: in the card turn, with no drag and no combat going on.
        /// </summary>
        public bool CanPauseRun()
        {
            GameContext context = Context;
            return _runIsOnScreen && context.GameIsInitialized
                   && context.GamePhase == GamePhaseEnum.DUNGEON_CARD_TURN
                   && !context.IsDraggingOngoing()
                   && !GlobalManager.CombatController.CombatIsOngoing;
        }

        /// <summary>
        /// Saves the run to its snapshot and returns to the hub, without ending it.
        /// </summary>
        public void PauseAndExitRun()
        {
            RunSnapshot snapshot = CaptureSnapshot();
            if (RunSnapshotStore.Write(Context.CurrentDungeonTag, snapshot))
            {
                CloseRun();
            }
            else
            {
                RestoreBag(snapshot);
            }
        }

        private void CloseRun()
        {
            GameContext context = Context;
            context.GameIsInitialized = false;
            context.SetGamePhase(GamePhaseEnum.NONE);
            ClearDungeonCards();
            GlobalManager.CardManager.DestroyAllCards();
            _dungeonBoardManager.ShutDown();
            GlobalManager.GameObjectiveSystem.Clear();
            // A saved run's buffs are in its snapshot; the player keeps none in the hub.
            context.PlayerInstance.GetComponent<BuffManager>().ClearAllBuffs();
            RunTelemetryCollector.Current = null;

            SetRunOnScreen(false);
        }

        // ------------------------------------------------------------ snapshot

        private RunSnapshot CaptureSnapshot()
        {
            GameContext context = Context;
            PlayerInstance player = context.PlayerInstance;
            PlayerDeckManager deckManager = GlobalManager.PlayerDeckManager;
            GameMetrics metrics = context.GameMetricsCollector.GameMetrics;
            RunSnapshot snapshot = new RunSnapshot
            {
                DungeonTag = context.CurrentDungeonTag,
                HeroId = player.HeroId,
                GameTurnNumber = context.GameTurnNumber,
                DungeonLevel = context.DungeonLevel,
                CompletedFloorCount = context.CompletedFloorCount,
                DungeonShiftCount = context.DungeonShiftCount,
                RunPrestigeLevel = context.RunPrestigeLevel,
                UnitHP = player.UnitHP,
                ActionPoints = player.GetActionPoints(),
                TotalTilePlaced = metrics.TotalTilePlaced,
                TotalExploredTiles = metrics.TotalExploredTiles,
                Board = GlobalManager.DungeonBoardController.CaptureSnapshot(),
                SpawnLedger = context.EncounterSpawnLedger.CaptureSnapshot(),
                Deck = new DeckSnapshot
                {
                    CardsFlippedDuringThisLevel = deckManager.GetCardsFlippedDuringThisLevel(),
                    DeckTarots = deckManager.GetDeckTarots(),
                    Hand = deckManager.GetHandCardIds(),
                    HandCopyCounters = deckManager.GetHandCopyCounters(),
                    HandTarotCharges = deckManager.GetHandTarotCharges(),
                    PlayerDeckOrder = deckManager.GetDeckCardIds(),
                    PlayerDeckSource = new List<CardId>(player.CardSet.CardIdList),
                },
                DungeonDeckOrder = new List<int>(_dungeonDeckOrder),
                PlayerBuffs = player.GetComponent<BuffManager>().CaptureSnapshot(),
            };

            foreach (KeyValuePair<ResourceTypeEnum, int> resource in player.GetResources())
            {
                snapshot.Resources.Add(new ResourceAmount { Key = (int)resource.Key, Amount = resource.Value });
            }

            foreach (KeyValuePair<GameEntityId, int> entity in metrics.InteractedEntitiesByEntityId)
            {
                snapshot.InteractedEntities.Add(new ResourceAmount { Key = (int)entity.Key, Amount = entity.Value });
            }

            // The bag is emptied into the snapshot: the guild's items, then the rest.
            foreach ((Inventory.ItemDefinition item, int quantity) in player.InventoryController.TakeGuildItems())
            {
                snapshot.GuildItems.Add(new ResourceAmount { Key = (int)item.Id, Amount = quantity });
            }

            foreach (Inventory.ItemStack stack in player.InventoryController.ItemContainer.TakeAll())
            {
                snapshot.BagItems.Add(new ResourceAmount { Key = (int)stack.definition.Id, Amount = stack.quantity });
            }

            foreach (GameObject cardObject in _dungeonCardLayout.Cards)
            {
                DungeonCardSnapshot cardSnapshot = new DungeonCardSnapshot { DeckIndex = _dealtDeckIndex[cardObject] };
                if (cardObject.TryGetComponent(out DungeonTileCard tileCard) && tileCard.DungeonTileController != null)
                {
                    cardSnapshot.HasTile = true;
                    cardSnapshot.Tile = tileCard.DungeonTileController.CaptureSnapshot();
                }
                snapshot.DungeonHand.Add(cardSnapshot);
            }

            foreach (Objective.GameObjective objective in GlobalManager.GameObjectiveSystem.GetObjectiveList())
            {
                snapshot.ObjectiveCounts.Add(objective.Progress);
            }

            return snapshot;
        }

        private static void RestoreMetrics(RunSnapshot snapshot)
        {
            GameMetrics metrics = Context.GameMetricsCollector.GameMetrics;
            metrics.TotalTilePlaced = snapshot.TotalTilePlaced;
            metrics.TotalExploredTiles = snapshot.TotalExploredTiles;
            foreach (ResourceAmount entity in snapshot.InteractedEntities)
            {
                metrics.InteractedEntitiesByEntityId[(GameEntityId)entity.Key] = entity.Amount;
            }
        }

        private void RestoreDungeonCards(RunSnapshot snapshot)
        {
            ClearDungeonCards();
            foreach (DungeonCardSnapshot cardSnapshot in snapshot.DungeonHand)
            {
                GameObject cardObject = SpawnDungeonCard(cardSnapshot.DeckIndex);
                if (cardSnapshot.HasTile && cardObject.TryGetComponent(out DungeonTileCard tileCard))
                {
                    tileCard.RestoreEncountersFromSnapshot(cardSnapshot.Tile);
                }
            }

            _dungeonDeckOrder.Clear();
            _dungeonDeckOrder.AddRange(snapshot.DungeonDeckOrder);
        }

        private static void RestoreBag(RunSnapshot snapshot)
        {
            Inventory.InventoryController bag = Context.PlayerInstance.InventoryController;
            foreach (ResourceAmount item in snapshot.GuildItems)
            {
                bag.AddGuildItem(GlobalManager.GuildLogic.GetItemDefinition((ItemId)item.Key), item.Amount);
            }

            foreach (ResourceAmount item in snapshot.BagItems)
            {
                bag.AddItem(GlobalManager.GuildLogic.GetItemDefinition((ItemId)item.Key), item.Amount);
            }
        }

        /// <summary>Restores saved buffs on a carrier (the player or a creature) from their prefab keys.</summary>
        public static void RestoreBuffs(BuffManager buffManager, List<BuffSnapshot> buffs)
        {
            foreach (BuffSnapshot buff in buffs)
            {
                if (GlobalManager.RunContentRegistry.TryGet(buff.BuffPrefabKey, out GameObject prefab)
                    && prefab.TryGetComponent(out BuffBehaviour buffPrefab))
                {
                    buffManager.RestoreBuff(buffPrefab, buff);
                }
                else
                {
                    Debug.LogWarning($"GAME MANAGER : Saved buff {buff.BuffPrefabKey} is unknown, not restored");
                }
            }
        }

        private static void RestoreObjectives(List<int> objectiveCounts)
        {
            List<Objective.GameObjective> objectives = GlobalManager.GameObjectiveSystem.GetObjectiveList();
            for (int i = 0; i < objectives.Count && i < objectiveCounts.Count; i++)
            {
                objectives[i].SetProgress(objectiveCounts[i]);
            }
        }
    }
}
