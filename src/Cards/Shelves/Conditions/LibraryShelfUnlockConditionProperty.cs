using System;
using Player;

namespace Cards.Shelves.Conditions
{
    /// <summary>
    /// Met when an account property reaches a value, e.g. "quest_completed_&lt;id&gt;" at 1.
    /// </summary>
    [Serializable]
    public class LibraryShelfUnlockConditionProperty : LibraryShelfUnlockCondition
    {
        public string PropertyKey;
        public int MinimumValue = 1;

        public override bool IsMet(AccountData accountData)
        {
            return accountData.GetProperty(PropertyKey) >= MinimumValue;
        }
    }
}
