/*
 * Selects the damage-number spawner, from healing and damage to card rejection and encounter
 * refusal.
 */
namespace Enums
{
    public enum DamageNumberSpawnerId
    {
        NONE = 0,
        HEALING_3D = 1,
        DAMAGE_3D = 2,
        ACTION_POINTS_3D = 3,
        CARD_REJECTION_3D = 4,
        ENCOUNTER_REFUSAL_3D = 5
    }
}
