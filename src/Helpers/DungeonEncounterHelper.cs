using System.Collections.Generic;
using Buffs;
using Buffs.BuffBehaviours;
using Encounters;
using Enums;

namespace Helpers
{
    /// <summary>
    /// Queries over the live combat encounters of the dungeon (alive and not terminated).
    /// </summary>
    public static class DungeonEncounterHelper
    {
        /// <summary>Creatures carrying a still-ticking buff with any of the given properties.</summary>
        public static List<EncounterControllerCombat> GetAllCombatEncountersHavingBuffType(BuffPropertiesEnum buffProperties)
        {
            return GetLiveCombatEncounters().FindAll(encounter =>
                encounter.GetComponent<BuffManager>().HasLiveBuffWithProperties(buffProperties));
        }

        /// <summary>Creatures standing in a room the player can reach.</summary>
        public static List<EncounterControllerCombat> GetAllReachableCombatEncounters()
        {
            return GetLiveCombatEncounters().FindAll(encounter => encounter.ParentDungeonTileRoom.Reachable);
        }

        /// <summary>Removes every buff with any of the given properties from the creature.</summary>
        public static void RemoveBuffType(EncounterControllerCombat encounterControllerCombat, BuffPropertiesEnum buffProperties)
        {
            BuffManager buffManager = encounterControllerCombat.GetComponent<BuffManager>();
            foreach (BuffBehaviour buffBehaviour in buffManager.GetBuffsWithProperties(buffProperties))
            {
                buffManager.RemoveBuff(buffBehaviour);
            }
        }

        private static List<EncounterControllerCombat> GetLiveCombatEncounters()
        {
            List<EncounterControllerCombat> result = new List<EncounterControllerCombat>();
            foreach (EncounterController encounter in EncounterController.GlobalEncounterList)
            {
                if (encounter is EncounterControllerCombat combat && combat.IsAlive && !combat.Terminated)
                {
                    result.Add(combat);
                }
            }
            return result;
        }
    }
}
