/*
 * Changes settings through the menu and checks the shown values, the logged changes, mixer and
 * listener levels, and profile.json in the data folder. A second launch on the same folder proves
 * values persist. A pre-written profile plus a legacy accountData.json checks how old values merge
 * into the profile.
 */
using Xunit;

namespace Game.Tests;

/// <summary>The settings page and the profile that keeps its values, with the legacy merge.</summary>
public class SettingsTests
{
    private const string Open = "click RootMenu/Settings\nshow\n";

    private static string Profile(string data) => File.ReadAllText(Path.Combine(data, "profile.json"));

    [Fact]
    public void ChosenValuesShowApplyAndSurviveARestart()
    {
        string data = GamePlayer.NewDataDir();
        // The first show is taken with the animation-speed chooser open, and the last after all
        // three changes.
        string output = GamePlayer.Play(data, "click RootMenu/Settings\nclick AnimationSpeed/Value\nshow\nclick fast\n"
            + "click UiScale/Value\nclick 1.25\nclick MusicVolume/Value\nclick 0.5\nshow\n");
        string restarted = GamePlayer.Play(data, Open);

        Assert.Contains("Value: Normal [button]\nnormal: Normal [button]\nfast: Fast [button]\nvery_fast: Very fast [button]", output);
        Assert.Contains("[log] SETTINGS : game.animation_speed = fast", output);
        // Setting music to 0.5 is followed directly by a mixer level of -6.0.
        Assert.Contains("[log] SETTINGS : audio.music_volume = 0.5\n[audio] mixer MusicVolume = -6.0", output);
        // The same checks run on the last settings page of the first session and on the page
        // opened after the restart. The absence of very_fast: shows the chooser is closed.
        foreach (string shown in new[] { output.Substring(output.LastIndexOf("Title: Settings")), restarted })
        {
            Assert.Contains("Value: Fast [button]\nUiScale/Label: Interface size\nUiScale/Value: 125% [button]", shown);
            Assert.Contains("MusicVolume/Value: 50% [button]", shown);
            Assert.DoesNotContain("very_fast:", shown);
        }
        // The restarted game re-applies the saved music level to the mixer on its own.
        Assert.Contains("[audio] mixer MusicVolume = -6.0", restarted);
        // profile.json is written indented, and the scale is stored as the string 1.25.
        Assert.Contains("\"Key\": \"video.ui_scale\",\n            \"Value\": \"1.25\"", Profile(data));
    }

    /// <summary>Losing focus mutes the listener when Mute in background is on and writes the profile (before quitting);
    /// regaining it unmutes.</summary>
    [Fact]
    public void LosingFocusMutesInBackgroundAndSavesTheProfile()
    {
        string data = GamePlayer.NewDataDir();
        bool saved = false;
        // The callback polls up to 400 times at 50 ms, about twenty seconds, while the game still
        // runs. It stops once profile.json exists and holds a true value.
        string output = GamePlayer.RunWhile(data, "wait 3\nclick RootMenu/Settings\nclick MuteUnfocused/Value\nclick true\nfocus off\nwait 1\nfocus on\n", pid =>
        {
            for (int i = 0; i < 400 && !saved; i++, Thread.Sleep(50))
                saved = File.Exists(Path.Combine(data, "profile.json")) && Profile(data).Contains("\"Value\": \"true\"");
        });

        Assert.True(saved);
        // Mute comes only after the setting is turned on, and listener volume 1.00 after the mute
        // shows that focus on restores it.
        Assert.Contains("[audio] listener volume 0.00", GamePlayer.After(output, "audio.mute_unfocused = true"));
        Assert.Contains("[audio] listener volume 1.00", GamePlayer.After(output, "listener volume 0.00"));
    }

    [Fact]
    public void LegacyMigrationMergesIntoTheProfileWhichKeepsItsOwnValues()
    {
        string data = GamePlayer.NewDataDir();
        // The profile already holds fast and step_a. The legacy file adds very_fast, a 1.1 scale,
        // step_b and SkipAllTutorials.
        File.WriteAllText(Path.Combine(data, "profile.json"), "{\"Settings\":[{\"Key\":\"game.animation_speed\",\"Value\":\"fast\"}],"
            + "\"CompletedTutorialStepIds\":[\"step_a\"]}");
        File.WriteAllText(Path.Combine(data, "accountData.json"), "{\"GuildName\":\"Old Guard\",\"VersionMajor\":1,\"SkipAllTutorials\":true,"
            + "\"CompletedTutorialStepIds\":[\"step_a\",\"step_b\"],\"Settings\":[{\"Key\":\"game.animation_speed\",\"Value\":\"very_fast\"},"
            + "{\"Key\":\"video.ui_scale\",\"Value\":\"1.1\"}]}");

        string output = GamePlayer.Play(data, Open);

        // The profile keeps its own fast over the legacy very_fast, while the scale it lacked
        // comes from the legacy file as 110%.
        Assert.Contains("Value: Fast [button]", output);
        Assert.Contains("UiScale/Value: 110% [button]", output);
        string profile = Profile(data);
        Assert.DoesNotContain("very_fast", profile);
        // The step lists are joined with step_a kept once.
        Assert.Contains("\"step_a\",\n        \"step_b\"\n", profile);
        Assert.Contains("\"SkipAllTutorials\": true", profile);
    }
}
