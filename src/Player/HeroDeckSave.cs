using System.Collections.Generic;
using Enums;

namespace Player
{
    /// <summary>One hero's saved deck: a card id per copy.</summary>
    [System.Serializable]
    public class HeroDeckSave
    {
        public HeroId HeroId;

        public List<CardId> Cards = new List<CardId>();
    }
}
