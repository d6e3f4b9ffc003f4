using System;
using Buffs;
using Buffs.BuffBehaviours;
using Combat;
using Encounters;
using Enums;
using Events;
using GameEvents;
using Managers;
using UnityEngine;
using Visual.BuffBubbles;

namespace Buffs
{
    // Adapter for COMBAT encounters: drives a BuffManager on the encounter occupying a room via an
    // EncounterControllerCombat. Buff effects still reach for the in-dungeon Player and creature
    // identity, so no behaviour changes — this only decouples BuffManager from those classes.
    public class EncounterCombatBuffTargetAdapter : MonoBehaviour, IBuffTarget
    {
        private EncounterControllerCombat _encounterControllerCombat;

        private bool _blocksExploration;
        private bool _blocksPassage;
        private int _blockingBuffs;

        public event Action OnDefeated;

        private void Awake()
        {
            _encounterControllerCombat = GetComponent<EncounterControllerCombat>();
            GameEventDispatcher.OnEncounterEnd += OnEncounterEnd;
        }

        private void OnDestroy()
        {
            GameEventDispatcher.OnEncounterEnd -= OnEncounterEnd;
        }

        public GameObject GetGameObject()
        {
            // Must be the object a DamageDealtEvent names as its target, or BuffManager never
            // passes damage on to this carrier's buffs.
            return _encounterControllerCombat.EncounterGameEntity.gameObject;
        }

        private void OnEncounterEnd(EncounterEndEvent eventData)
        {
            bool isThisEncounter = eventData.EncounterController == _encounterControllerCombat;
            bool isDefeated = eventData.EncounterOutcome.HasFlag(EncounterOutcome.DEFEATED);

            // Only a defeat of this exact encounter clears its buffs; any other outcome keeps
            // them.
            if (isThisEncounter && isDefeated)
            {
                OnDefeated?.Invoke();
            }
        }

        public void InvokeOnBuffUpdated(System.Collections.Generic.List<BuffBehaviour> buffList)
        {
            BuffBubbleBar.Present(transform, buffList);
        }

        public void SetBlockExploration(bool blocked)
        {
            // The first buff stashes the current blocking, then both flags are cleared. A later
            // one keeps that stash, so the original blocking comes back when the last one resets.
            if (_blockingBuffs++ == 0)
            {
                _blocksExploration = _encounterControllerCombat.BlocksExploration();
                _blocksPassage = _encounterControllerCombat.BlocksExternalConnections();
            }

            _encounterControllerCombat.SetBlocksExploration(false);
            _encounterControllerCombat.SetBlocksPassage(false);
        }

        // The block over the Watcher is part of the same buff as the disabled creature, and a save
        // must carry both. ResetBlockExploration reads these fields, so whatever is written back has
        // to leave it no-op when the buff is still running.
        public bool StashedBlocksExploration => _blocksExploration;
        public bool StashedBlocksPassage => _blocksPassage;

        /// <summary>
        /// Writes only the stash, leaving the encounter's current flags as they are until
        /// ResetBlockExploration applies it.
        /// </summary>
        public void RestoreStashedBlocking(bool blocksExploration, bool blocksPassage)
        {
            _blocksExploration = blocksExploration;
            _blocksPassage = blocksPassage;
        }

        public void ResetBlockExploration()
        {
            if (--_blockingBuffs > 0) return;
            _encounterControllerCombat.SetBlocksExploration(_blocksExploration);
            _encounterControllerCombat.SetBlocksPassage(_blocksPassage);
        }

        public void Heal(int amount)
        {
            HealingLogic.HealUnit(_encounterControllerCombat.GameEntityCreature, amount);
        }

        public void Damage(BuffBehaviours.BuffBehaviour source, DamageTypeEnum type, int amount)
        {
            BuffManager buffManager;
            // Scaled by the carrier's other buffs when a BuffManager sits on the same object;
            // otherwise the raw amount is used.
            if (TryGetComponent(out buffManager)) amount = buffManager.ScaleBuffDamage(source, amount);
            // Tagged BUFF as its source, so it is routed through the combat controller as buff
            // damage.
            GlobalManager.CombatController.InflictDamage(_encounterControllerCombat, new Damage(type, amount, DamageEventSourceEnum.BUFF));
        }

        public int GetHealthValue()
        {
            return _encounterControllerCombat.GameEntityCreature.UnitHP;
        }

        public int GetAttackValue()
        {
            return _encounterControllerCombat.GameEntityCreature.UnitAttack;
        }

        public void ModifyAttackValue(int newAttack)
        {
            // Monster attack is spent in combat (CombatController.SpendCreatureHit), so there is
            // no persistent attack to rewrite here — a paralysed creature simply does not fight.
            // Kept on the interface for cards that buff a player's weapon attack.
        }
    }
}
