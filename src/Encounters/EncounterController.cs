/*
 * Drives one encounter from spawn to end. Initialize settles its flags from an optional override,
 * joins a static list of all controllers and spawns the entity; Deploy shows the entity and turns
 * on clicks. Trigger runs the requirements, the event prefab and the subclass logic before it
 * counts the use. Termination sets the state that lifts passage and exploration blocks and raises
 * the end event at most once, after which a successive encounter may take the same spot.
 * CaptureSnapshot and ApplySnapshot save and restore amount, trigger count and termination, with
 * CaptureExtra and ApplyExtra as hooks for subclass state.
 */
using System.Collections.Generic;
using System.Linq;
using Combat;
using DungeonTiles;
using Enums;
using Events;
using GameEntities;
using GameEvents;
using Managers;
using UnityEngine;

namespace Encounters
{
    /// <summary>
    /// Base of every encounter on a dungeon tile: spawns its game entity from an EncounterDefinition, triggers on
    /// exploration or on a player click (requirements, event prefab, logic, trigger count), blocks passage or
    /// exploration while it lives, and terminates with an EncounterEndEvent.
    /// </summary>
    public class EncounterController : MonoBehaviour
    {
        [Tooltip("Triggered when its room is explored; otherwise only a player click triggers it.")]
        [SerializeField] protected bool _autoTriggerOnExplore = true;
        /// <summary>
        /// When false, the encounter ends only once its trigger count reaches the entity's
        /// TriggerCount.
        /// </summary>
        [SerializeField] protected bool _terminateOnTrigger = true;
        [Tooltip("While it lives, its room links to no other tile.")]
        [SerializeField] protected bool _blocksPassage;
        /// <summary>
        /// Only exposed through BlocksInternalConnections, and termination does not clear it.
        /// </summary>
        [SerializeField] protected bool _blocksInternalConnections;
        [Tooltip("While it lives, exploration stops at its room.")]
        [SerializeField] protected bool _blocksExploration;
        [SerializeField] protected bool _disableOnTerminate = true;

        /// <summary>
        /// Shared by every controller. Initialize and OnEnable add to it and only OnDestroy
        /// removes, so disabled controllers stay listed.
        /// </summary>
        private static readonly List<EncounterController> _globalEncounterList = new List<EncounterController>();

        protected EncounterDefinition _encounterDefinition;
        protected GameEntity _encounterGameEntity;
        protected int _amount;
        protected bool _terminated;
        protected DungeonTileRoom _parentDungeonTileRoom;
        /// <summary>
        /// Counts successful triggers only and is compared with the entity's TriggerCount.
        /// </summary>
        protected int _triggeredCount;

        /// <summary>
        /// Lets Terminate raise the EncounterEndEvent at most once; a restored terminated encounter
        /// sets it without raising anything.
        /// </summary>
        private bool _endRaised;
        private bool _deployed;
        /// <summary>
        /// SetInteraction sets this together with the enabled state of the InteractionController
        /// components.
        /// </summary>
        private bool _interactionEnabled;

        /// <summary>
        /// Every live encounter controller, terminated ones included until destroyed. Read as a copy, so the
        /// list may change while a caller walks it.
        /// </summary>
        public static IEnumerable<EncounterController> GlobalEncounterList => _globalEncounterList.ToArray();

        public GameEntity EncounterGameEntity => _encounterGameEntity;
        public bool Terminated => _terminated;
        public bool Deployed => _deployed;
        public bool InteractionEnabled => _interactionEnabled;
        public bool AutoTriggerOnExplore => _autoTriggerOnExplore;
        public bool BlocksInternalConnections => _blocksInternalConnections;
        public DungeonTileRoom ParentDungeonTileRoom => _parentDungeonTileRoom;

