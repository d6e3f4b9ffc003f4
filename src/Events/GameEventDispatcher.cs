using System;

namespace Events
{
    /// <summary>
    /// The game's static events. Each event is a field-like static event, so StaticEventSweeper finds its
    /// dead subscribers after a scene unload.
    /// </summary>
    public static class GameEventDispatcher
    {
        /// <summary>Raised once per scene load, after the Awakes, when the string table is ready.</summary>
        public static event Action<LocalizationLoadedEvent> OnLocalizationLoaded;
        public static void InvokeOnLocalizationLoaded(LocalizationLoadedEvent eventData) => OnLocalizationLoaded?.Invoke(eventData);

        /// <summary>Raised when the displayed language changes.</summary>
        public static event Action<LanguageChangedEvent> OnLanguageChanged;
        public static void InvokeOnLanguageChanged(LanguageChangedEvent eventData) => OnLanguageChanged?.Invoke(eventData);

        /// <summary>Raised before a hit reaches an enemy; handlers change the hit.</summary>
        public static event Action<BeforePlayerDealDamageEvent> OnBeforePlayerDealDamage;
        public static void InvokeOnBeforePlayerDealDamage(BeforePlayerDealDamageEvent eventData) => OnBeforePlayerDealDamage?.Invoke(eventData);

        /// <summary>Raised before a hit reaches the player; handlers change the hit.</summary>
        public static event Action<BeforePlayerTakeDamageEvent> OnBeforePlayerTakeDamage;
        public static void InvokeOnBeforePlayerTakeDamage(BeforePlayerTakeDamageEvent eventData) => OnBeforePlayerTakeDamage?.Invoke(eventData);

        /// <summary>Raised once a hit has reached the player or a creature.</summary>
        public static event Action<DamageDealtEvent> OnDamageDealt;
        public static void InvokeOnDamageDealt(DamageDealtEvent eventData) => OnDamageDealt?.Invoke(eventData);

        /// <summary>Raised when the player's HP reaches 0.</summary>
        public static event Action<PlayerDefeatEvent> OnPlayerDefeat;
        public static void InvokeOnPlayerDefeat(PlayerDefeatEvent eventData) => OnPlayerDefeat?.Invoke(eventData);

        /// <summary>Raised when the player's buff list changes.</summary>
        public static event Action<PlayerBuffUpdatedEvent> OnPlayerBuffUpdated;
        public static void InvokeOnPlayerBuffUpdated(PlayerBuffUpdatedEvent eventData) => OnPlayerBuffUpdated?.Invoke(eventData);

        /// <summary>Raised when a card is logged in the engagement or the log is cleared.</summary>
        public static event Action<EngagementCardLogChangedEvent> OnEngagementCardLogChanged;
        public static void InvokeOnEngagementCardLogChanged(EngagementCardLogChangedEvent eventData) => OnEngagementCardLogChanged?.Invoke(eventData);

        /// <summary>Raised when the engagement's cost discounts change.</summary>
        public static event Action<EngagementCostDiscountChangedEvent> OnEngagementCostDiscountChanged;
        public static void InvokeOnEngagementCostDiscountChanged(EngagementCostDiscountChangedEvent eventData) => OnEngagementCostDiscountChanged?.Invoke(eventData);

        /// <summary>Raised when a passive card prevents part of a lethal hit.</summary>
        public static event Action<LethalDamagePreventedEvent> OnLethalDamagePrevented;
        public static void InvokeOnLethalDamagePrevented(LethalDamagePreventedEvent eventData) => OnLethalDamagePrevented?.Invoke(eventData);

        /// <summary>Raised when a card asks to end the player's card turn.</summary>
        public static event Action<TurnSkipRequestedEvent> OnTurnSkipRequested;
        public static void InvokeOnTurnSkipRequested(TurnSkipRequestedEvent eventData) => OnTurnSkipRequested?.Invoke(eventData);

