/*
 * How tutorial conditions combine, AND or OR; AND is the default 0.
 */
namespace Enums
{
    public enum TutorialCombinationEnum
    {
        AND,
        OR
    }
}
