/*
 * Trigger gate that charges the player the resource set on the encounter entity's
 * ResourceReference. IsMet calls SpendResource directly, so evaluating the requirement is what
 * pays for the trigger. An encounter with no entity, or with no ResourceReference, is free. When
 * the player can't pay, a localized popup says how much is missing.
 */
using UnityEngine;
using Managers;
using Player;

namespace Encounters.TriggerRequirements
{
    public class TriggerRequirementSpendResource : TriggerRequirement
    {
        [SerializeField] protected string _popUpMessageKey;          // key used to look up the pop-up message in the localization table

        /// <summary>
        /// Set by IsMet so the failure feedback helper can reach the encounter; it holds the last
        /// controller checked.
        /// </summary>
        EncounterController _encounterController;

        public override bool IsMet(EncounterController encounterController, bool onExploration)
        {
            _encounterController = encounterController;

            if (_encounterController == null)
            {
                Debug.LogError("TRIGGER REQUIREMENT : EncounterController not found");
                return false;
            }

            // No game entity - nothing to pay for.
            if (_encounterController.EncounterGameEntity == null)
            {
                return true;
            }

            var resourceReference = _encounterController.EncounterGameEntity.GetComponent<GameEntities.ResourceReference>();
            if (resourceReference == null)
            {
                return true;
            }

            // onExploration is ignored, and the payment is attempted on every call that reaches
            // this line.
            if (!GlobalManager.GameContext.PlayerInstance.SpendResource(resourceReference.ResourceType, resourceReference.Amount))
            {
                // Player can't afford it
                SpawnMissingRequirementsGameEvent(resourceReference);
                return false;
            }

            return true;
        }

        #region Private Method        
        private void SpawnMissingRequirementsGameEvent(GameEntities.ResourceReference resourceReference)
        {
            // The resource label is set as the global variable picked_item for the localized
            // message to use.
            string resourceLabel = Stats.GlobalLabels.GetTranslatedLabel(resourceReference.ResourceType, resourceReference.Amount);
            GlobalManager.LocalizationManager.SetGlobalVariable("picked_item", resourceLabel);

            // missing_amount is the required amount minus what the player holds; for example, a
            // cost of 5 with 2 held gives 3. The full amount is passed as well.
            string popUpMessage = GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(_popUpMessageKey, "missing_amount",
                resourceReference.Amount - GlobalManager.GameContext.PlayerInstance.GetResource(resourceReference.ResourceType), resourceReference.Amount);
            SpawnFailFeedback(_encounterController, popUpMessage);

            Debug.Log("TRIGGER REQUIREMENT : Unable to trigger encounter. Missing required resource : " + resourceReference.ResourceType + " x" + resourceReference.Amount + " : " + popUpMessage);
        }
        #endregion
    }
}