        /// <summary>
        /// The local x/z of the encounter inside its tile.
        /// </summary>
        public Vector2 EncounterOffset
        {
            get
            {
                // The position is taken in the tile's local space and its y is dropped. Example:
                // an unrotated, unscaled tile at (10, 0, 4) and an encounter at (10.5, 0, 3.5)
                // give (0.5, -0.5).
                Vector3 local = GetComponentInParent<DungeonTileController>(true).transform.InverseTransformPoint(transform.position);
                return new Vector2(local.x, local.z);
            }
        }

        public void Initialize(EncounterDefinition encounterDefinition)
        {
            _encounterDefinition = encounterDefinition;
            _amount = encounterDefinition.Amount;
            // Overrides resolve before the entity spawns, so the flags are final from the start.
            ApplyPropertyOverride();
            if (!_globalEncounterList.Contains(this))
            {
                _globalEncounterList.Add(this);
            }
            SpawnEncounterEntity();
        }

        private void ApplyPropertyOverride()
        {
            if (!TryGetComponent(out EncounterPropertyOverride propertyOverride))
            {
                return;
            }
            _autoTriggerOnExplore = Resolve(propertyOverride.AutoTriggerOnExplore, _autoTriggerOnExplore);
            _terminateOnTrigger = Resolve(propertyOverride.TerminateOnTrigger, _terminateOnTrigger);
            _blocksPassage = Resolve(propertyOverride.BlocksPassage, _blocksPassage);
            _blocksInternalConnections = Resolve(propertyOverride.BlocksInternalConnections, _blocksInternalConnections);
            _blocksExploration = Resolve(propertyOverride.BlocksExploration, _blocksExploration);
            _disableOnTerminate = Resolve(propertyOverride.DisableOnTerminate, _disableOnTerminate);
        }

        private static bool Resolve(EncounterPropertyOverride.TriState value, bool current)
        {
            // Unset keeps the serialized value; True gives true and any other value gives false.
            return value == EncounterPropertyOverride.TriState.Unset ? current : value == EncounterPropertyOverride.TriState.True;
        }

        protected virtual void SpawnEncounterEntity()
        {
            GameObject entityObject = Instantiate(_encounterDefinition.GameEntityPrefab, transform);
            // Renaming to the prefab's name drops the clone suffix Unity adds, and the
            // controller's name follows it.
            entityObject.name = _encounterDefinition.GameEntityPrefab.name;
            _encounterGameEntity = entityObject.GetComponent<GameEntity>();
            name = "Encounter" + entityObject.name;

            Game.GameContext context = GlobalManager.GameContext;
            // Records the entity ID with the turn it spawned on.
            context.EncounterSpawnLedger.Record(_encounterGameEntity.ID, context.GameTurnNumber);
        }

        protected virtual GameObject SpawnEventPrefabOnTrigger()
        {
            // Returns null when the entity has no GameEventReference or the reference names no
            // prefab. The event is parented beside the entity.
            if (!_encounterGameEntity.TryGetComponent(out GameEventReference reference) || reference.GameEventPrefabOnTrigger == null)
            {
                return null;
            }
            return GameEventManager.SpawnGameEvent(reference.GameEventPrefabOnTrigger, _encounterGameEntity.transform.parent, _encounterGameEntity.gameObject);
        }

        protected virtual bool TriggerRequirementsAreMet(bool onExploration)
        {
            // Each requirement is asked once: a spending requirement charges when it passes.
            IEnumerable<TriggerRequirements.TriggerRequirement> requirements = GetComponents<TriggerRequirements.TriggerRequirement>()
                .Concat(_encounterGameEntity.GetComponents<TriggerRequirements.TriggerRequirement>());
            // Controller requirements are asked before entity requirements, and the walk stops at
            // the first failure. Later requirements are then not asked, while earlier passing ones
            // may already have charged.
            foreach (TriggerRequirements.TriggerRequirement requirement in requirements)
            {
                if (!requirement.IsMet(this, onExploration))
                {
                    return false;
                }
            }
            return true;
        }

        protected virtual bool TriggerLogic(bool onExploration)
        {
            return true;
        }

