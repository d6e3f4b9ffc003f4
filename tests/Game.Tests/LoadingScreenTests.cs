/*
 * Boots the game through GamePlayer with a fresh data folder and a newline-separated command
 * script, then checks the boot sequence in its text output. It covers three things: the loading
 * percent climbing to the game scene, the running-instance mutex held by the live process, and the
 * update cache emptied at start with the static-event sweep after a scene unload.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace Game.Tests;

public class LoadingScreenTests
{
    [Fact]
    public void PercentClimbsToFullThenTheGameSceneOpens()
    {
        // Twenty pairs of show and a 0.1-second wait sample the loading screen across two seconds
        // of waits, so several percent readings are caught before the scene changes.
        string commands = string.Concat(Enumerable.Repeat("show\nwait 0.1\n", 20));
        string output = GamePlayer.Run(GamePlayer.NewDataDir(), commands);

        // The readings are in order of appearance, so equality with their sorted copy means the
        // percent never drops. One reading below 100 and one at 100 prove the bar was seen both
        // mid-climb and full.
        int[] shown = Regex.Matches(output, @"Percent: (\d+)%").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
        Assert.NotEmpty(shown);
        Assert.Equal(shown.OrderBy(p => p), shown);
        Assert.Contains(100, shown);
        Assert.Contains(shown, p => p < 100);
        // The alpha is matched as 0 followed by exactly two decimals, so any value from 0.00 to
        // 0.99 passes.
        Assert.Matches(@"Background: \[image opening_background a=0\.\d\d\]", output);
        Assert.Contains("[scene] DungeonScene", output);
        Assert.DoesNotContain("[error]", output);
    }

    /// <summary>The running instance holds the named mutex: its process has the mutex's file open.</summary>
    [Fact]
    public void TheRunningInstanceMutexIsTakenAtBoot()
    {
        bool held = false;
        GamePlayer.RunWhile(GamePlayer.NewDataDir(), "wait 1\n", pid =>
        {
            // The callback runs while the process lives and is given its pid. It polls up to 100
            // times at 50 ms, about five seconds, for an open descriptor under /proc whose link
            // target ends with the mutex name.
            for (int i = 0; i < 100 && !held; i++, Thread.Sleep(50))
                held = Directory.GetFiles($"/proc/{pid}/fd").Any(fd =>
                    new FileInfo(fd).LinkTarget?.EndsWith("/" + VersionCheck.RunningInstanceMarker.MutexName) == true);
        });

        Assert.True(held);
    }

    [Fact]
    public void UpdateCacheIsEmptiedAtStartAndDeadSubscribersAreSweptAfterAnUnload()
    {
        string data = GamePlayer.NewDataDir();
        string updates = Path.Combine(data, "cache", "Updates");
        Directory.CreateDirectory(updates);
        // A leftover installer is placed in cache/Updates before boot, and the start must delete
        // it.
        File.WriteAllText(Path.Combine(updates, "old_installer.exe"), "x");

        // A second campaign reloads the game scene: its destroyed objects leave the static events. The run's sound board
        // and depth widget leave them on their own.
        string output = GamePlayer.Play(data, GamePlayer.NameGuild("A") + "click Dungeons\nwait 1\nclick Dungeon_crypt\nwait 1\n"
            + "click Menu\nclick Leave\nwait 1\nclick Back\nwait 1\nclick LeaveCampaign\nwait 1\nclick NewCampaign\nwait 2\n");

        Assert.Empty(Directory.GetFiles(updates));
        // The sweep line may give any count, and GameEventDispatcher.On must appear later on that
        // same line, since .* does not cross a newline here.
        Assert.Matches(@"\[log\] STATIC_EVENT_SWEEPER : \d+ dead subscriber\(s\) removed after unloading DungeonScene: .*GameEventDispatcher\.On", output);
        Assert.DoesNotMatch(@"STATIC_EVENT_SWEEPER : .*(SoundBoard|DungeonDeepWidget)", output);
    }
}
