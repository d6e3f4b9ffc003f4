using System;
using Player;

namespace Cards.Shelves.Conditions
{
    /// <summary>
    /// A requirement a shelf or an upgrade level asks of the account. Asked each time, never latched.
    /// </summary>
    [Serializable]
    public abstract class LibraryShelfUnlockCondition
    {
        public abstract bool IsMet(AccountData accountData);
    }
}
