using System;
using System.Collections.Generic;
using Cards.CopyState;

namespace Game.Save
{
    /// <summary>
    /// The copy-use ledger of one hand card, kept by hand position.
    /// </summary>
    [Serializable]
    public class CardCopyCountersRecord
    {
        public List<CardCounterEntry> Entries = new List<CardCounterEntry>();
    }
}
