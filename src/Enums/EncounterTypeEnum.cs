namespace Enums
{
    /// <summary>
    /// This is not a flags enum; the values 0 to 7 are single types and don't combine.
    /// </summary>
    public enum EncounterTypeEnum
    {
        NONE = 0, //encounters require something (function, entity, dialog)
        ITEM = 1, //the encounter raises a function on the first interaction
        COMBAT = 2,
        CREATURE = 3,
        DOOR = 4,//the encounter provides an entity that can raise functions
        TRAP = 5,
        INTERACT = 6, // Fountain
        SPROUT = 7,
    }
}
