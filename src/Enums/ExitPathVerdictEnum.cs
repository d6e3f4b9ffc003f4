/*
 * Verdict on an exit path; NOT_APPLICABLE is the default value 0.
 */
namespace Enums
{
    public enum ExitPathVerdictEnum
    {
        NOT_APPLICABLE = 0,
        CONNECTED = 1,
        OPEN = 2,
        CLOSED = 3,
    }
}
