/*
 * Gives the scene's code one static point of access to its manager components. Each manager is
 * assigned in the inspector on the single GlobalManager object, and each static property reads it
 * through Instance. Instance is set in Awake and cleared in OnDestroy, so the properties work
 * between those two points. Before Awake, after destruction or in a scene without a GlobalManager
 * they all return null, as does any field left unassigned, so callers that may run in such a scene
 * must check for null.
 */
using Game;
using UI;
using UI.Dialogs;
using UnityEngine;

namespace Managers
{
    /// <summary>
    /// The scene's access point to its managers. Each static property returns the manager this scene
    /// holds, or null when the scene has none (or there is no GlobalManager).
    /// </summary>
    [DefaultExecutionOrder(-900)]
    public class GlobalManager : MonoBehaviour
    {
        /// <summary>
        /// Only Awake and OnDestroy set this; if a scene holds more than one GlobalManager, the
        /// last one to wake becomes the instance.
        /// </summary>
        public static GlobalManager Instance { get; private set; }

        /// <summary>
        /// References are wired in the inspector and none are looked up at runtime, so a reference
        /// left empty reads as null through its property.
        /// </summary>
        [SerializeField] private GameContext _gameContext;
        [SerializeField] private LocalizationManager _localizationManager;
        [SerializeField] private MenuManager _menuManager;
        [SerializeField] private ConfirmationDialogController _confirmationDialogController;
        [SerializeField] private TextInputDialogController _textInputDialogController;
        [SerializeField] private DebugOverlayController _debugOverlayController;
        [SerializeField] private Combat.CombatController _combatController;
        [SerializeField] private Combat.ChainDeathSequencer _chainDeathSequencer;
        [SerializeField] private Buffs.BuffGlobalManager _buffGlobalManager;
        [SerializeField] private Cards.CardDatabase _cardDatabase;
        [SerializeField] private Guild.GuildLogic _guildLogic;
        [SerializeField] private Market.MarketManager _marketManager;
        [SerializeField] private QuantityDialogController _quantityDialogController;

        /// <summary>
        /// The same pattern continues below for the game, dungeon, deck and dialog managers: each
        /// field pairs with one static property of the same name.
        /// </summary>
        [SerializeField] private Game.GameManager _gameManager;
        [SerializeField] private Game.Objective.GameObjectiveSystem _gameObjectiveSystem;
        [SerializeField] private Interaction.DragController _dragController;
        [SerializeField] private Game.Experience.ExperienceManager _experienceManager;
        [SerializeField] private Game.Save.RunContentRegistry _runContentRegistry;
        [SerializeField] private DecksOfCards.PlayerDeckManager _playerDeckManager;
        [SerializeField] private DecksOfCards.CardManager _cardManager;
        [SerializeField] private TestSnapshotListDialogController _testSnapshotListDialogController;
        [SerializeField] private UI.GuildLibrary.LibraryCardDiscoveredDialogController _libraryCardDiscoveredDialogController;
        [SerializeField] private TelemetryConsentDialogController _telemetryConsentDialogController;
        [SerializeField] private Dungeon.DungeonBoardController _dungeonBoardController;
        [SerializeField] private Dungeon.DungeonBoardMovement _dungeonBoardMovement;
        [SerializeField] private Dungeon.DungeonBuilder _dungeonBuilder;
        [SerializeField] private DungeonTileInteractions.DungeonTileInteractionManager _dungeonTileInteractionManager;
        [SerializeField] private GameEvents.GameEventManager _gameEventManager;

        /// <summary>
        /// The Instance check covers a missing GlobalManager; the field itself is returned as it
        /// stands, so it is still null if it was never assigned.
        /// </summary>
        public static GameContext GameContext => Instance != null ? Instance._gameContext : null;
        /// <summary>
        /// Several callers here, such as MenuManager, GameEntityHelper and
        /// InventoryControllerLogic, use this result without a null check, so a scene that runs
        /// them needs it assigned.
        /// </summary>
        public static LocalizationManager LocalizationManager => Instance != null ? Instance._localizationManager : null;
        public static MenuManager MenuManager => Instance != null ? Instance._menuManager : null;
        public static ConfirmationDialogController ConfirmationDialogController => Instance != null ? Instance._confirmationDialogController : null;
        public static TextInputDialogController TextInputDialogController => Instance != null ? Instance._textInputDialogController : null;
        public static DebugOverlayController DebugOverlayController => Instance != null ? Instance._debugOverlayController : null;
        public static Combat.CombatController CombatController => Instance != null ? Instance._combatController : null;
        public static Combat.ChainDeathSequencer ChainDeathSequencer => Instance != null ? Instance._chainDeathSequencer : null;
        public static Buffs.BuffGlobalManager BuffGlobalManager => Instance != null ? Instance._buffGlobalManager : null;
        public static Cards.CardDatabase CardDatabase => Instance != null ? Instance._cardDatabase : null;
        public static Guild.GuildLogic GuildLogic => Instance != null ? Instance._guildLogic : null;
        public static Market.MarketManager MarketManager => Instance != null ? Instance._marketManager : null;
        public static QuantityDialogController QuantityDialogController => Instance != null ? Instance._quantityDialogController : null;
        public static Game.GameManager GameManager => Instance != null ? Instance._gameManager : null;
        public static Game.Objective.GameObjectiveSystem GameObjectiveSystem => Instance != null ? Instance._gameObjectiveSystem : null;
        public static Interaction.DragController DragController => Instance != null ? Instance._dragController : null;
        public static Game.Experience.ExperienceManager ExperienceManager => Instance != null ? Instance._experienceManager : null;
        public static Game.Save.RunContentRegistry RunContentRegistry => Instance != null ? Instance._runContentRegistry : null;
        public static DecksOfCards.PlayerDeckManager PlayerDeckManager => Instance != null ? Instance._playerDeckManager : null;
        public static DecksOfCards.CardManager CardManager => Instance != null ? Instance._cardManager : null;
        public static TestSnapshotListDialogController TestSnapshotListDialogController => Instance != null ? Instance._testSnapshotListDialogController : null;
        public static UI.GuildLibrary.LibraryCardDiscoveredDialogController LibraryCardDiscoveredDialogController => Instance != null ? Instance._libraryCardDiscoveredDialogController : null;
        public static TelemetryConsentDialogController TelemetryConsentDialogController => Instance != null ? Instance._telemetryConsentDialogController : null;
        public static Dungeon.DungeonBoardController DungeonBoardController => Instance != null ? Instance._dungeonBoardController : null;
        public static Dungeon.DungeonBoardMovement DungeonBoardMovement => Instance != null ? Instance._dungeonBoardMovement : null;
        public static Dungeon.DungeonBuilder DungeonBuilder => Instance != null ? Instance._dungeonBuilder : null;
        public static DungeonTileInteractions.DungeonTileInteractionManager DungeonTileInteractionManager => Instance != null ? Instance._dungeonTileInteractionManager : null;
        public static GameEvents.GameEventManager GameEventManager => Instance != null ? Instance._gameEventManager : null;

        /// <summary>
        /// The execution order of -900 makes this Awake run before those of scripts left at the
        /// default order, so their Awake and later callbacks can already reach the managers.
        /// </summary>
        private void Awake()
        {
            // Overwrites any previous instance without a check.
            Instance = this;
        }

        private void OnDestroy()
        {
            // Only the current instance clears the reference, so destroying an older or duplicate
            // GlobalManager leaves the live one reachable.
            if (Instance == this)
            {
                // From here on, every property returns null until another GlobalManager wakes.
                Instance = null;
            }
        }
    }
}
