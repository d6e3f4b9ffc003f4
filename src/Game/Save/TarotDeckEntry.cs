using System;
using Enums;

namespace Game.Save
{
    /// <summary>
    /// One tarot copy waiting in the draw pile with the charges it carries when drawn. A class, so
    /// a recharge changes the entry found in the list.
    /// </summary>
    [Serializable]
    public class TarotDeckEntry
    {
        public CardId CardId;
        public int Charges;
    }
}
