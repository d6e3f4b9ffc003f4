using System;
using Enums;

namespace Game.Save
{
    /// <summary>
    /// One live buff of a carrier, keyed by its prefab's RunContentRegistry key.
    /// </summary>
    [Serializable]
    public class BuffSnapshot
    {
        public string BuffPrefabKey;
        public int StartTurn;
        public int Duration;
        public int PrimaryAmount;
        public string DungeonUniqueTag;
        public string TargetUniqueTag;
        public int Charges;
        public int Features;
        public CardId SourceCardId;
    }
}
