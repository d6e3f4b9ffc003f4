namespace Game.Experience
{
    /// <summary>
    /// The inputs and result of one run's experience transfer to the guild.
    /// </summary>
    public class RunExperienceTransfer
    {
        public int Tier;
        public int PrestigeLevel;
        public int BaseXp;
        public int Percent;
        public int TransferredXp;
    }
}
