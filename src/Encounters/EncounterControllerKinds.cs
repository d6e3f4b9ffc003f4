using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Buffs;
using Cards;
using Combat;
using Dungeon;
using Dungeon.Connectivity;
using DungeonTiles;
using Enums;
using Events;
using GameEntities;
using Helpers;
using Managers;
using Player;
using Sound;
using Sprouts;

namespace Encounters
{
    public class EncounterControllerCreature : EncounterController
    {

        protected GameEntityCreature _gameEntity;
        public GameEntityCreature GameEntityCreature
        {
            get { return _gameEntity; }
        }
        public bool IsAlive
        {
            // False when no entity has been spawned.
            get { return _gameEntity != null && _gameEntity.IsAlive; }
        }

        protected override void SpawnEncounterEntity()
        {
            base.SpawnEncounterEntity();
            // First() throws when the spawned entity carries no GameEntityCreature, so a creature
            // entity must have one.
            _gameEntity = _encounterGameEntity.GetComponents<GameEntityCreature>().First();
            _gameEntity.SetupStats(1);
        }
    }

    public class EncounterControllerDoor : EncounterController, IEncounterClearable
    {
        [SerializeField] private string _unreachablePopUpMessageKey = "popup_door_unreachable";
        protected GameEntityDoor _gameEntityDoor;
        
        protected bool _preSpawned = false;
        protected Enums.TileConnectionsEnum _connectionSide = Enums.TileConnectionsEnum.NONE;
        public Enums.TileConnectionsEnum GetConnectionSide()
        {
            // NONE doubles as "not evaluated yet". The side connection is evaluated on demand if
            // Start has not run.
            if (_connectionSide == Enums.TileConnectionsEnum.NONE)
            {
                DungeonTileSideConnection connection = GetComponent<DungeonTileSideConnection>();
                if (connection.RelativeConnectionSide == Enums.TileConnectionsEnum.NONE)
                {
                    connection.EvaluateSideConnection();
                }
                _connectionSide = connection.RelativeConnectionSide;
            }
            return _connectionSide;
        }
        
        public void SetPreSpawned(bool preSpawned)
        {
            _preSpawned = preSpawned;
        }
        
        
        private void Start()
        {
            
            // Always re-evaluated on Start, even when a side was already cached.
            DungeonTileSideConnection connection = GetComponent<DungeonTileSideConnection>();
            connection.EvaluateSideConnection();
            _connectionSide = connection.RelativeConnectionSide;

            //if is prespawned, means the connection is already setted
            if (_preSpawned)
            {
                return;
            }
            if (connection.IsSideConnection)
            {
                DungeonTileController tile = DungeonTileHelper.FindMyDungeonTile(this.gameObject, 4);
                if (tile == null)
                {
                    return;
                } 
                // Only side connections close the tile's side, and a door with no tile found by
                // the helper is left untouched.
                DungeonTileHelper.CloseRelativeSideConnection(tile, connection.RelativeConnectionSide);
                SetBlocksPassage(false);
            }
        }
        
        protected override void SpawnEncounterEntity()
        {
            base.SpawnEncounterEntity();
            _gameEntityDoor = _encounterGameEntity.GetComponents<GameEntityDoor>().First();

            ResourceReference resourceReference;
            if (_encounterGameEntity.TryGetComponent(out resourceReference))
            {
                // The door's cost is stored on the entity's ResourceReference, which is where
                // IsClearableByPlayer reads the amount from.
                resourceReference.SetAmount(_amount);
            }
        }
        
        
        protected override bool TriggerRequirementsAreMet(bool onExploration)
        {
            if (!IsReachableByExploration())
            {
                // The key can be changed per door in the inspector.
                string message = GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(_unreachablePopUpMessageKey);
                TriggerRequirements.TriggerRequirement.SpawnFailFeedback(this, message);
                // The refusal shows the localized popup to the player and logs the door's name.
                Debug.Log("ENCOUNTER DOOR : " + name + " refused - no reachable room on either side of it");
                return false;
            }
            return base.TriggerRequirementsAreMet(onExploration);
        }
        
