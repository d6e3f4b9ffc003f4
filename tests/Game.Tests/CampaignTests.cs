/*
 * Drives the console game player through the root campaign menu and checks both the printed
 * screens and logs and the files left in the data folder. Each test starts from a fresh folder
 * from NewDataDir, sometimes prepared with Seed, Edit or hand-written legacy files. It then runs a
 * script of show, click, type and wait commands through Play and asserts on the returned text.
 * Several tests call Play twice on the same folder, so whatever the first session wrote (index,
 * account files, last used campaign) is what the second session boots from.
 */
using Xunit;
using static Game.Tests.GamePlayer;

namespace Game.Tests;

/// <summary>Campaigns from the root menu (create, continue, load, replace, delete, leave, legacy migration) and the index, slot and save rules under them.</summary>
public class CampaignTests
{
    [Fact]
    public void BootShowsFiveEmptySlotsAndWritesTheIndex()
    {
        string data = NewDataDir();
        string output = Play(data, "show\n");

        // A fresh folder boots with no campaigns, so the root menu counts zero of them and offers
        // no Continue button.
        Assert.Contains("[log] MENU : root menu shown (0 campaign(s)).", output);
        // Splitting on the empty-slot line gives one more piece than there are matches, so five
        // empty slots give six pieces.
        Assert.Equal(5, output.Split("Name: Empty slot\n").Length - 1);
        Assert.Contains("Slot5/New: New [button]", output);
        Assert.DoesNotContain("Continue:", output);
        Assert.Contains("NewCampaign: New campaign [button]\nSettings: Settings [button]\nDiscord: Discord / Feedback [button]\n"
            + "GuildRoll: Guild Roll [button]\nExit: Exit [button]", output);
        // The index is written at boot even when there is nothing to list, as an empty Campaigns
        // array.
        Assert.Contains("\"Campaigns\": []", File.ReadAllText(Index(data)));
    }

    [Fact]
    public void NewCampaignAsksTheGuildNameThenOpensTheHub()
    {
        string data = NewDataDir();
        // A name of only spaces is typed between two shows, and only the real name followed by
        // Confirm names the guild and reaches the hub.
        string output = Play(data, "click NewCampaign\nwait 1\nshow\ntype Input \"   \"\nshow\n"
            + "type Input Iron Wolves\nclick Panel/Confirm\nwait 0.5\nshow\n");

        string id = CampaignId(data);
        Assert.Contains($"[log] CAMPAIGN : created {id} in slot 1.", output);
        Assert.Contains($"[log] CAMPAIGN : opened {id} (slot 1, Created).", output);
        Assert.Contains("Panel/Title: Name your guild", output);
        // Counts the disabled Confirm on the screen before typing and on the screen after the
        // blank name.
        Assert.Equal(2, output.Split("Confirm: Confirm [button] [off]").Length - 1);
        Assert.Contains($"[log] MENU : guild of {id} named 'Iron Wolves'.", output);
        Assert.Contains("GuildName: Iron Wolves\nHeroes: Heroes [button]", output);
        Assert.Contains("LeaveCampaign: Leave campaign [button]", output);
        Assert.Contains("\"GuildName\": \"Iron Wolves\"", File.ReadAllText(Account(data, id)));
    }

    [Fact]
    public void RestartShowsTheSlotAndContinueThenLoadReloadsForAnotherCampaign()
    {
        string data = NewDataDir();
        // Two campaigns are made in one session, leaving the first between them, so the second
        // goes to slot 2 and is the last one used.
        Play(data, NameGuild("Iron Wolves") + "click LeaveCampaign\nwait 1\n" + NameGuild("Second"));
        // Folder order is not fixed, so the two ids are told apart by which account file holds the
        // first guild name.
        string[] ids = Directory.GetDirectories(Path.Combine(data, "campaigns")).Select(Path.GetFileName).ToArray();
        string first = ids.Single(id => File.ReadAllText(Account(data, id)).Contains("Iron Wolves"));
        string second = ids.Single(id => id != first);

        // A second session on the same folder: Continue opens the last used campaign in place,
        // while loading slot 1 afterwards goes through a scene reload.
        string output = Play(data, "show\nclick Continue\nwait 1\nclick LeaveCampaign\nwait 1\nclick Slot1/Load\nwait 2\nshow\n");

        Assert.Contains("Name: Iron Wolves\nAct: Act 1\nPlayTime: Played 0:00:0", output);
        Assert.Contains("Slot2/Name: Second", output);
        Assert.Contains("Continue: Continue [button]", output);
        Assert.Contains($"[log] CAMPAIGN : opened {second} (slot 2, Loaded).", output);
        int reload = output.IndexOf($"[log] CAMPAIGN : reloading DungeonScene to open {first}.");
        Assert.True(reload > 0);
        // Only the text after the reloaded scene starts is searched, so the opened and guild lines
        // must come from the new scene.
        string reloaded = output.Substring(output.IndexOf("[scene] DungeonScene", reload));
        Assert.Contains($"[log] CAMPAIGN : opened {first} (slot 1, Loaded).", reloaded);
        Assert.Contains("GuildName: Iron Wolves", reloaded);
    }

