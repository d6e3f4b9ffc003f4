/*
 * Trigger gate that lets an encounter fire only when every objective in the game objective system
 * is achieved, leaving out the encounter's own objective. At the first outstanding objective it
 * shows a localized fail popup above the encounter and logs which objective blocked it. A missing
 * objective system lets the encounter trigger, and so does an empty objective list.
 */
using UnityEngine;

namespace Encounters.TriggerRequirements
{
    public class TriggerRequirementObjectivesAchieved : TriggerRequirement
    {
        [SerializeField] protected string _popUpMessageKey;  // key used to look up the pop-up message in the localization table

        public override bool IsMet(EncounterController encounterController, bool onExploration)
        {
            if (encounterController == null)
            {
                Debug.LogError("TRIGGER REQUIREMENT : EncounterController not found");
                return false;
            }

            var objectiveSystem = Managers.GlobalManager.GameObjectiveSystem;

            // No objective system available - let the encounter trigger unguarded.
            if (objectiveSystem == null)
            {
                Debug.LogWarning("TRIGGER REQUIREMENT : No GameObjectiveSystem available, letting " + encounterController.name + " trigger unguarded");
                return true;
            }

            var encounterGameEntity = encounterController.EncounterGameEntity;
            // Null entries are skipped. The own-objective check below keeps the encounter from
            // waiting on itself.
            foreach (var objective in objectiveSystem.GetObjectiveList())
            {
                if ((objective == null))
                {
                    continue;
                }
                // Skip the encounter objective that matches this encounter itself.
                if (objective is Game.Objective.GameObjectiveEncounterBase ownObjective && ownObjective.Matches(encounterGameEntity))
                {
                    continue;
                }
                // Objectives are checked in list order, so the first unachieved one is reported
                // and ends the check; onExploration is not consulted.
                if (!objective.Achieved())
                {
                    RefuseTrigger(encounterController, objective); 
                    return false;
                }
            }
            return true;
        }
        
        #region Private Method

        private void RefuseTrigger(EncounterController encounterController, Game.Objective.GameObjective outstandingObjective)
        {
            // The popup text comes only from _popUpMessageKey; the name of the blocking objective
            // goes only to the log.
            string popUpMessage = Managers.GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(_popUpMessageKey);
            SpawnFailFeedback(encounterController, popUpMessage);

            Debug.Log("TRIGGER REQUIREMENT : Unable to trigger encounter " + encounterController.name + ". Objective still outstanding : " + outstandingObjective.name);
        }
        #endregion
    }
}
