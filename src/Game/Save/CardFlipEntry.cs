using System;
using Enums;

namespace Game.Save
{
    /// <summary>
    /// The exhaust use count of one card for the current level.
    /// </summary>
    [Serializable]
    public class CardFlipEntry
    {
        public CardId CardId;
        public int Count;
    }
}