        //a door is reachable once at least one of the two rooms facing it is explored
        public bool IsReachableByExploration()
        {
            DungeonTileRoom room = ParentDungeonTileRoom;
            if (room == null)
            {
                return false;
            }
            if (room.Reachable)
            {
                return true;
            }
            DungeonTileController tile = room.DungeonTileController;
            if (tile == null)
            {
                return false;
            }

            DungeonBoardController board = GlobalManager.DungeonBoardController;
            if (board == null)
            {
                return false;
            }
            DungeonGrid grid = board.DungeonGrid;
            // The tile must be the one the board holds at its own position. A tile that is not
            // placed there counts as unreachable.
            if (grid == null || !grid.PositionIsValid(tile.Position) || grid[tile.Position] != tile)
            {
                return false;
            }

            //this door's side, expressed at the placed-board level
            Enums.TileConnectionsEnum sideAbsolute = ConnectionHelper.FromRelativeToAbsolute(GetConnectionSide(), tile.Position.Rotation);
            if (sideAbsolute == Enums.TileConnectionsEnum.NONE)
            {
                return false;
            }

            PlacedBoardView view = new PlacedBoardView(grid);
            GridPosition tilePosition = new GridPosition(tile.Position.x, tile.Position.y);
            List<DungeonTileRoom> across = new List<DungeonTileRoom>();

            // Every rotation value is tried. The door counts as reachable if any of them links
            // this side to a room that is already reachable.
            foreach (Enums.TileRotationEnum rotation in System.Enum.GetValues(typeof(Enums.TileRotationEnum)))
            {
                // Cleared per attempt so rooms collected under a rotation that did not link are
                // never checked.
                across.Clear();
                if (DungeonRoomLinks.CollectBeyondSide(view, tilePosition, sideAbsolute, rotation, across, out GridPosition _)
                    != Enums.RoomSideFacingEnum.LINKED)
                {
                    continue;
                }
                
                if (across.Exists(roomAcross => roomAcross != null && roomAcross.Reachable))
                {
                    return true;
                }
            }
            return false;
        }
        
        protected override bool TriggerLogic(bool onExploration)
        {
            OpenDoor(onExploration);
            return true;
        }
        
        
        public void OpenDoor(bool onExploration)
        {
            // Passage is unblocked and the tile side opened before Terminate, so the way is open
            // when the outcome is reported.
            SetBlocksPassage(false);
            OpenConnection();
            
            Terminate(onExploration ? Enums.EncounterOutcome.WHILE_EXPLORING : Enums.EncounterOutcome.WHILE_IN_EVENT);
        }

        /// <summary>
        /// True when the door can be opened right now: it is reachable by exploration,
        /// has a placed entity, and the player currently holds enough resource of its type to open it.
        /// </summary>
        public bool IsClearableByPlayer()
        {
            if (_encounterGameEntity == null)
            {
                return false;
            }
            if (!IsReachableByExploration())
            {
                return false;
            }
            if (!_encounterGameEntity.TryGetComponent(out ResourceReference resourceReference))
            {
                return false;
            }
            // The cost read here is the amount set on the ResourceReference at spawn.
            return GlobalManager.GameContext.PlayerInstance.HasResource(resourceReference.ResourceType, resourceReference.Amount);
        }
        
        private void OpenConnection()
        {
            // Without a side connection component, the door terminates without opening any tile
            // side.
            if (!TryGetComponent(out DungeonTileSideConnection connection))
            {
                return;
            }
            
            DungeonTileController controller = GetComponentInParent<DungeonTileController>();
            if (controller != null)
            {
                controller.OpenConnectionByDoor(connection.RelativeConnectionSide);
            }
            else
            {
                Debug.LogError("ENCOUNTER DOOR : DungeonTileController component not found in parent");
            }
            
        }
        
        
    }

    public class EncounterControllerInteract : EncounterController, IGameEntityLiveDescription
    {
        private EncounterInteractions.EncounterInteraction[] _interactions = System.Array.Empty<EncounterInteractions.EncounterInteraction>();

        /// <summary>
        /// Localisation key of the line appended to the live description while recharging;
        /// "{turns}" is replaced by the rounds left.
        /// </summary>
        public const string RechargingTextKey = "ui_interact_recharging";