        /// <summary>
        /// Triggers the encounter because its room is being explored.
        /// </summary>
        public bool TriggerOnExploration()
        {
            return Trigger(true);
        }

        /// <summary>
        /// Triggers the encounter because the player clicked it.
        /// </summary>
        public bool TriggerByPlayer()
        {
            if (!AcceptsPlayerTrigger())
            {
                return false;
            }
            return Trigger(false);
        }

        private bool Trigger(bool onExploration)
        {
            if (!IsTriggerable() || !TriggerRequirementsAreMet(onExploration))
            {
                return false;
            }

            // The event prefab spawns before TriggerLogic, so it appears even when the logic then
            // refuses the trigger.
            SpawnEventPrefabOnTrigger();
            if (!TriggerLogic(onExploration))
            {
                return false;
            }

            // The count and the metric change only after the logic succeeds.
            _triggeredCount++;
            GlobalManager.GameContext.GameMetricsCollector.GameMetrics.AddInteractedEntity(_encounterGameEntity.ID);

            // Example: TriggerCount 3 with _terminateOnTrigger false lets two triggers pass and
            // ends on the third. A subclass that terminated inside TriggerLogic also ends here:
            // Terminate raises nothing new, but a successive encounter still spawns.
            bool exhausted = _triggeredCount >= _encounterGameEntity.TriggerCount;
            if (_terminated || _terminateOnTrigger || exhausted)
            {
                // The outcome tells exploration apart from a player click.
                Terminate(onExploration ? EncounterOutcome.WHILE_EXPLORING : EncounterOutcome.WHILE_IN_EVENT);
                SpawnSuccessiveEncounter();
            }
            return true;
        }

        /// <summary>
        /// Rolls the next encounter of the same spot when the terminated encounter carries a SuccessiveEncounter.
        /// </summary>
        private void SpawnSuccessiveEncounter()
        {
            // The controller's own component is checked before the entity's.
            SuccessiveEncounter successive = GetComponent<SuccessiveEncounter>();
            if (successive == null)
            {
                successive = _encounterGameEntity.GetComponent<SuccessiveEncounter>();
            }
            if (successive == null)
            {
                return;
            }

            // The next encounter spawns at the same spawner (the controller's parent) with the
            // same amount, into the parent room, which must already be set.
            EncounterDefinition definition = EncounterDefinition.CreateTransient(name + " (Successive)",
                successive.EncounterControllerPrefab, successive.GameEntityPrefab, transform.parent.gameObject, _amount);
            EncounterController next = _parentDungeonTileRoom.SpawnEncounter(definition);
            // A successor of a live encounter goes live at once; otherwise it waits for the tile's
            // Deploy.
            if (_deployed)
            {
                next.Deploy();
            }
        }

        public bool IsTriggerable()
        {
            return !_terminated && _triggeredCount < _encounterGameEntity.TriggerCount;
        }

        public virtual bool AcceptsPlayerTrigger()
        {
            // Interaction is on only after Deploy or EnableInteraction and until Terminate turns
            // it off.
            return IsTriggerable() && _interactionEnabled;
        }

        protected void Terminate(EncounterOutcome outcome)
        {
            // Termination is recorded even on a repeat call; only the rest of the method is
            // skipped.
            _terminated = true;
            if (_endRaised)
            {
                return;
            }
            _endRaised = true;
            DisableInteraction();

            if (_disableOnTerminate)
            {
                _encounterGameEntity.gameObject.SetActive(false);
            }
            GameEventDispatcher.InvokeOnEncounterEnd(new EncounterEndEvent(this, outcome));
        }

        public void SetBlocksPassage(bool blocksPassage)
        {
            _blocksPassage = blocksPassage;
        }

        /// <summary>
        /// True while this encounter keeps its room from linking to other tiles.
        /// </summary>
        public bool BlocksExternalConnections()
        {
            // Ending the encounter lifts the block without changing the flag.
            return _blocksPassage && !_terminated;
        }

