using Buffs;
using Combat;
using Enums;
using Game.Save;
using GameEvents;
using Managers;
using UnityEngine;

namespace Encounters
{
    /// <summary>
    /// A creature that fights: met while exploring it opens the combat panel, and it ends
    /// DEFEATED once its death has been sequenced.
    /// </summary>
    public class EncounterControllerCombat : EncounterControllerCreature
    {
        private bool _deathPending;

        /// <summary>True from the hit that brought it to 0 HP until its death resolves.</summary>
        public bool DeathPending => _deathPending;

        public void SetDeathPending()
        {
            _deathPending = true;
        }

        protected override bool TriggerLogic(bool onExploration)
        {
            if (!IsAlive)
            {
                return false;
            }
            GlobalManager.CombatController.OpenCombat(this);
            return true;
        }

        /// <summary>A creature that goes with its floor closes the combat panel it was shown in.</summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (GlobalManager.CombatController != null)
            {
                GlobalManager.CombatController.OnEncounterDefeated(this, false);
            }
        }

        public override void InflictDamage(Damage damage, bool addToFifo = false)
        {
            GlobalManager.CombatController.InflictDamage(this, damage);
        }

        /// <summary>
        /// The creature's HP and its buffs go with the encounter in the run save.
        /// </summary>
        protected override void CaptureExtra(EncounterSnapshot snapshot)
        {
            snapshot.UnitHP = GameEntityCreature.UnitHP;
            snapshot.Buffs = GetComponent<BuffManager>().CaptureSnapshot();
        }

        protected override void ApplyExtra(EncounterSnapshot snapshot)
        {
            if (snapshot.Terminated)
            {
                return;
            }
            GameEntityCreature.SetUnitHP(snapshot.UnitHP);
            Game.GameManager.RestoreBuffs(GetComponent<BuffManager>(), snapshot.Buffs);
        }

        /// <summary>
        /// Run by the ChainDeathSequencer: the defeat event plays, the creature stops blocking and
        /// taking clicks, and its encounter ends DEFEATED.
        /// </summary>
        public void ResolveDeath()
        {
            if (_terminated)
            {
                return;
            }
            Debug.Log($"COMBAT : {EncounterGameEntity.name} dies");
            if (EncounterGameEntity.TryGetComponent(out GameEventReference gameEventReference)
                && gameEventReference.GameEventPrefabOnDefeat != null)
            {
                GameEventManager.SpawnGameEvent(gameEventReference.GameEventPrefabOnDefeat,
                    EncounterGameEntity.transform.parent, EncounterGameEntity.gameObject);
            }
            SetBlocksExploration(false);
            SetBlocksPassage(false);
            DisableInteraction();
            Terminate(EncounterOutcome.DEFEATED);
            GlobalManager.CombatController.OnEncounterDefeated(this);
        }
    }
}
