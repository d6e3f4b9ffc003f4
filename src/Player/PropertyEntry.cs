namespace Player
{
    /// <summary>One named counter of a campaign (completed quests, dungeon records...).</summary>
    [System.Serializable]
    public class PropertyEntry
    {
        public string Key;

        public int Value;
    }
}
