/*
 * Drives the root menu by clicks and reads the shown screens, the audio, url and input lines, and
 * profile.json. It checks the Exit confirmation, the dialog blocker over the menu, and which
 * music, cues and links the menu triggers.
 */
using Xunit;

namespace Game.Tests;

/// <summary>The root menu's Exit, its sounds and links, and its dialogs taking the pointer.</summary>
public class RootMenuTests
{
    [Fact]
    public void ExitAsksFirstThenQuitsAndFlushesTheProfile()
    {
        string data = GamePlayer.NewDataDir();
        // The first Exit is cancelled, a setting is changed, and the second Exit is confirmed. The
        // profile must then hold the changed value.
        string output = GamePlayer.Play(data, "click RootMenu/Exit\nshow\nclick Cancel\nshow\n"
            + "click RootMenu/Settings\nclick AnimationSpeed/Value\nclick fast\nclick Back\nclick RootMenu/Exit\nclick Confirm\nshow\n");

        Assert.Contains("Question: Quit the game and return to the desktop?\nConfirm: Quit [button]\nCancel: Cancel [button]", output);
        // Three pieces mean the menu title appears twice. The piece after the last title has no
        // question and still lists Exit, so no dialog is left open.
        string[] shows = output.Split("Title: Campaigns");
        Assert.Equal(3, shows.Length);
        Assert.DoesNotContain("Question:", shows[2]);
        Assert.Contains("Exit: Exit [button]", shows[2]);
        // The speed chosen just before the confirmed quit reached profile.json.
        Assert.Contains("\"Value\": \"fast\"", File.ReadAllText(Path.Combine(data, "profile.json")));
    }

    /// <summary>An open dialog's full-screen blocker takes a click meant for the menu behind it; its own buttons still work.</summary>
    [Fact]
    public void AnOpenDialogTakesTheClicksOnTheMenuBehindIt()
    {
        // Exit opens the dialog, and the first NewCampaign click is refused. Cancel closes the
        // dialog, the second NewCampaign goes through, and exactly one campaign opens.
        string output = GamePlayer.Play(GamePlayer.NewDataDir(), "click RootMenu/Exit\nclick NewCampaign\nclick Cancel\nclick NewCampaign\nwait 1\n");

        Assert.Contains("[input] NewCampaign is covered by DialogRoot\n", output);
        Assert.Equal(1, GamePlayer.Count(output, "CAMPAIGN : opened"));
    }

    [Fact]
    public void RootMenuPlaysTheMenuTrackButtonsTheirCuesAndAlphaEntriesTheirLinks()
    {
        string output = GamePlayer.Play(GamePlayer.NewDataDir(), "show\nclick RootMenu/Settings\nclick Back\nclick Discord\nclick GuildRoll\n"
            + "click NewCampaign\nwait 1\n");

        Assert.Contains("[audio] play 'menu_theme' loop vol 0.00 group Music", output);
        Assert.Contains("MusicPlayer: [music 'menu_theme' playing vol 1.00]", output);
        // Output from the MusicPlayer line on. The line right after it must be the click cue of
        // Settings, the first click after the show.
        string clicks = output.Substring(output.IndexOf("MusicPlayer:"));
        Assert.StartsWith("[audio] 'ui_click' vol 1.00 pitch 1.00 group Ui", clicks.Substring(clicks.IndexOf('\n') + 1));
        Assert.Contains("[audio] 'enter_campaign' vol 1.00 pitch 1.00 group Ui", clicks);
        Assert.Contains("[url] https://example.org/discord\n", clicks);
        Assert.Contains("[url] https://example.org/guild-roll\n", clicks);
    }
}
