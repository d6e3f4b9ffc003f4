/*
 * Character and pose identifiers; NONE is -1, so the default value 0 is STREGHETTA.
 */
namespace Characters
{
    public enum CharacterId
    {
        NONE = -1,
        STREGHETTA
    }

    public enum CharacterPoseId
    {
        DEFAULT,
        ANNOYED,
        POINTING_THERE,
        POINTING_HER
    }
}
