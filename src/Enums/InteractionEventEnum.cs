/*
 * Interaction events enter, exit, down and release, plus alternate down and release.
 */
namespace Enums 
{
    public enum InteractionEventEnum
    {
        NONE = 0,
        ENTER = 1,
        EXIT = 2,
        DOWN = 3, 
        RELEASE = 4,
        DOWN_ALT = 5,
        RELEASE_ALT = 6
    }
}
