using UnityEngine;

namespace Encounters.EncounterInteractions
{
    /// <summary>
    /// What happens when the player uses an on-demand encounter.
    /// CanActivate gates the prompt, Activate runs when the player picks that prompt,
    /// Describe feeds the picker.
    /// </summary>
    public abstract class EncounterInteraction : MonoBehaviour
    {
        /// <summary>
        /// The heal and action point interactions use the player in Activate without a null check, so gate with
        /// CanActivate first.
        /// </summary>
        public abstract bool CanActivate();
        public abstract void Activate(EncounterController encounterController);
        public abstract string Describe();
    }
}