        /// <summary>Raised when the combat panel opens.</summary>
        public static event Action<CombatPanelOpenedEvent> OnCombatPanelOpened;
        public static void InvokeOnCombatPanelOpened(CombatPanelOpenedEvent eventData) => OnCombatPanelOpened?.Invoke(eventData);

        /// <summary>Raised when the run ends.</summary>
        public static event Action<GameEndEvent> OnGameEnd;
        public static void InvokeOnGameEnd(GameEndEvent eventData) => OnGameEnd?.Invoke(eventData);

        /// <summary>Raised when a new turn starts.</summary>
        public static event Action<TurnStartEvent> OnTurnStart;
        public static void InvokeOnTurnStart(TurnStartEvent eventData) => OnTurnStart?.Invoke(eventData);

        /// <summary>Raised when a card joins or leaves the player hand.</summary>
        public static event Action<PlayerHandChangedEvent> OnPlayerHandChanged;
        public static void InvokeOnPlayerHandChanged(PlayerHandChangedEvent eventData) => OnPlayerHandChanged?.Invoke(eventData);

        /// <summary>Raised once a fresh hand has been drawn or restored.</summary>
        public static event Action<PlayerCardHandReset> OnPlayerHandReset;
        public static void InvokeOnPlayerHandReset(PlayerCardHandReset eventData) => OnPlayerHandReset?.Invoke(eventData);

        /// <summary>Raised when a card has been played and paid.</summary>
        public static event Action<PlayedCardEvent> OnPlayedCard;
        public static void InvokeOnPlayedCard(PlayedCardEvent eventData) => OnPlayedCard?.Invoke(eventData);

        /// <summary>Raised when the player's action points change.</summary>
        public static event Action<ActionPointChangeEvent> OnActionPointsChange;
        public static void InvokeOnActionPointsChange(ActionPointChangeEvent eventData) => OnActionPointsChange?.Invoke(eventData);

        /// <summary>Raised when the run bag's items are banked in the guild vault.</summary>
        public static event Action<RunLootBankedEvent> OnRunLootBanked;
        public static void InvokeOnRunLootBanked(RunLootBankedEvent eventData) => OnRunLootBanked?.Invoke(eventData);

        /// <summary>Raised when an encounter terminates.</summary>
        public static event Action<EncounterEndEvent> OnEncounterEnd;
        public static void InvokeOnEncounterEnd(EncounterEndEvent eventData) => OnEncounterEnd?.Invoke(eventData);

        /// <summary>Raised when the exploration a tile placement started has run to its end.</summary>
        public static event Action<DungeonExplorationEndEvent> OnDungeonExplorationEnd;
        public static void InvokeOnDungeonExplorationEnd(DungeonExplorationEndEvent eventData) => OnDungeonExplorationEnd?.Invoke(eventData);

        /// <summary>Raised when a dungeon tile is placed on the board.</summary>
        public static event Action<DungeonTilePlacedEvent> OnDungeonTilePlaced;
        public static void InvokeOnDungeonTilePlaced(DungeonTilePlacedEvent eventData) => OnDungeonTilePlaced?.Invoke(eventData);

        /// <summary>Raised when a dragged tile's preview moves to another cell.</summary>
        public static event Action<DungeonTileMovedEvent> OnDungeonTileMoved;
        public static void InvokeOnDungeonTileMoved(DungeonTileMovedEvent eventData) => OnDungeonTileMoved?.Invoke(eventData);

        /// <summary>Raised when a tile not placed yet is rotated.</summary>
        public static event Action<DungeonTileRotationEvent> OnDungeonTileRotation;
        public static void InvokeOnDungeonTileRotation(DungeonTileRotationEvent eventData) => OnDungeonTileRotation?.Invoke(eventData);

        /// <summary>Raised when a card jams a trap.</summary>
        public static event Action<TrapJammedEvent> OnTrapJammed;
        public static void InvokeOnTrapJammed(TrapJammedEvent eventData) => OnTrapJammed?.Invoke(eventData);
    }
}