    [Fact]
    public void DeleteAndReplaceAskFirstThenClearTheSlot()
    {
        string data = NewDataDir();
        Seed(data, "Iron Wolves", "Second");
        // Each destructive button first shows a question screen; Confirm then deletes, and Replace
        // also creates a fresh campaign in the freed slot 1.
        string output = Play(data, "click Slot2/Delete\nshow\nclick Confirm\nshow\nclick Slot1/Replace\nshow\nclick Confirm\nwait 2\n");

        Assert.Contains("Question: Delete this campaign for good?\nConfirm: Delete [button]", output);
        Assert.Contains($"[log] CAMPAIGN : deleted {Id(2)}.", output);
        Assert.Contains("Slot2/Name: Empty slot\nNew: New [button]", output);
        Assert.Contains("Question: Start a new campaign in this slot? The current one will be lost.\nConfirm: Replace [button]", output);
        Assert.Contains($"[log] CAMPAIGN : deleted {Id(1)}.", output);
        string created = CampaignId(data);
        Assert.Contains($"[log] CAMPAIGN : created {created} in slot 1.", output);
        Assert.Contains($"[log] CAMPAIGN : opened {created} (slot 1, Created).", output);
        string index = File.ReadAllText(Index(data));
        // The index must keep neither old id and list only the new one.
        Assert.DoesNotContain(Id(1), index);
        Assert.DoesNotContain(Id(2), index);
        Assert.Contains(created, index);
    }

    [Fact]
    public void LeavingTheCampaignFadesSavesAndShowsTheRootMenuWhoseTimeIsNoPlayTime()
    {
        string data = NewDataDir();
        // The first show comes 0.1 s into leaving, during the fade, the second after it; then 60 s
        // pass on the root menu before Continue and a second leave.
        string output = Play(data, NameGuild("Iron Wolves") + "wait 1\nclick LeaveCampaign\nwait 0.1\nshow\nwait 1\nshow\n"
            + "wait 60\nclick Continue\nwait 1\nclick LeaveCampaign\nwait 1\nshow\n");

        string id = CampaignId(data);
        // Splitting on the root-menu log gives three pieces for its two occurrences: before the
        // first, between them, and after the second.
        string[] shows = output.Split("[log] CAMPAIGN : root menu shown");
        Assert.Equal(3, shows.Length);
        // The pattern allows 1 to 9 seconds, so the 60 s spent on the menu must not have been
        // added to the play time.
        Assert.Matches("Played 0:00:0[1-9]", shows[2]);
        // The last screen before the first menu log is the fading one and still has the black
        // image over it.
        Assert.Contains("Black: [image black", shows[0].Substring(shows[0].LastIndexOf("Title:")));
        // The second piece begins with the rest of the log line, which names the campaign kept
        // loaded behind the menu.
        Assert.StartsWith($", {id} loaded behind it.\n[log] MENU : root menu shown (1 campaign(s)).", shows[1]);
        Assert.Contains("Title: Campaigns", shows[1]);
        Assert.DoesNotContain("Black:", shows[1]);
        Assert.Matches("Played 0:00:0[1-9]", shows[1]);
        Assert.Matches("\"PlayTimeSeconds\": [1-9]", File.ReadAllText(Account(data, id)));
    }

    [Fact]
    public void LegacyAccountBecomesTheCampaignInSlotOne()
    {
        string data = NewDataDir();
        // A single account file at the top of the data folder, holding a guild, a completed story
        // quest and an animation setting, plus a run snapshot file beside it.
        File.WriteAllText(Path.Combine(data, "accountData.json"), "{\"GuildName\":\"Old Guard\",\"VersionMajor\":1,\"Properties\":[{\"Key\":"
            + "\"quest_completed_quest_story_guild_portal\",\"Value\":1}],\"Settings\":[{\"Key\":\"game.animation_speed\",\"Value\":\"very_fast\"}]}");
        File.WriteAllText(Path.Combine(data, "runSnapshotTEST.json"), "{}");

        string output = Play(data, "show\n");

        string id = CampaignId(data);
        // The asserts expect the legacy guild in slot 1, shown at Act 2, with its snapshot moved
        // into the campaign's own folder.
        Assert.Contains($"[log] CAMPAIGN_MIGRATION : the single account is now campaign {id} in slot 1 (1 snapshot file(s) moved).", output);
        Assert.Contains("Name: Old Guard\nAct: Act 2", output);
        Assert.Contains("Continue: Continue [button]", output);
        // After migration only the shared profile remains at the top level; the setting moves
        // there while the account is flagged as migrated.
        Assert.Equal(new[] { "profile.json" }, Directory.GetFiles(data).Select(Path.GetFileName));
        Assert.True(File.Exists(Path.Combine(data, "campaigns", id, "runSnapshotTEST.json")));
        Assert.Contains("\"MigratedFromLegacy\": true", File.ReadAllText(Account(data, id)));
        Assert.Contains("\"Value\": \"very_fast\"", File.ReadAllText(Path.Combine(data, "profile.json")));
    }

