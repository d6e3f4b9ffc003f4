/*
 * Internal check of whether the player is able to clear an encounter.
 */
namespace Encounters
{
    internal interface IEncounterClearable
    {
        bool IsClearableByPlayer();
    }
}
