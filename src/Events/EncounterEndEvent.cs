using Encounters;
using Enums;

namespace Events
{
    /// <summary>
    /// Raised when an encounter terminates, with the way it ended.
    /// </summary>
    public struct EncounterEndEvent
    {
        public EncounterController EncounterController { get; }
        public EncounterOutcome EncounterOutcome { get; }

        public EncounterEndEvent(EncounterController encounterController, EncounterOutcome encounterOutcome)
        {
            EncounterController = encounterController;
            EncounterOutcome = encounterOutcome;
        }

        /// <summary>
        /// True when the ended encounter is a combat encounter.
        /// </summary>
        public bool IsCombat()
        {
            return EncounterController is EncounterControllerCombat;
        }
    }
}
