using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests;

public class MissingSceneTests
{
    /// <summary>A build whose scene list lacks the game scene: the player runs in this process with the opening
    /// scene alone.</summary>
    [Fact]
    public void BarStopsAtTheLocalizationShareWhenTheGameSceneIsNotInTheBuild()
    {
        StandIn.Player.RegisterScene(0, "OpeningScene", Start.Scenes.OpeningScene.Build);
        var output = new StringWriter();
        StandIn.Player.Run(new[] { "--data", GamePlayer.NewDataDir(), "--seed", "1" }, new StringReader("wait 2\nshow\n"), output);
        string text = output.ToString();

        Assert.Contains("[error] OpeningSceneLoader : scene 'DungeonScene' is not in the build scene list.", text);
        Assert.Equal("20", Regex.Matches(text, @"Percent: (\d+)%").Last().Groups[1].Value);
        Assert.DoesNotContain("[scene] DungeonScene", text);
    }
}
