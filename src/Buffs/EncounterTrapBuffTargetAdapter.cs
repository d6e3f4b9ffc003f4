using System;
using Buffs;
using Buffs.BuffBehaviours;
using Encounters;
using Enums;
using Events;
using GameEvents;
using UnityEngine;
using Visual.BuffBubbles;

namespace Buffs
{
    // Adapter for TRAP encounters: ticks a BuffManager on the trap's own GameObject via an
    // EncounterControllerTrap. Traps still drive their numerals through the per-target refresh
    // channel (the encounter's own trigger bridges value amplification), which fires when that
    // same trigger reaches the trap. No behaviour changes — this only decouples BuffManager.
    public class EncounterTrapBuffTargetAdapter : MonoBehaviour, IBuffTarget
    {
        private EncounterControllerTrap _encounterControllerTrap;

        public event Action OnDefeated;

        private void Awake()
        {
            _encounterControllerTrap = GetComponent<EncounterControllerTrap>();
            GameEventDispatcher.OnEncounterEnd += OnEncounterEnd;
        }

        private void OnDestroy()
        {
            GameEventDispatcher.OnEncounterEnd -= OnEncounterEnd;
        }

        public GameObject GetGameObject()
        {
            // Falls back to the trap's own object when there is no controller or entity, so this
            // never returns null from a missing entity.
            return _encounterControllerTrap != null && _encounterControllerTrap.EncounterGameEntity != null
                ? _encounterControllerTrap.EncounterGameEntity.gameObject
                : gameObject;
        }

        private void OnEncounterEnd(EncounterEndEvent eventData)
        {
            // Any end of this trap's encounter raises OnDefeated, whatever the outcome. This
            // differs from the combat adapter, which requires DEFEATED.
            if (eventData.EncounterController == _encounterControllerTrap)
            {
                OnDefeated?.Invoke();
            }
        }

        public void InvokeOnBuffUpdated(System.Collections.Generic.List<BuffBehaviour> buffList)
        {
            BuffBubbleBar.Present(transform, buffList);
        }

        public void Heal(int amount)
        {
            // Traps expose no heal surface.
        }

        /// <summary>
        /// Buff damage is dropped for traps, so ScaleBuffDamage is never consulted here.
        /// </summary>
        public void Damage(BuffBehaviours.BuffBehaviour source, DamageTypeEnum type, int amount)
        {
            // Traps expose no direct damage surface through this adapter.
        }

        public void SetBlockExploration(bool blocked)
        {
            // Trap encounters define exploration blocking at the encounter level — handled by
            // EncounterControllerTrap itself, not through buffs.
        }

        public void ResetBlockExploration()
        {
            // See SetBlockExploration.
        }

        public int GetHealthValue()
        {
            // Traps read as zero health and zero attack, so effects computed from these get
            // nothing.
            return 0;
        }

        public int GetAttackValue()
        {
            return 0;
        }

        public void ModifyAttackValue(int newAttack)
        {
            // Traps have no numeric attack stat.
        }
    }
}
