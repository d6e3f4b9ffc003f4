using Buffs.BuffBehaviours;
using Combat;
using Enums;
using Events;
using Game.Save;
using GameEvents;
using Managers;
using System;
using System.Collections.Generic;
using UI.Buffs;
using Unity.VisualScripting;
using UnityEngine;
using Visual;
using Visual.BuffBubbles;

namespace Buffs
{
    /// <summary>
    /// One manager per carrier, needing an IBuffTarget on the same object for the carrier, its
    /// defeat signal and the bubble refresh. The list keeps application order, which RestoreBuff
    /// and ScaleBuffDamage depend on.
    /// </summary>
    public class BuffManager : MonoBehaviour
    {
        [SerializeField] private bool _debugMode = false;

        private List<BuffBehaviour> _buffList = new List<BuffBehaviour>();
        /// <summary>
        /// Only buffs whose prefab has a TargetEffectPrefab with a GameEventController get an
        /// entry. That effect is parented outside the carrier, so this mapping is the only way
        /// ShutDownBuff reaches it.
        /// </summary>
        private Dictionary<BuffBehaviour, GameEventController> _buffGameEventMapping = new Dictionary<BuffBehaviour, GameEventController>();

        private IBuffTarget _buffTarget;
        /// <summary>
        /// Guards OnDamageDealt against re-entry, since a buff reacting to damage may deal damage
        /// and raise the event again while the first is still being handled.
        /// </summary>
        private bool _isProcessingDamageEvent;

        #region Awake / Destroy / Death

        private void Awake()
        {
            // These are static events, so OnDestroy must unsubscribe or the destroyed manager
            // would keep receiving turns and damage.
            GameEventDispatcher.OnTurnStart += OnTurnStart;
            GameEventDispatcher.OnDamageDealt += OnDamageDealt;
            _buffTarget = GetComponent<IBuffTarget>();
            if (_buffTarget == null)
            {
                Debug.LogError("[BuffManager] Missing IBuffTarget adapter on buff target object.");
                return;
            }
            _buffTarget.OnDefeated += OnTargetDefeated;
        }

        private void OnDestroy()
        {
            ClearAllBuffs();
            GameEventDispatcher.OnTurnStart -= OnTurnStart;
            GameEventDispatcher.OnDamageDealt -= OnDamageDealt;
            if (_buffTarget != null)
            {
                _buffTarget.OnDefeated -= OnTargetDefeated;
            }
        }

        #endregion

        public bool HasBuff(BuffBehaviour buffBehaviour)
        {
            return _buffList.Contains(buffBehaviour);
        }

