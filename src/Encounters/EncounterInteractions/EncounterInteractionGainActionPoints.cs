/*
 * Encounter effect that adds a fixed number of action points to the player. It is offered only
 * while a player exists and is below its action-point maximum, and it is described with the amount
 * put into a localized string.
 */
using UnityEngine;
using Managers;

namespace Encounters.EncounterInteractions
{
    // Gives the player action points.
    public class EncounterInteractionGainActionPoints : EncounterInteraction
    {
        public const string DescriptionKey = "ui_interact_effect_action_points";

        [SerializeField, Min(1)] private int _amount = 1;

        public override bool CanActivate()
        {
            var player = GlobalManager.GameContext.PlayerInstance;
            return player != null && !player.HasMaxActionPoints();
        }

        public override void Activate(EncounterController encounterController)
        {
            var player = GlobalManager.GameContext.PlayerInstance;
            // The total is read first so the floating number shows the actual change, which can
            // differ from _amount if AddActionPoints limits it.
            int before = player.GetActionPoints();

            player.AddActionPoints(_amount);

            Helpers.DamageNumberHelper.SpawnActionPointNumber3D(encounterController.EncounterGameEntity.transform, player.GetActionPoints() - before, true);
        }

        public override string Describe()
        {
            return GlobalManager.LocalizationManager.GetLocalizedStringOrDefault(DescriptionKey).Replace("{amount}", _amount.ToString());
        }
    }
}