    [Fact]
    public void BrokenOrStaleIndexIsRebuiltFromTheFolders()
    {
        // Two folders: one whose index is overwritten with text that is not JSON, and one left
        // with an index entry for Id(1) whose folder is deleted and a folder for Id(2) that the
        // warnings below expect to be unlisted.
        string broken = NewDataDir();
        Seed(broken, "Iron Wolves");
        File.WriteAllText(Index(broken), "{ not json");
        string stale = NewDataDir();
        Seed(stale, null, "Kept");
        Seed(stale, "Gone");
        Directory.Delete(Path.Combine(stale, "campaigns", Id(1)), true);

        string fromBroken = Play(broken, "show\n");
        string fromStale = Play(stale, "show\n");

        Assert.Contains("[warning] CAMPAIGN_INDEX : index unreadable, rebuilding it from the campaign folders.", fromBroken);
        Assert.Contains($"[warning] CAMPAIGN_INDEX : campaign {Id(1)} was not listed - added back in slot 1.", fromBroken);
        Assert.Contains("Name: Iron Wolves", fromBroken);
        Assert.Contains($"[warning] CAMPAIGN_INDEX : campaign {Id(1)} (slot 1) has no file any more - dropped.", fromStale);
        Assert.Contains($"[warning] CAMPAIGN_INDEX : campaign {Id(2)} was not listed - added back in slot 2.", fromStale);
        Assert.Contains("Name: Empty slot", fromStale);
        Assert.Contains("Slot2/Name: Kept", fromStale);
        // The rebuilt index makes the only remaining campaign the last used one.
        Assert.Contains($"\"LastUsedCampaignId\": \"{Id(2)}\"", File.ReadAllText(Index(stale)));
        // A further boot of the stale folder warns no more, since the repaired index was written
        // back.
        Assert.DoesNotContain("CAMPAIGN_INDEX", Play(stale, "show\n"));
    }

    [Fact]
    public void NewTakesTheLowestFreeSlotAndIsOffWhenAllAreUsed()
    {
        string gap = NewDataDir();
        // Slots 1 and 3 are taken, so the new campaign must land in slot 2; in the second folder
        // all five slots are taken.
        Seed(gap, "One", null, "Three");
        string full = NewDataDir();
        Seed(full, "A", "B", "C", "D", "E");

        string fromGap = Play(gap, "click NewCampaign\nwait 2\n");
        string fromFull = Play(full, "show\nclick NewCampaign\nwait 2\n");

        Assert.Matches(@"\[log\] CAMPAIGN : created [0-9a-f]{32} in slot 2\.", fromGap);
        // With every slot used, NewCampaign is shown off, no slot offers New, and clicking it
        // creates nothing.
        Assert.Contains("NewCampaign: New campaign [button] [off]", fromFull);
        Assert.DoesNotContain("New: New", fromFull);
        Assert.DoesNotContain("CAMPAIGN : created", fromFull);
    }

    [Fact]
    public void UnusableSaveIsReplacedByANewCampaignInItsSlot()
    {
        string data = NewDataDir();
        Seed(data, "Old", "Broken");
        // Slot 1 gets an older major version and slot 2 an account that is not JSON; loading
        // either must delete it and open a new campaign in that slot.
        Edit(Account(data, Id(1)), json => json.Replace("\"VersionMajor\":1", "\"VersionMajor\":0"));
        File.WriteAllText(Account(data, Id(2)), "{ not json");

        string output = Play(data, "click Slot1/Load\nwait 2\nclick Cancel\nclick LeaveCampaign\nwait 1\nclick Slot2/Load\nwait 2\n");

        foreach (int slot in new[] { 1, 2 })
        {
            Assert.Contains($"[log] CAMPAIGN : {Id(slot)} has an incompatible save and is replaced by a new campaign in slot {slot}.", output);
            Assert.Contains($"[log] CAMPAIGN : deleted {Id(slot)}.", output);
            // The new id is not known beforehand, so any 32 hex digit id is accepted for the
            // Created open in that slot.
            Assert.Matches($@"\[log\] CAMPAIGN : opened [0-9a-f]{{32}} \(slot {slot}, Created\)\.", output);
        }
        Assert.Contains($"[warning] ACCOUNT DATA : the save of {Id(2)} cannot be used.", output);
        // The two old folders are gone and two new ones took their place.
        Assert.Equal(2, Directory.GetDirectories(Path.Combine(data, "campaigns")).Length);
    }
}
