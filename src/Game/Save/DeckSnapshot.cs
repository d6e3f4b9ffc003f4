using System;
using System.Collections.Generic;
using Enums;

namespace Game.Save
{
    /// <summary>
    /// The player deck and hand of a saved run, as PlayerDeckManager captures and restores them.
    /// </summary>
    [Serializable]
    public class DeckSnapshot
    {
        public List<CardFlipEntry> CardsFlippedDuringThisLevel = new List<CardFlipEntry>();
        public List<TarotDeckEntry> DeckTarots = new List<TarotDeckEntry>();
        public List<CardId> Hand = new List<CardId>();
        public List<CardCopyCountersRecord> HandCopyCounters = new List<CardCopyCountersRecord>();
        public List<int> HandTarotCharges = new List<int>();
        public List<CardId> PlayerDeckOrder = new List<CardId>();
        public List<CardId> PlayerDeckSource = new List<CardId>();
    }
}
