using Encounters;
using Enums;
using Managers;
using Player;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// The state the scene's game code shares: the account data campaigns are loaded into, and the
    /// interaction lock modal dialogs take.
    /// </summary>
    public class GameContext : MonoBehaviour
    {
        private readonly AccountData _accountData = new AccountData();

        /// <summary>Number of holders of the interaction lock; interaction is allowed at 0.</summary>
        private int _interactionLocks;

        /// <summary>The one account data object of the scene; campaigns load into it.</summary>
        public AccountData AccountData => _accountData;

        public bool InteractionEnabled => _interactionLocks == 0;

        /// <summary>Takes one hold on the interaction lock. Every call needs its EnableInteraction.</summary>
        public void DisableInteraction()
        {
            _interactionLocks++;
        }

        /// <summary>Releases one hold; never goes below zero.</summary>
        public void EnableInteraction()
        {
            _interactionLocks = Mathf.Max(0, _interactionLocks - 1);
        }

        // ---------------------------------------------------------------- run part

        [SerializeField] private PlayerInstance _playerInstance;
        private Experience.RunExperienceTransfer _lastRunExperienceTransfer;

        /// <summary>The hero of the run; the run screen's player object.</summary>
        public PlayerInstance PlayerInstance => _playerInstance;
        public HeroId SelectedHeroId { get; private set; } = HeroId.ADVENTURER;
        public bool GameIsInitialized { get; set; }
        public int GameTurnNumber { get; set; }
        /// <summary>The floor the run is on, from 1.</summary>
        public int DungeonLevel { get; set; } = 1;
        public GameModeEnum GameMode { get; set; } = GameModeEnum.SINGLE;
        public int DungeonShiftCount { get; set; }
        public int CompletedFloorCount { get; set; }
        public string CurrentDungeonTag { get; set; }
        public GameEndOutcome EndOutcome { get; set; } = GameEndOutcome.RETREAT;
        /// <summary>The guild level when the run started; the experience transfer reads it.</summary>
        public int RunPrestigeLevel { get; set; }
        public GamePhaseEnum GamePhase { get; private set; } = GamePhaseEnum.NONE;
        /// <summary>The phase the cards' looks and plays are checked against.</summary>
        public GamePhaseEnum VisualCompliantGamePhaseEnum => GamePhase;
        public GameMetricsCollector GameMetricsCollector { get; } = new GameMetricsCollector();
        public EncounterSpawnLedger EncounterSpawnLedger { get; } = new EncounterSpawnLedger();

        /// <summary>Whether a card or object is being dragged.</summary>
        public bool IsDraggingOngoing()
        {
            return GlobalManager.DragController.IsDragging;
        }

        public GameObject DraggingEntityObject => GlobalManager.DragController.DraggingObject;

        /// <summary>The hero the deck page and the next run use.</summary>
        public void SelectHeroId(HeroId heroId)
        {
            SelectedHeroId = heroId;
        }

        public void SetGamePhase(GamePhaseEnum gamePhase)
        {
            if (GamePhase != gamePhase)
            {
                Debug.Log($"GAME CONTEXT : Phase {GamePhase} -> {gamePhase}");
            }
            GamePhase = gamePhase;
        }

        public void SetLastRunExperienceTransfer(Experience.RunExperienceTransfer transfer)
        {
            _lastRunExperienceTransfer = transfer;
        }

        /// <summary>Resets the run counters for a new run of this dungeon.</summary>
        public void ResetRun(string dungeonTag, GameModeEnum gameMode, int prestigeLevel)
        {
            CurrentDungeonTag = dungeonTag;
            GameMode = gameMode;
            RunPrestigeLevel = prestigeLevel;
            GameTurnNumber = 0;
            DungeonLevel = 1;
            DungeonShiftCount = 0;
            CompletedFloorCount = 0;
            EndOutcome = GameEndOutcome.RETREAT;
            GamePhase = GamePhaseEnum.NONE;
            GameMetricsCollector.Reset();
            EncounterSpawnLedger.Reset(0);
        }
    }
}