        /// <summary>
        /// Localisation key of the line appended to the live description when the recharge
        /// completes next turn.
        /// </summary>
        public const string RechargingNextTurnTextKey = "ui_interact_recharging_next_turn";

        /// <summary>True once a recharge has been started.</summary>
        private bool _rechargeStarted;
        /// <summary>Round at which the recharge completes.</summary>
        private int _readyTurn;
        private bool _componentsCached;
        private EncounterInteractions.EncounterRecharge _recharge;

        /// <summary>Rounds left before the interact recharges again; 0 when ready to use.</summary>
        public int RechargeRoundsLeft
        {
            get
            {
                CacheComponents();
                if (!_rechargeStarted || _recharge == null)
                {
                    return 0;
                }
                // The ready turn is stored as an absolute round, so the count falls by itself as
                // the turn counter advances. Example: used on turn 5 with RechargeRounds 3 gives
                // ready turn 8, which reads 2 on turn 6 and 0 from turn 8 on. The clamp also caps
                // a ready turn restored from a save at RechargeRounds.
                return Mathf.Clamp(_readyTurn - GlobalManager.GameContext.GameTurnNumber, 0, _recharge.RechargeRounds);
            }
        }

        /// <summary>
        /// True while the interact cannot be used because it has recently been used.
        /// </summary>
        public bool IsRecharging
        {
            get { return RechargeRoundsLeft > 0; }
        }

        private void CacheComponents()
        {
            if (_componentsCached || _encounterGameEntity == null)
            {
                return;
            }
            // Only cached once the entity exists, so calls made before spawning retry later.
            // Components added after caching are not picked up.
            _componentsCached = true;
            _interactions = _encounterGameEntity.GetComponents<EncounterInteractions.EncounterInteraction>();
            _recharge = _encounterGameEntity.GetComponent<EncounterInteractions.EncounterRecharge>();
        }

