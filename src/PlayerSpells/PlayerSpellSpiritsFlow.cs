/*
 * Builds the list of afflicted combat encounters before changing anything, grants the player one
 * action point per entry, then spawns the target event on each encounter and strips its
 * affliction.
 */
using Buffs;
using System.Collections.Generic;
using Encounters;
using Helpers;
using Managers;
using Player;
using UnityEngine;
using Enums;

namespace PlayerSpells
{
    /// <summary>
    /// Removes every affliction from every enemy, then gives the player one action
    /// point per afflicted enemy.
    /// </summary>
    public class PlayerSpellSpiritsFlow : PlayerSpell
    {
        public override bool CanBeCasted()
        {
            return true;
        }

        public override void CastLogic()
        {
            List<EncounterControllerCombat> afflictedCombatEncounters =
                DungeonEncounterHelper.GetAllCombatEncountersHavingBuffType(BuffPropertiesEnum.AFFLICTION);
            // Counted before any removal, so the gain reflects enemies afflicted at cast time;
            // with none afflicted, zero points are added and nothing spawns.
            int gainedActionPoints = afflictedCombatEncounters.Count;
            GlobalManager.GameContext.PlayerInstance.AddActionPoints(gainedActionPoints);
            // Each event is spawned before that encounter's affliction is removed.
            afflictedCombatEncounters.ForEach(combatController =>
            {
                SpawnEventPrefab(combatController);
                DungeonEncounterHelper.RemoveBuffType(combatController, BuffPropertiesEnum.AFFLICTION);
            });
        }
    }
}
