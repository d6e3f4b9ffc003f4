namespace Start.Scenes
{
    /// <summary>
    /// The game scene (build index 1): the root menu, the campaign hub and the run all live in it. Each area builds
    /// its part in its own file.
    /// </summary>
    public static class DungeonScene
    {
        public static void Build()
        {
            FrontScene.Build();
            RunScene.Build();
            CombatScene.Build();
            GuildScene.Build();
            VersionCheckScene.Build();
        }
    }
}