        /// <summary>
        /// True when the interact can be used: not recharging and at least one action remains.
        /// An interact without any interaction component stays usable.
        /// </summary>
        private bool IsUsable()
        {
            CacheComponents();

            if (IsRecharging)
            {
                return false;
            }
            // With no interaction components, only the recharge can make the interact unusable.
            if (_interactions.Length == 0)
            {
                return true;
            }
            foreach (EncounterInteractions.EncounterInteraction interaction in _interactions)
            {
                if (interaction.CanActivate())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A spent interact has no remaining action, so pressing it would do nothing.
        /// </summary>
        public override bool AcceptsPlayerTrigger()
        {
            return base.AcceptsPlayerTrigger() && IsUsable();
        }

        protected override bool TriggerRequirementsAreMet(bool onExploration)
        {
            return IsUsable() && base.TriggerRequirementsAreMet(onExploration);
        }

        protected override bool TriggerLogic(bool onExploration)
        {
            CacheComponents();

            // Interactions that cannot activate are skipped, while the rest all fire in one
            // trigger.
            foreach (EncounterInteractions.EncounterInteraction interaction in _interactions)
            {
                if (interaction.CanActivate())
                {
                    interaction.Activate(this);
                }
            }

            //after the actions land, the recharge starts
            if (_recharge != null)
            {
                _rechargeStarted = true;
                _readyTurn = GlobalManager.GameContext.GameTurnNumber + _recharge.RechargeRounds;
                RefreshRecharge();
            }

            return true;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Paired with the unsubscribe in OnDisable, so a disabled interact gets no turn-start
            // refresh.
            GameEventDispatcher.OnTurnStart += OnTurnStart;
        }

        protected override void OnDisable()
        {
            GameEventDispatcher.OnTurnStart -= OnTurnStart;
            base.OnDisable();
        }

        private void OnTurnStart(TurnStartEvent eventData)
        {
            RefreshRecharge();
        }

        /// <summary>
        /// Keeps the visual in sync with the recharge: the recharging pose, the rounds-left
        /// counter and the highlight.
        /// </summary>
        private void RefreshRecharge()
        {
            CacheComponents();
            if (_recharge == null)
            {
                return;
            }

            bool recharging = IsRecharging;

            Visual.GameEntities.EncounterRechargeVisual visual =
                _encounterGameEntity.GetComponentInChildren<Visual.GameEntities.EncounterRechargeVisual>(true);
            if (visual != null)
            {
                visual.SetRecharging(recharging);
            }

            Visual.GameEntities.EncounterRechargeCounter counter =
                _encounterGameEntity.GetComponentInChildren<Visual.GameEntities.EncounterRechargeCounter>(true);
            if (counter != null)
            {
                // A negative turn counter shows 0 instead of a count computed against it.
                int roundsLeft = GlobalManager.GameContext.GameTurnNumber < 0 ? 0 : RechargeRoundsLeft;
                counter.Show(roundsLeft);
            }

            //a recharging interact has its highlight suppressed until it is ready again
            Visual.ActionVisualControllers.GenericHighlightVisualController highlight;
            if (_encounterGameEntity.TryGetComponent(out highlight))
            {
                highlight.SetSuppressed(recharging);
            }
        }

        /// <summary>
        /// Refreshes every placed interact's recharge visual.
        /// </summary>
        public static void RefreshAllRecharges()
        {
            // The cast skips every encounter that is not an interact.
            foreach (EncounterController encounter in EncounterController.GlobalEncounterList)
            {
                (encounter as EncounterControllerInteract)?.RefreshRecharge();
            }
        }

        //=============================================================
        // Live description
        //=============================================================
        public void AppendLiveLines(List<string> lines)
        {
            CacheComponents();

            foreach (EncounterInteractions.EncounterInteraction interaction in _interactions)
            {
                lines.Add(interaction.Describe());
            }

            int roundsLeft = RechargeRoundsLeft;
            // The recharge line only appears while recharging. A ready interact lists its action
            // lines alone.
            if (roundsLeft <= 0)
            {
                return;
            }

            //only when recharging: the recharge line follows the action lines
            LocalizationManager localization = GlobalManager.LocalizationManager;
            // One round left uses the "next turn" text, and any other count fills "{turns}".
            lines.Add(roundsLeft == 1
                ? localization.GetLocalizedStringOrDefault(RechargingNextTurnTextKey)
                : localization.GetLocalizedStringOrDefault(RechargingTextKey).Replace("{turns}", roundsLeft.ToString()));
        }

        //=============================================================
        // Save / load - only the started flag and the round it is ready on are kept
        //=============================================================
        protected override void CaptureExtra(Game.Save.EncounterSnapshot snapshot)
        {
            // The ready turn is saved as an absolute round, so it only reads right against the
            // restored turn counter.
            snapshot.HasRecharge = _rechargeStarted;
            snapshot.RechargeReadyTurn = _readyTurn;
        }

        protected override void ApplyExtra(Game.Save.EncounterSnapshot snapshot)
        {
            _rechargeStarted = snapshot.HasRecharge;
            _readyTurn = snapshot.RechargeReadyTurn;
            // Refreshes the pose, counter and highlight at once so a restored interact shows its
            // recharge state.
            RefreshRecharge();
        }
    }

    public class EncounterControllerPickable : EncounterController
    {
        protected GameEntityItem _gameEntityItem;

        protected override void SpawnEncounterEntity()
        {
            base.SpawnEncounterEntity();
            _gameEntityItem = _encounterGameEntity.GetComponents<GameEntityItem>().First();
            _gameEntityItem.SetAmount(_amount);
        }

        protected override GameObject SpawnEventPrefabOnTrigger()
        {
            GameObject eventObject = base.SpawnEventPrefabOnTrigger();
            // Loot items get no pickup message. The amount is set again so the message shows the
            // current _amount.
            if (eventObject != null && _gameEntityItem != null && !_gameEntityItem.IsLoot())
            {
                _gameEntityItem.SetAmount(_amount);
                GameEntityHelper.SpawnPickupMessage(eventObject, _gameEntityItem);
            }
            return eventObject;
        }

        protected override bool TriggerLogic(bool onExploration)
        {
            // The amount is set again right before the pickup so the player receives the current
            // _amount.
            _gameEntityItem.SetAmount(_amount);
            return GlobalManager.GameContext.PlayerInstance.PickItem(_encounterGameEntity.gameObject);
        }
    }

    /// <summary>
    /// A sprout planted from a card. Grows one stage per turn up to its max stage until
    /// consumed or withered, and stays on the map once spent.
    /// </summary>
    public class EncounterControllerSprout : EncounterController, IGameEntityLiveDescription
    {
        /// <summary>Localisation key of the "Stage X/Y" line.</summary>
        public const string StageTextKey = "ui_sprout_stage";

        /// <summary>Localisation key of the "Consumed" line, shown once harvested or consumed.</summary>
        public const string SpentTextKey = "ui_sprout_spent";

        /// <summary>Localisation key of the "Withers in N" countdown line.</summary>
        public const string WithersInTextKey = "ui_sprout_withers_in";

        /// <summary>Localisation key of the "Withers next turn" countdown line.</summary>
        public const string WithersNextTurnTextKey = "ui_sprout_withers_next_turn";

        private CardId _cardId;
        private int _maxStage = 1;
        private int _plantedTurn;
        /// <summary>
        /// -1 means not spent. Any value of 0 or more is the frozen stage, so a sprout consumed at
        /// stage 0 still counts as spent.
        /// </summary>
        private int _spentStage = -1;
        private bool _missingEffectLogged;

        public CardId CardId
        {
            get { return _cardId; }
        }

        public int MaxStage
        {
            get { return _maxStage; }
        }

        /// <summary>True once consumed - stays in the encounter list as a non-blocking, non-triggerable object.</summary>
        public bool Spent
        {
            get { return _spentStage >= 0; }
        }

        /// <summary>The stage the player currently sees: time-based while growing, then frozen at the consumed stage.</summary>
        public int CurrentStage
        {
            get
            {
                if (!Spent)
                {
                    // Growth is derived from the turn counter, not stored. Example: planted on
                    // turn 4 with max stage 3, it reads 0 on turn 4, 2 on turn 6, and stays at 3
                    // from turn 7 on.
                    return Mathf.Clamp(GlobalManager.GameContext.GameTurnNumber - _plantedTurn, 0, _maxStage);
                }
                return _spentStage;
            }
        }
        /// <summary>
        /// A spent sprout restored from a save keeps its entity on the map, still showing its
        /// frozen stage.
        /// </summary>
        protected override bool HideEntityWhenRestoredTerminated
        {
            get { return false; }
        }


        /// <summary>
        /// Sets the planted parameters and refreshes the visual.
        /// </summary>
        public void Plant(CardId cardId, int maxStage, int plantedTurn)
        {
            _cardId = cardId;
            // At least 1, so a max of 0 or less from the card still gives one stage to grow into.
            _maxStage = Mathf.Max(1, maxStage);
            _plantedTurn = plantedTurn;
            // Replanting clears any earlier consumed state.
            _spentStage = -1;
            RefreshVisual(false);
        }

        protected override bool TriggerLogic(bool onExploration)
        {
            if (Spent)
            {
                return false;
            }

            int stage = CurrentStage;
            
            SproutEffect effect = ResolveEffect();
            // Every-round sprouts act only through ActAllAtRoundStart, and a manual trigger is
            // refused for them.
            if (effect != null && effect.FiringMode == SproutFiringMode.EVERY_ROUND)
            {
                return false;
            }

            if (effect != null)
            {
                effect.Activate(stage, this);
                SoundPlayer.Play(effect.TriggerCue, this);
            }
            
            // Freezes CurrentStage at the stage the effect used, so the sprout keeps showing that
            // stage once consumed.
            _spentStage = stage;
            RefreshValueNumber();

            SproutGrowthVisual visual = GrowthVisual;
            if (visual != null)
            {
                visual.PlaySpent(stage, _maxStage);
            }
            return true;
        }

        /// <summary>
        /// Makes every living, untriggered sprout act at the start of the new round, in acting
        /// order. Each withers once it reaches its max stage.
        /// </summary>
        public static void ActAllAtRoundStart()
        {
            // Spent or untriggerable sprouts are left out before sorting.
            List<EncounterControllerSprout> sprouts = new List<EncounterControllerSprout>();
            foreach (EncounterController encounter in EncounterController.GlobalEncounterList)
            {
                // The cast skips every encounter that is not a sprout.
                EncounterControllerSprout sprout = encounter as EncounterControllerSprout;
                if (sprout != null && !sprout.Spent && sprout.IsTriggerable())
                {
                    sprouts.Add(sprout);
                }
            }
            // Sorted in its own list so the acting order comes from CompareActingOrder and not
            // from the order of the encounter list.
            sprouts.Sort(CompareActingOrder);
            
            foreach (EncounterControllerSprout sprout in sprouts)
            {
                sprout.ActAtRoundStart();
            }
        }

        /// <summary>
        /// Acting order among the sprouts acting at once: planted turn, then row, column and
        /// room index.
        /// </summary>
        private static int CompareActingOrder(EncounterControllerSprout a, EncounterControllerSprout b)
        {
            int planted = a._plantedTurn.CompareTo(b._plantedTurn);
            if (planted != 0)
            {
                return planted;
            }

            // A sprout without a parent room has no tile and falls into the tie case below.
            DungeonTileController controllerA = a._parentDungeonTileRoom == null
                ? null
                : a._parentDungeonTileRoom.DungeonTileController;
            DungeonTileController controllerB = b._parentDungeonTileRoom == null
                ? null
                : b._parentDungeonTileRoom.DungeonTileController;
            // A sprout without a tile ties with everything after the planted turn. List.Sort is
            // not stable, so tied sprouts act in no guaranteed order.
            if (controllerA == null || controllerB == null)
            {
                return 0;
            }

            int row = controllerA.Position.y.CompareTo(controllerB.Position.y);
            if (row != 0)
            {
                return row;
            }

            int column = controllerA.Position.x.CompareTo(controllerB.Position.x);
            if (column != 0)
            {
                return column;
            }

            return RoomIndex(a).CompareTo(RoomIndex(b));
        }

        private static int RoomIndex(EncounterControllerSprout sprout)
        {
            DungeonTileRoom room = sprout._parentDungeonTileRoom;
            DungeonTileRoom[] rooms = room == null || room.DungeonTileController == null
                ? null
                : room.DungeonTileController.GetRoomArray();
            // A room missing from its tile's array gives -1 from IndexOf, and a sprout without a
            // room or tile gives 0.
            return rooms == null ? 0 : System.Array.IndexOf(rooms, room);
        }

        private void ActAtRoundStart()
        {
            // Checked again per sprout because it runs after earlier sprouts in the same pass have
            // acted.
            if (Spent || !IsTriggerable())
            {
                return;
            }

            SproutEffect effect = ResolveEffect();
            if (effect == null || effect.FiringMode != SproutFiringMode.EVERY_ROUND)
            {
                return;
            }

            int stage = CurrentStage;
            // Reaching max stage withers the sprout instead of acting, and stage 0 does nothing.
            // Example: planted on turn 4 with max 3, it acts on turns 5 and 6 at stages 1 and 2,
            // then withers on turn 7.
            if (stage >= _maxStage)
            {
                Wither(stage);
                return;
            }
            if (stage < 1)
            {
                return;
            }

            SproutGrowthVisual visual = GrowthVisual;
            if (visual != null)
            {
                visual.PlayActed(stage, _maxStage);
            }

            SoundPlayer.Play(effect.TriggerCue, this);
            effect.Activate(stage, this);
        }

        private void Wither(int stage)
        {
            _spentStage = stage;
            RefreshValueNumber();
            SproutGrowthVisual visual = GrowthVisual;
            if (visual != null)
            {
                visual.PlaySpent(stage, _maxStage);
            }

            // Terminated while it stays in the encounter list, and
            // HideEntityWhenRestoredTerminated keeps the withered entity visible.
            Terminate(EncounterOutcome.WHILE_EXPLORING);
        }

        private SproutGrowthVisual GrowthVisual
        {
            get { return _encounterGameEntity == null ? null : _encounterGameEntity.GetComponentInChildren<SproutGrowthVisual>(true); }
        }

        /// <summary>
        /// The SproutEffect sitting on the source card's definition - null when unresolved.
        /// </summary>
        public SproutEffect ResolveEffect(bool logMissing = true)
        {
            PlayerInstance player = GlobalManager.GameContext == null ? null : GlobalManager.GameContext.PlayerInstance;
            // An unset card id resolves to no effect without querying the player.
            CardDefinition definition = player == null || _cardId == CardId.NONE ? null : player.ResolveCard(_cardId);
            SproutEffect effect = definition == null ? null : definition.GetComponent<SproutEffect>();
            // Logged at most once per sprout, and RefreshValueNumber passes false so its frequent
            // refreshes never log.
            if (effect == null && logMissing && !_missingEffectLogged)
            {
                _missingEffectLogged = true;
                Debug.LogError("ENCOUNTER CONTROLLER SPROUT : no SproutEffect on card " + _cardId + " for " + gameObject.name);
            }
            return effect;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            GameEventDispatcher.OnTurnStart += OnTurnStart;
        }

        protected override void OnDisable()
        {
            GameEventDispatcher.OnTurnStart -= OnTurnStart;
            base.OnDisable();
        }

        private void OnTurnStart(TurnStartEvent eventData)
        {
            RefreshVisual(true);
        }

        /// <summary>
        /// Refreshes the growth visual to the current stage. Called on every turn start, and when
        /// a restored sprout needs its pose right after loading.
        /// </summary>
        public void RefreshVisual(bool animate)
        {
            SproutGrowthVisual visual = GrowthVisual;
            if (visual != null)
            {
                visual.SetStage(CurrentStage, _maxStage, animate, Spent);
            }
            RefreshValueNumber();
        }
        
        /// <summary>
        /// Keeps the sprout's floating number in sync: the value the current stage would
        /// produce, hidden outright once consumed.
        /// </summary>
        private void RefreshValueNumber()
        {
            SproutValueNumber number = _encounterGameEntity == null ? null : _encounterGameEntity.GetComponentInChildren<SproutValueNumber>(true);
            if (number == null)
            {
                return;
            }

            // Once spent, the number is hidden without resolving the effect.
            SproutEffect effect = Spent ? null : ResolveEffect(false);
            int value;
            // The number is also hidden when the effect gives no preview for the current stage.
            if (effect != null && effect.TryGetPreviewValue(CurrentStage, out value))
            {
                number.Show(value);
            }
            else
            {
                number.Hide();
            }
        }

        /// <summary>
        /// Refreshes every living sprout's visual - the turn counter drives growth, so each one
        /// steps to its new stage on its own.
        /// </summary>
        public static void RefreshAllVisuals()
        {
            foreach (EncounterController encounter in EncounterController.GlobalEncounterList)
            {
                (encounter as EncounterControllerSprout)?.RefreshVisual(false);
            }
        }

        //=============================================================
        // Live description
        //=============================================================
        public void AppendLiveLines(List<string> lines)
        {
            LocalizationManager localization = GlobalManager.LocalizationManager;
            if (localization == null)
            {
                return;
            }

            if (Spent)
            {
                lines.Add(localization.GetLocalizedStringOrDefault(SpentTextKey));
                return;
            }

            int stage = CurrentStage;
            SproutEffect effect = ResolveEffect();
            if (effect != null && effect.FiringMode == SproutFiringMode.EVERY_ROUND)
            {
                // Rounds until the round-start check finds max stage. Example: max 3 at stage 1
                // gives 2. At max stage it is held at 1, since withering happens on the next round
                // start.
                int roundsUntilWither = Mathf.Max(1, _maxStage - stage);
                lines.Add(roundsUntilWither == 1
                    ? localization.GetLocalizedStringOrDefault(WithersNextTurnTextKey)
                    : localization.GetLocalizedStringOrDefault(WithersInTextKey).Replace("{turns}", roundsUntilWither.ToString()));

                //the effect the next act would apply
                if (stage + 1 < _maxStage)
                {
                    lines.Add(effect.Describe(stage + 1));
                }
                return;
            }

            lines.Add(localization.GetLocalizedStringOrDefault(StageTextKey).Replace("{current}", stage.ToString()).Replace("{max}", _maxStage.ToString()));

            //the effect it would apply right now, if triggered
            if (effect != null)
            {
                lines.Add(effect.Describe(stage));
            }
        }

        //=============================================================
        // Save / load
        //=============================================================
        protected override void CaptureExtra(Game.Save.EncounterSnapshot snapshot)
        {
            snapshot.HasSprout = true;
            snapshot.SproutCardId = _cardId;
            snapshot.SproutPlantedTurn = _plantedTurn;
            snapshot.SproutMaxStage = _maxStage;
            snapshot.SproutSpentStage = _spentStage;
        }

        protected override void ApplyExtra(Game.Save.EncounterSnapshot snapshot)
        {
            // A snapshot with no sprout data leaves the planted fields as they are.
            if (!snapshot.HasSprout)
            {
                return;
            }

            _cardId = snapshot.SproutCardId;
            _plantedTurn = snapshot.SproutPlantedTurn;
            // Same lower bound as Plant, so a saved max of 0 still restores as 1.
            _maxStage = Mathf.Max(1, snapshot.SproutMaxStage);
            _spentStage = snapshot.SproutSpentStage;
            RefreshVisual(false);
        }
    }

    // A trap is a creature encounter that inflicts fixed physical damage when triggered,
    // then applies the effects sitting on its game entity.
    public class EncounterControllerTrap : EncounterControllerCreature
    {
        /// <summary>The damage the trap inflicts when triggered - shown on its preview.</summary>
        public int TrapDamage
        {
            get
            {
                // An entity that is not a GameEntityTrap deals 0 damage.
                return _gameEntity is GameEntityTrap trap ? trap.Damage : 0;
            }
        }

        /// <summary>True while a buff is keeping this trap from firing at all.</summary>
        public bool IsJammed
        {
            // Jamming is read from a BuffManager on this controller's own object. Without one, the
            // trap never counts as jammed.
            get { return TryGetComponent(out BuffManager buffManager) && buffManager.AnyPreventsTrigger(); }
        }
        
        // A jammed trap simply doesn't trigger - no damage, no effects - until the buff wears off.
        protected override bool TriggerRequirementsAreMet(bool onExploration)
        {
            if (IsJammed)
            {
                return false;
            }
            return base.TriggerRequirementsAreMet(onExploration);
        }
        
        /// <summary>
        /// Removes the trap: its entity is hidden and its buffs are cleared. A trap that hasn't fired
        /// yet neither hurts nor applies its effects - disarming isn't tripping it.
        /// </summary>
        public bool Disarm()
        {
            // A trap that has already fired or been terminated cannot be disarmed, and this
            // returns false.
            if (!IsTriggerable())
            {
                return false;
            }
            // Disarming terminates the trap without the damage or effects of TriggerLogic.
            _terminated = true;
            if (TryGetComponent(out BuffManager buffManager))
            {
                buffManager.ClearAllBuffs();
            }
            if (_encounterGameEntity != null)
            {
                _encounterGameEntity.gameObject.SetActive(false);
            }

            return true;
        }
        protected override bool TriggerLogic(bool onExploration)
        {
            // Marked terminated first, before the damage and effects run.
            _terminated = true;
            CombatLogic.InflictsDamageToPlayer(
                new Damage(DamageTypeEnum.PHYSICAL, TrapDamage, DamageEventSourceEnum.CARDS, _gameEntity.gameObject));
            
            //the effect components fire once the blow lands - effects stop
            //as soon as whatever was dealt left the player dead
            ApplyEffects();
            return true;
        }

        /// <summary>
        /// Applies every trap effect sitting on the GameEntity's own gameObject.
        /// </summary>
        private void ApplyEffects()
        {
            // Only effects on the entity's own object apply, and children are not searched.
            foreach (TrapEffects.TrapEffect effect in _gameEntity.GetComponents<TrapEffects.TrapEffect>())
            {
                // HP is checked before each effect, so a lethal blow or a lethal earlier effect
                // stops all the effects that remain.
                if (GlobalManager.GameContext.PlayerInstance.UnitHP <= 0)
                {
                    return;
                }
                effect.Apply(this);
            }
        }
    }
}
