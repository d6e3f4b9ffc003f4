/*
 * Copies the built start and its Localization tables into a fresh app folder and edits the copied
 * Front.txt. It then runs that copy against a campaign seeded as Iron Wolves to see how the root
 * menu renders the edited texts.
 */
using Xunit;

namespace Game.Tests;

/// <summary>The string table as the root menu shows it, from a copy of the start whose table was edited.</summary>
public class LocalizationTests
{
    [Fact]
    public void TextsFillTheirPlaceholdersAndAMissingKeyShowsItself()
    {
        string app = Path.Combine(GamePlayer.NewDataDir(), "app");
        string tables = Path.Combine(app, "Resources", "Localization");
        Directory.CreateDirectory(tables);
        foreach (string file in Directory.GetFiles(AppContext.BaseDirectory))
            File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
        foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization")))
            File.Copy(file, Path.Combine(tables, Path.GetFileName(file)));
        string front = Path.Combine(tables, "Front.txt");
        // The empty-slot line is removed, and the act text now uses {act} twice. A play-time line
        // is also appended, yet the assertion below still expects the Played wording.
        File.WriteAllText(front, File.ReadAllText(front).Replace("ui_campaign_empty_slot = Empty slot\n", "")
            .Replace("ui_campaign_act = Act {act}", "ui_campaign_act = Chapter {act} of {act}") + "ui_campaign_play_time = Time {time}\n");
        string data = GamePlayer.NewDataDir();
        GamePlayer.Seed(data, "Iron Wolves");

        string output = GamePlayer.RunStart(Path.Combine(app, "Start.dll"), data, "wait 3\nshow\n");

        // Both {act} placeholders take the same value, 1.
        Assert.Contains("Act: Chapter 1 of 1\nPlayTime: Played 0:00:00", output);
        // A key with no line left in the table is shown as its own name.
        Assert.Contains("Slot2/Name: ui_campaign_empty_slot", output);
    }
}