        public void SetBlocksExploration(bool blocksExploration)
        {
            _blocksExploration = blocksExploration;
        }

        public bool BlocksExploration()
        {
            return _blocksExploration && !_terminated;
        }

        public void SetParentDungeonTileRoom(DungeonTileRoom room)
        {
            _parentDungeonTileRoom = room;
        }

        /// <summary>
        /// Turns on the click target of the encounter.
        /// </summary>
        public void EnableInteraction()
        {
            SetInteraction(true);
        }

        public void DisableInteraction()
        {
            SetInteraction(false);
        }

        private void SetInteraction(bool enabled)
        {
            _interactionEnabled = enabled;
            // Switches every InteractionController on the controller's own object, not on the
            // entity.
            foreach (Interaction.InteractionController interactionController in GetComponents<Interaction.InteractionController>())
            {
                interactionController.enabled = enabled;
            }
        }

        /// <summary>
        /// Puts the encounter live on the board: its entity shows, it takes clicks and takes part in exploration.
        /// </summary>
        public void Deploy()
        {
            _deployed = true;
            // A terminated encounter keeps its entity hidden but still gets interaction turned on;
            // AcceptsPlayerTrigger then refuses it through IsTriggerable.
            if (!_terminated)
            {
                _encounterGameEntity.gameObject.SetActive(true);
            }
            EnableInteraction();
        }

        /// <summary>
        /// Damage from a dungeon spell; only combat encounters take it.
        /// </summary>
        public virtual void InflictDamage(Damage damage, bool addToFifo = false)
        {
        }

        protected virtual void OnEnable()
        {
            // Adds the controller back after a disable and re-enable; the Contains check avoids a
            // duplicate with Initialize.
            if (!_globalEncounterList.Contains(this))
            {
                _globalEncounterList.Add(this);
            }
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
            _globalEncounterList.Remove(this);
        }

        //=============================================================
        // Save / load
        //=============================================================
        protected virtual bool HideEntityWhenRestoredTerminated => true;

        public Game.Save.EncounterSnapshot CaptureSnapshot()
        {
            // SpawnerPath is the path of the controller's parent under its tile, which
            // DungeonTileController.SpawnFromSnapshot resolves with Transform.Find.
            Game.Save.EncounterSnapshot snapshot = new Game.Save.EncounterSnapshot
            {
                ControllerPrefabKey = KeyOf(_encounterDefinition.EncounterControllerPrefab),
                EntityPrefabKey = KeyOf(_encounterDefinition.GameEntityPrefab),
                SpawnerPath = DungeonTileController.PathUnder(GetComponentInParent<DungeonTileController>(true).transform, transform.parent),
                Amount = _amount,
                TriggersUsed = _triggeredCount,
                Terminated = _terminated,
            };
            // Subclass state is added last, after the common fields.
            CaptureExtra(snapshot);
            return snapshot;
        }

        public void ApplySnapshot(Game.Save.EncounterSnapshot snapshot)
        {
            _amount = snapshot.Amount;
            _triggeredCount = snapshot.TriggersUsed;
            if (snapshot.Terminated)
            {
                _terminated = true;
                // Marking the end as raised stops a later Terminate from raising the
                // EncounterEndEvent for an encounter that ended before the save. Restoring raises
                // no event.
                _endRaised = true;
                DisableInteraction();
                if (HideEntityWhenRestoredTerminated)
                {
                    _encounterGameEntity.gameObject.SetActive(false);
                }
            }
            // ApplyExtra runs for every restored encounter, terminated or not.
            ApplyExtra(snapshot);
        }

        protected virtual void CaptureExtra(Game.Save.EncounterSnapshot snapshot)
        {
        }

        protected virtual void ApplyExtra(Game.Save.EncounterSnapshot snapshot)
        {
        }

        private static string KeyOf(GameObject prefab)
        {
            GlobalManager.RunContentRegistry.TryGetKey(prefab, out string key);
            return key;
        }
    }
}
