/*
 * Lists the library research modes and the result codes of research and upgrade attempts. Each
 * result enum declares OK first, with the implicit value 0, so an unset or default result reads as
 * OK rather than as a failure code.
 */
namespace Cards.Shelves
{
    public enum LibraryResearchType
    {
        RANDOM,
        TARGETED
    }
    public enum LibraryResearchResult
    {
        OK,
        NO_ACCOUNT,
        UNKNOWN_SHELF,
        SHELF_LOCKED,
        NOT_ON_SHELF,
        ALREADY_OWNED,
        NOTHING_TO_DISCOVER,
        NO_COST,
        CANNOT_PAY,
    }
    public enum LibraryUpgradeResult
    {
        OK,
        NO_ACCOUNT,
        NOT_OWNED,
        AT_MAX,
        REQUIREMENTS_NOT_MET,
        NO_COST,
        CANNOT_PAY
    }
}
