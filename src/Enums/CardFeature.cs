/*
 * Card features that can be enabled; WEAKEN_ATTACK is the only one besides NONE.
 */
namespace Enums
{
    public enum CardFeature
    {
        NONE = 0,
        WEAKEN_ATTACK = 1,
    }
}
