using System;
using StandIn;

namespace Start
{
    /// <summary>
    /// The start: registers the game's scenes by build index and runs the console player, which plays the Unity
    /// player's part (commands on standard input, the screen on standard output).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            RegisterScenes();
            StandIn.Player.Version = Scenes.VersionCheckScene.Version;
            return StandIn.Player.Run(args, Console.In, Console.Out);
        }

        /// <summary>The build's scene list: 0 the opening scene, 1 the game scene.</summary>
        public static void RegisterScenes()
        {
            StandIn.Player.RegisterScene(0, "OpeningScene", Scenes.OpeningScene.Build);
            StandIn.Player.RegisterScene(1, "DungeonScene", Scenes.DungeonScene.Build);
        }
    }
}
