using Encounters;

namespace Events
{
    /// <summary>
    /// The combat panel was opened for a creature (null when none was set).
    /// </summary>
    public struct CombatPanelOpenedEvent
    {
        public EncounterControllerCombat EncounterControllerCombat { get; }

        public CombatPanelOpenedEvent(EncounterControllerCombat encounterControllerCombat)
        {
            EncounterControllerCombat = encounterControllerCombat;
        }
    }
}