        /// <summary>
        /// True when this carrier still carries a live (not expired) buff spawned from the
        /// given prefab. Used by card play to gate a card on its own status — for example a
        /// guard disguise that may only be played again once the previous disguise has worn off.
        /// </summary>
        public bool HasActiveBuffFrom(BuffBehaviour buffBehaviourPrefab)
        {
            if (buffBehaviourPrefab == null)
            {
                return false;
            }

            for (int i = 0; i < _buffList.Count; i++)
            {
                BuffBehaviour buffBehaviour = _buffList[i];
                // Matches by prefab reference, so a buff spawned from a different prefab never
                // counts, even if it has the same effect.
                if (buffBehaviour != null
                    && buffBehaviour.SourcePrefab == buffBehaviourPrefab
                    && !buffBehaviour.HasExpired())
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Whether any live buff on this carrier flags that it ends the carrier's own
        /// trigger when it acts — see BuffBehaviour.PreventsTrigger.
        /// </summary>
        public bool AnyPreventsTrigger()
        {
            for (int i = 0; i < _buffList.Count; i++)
            {
                BuffBehaviour buffBehaviour = _buffList[i];
                if (buffBehaviour != null && buffBehaviour.PreventsTrigger && !buffBehaviour.HasExpired())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any buff currently on this carrier carries at least one of the given
        /// buff properties (bitmask intersection). Used e.g. to check whether a buff with the
        /// AttackedChaseBuff property is present before letting a chaser act.
        /// </summary>
        public bool HasBuffWithProperties(BuffPropertiesEnum buffProperties)
        {
            foreach (BuffBehaviour buff in _buffList)
            {
                // Also counts buffs whose duration has run out but which have not yet been removed
                // at turn start.
                if ((buff.BuffProperties & buffProperties) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when a still-ticking buff with any of the given properties sits on this
        /// carrier — the lifetime-aware sibling of HasBuffWithProperties, which counts one
        /// whose duration has already run out. A duration buff stops affecting (and expires
        /// on the very next turn), so code that must react to its status — the Billy
        /// companion/alliance rule — asks here instead.
        /// </summary>
        public bool HasLiveBuffWithProperties(BuffPropertiesEnum buffProperties)
        {
            foreach (BuffBehaviour buff in _buffList)
            {
                if (buff != null && !buff.HasExpired() && (buff.BuffProperties & buffProperties) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lets every other live buff on this carrier adjust an amount of damage one of them
        /// is about to deal — the seam a buff-sourced hit passes through before it becomes an
        /// event, so a monster affix (or other buff) can scale it. Returns the given amount
        /// untouched when nothing modifies it.
        /// </summary>
        public int ScaleBuffDamage(BuffBehaviour source, int amount)
        {
            int scaled = amount;
            // Each other live buff modifies the running total in list order, so order matters. If
            // one doubles and a later one adds 1, 4 becomes 9; the other way round it becomes 10.
            foreach (BuffBehaviour buff in _buffList)
            {
                // The source never scales its own hit.
                if (buff == null || buff == source || buff.HasExpired())
                {
                    continue;
                }
                scaled = buff.ModifyBuffDamage(source, scaled);
            }
            if (scaled != amount)
            {
                DebugLog($"Buff damage from {(source != null ? source.name : "?")} scaled {amount} -> {scaled}");
            }
            return scaled;
        }

        /// <summary>
        /// Removes every buff that needs a companion which is no longer present (e.g. a
        /// movement leash after the chaser buff they depend on is gone). Repeats until stable
        /// since removing one companion-dependent buff can orphan another. Returns true if
        /// anything was removed.
        /// </summary>
        private bool RemoveOrphanedCompanions()
        {
            bool anyRemoved = false;
            bool removedThisPass;
            do
            {
                removedThisPass = false;
                // Removing inside the foreach would make the next MoveNext throw. So each pass
                // removes at most one buff, breaks, and rescans from the start.
                foreach (BuffBehaviour buffBehaviour in _buffList)
                {
                    if (buffBehaviour == null || buffBehaviour.HasExpired())
                    {
                        continue;
                    }
                    if (buffBehaviour.RequiredCompanionProperties == BuffPropertiesEnum.NONE)
                    {
                        continue;
                    }
                    if (HasCompanion(buffBehaviour))
                    {
                        continue;
                    }

                    DebugLog($"Buff removed, its companion is gone: {buffBehaviour.name}");
                    ShutDownBuff(buffBehaviour);
                    _buffList.Remove(buffBehaviour);
                    removedThisPass = anyRemoved = true;
                    break;
                }
            } while (removedThisPass);
            return anyRemoved;
        }

        /// <summary>
        /// True if some other live buff on this carrier carries the given buff's companion
        /// property (and whose duration has not already run out — see HasLiveBuffWithProperties).
        /// </summary>
        private bool HasCompanion(BuffBehaviour dependent)
        {
            foreach (BuffBehaviour buff in _buffList)
            {
                if (buff == null || buff == dependent || buff.HasExpired())
                {
                    continue;
                }
                if ((buff.BuffProperties & dependent.RequiredCompanionProperties) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Prunes companion-dependent leashes whose chaser is gone, then refreshes the bubble bar.
        /// </summary>
        private void OnBuffListChanged()
        {
            // Pruning runs before the bubble refresh so a removed orphan is never shown.
            RemoveOrphanedCompanions();
            _buffTarget.InvokeOnBuffUpdated(_buffList);
        }

        /// <summary>
        /// Runs the companion pruning on demand, for an effect that changed a buff into (or out
        /// of) the companion role without adding or removing one — a Billy gaining its owner's
        /// alliance. Silent, like the prunes that pass inside AddBuff.
        /// </summary>
        public void EnforceCompanions()
        {
            // Refreshes the bubbles only when something was actually removed.
            if (RemoveOrphanedCompanions())
            {
                _buffTarget.InvokeOnBuffUpdated(_buffList);
            }
        }

        /// <summary>
        /// Returns every buff currently on this carrier whose property flags intersect
        /// the given mask (bitmask test). Used by callers that need to iterate every buff
        /// of a specific kind on a carrier (e.g. AllyCheckTrap offering one trap per
        /// CREATURE_ATTACK_TRAP buff regardless of individual duration or backup value).
        /// </summary>
        public List<BuffBehaviour> GetBuffsWithProperties(BuffPropertiesEnum buffProperties)
        {
            List<BuffBehaviour> matches = new List<BuffBehaviour>();
            foreach (BuffBehaviour buffBehaviour in _buffList)
            {
                // Includes buffs whose duration has run out; callers that care must check
                // HasExpired themselves.
                if ((buffBehaviour.BuffProperties & buffProperties) != 0)
                {
                    matches.Add(buffBehaviour);
                }
            }
            return matches;
        }

        #region Event Handlers

        private void OnDamageDealt(DamageDealtEvent eventData)
        {
            if (_isProcessingDamageEvent)
            {
                return;
            }

            _isProcessingDamageEvent = true;
            // Only damage aimed at this carrier counts. Each adapter's GetGameObject must return
            // the same object the damage event names as its target.
            if (eventData.TargetUnit == _buffTarget.GetGameObject())
            {
                foreach (BuffBehaviour buff in _buffList)
                {
                    buff.OnDamageTaken(eventData);
                }
            }
            _isProcessingDamageEvent = false;
        }

        private void OnTargetDefeated()
        {
            ClearAllBuffs();
        }

        private void OnTurnStart(TurnStartEvent eventData)
        {
            // Expired buffs are removed before the tick, so a buff that ran out never ticks again.
            if (RemoveExpiredBuffs())
            {
                OnBuffListChanged();
            }

            // Iterates a copy because a buff's TurnStart may add or remove buffs, which would
            // break enumeration of the live list.
            BuffBehaviour[] snapshot = _buffList.ToArray();
            foreach (BuffBehaviour buff in snapshot)
            {
                DebugLog("Buff turn start: " + buff.name);
                buff.TurnStart();
            }
        }

        #endregion

        #region Private Methods

        private bool RemoveExpiredBuffs()
        {
            // ShutDownBuff always returns true, so the predicate reduces to HasExpired and the
            // shutdown runs only for expired buffs.
            return _buffList.RemoveAll(buff => buff.HasExpired() && ShutDownBuff(buff)) > 0;
        }

        private bool ShutDownBuff(BuffBehaviour buffBehaviour)
        {
            if (_buffGameEventMapping.TryGetValue(buffBehaviour, out GameEventController effectController))
            {
                effectController.RequestShutdown();
                _buffGameEventMapping.Remove(buffBehaviour);
            }

            GlobalManager.BuffGlobalManager.UnregisterBuffBehaviour(buffBehaviour);
            // A buff already destroyed is not expired a second time; it is still unregistered and
            // its effect still shut down.
            if (!buffBehaviour.IsDestroyed())
            {
                DebugLog("Buff removed: " + buffBehaviour.name);
                buffBehaviour.Expire();
                Destroy(buffBehaviour.gameObject, 0.01f);
            }
            return true;
        }

        #endregion

        #region Public API

        public bool ClearAllBuffs()
        {
            DebugLog("Clearing all buffs. Count: " + _buffList.Count);
            // An empty list returns false and fires no bubble refresh.
            if (_buffList.Count == 0)
            {
                return false;
            }

            // ShutDownBuff always returns true, so this removes every buff after shutting each one
            // down.
            _buffList.RemoveAll(buff => ShutDownBuff(buff));
            _buffTarget.InvokeOnBuffUpdated(_buffList);
            DebugLog("All buffs cleared.");

            return true;
        }

        /// <summary>
        /// Removes and destroys one specific live buff — the counterpart of ClearAllBuffs,
        /// for code that must undo a single buff without touching the rest.
        /// </summary>
        public void RemoveBuff(BuffBehaviour buffBehaviour)
        {
            // A buff not on this carrier is logged and the list is left untouched.
            if (!_buffList.Contains(buffBehaviour))
            {
                Debug.LogError("[BuffManager] Trying to remove non present Buff " + buffBehaviour);
                return;
            }

            ShutDownBuff(buffBehaviour);
            _buffList.Remove(buffBehaviour);
            OnBuffListChanged();
        }

        #endregion

        #region Save / Restore

        /// <summary>
        /// Captures every live buff on this carrier for the save. A buff with no registry key
        /// is skipped and logged — it cannot be faithfully restored, and skipping beats guessing.
        /// </summary>
        public List<BuffSnapshot> CaptureSnapshot()
        {
            List<BuffSnapshot> snapshot = new List<BuffSnapshot>(_buffList.Count);

            foreach (BuffBehaviour buffBehaviour in _buffList)
            {
                // Expired buffs are not saved, since the next turn start would remove them anyway.
                if (buffBehaviour == null || buffBehaviour.HasExpired())
                {
                    continue;
                }

                if (buffBehaviour.SourcePrefab == null ||
                    !GlobalManager.RunContentRegistry.TryGetKey(buffBehaviour.SourcePrefab.gameObject, out string prefabKey))
                {
                    Debug.LogWarning($"[BuffManager] Buff {buffBehaviour.name} has no registry key and will not be saved.");
                    continue;
                }

                snapshot.Add(new BuffSnapshot
                {
                    BuffPrefabKey = prefabKey,
                    StartTurn = buffBehaviour.StartTurn,
                    Duration = buffBehaviour.Duration,
                    PrimaryAmount = buffBehaviour.PrimaryAmount,
                    DungeonUniqueTag = buffBehaviour.DungeonUniqueTag,
                    TargetUniqueTag = buffBehaviour.TargetUniqueTag,
                    Charges = buffBehaviour.CaptureCharges(),
                    Features = buffBehaviour.Features,
                    SourceCardId = buffBehaviour.SourceCardId
                });
            }

            return snapshot;
        }

        /// <summary>
        /// Re-applies one saved buff with its exact start turn, so expiry and turn-ordered effects
        /// resume exactly where they were. Applies through AddBuff(…, restoring: true), which suppresses
        /// the card-bound propagation that belongs to a fresh application.
        /// </summary>
        public void RestoreBuff(BuffBehaviour buffBehaviourPrefab, BuffSnapshot snapshot)
        {
            BuffSetupData setup = BuffSetupData.CreateRuntime(
                snapshot.Duration, snapshot.PrimaryAmount, snapshot.DungeonUniqueTag, snapshot.TargetUniqueTag, snapshot.Features);

            AddBuff(buffBehaviourPrefab, setup, restoring: true, snapshot.SourceCardId);

            // The buff just applied is the most recently added to the list.
            if (_buffList.Count > 0)
            {
                // AddBuff appends the new buff last and, when restoring, runs no companion pruning
                // afterwards, so the last element is the restored buff. Start turn and charges are
                // written after OnRestore has already run.
                _buffList[_buffList.Count - 1].OverrideStartTurn(snapshot.StartTurn);
                _buffList[_buffList.Count - 1].ApplyCharges(snapshot.Charges);
                _buffList[_buffList.Count - 1].RefreshDurationVisual();
            }
            // The holder is HideAndDontSave, so nothing else removes it.
            Destroy(setup.gameObject);
        }
        #endregion

        public void ProcessCounterAttackDamage(Damage damage)
        {
            foreach (BuffBehaviour buffBehaviour in _buffList)
            {
                if (buffBehaviour != null && !buffBehaviour.HasExpired())
                {
                    buffBehaviour.ProcessCounterAttackDamage(damage);
                }
            }
        }

        /// <summary>
        /// Spawns a buff from the given prefab and applies it to this carrier. Called by
        /// the upgrade system to stamp buffs onto cards via CardEffectDefinition (OnBuff
        /// timing) and CardOutcomeEffectDefinition.BuffCard outcomes. The buff behaviour
        /// component stays on its own prefab instance and manages its own lifetime — it is
        /// NOT reparented onto the card.
        /// </summary>
        public void AddBuff(BuffBehaviour buffBehaviourPrefab, BuffSetupData setupData, CardId sourceCardId = CardId.NONE)
        {
            AddBuff(buffBehaviourPrefab, setupData, restoring: false, sourceCardId);
        }

        /// <summary>
        /// Applies a buff, optionally marking it as a save restoration rather than a fresh application.
        /// During restoration the buff still enters normal play — registration, the target's buff
        /// bubbles, and its TargetEffectPrefab visual — but fires OnRestore instead of OnApply, so the four
        /// card-bound propagations do not run (see BuffBehaviour.OnRestore).
        /// </summary>
        public void AddBuff(BuffBehaviour buffBehaviourPrefab, BuffSetupData setupData, bool restoring, CardId sourceCardId = CardId.NONE)
        {
            // A targeted buff with a tag carries identity: one source marks ONE carrier, so applying a
            // new buff with the same tag removes the old one. That is what lets an encounter-scoped
            // aura follow its source around a dungeon and reset between encounters — wherever the
            // source is standing is the one carrier that has it. The Trapper's mark is the original
            // user; every source has to manage this itself, because the loss is not visible here: the
            // old carrier keeps its buff until it runs out rather than learning that its source moved.
            if (!string.IsNullOrEmpty(setupData.TargetUniqueTag))
            {
                // Find removes only the first match. Because every tagged add displaces, a carrier
                // holds at most one buff per tag. An empty tag skips this, so untagged buffs stack
                // freely.
                BuffBehaviour displaced = _buffList.Find(buff => buff.TargetUniqueTag == setupData.TargetUniqueTag);
                if (displaced != null)
                {
                    ShutDownBuff(displaced);
                    _buffList.Remove(displaced);
                }
            }

            // Spawned as a child of the carrier, so the buff object is destroyed along with it.
            BuffBehaviour spawnedBuffBehaviour = Instantiate(buffBehaviourPrefab, transform);
            // HasActiveBuffFrom and CaptureSnapshot key on this prefab reference.
            spawnedBuffBehaviour.SetSourcePrefab(buffBehaviourPrefab);
            spawnedBuffBehaviour.SetSourceCardId(sourceCardId);
            spawnedBuffBehaviour.Initialize(_buffTarget, setupData);
            spawnedBuffBehaviour.SetBuffManager(this);
            GlobalManager.BuffGlobalManager.RegisterBuffBehaviour(spawnedBuffBehaviour);
            _buffList.Add(spawnedBuffBehaviour);
            _buffTarget.InvokeOnBuffUpdated(_buffList);

            // Visual data is read from the prefab, not the spawned instance.
            if (buffBehaviourPrefab.TryGetComponent(out BuffVisualData visualData) && visualData.TargetEffectPrefab != null)
            {
                GameObject effectInstance = GameEventManager.SpawnGameEvent(visualData.TargetEffectPrefab, transform, gameObject);
                if (effectInstance.TryGetComponent(out GameEventController controller))
                {
                    _buffGameEventMapping.Add(spawnedBuffBehaviour, controller);
                    controller.SetParentGameObject(gameObject);
                    // Moved to the carrier's parent, so destroying the carrier does not remove the
                    // effect. ShutDownBuff ends it through the mapping instead.
                    controller.transform.SetParent(transform.parent);
                }
                else
                {
                    DebugLog("Warning: TargetEffectPrefab does not have a GameEventController component.");
                }

                if (effectInstance.TryGetComponent(out BuffVisualDuration visualDuration))
                {
                    visualDuration.SetBehaviour(spawnedBuffBehaviour);
                    // The visual is a spawned child of this carrier, so its own `gameObject` context
                    // swap ran GetOrigin() on the CHILD before it ever parented under the carrier —
                    // that stamps EffectOrigin to the carrier's PARENT (e.g. the dungeon Room, which
                    // carries the player's PlayerInstance), and the trigger-bridged numeral then routes
                    // a General.RefreshVisual onto those foreign containers. Re-point the visual at this
                    // carrier AFTER it is parented so BuffVisualDuration owns its own duration display.
                    if (controller != null)
                    {
                        controller.SetParentGameObject(gameObject);
                    }
                }
            }

            // A restored buff fires OnRestore instead of OnApply, so fresh-application side
            // effects do not run twice.
            if (restoring)
            {
                spawnedBuffBehaviour.OnRestore();
            }
            else
            {
                spawnedBuffBehaviour.OnApply();
            }

            if (!restoring)
            {
                // A fresh buff may complete a companion period. A restored one carries its original
                // start turn: pruning it here would DESTROY a buff for rules that apply fresh — a
                // saved alliance buff for an owner without the ally move — though its expiry handler
                // still leashes its own enemies.
                EnforceCompanions();
            }
            DebugLog("Buff applied: " + spawnedBuffBehaviour.name + " (Duration: " + setupData.Duration + ", Amount: " + setupData.PrimaryAmount + ")");
        }

        private void DebugLog(string message)
        {
            if (_debugMode)
            {
                Debug.Log("[BuffManager] " + message);
            }
        }
    }
}
